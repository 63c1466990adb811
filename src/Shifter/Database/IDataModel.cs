namespace Shifter.Database
{
    /// <summary>
    /// A model stored as one row of the equipment database.
    /// </summary>
    public interface IDataModel
    {
    }
}
