namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// Shows a short hint message over the client's pages.
    /// </summary>
    public interface IHintMessageIndicator
    {
        /// <summary>
        /// Shows the message.
        /// </summary>
        void Show(string message);
    }
}
