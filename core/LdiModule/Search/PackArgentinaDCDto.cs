/*
 * Holds one Pack Argentina DC record. Every field is a string, so scores, rates and dates stay as
 * the text they arrive in.
 */
namespace Peltafen.Compliance.LdiModule.Search
{
    /// <summary>
    /// A Pack Argentina DC record: the gateway's fields as it sends them, and the names the UI
    /// reads, filled from them.
    /// </summary>
    public class PackArgentinaDCDto
    {
        /// <summary>
        /// The snake_case fields carry the gateway's own names. The camelCase fields further down
        /// carry the names the UI reads, and are filled from these.
        /// </summary>
        public string cliente { get; set; }

        public string tipo_cliente { get; set; }

        public string tipo_documento { get; set; }

        public string identificacion { get; set; }

        public string direccion { get; set; }

        public string nombre_cupo { get; set; }

        public string tipo_cupo { get; set; }

        public string id_tributario { get; set; }

        public string fecha_nacimiento { get; set; }

        public string sexo { get; set; }

        /// <summary>
        /// Score is text and is not parsed here. A value that is not a number passes through
        /// unchanged.
        /// </summary>
        public string score { get; set; }

        /// <summary>
        /// From here down are the UI names; for example, documentNumber mirrors identificacion.
        /// </summary>
        public string customer { get; set; }

        public string customerType { get; set; }

        public string documentType { get; set; }

        public string documentNumber { get; set; }

        public string address { get; set; }

        public string creditName { get; set; }

        public string creditType { get; set; }

        public string tributaryId { get; set; }

        public string birthDate { get; set; }

        public string category { get; set; }

        public string rate { get; set; }
    }
}
