/*
 * Holds one Pack Argentina SO record. Every field is a string, so scores, rates, codes and dates
 * stay as the text they arrive in.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// A Pack Argentina SO record: the gateway's fields as it sends them, and the names the UI
    /// reads, filled from them.
    /// </summary>
    public class PackArgentinaSODto
    {
        /// <summary>
        /// The snake_case and Spanish fields carry the gateway's own names. The camelCase fields
        /// further down carry the names the UI reads, and are filled from these.
        /// </summary>
        public string id_base { get; set; }

        public string codigo { get; set; }

        public string tipo { get; set; }

        public string tipo_documento { get; set; }

        public string identificacion { get; set; }

        public string direccion { get; set; }

        public string nacionalidad { get; set; }

        /// <summary>
        /// The numbered value fields are passed through as text; their content is not interpreted
        /// here.
        /// </summary>
        public string valor1 { get; set; }

        public string valor3 { get; set; }

        public string valor4 { get; set; }

        public string fecha_nacimiento { get; set; }

        public string lugar_nacimiento { get; set; }

        public string sexo { get; set; }

        public string score { get; set; }

        /// <summary>
        /// From here down are the UI names. bulletinId is a string here, while the match model uses
        /// a nullable long for it.
        /// </summary>
        public string bulletinId { get; set; }

        public string code { get; set; }

        public string customerType { get; set; }

        public string documentType { get; set; }

        public string documentNumber { get; set; }

        public string address { get; set; }

        public string nationality { get; set; }

        public string customer { get; set; }

        public string creditName { get; set; }

        public string creditType { get; set; }

        public string birthDate { get; set; }

        public string birthPlace { get; set; }

        public string category { get; set; }

        public string rate { get; set; }
    }
}
