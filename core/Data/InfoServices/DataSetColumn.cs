/*
 * Column entity of a data set, linked by DataSetId and typed as Boolean or Number.
 */
using Abp.Domain.Entities;
using Peltafen.Compliance.Data.Query;

namespace Peltafen.Compliance.Data.InfoServices
{
    public class DataSetColumn : Entity<int>
    {
        public int DataSetId { get; set; }

        public string Name { get; set; }

        public DataSetViewColumnType ColumnType { get; set; }
    }
}
