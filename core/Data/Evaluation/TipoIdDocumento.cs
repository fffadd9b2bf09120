using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Evaluation
{
    /// <summary>
    /// A kind of identity document, with the agency that issues it.
    /// </summary>
    public class TipoIdDocumento : Entity<int>
    {
        public string Abreviatura { get; set; }
        public int AgenciaId { get; set; }
    }
}
