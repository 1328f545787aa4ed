namespace Alsaren.Infrastructure.UtilityService
{
    /// <summary>
    /// The scanner's hardware/image-format manager.
    /// </summary>
    public interface IHormManager
    {
        /// <summary>Applies the live image format.</summary>
        void CommitLiveIF();
    }
}
