namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// The live image.
    /// </summary>
    public interface ILiveVisual : IVisual
    {
    }
}
