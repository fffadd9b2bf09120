using Abp.Domain.Entities;

namespace Peltafen.Compliance.Data.InfoServices
{
    /// <summary>
    /// A source row of a data set: a code and its name.
    /// </summary>
    public class DataSource : Entity<int>
    {
        public int DataSetId { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }
    }
}
