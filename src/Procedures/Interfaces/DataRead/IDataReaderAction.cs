namespace Procedures.Interfaces.DataRead
{
    /// <summary>
    /// A step that reads data through a protocol of the database.
    /// </summary>
    public interface IDataReaderAction
    {
    }
}
