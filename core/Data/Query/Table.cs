namespace Peltafen.Compliance.Data.Query
{
    /// <summary>
    /// A data set read as a table.
    /// </summary>
    public class Table : DatabaseObject
    {
        public Table(DataSet dataSet)
        {
            Code = dataSet.Code;
            Name = dataSet.Name;
        }
    }
}
