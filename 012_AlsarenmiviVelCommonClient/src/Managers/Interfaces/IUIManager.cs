namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The client's pages and hints.
    /// </summary>
    public interface IUIManager
    {
        /// <summary>Shows a short hint message.</summary>
        void ShowHintMessage(string message);
    }
}
