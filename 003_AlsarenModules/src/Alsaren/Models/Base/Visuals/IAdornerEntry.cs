namespace Alsaren.Models.Base.Visuals
{
    /// <summary>
    /// An adorner as an entry of the measurement sequence (what "delete last" removes).
    /// </summary>
    public interface IAdornerEntry
    {
    }
}
