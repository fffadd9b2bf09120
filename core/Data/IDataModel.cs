namespace Peltafen.Compliance.Data
{
    /// <summary>
    /// One row of data read from a data set.
    /// </summary>
    public interface IDataModel
    {
        object[] Values { get; }
    }
}
