using System.Collections.Generic;
using System.Linq;

namespace Peltafen.Compliance.LdiModule.Multiple
{
    /// <summary>
    /// Texts of the government data types chosen in a certificate request.
    /// </summary>
    public static class GovernmentDataTypeExtensions
    {
        /// <summary>
        /// The chosen financial groups among <paramref name="names"/>, comma separated.
        /// </summary>
        public static string GdType(this List<GovernmentDataTypeFinancial> chosen, string[] names)
        {
            return string.Join(", ", names.Where(name => chosen != null && chosen.Any(c => c.ToString() == name)));
        }

        /// <summary>
        /// The chosen risk indexes among <paramref name="names"/>, comma separated.
        /// </summary>
        public static string RdType(this List<GovernmentDataTypeRiskiness> chosen, string[] names)
        {
            return string.Join(", ", names.Where(name => chosen != null && chosen.Any(c => c.ToString() == name)));
        }
    }
}
