using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.Catalogues
{
    /// <summary>
    /// The kind of data model an export template reads.
    /// </summary>
    public class ModelType : Entity<int>
    {
        public string Value { get; set; }
    }
}
