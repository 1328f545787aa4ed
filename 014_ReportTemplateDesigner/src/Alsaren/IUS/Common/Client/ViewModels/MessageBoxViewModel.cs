using System.Collections.Generic;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Utilities;

namespace Alsaren.IUS.Common.Client.ViewModels
{
    /// <summary>
    /// A message box: title, message, one command per button, and the button chosen.
    /// </summary>
    public class MessageBoxViewModel : ModalPageViewModel
    {
        /// <summary>
        /// Builds the buttons for the button set; empty texts take the standard labels.
        /// </summary>
        public MessageBoxViewModel(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum,
            string negativeText = "", string positiveText = "")
        {
            Title = TranslateHelper.Translate(title);
            Message = TranslateHelper.Translate(message);
            var commands = new List<ButtonCommand>();
            switch (messageBoxButtonEnum)
            {
                case MessageBoxButtonEnum.OkCancel:
                    commands.Add(Button(MessageBoxResult.OK, positiveText, "OK"));
                    commands.Add(Button(MessageBoxResult.Cancel, negativeText, "Cancel"));
                    break;
                case MessageBoxButtonEnum.YesNo:
                    commands.Add(Button(MessageBoxResult.Yes, positiveText, "Yes"));
                    commands.Add(Button(MessageBoxResult.No, negativeText, "No"));
                    break;
                default:
                    commands.Add(Button(MessageBoxResult.OK, positiveText, "OK"));
                    break;
            }
            Commands = commands;
        }

        /// <summary>
        /// The box's title, translated.
        /// </summary>
        public string Title { get; }

        /// <summary>
        /// The message, translated.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// One command per button, in display order.
        /// </summary>
        public IReadOnlyList<ButtonCommand> Commands { get; }

        /// <summary>
        /// The button chosen; None while open or when the box was closed.
        /// </summary>
        public MessageBoxResult Result { get; private set; }

        private ButtonCommand Button(MessageBoxResult result, string text, string defaultText)
        {
            return new ButtonCommand(o =>
            {
                Result = result;
                OnExecuteSubmitCommand(o);
            }, TranslateHelper.Translate(string.IsNullOrEmpty(text) ? defaultText : text));
        }
    }
}
