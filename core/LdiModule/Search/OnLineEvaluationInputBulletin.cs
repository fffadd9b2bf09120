using Abp.AutoMapper;

namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// A bulletin found during an online evaluation, stored as an EvaluationBulletin.
    /// </summary>
    [AutoMapTo(typeof(EvaluationBulletin))]
    public class OnLineEvaluationInputBulletin
    {
        public int KindId { get; set; }

        public string Data { get; set; }

        public string TermTexts { get; set; }

        public string Motto { get; set; }
    }
}
