namespace Peltafen.Compliance.Data
{
    public class DataModel : IDataModel
    {
        /// <summary>
        /// A row of values; the flag is kept as given.
        /// </summary>
        public DataModel(object[] values, bool flag)
        {
            Values = values;
            Flag = flag;
        }

        public object[] Values { get; }

        public bool Flag { get; }
    }
}
