using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// A stored data set.
    /// </summary>
    public class DataSetDefinition : Entity<int>
    {
        public string Code { get; set; }

        public string Name { get; set; }
    }
}
