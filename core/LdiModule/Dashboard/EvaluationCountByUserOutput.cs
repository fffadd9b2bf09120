namespace Peltafen.Compliance.LdiModule.Dashboard
{
    /// <summary>
    /// Evaluation counts of one user, by result.
    /// </summary>
    public class EvaluationCountByUserOutput
    {
        public long UserId { get; set; }
        public int UserPeriod { get; set; }
        public int CountForAutomatic { get; set; }
        public int CountForYes { get; set; }
        public int CountForNo { get; set; }
    }
}
