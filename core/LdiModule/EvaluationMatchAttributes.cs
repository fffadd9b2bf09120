using Microsoft.EntityFrameworkCore;

namespace Peltafen.Compliance.LdiModule
{
    /// <summary>
    /// Attributes of a match; QualificationKind is the code printed in the certificate.
    /// </summary>
    [Owned]
    public class EvaluationMatchAttributes
    {
        public string QualificationKind { get; set; }
    }
}
