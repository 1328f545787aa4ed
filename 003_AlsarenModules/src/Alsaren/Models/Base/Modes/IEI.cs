namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// The elastography mode.
    /// </summary>
    public interface IEI : IMode
    {
    }
}
