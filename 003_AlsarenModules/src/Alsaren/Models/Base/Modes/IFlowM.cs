namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// The colour M mode.
    /// </summary>
    public interface IFlowM : IMode
    {
    }
}
