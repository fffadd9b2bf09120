/*
 * Holds the further tax registry fields of a taxpayer.
 */
using System;

namespace Peltafen.Compliance.LdiModule.Search
{
    public class InformacionFiscalExtraDataDto
    {
        /// <summary>
        /// The date fields here are not nullable. A date missing from the reply therefore reads as
        /// DateTime.MinValue, not as null, so callers cannot tell a missing date from a real one by
        /// a null check.
        /// </summary>
        public DateTime ActualizacionRegistroUnico { get; set; }

        public string Ciudad { get; set; }

        public string Celular { get; set; }

        public string CodigoCanton { get; set; }

        public string Domicilio { get; set; }

        public string EstadoContribuyente { get; set; }

        public DateTime FechaInicioActividad { get; set; }

        public DateTime FechaActualizacion { get; set; }

        public DateTime FechaCierre { get; set; }

        public string RepresentanteLegal { get; set; }

        public DateTime RhUltimaFechaProceso { get; set; }

        public string RhUltimaObligacion { get; set; }

        public string RhUltimoEstadoProceso { get; set; }

        /// <summary>
        /// These fields are kept as the text the reply sends, not parsed.
        /// </summary>
        public string RucDerivados { get; set; }

        public string RucRepresentanteLegal { get; set; }
    }
}
