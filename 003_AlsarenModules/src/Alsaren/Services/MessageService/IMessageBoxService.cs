using Alsaren.Infrastructure.DataTypes;

namespace Alsaren.Services.MessageService
{
    /// <summary>
    /// The scanner's message boxes.
    /// </summary>
    public interface IMessageBoxService
    {
        /// <summary>Shows a message with <paramref name="buttons"/>.</summary>
        MessageBoxResultEnum ShowMessageBox(string title, string message, MessageBoxButtonEnum buttons);

        /// <summary>Lets the user pick one of <paramref name="choices"/>; null when cancelled.</summary>
        SelectionItem ShowMultiChoiceMessageBox(string title, string message, ChoicesViewModel<SelectionItem> choices, bool allowCancel);
    }
}
