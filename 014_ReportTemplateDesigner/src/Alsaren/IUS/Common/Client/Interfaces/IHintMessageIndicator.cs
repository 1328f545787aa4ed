namespace Alsaren.IUS.Common.Client.Interfaces
{
    /// <summary>
    /// Shows short messages that fade by themselves.
    /// </summary>
    public interface IHintMessageIndicator
    {
        /// <summary>
        /// Shows the message (a translation key).
        /// </summary>
        void Show(string message);
    }
}
