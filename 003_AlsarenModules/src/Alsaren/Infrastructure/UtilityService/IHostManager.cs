namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// The scanner program's host.
    /// </summary>
    public interface IHostManager
    {
    }
}
