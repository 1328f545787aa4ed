namespace Alsaren.IUS.Common.Interfaces
{
    /// <summary>
    /// A model a storage can read by key.
    /// </summary>
    public interface IStorage
    {
    }
}
