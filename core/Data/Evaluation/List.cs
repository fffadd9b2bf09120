using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Evaluation
{
    /// <summary>
    /// A named list of an integrity list, with the script that reads it.
    /// </summary>
    public class List : Entity<int>
    {
        public int ListaId { get; set; }
        public string Nombre { get; set; }
        public string ScriptLista { get; set; }
    }
}
