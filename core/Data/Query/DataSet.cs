using Peltafen.Compliance.Data.InfoServices;

namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A data set as offered by a segmented info service.
    /// </summary>
    public class DataSet : DatabaseObject
    {
        public DataSet(DataSetDefinition definition)
        {
            Id = definition.Id;
            Code = definition.Code;
            Name = definition.Name;
        }

        public int Id { get; set; }

        public int Takes { get; set; }

        public int Matches { get; set; }

        public int Exclusions { get; set; }

        public bool Compatible { get; set; }
    }
}
