namespace Peltafen.Compliance.LdiModule.Evaluations
{
    public class EvaluationBulletinDto
    {
        public long Id { get; set; }
        public long EvaluationId { get; set; }
        public int KindId { get; set; }
        /// <summary>
        /// The matched term texts and the motto.
        /// </summary>
        public string[] Labels { get; set; }
    }
}
