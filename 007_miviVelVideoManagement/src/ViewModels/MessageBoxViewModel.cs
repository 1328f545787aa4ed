/*
 * Backs a modal message box. The constructor reads MessageBoxButtonEnum and builds one
 * ButtonCommand per button, each labelled with caller text or an English default. Running a
 * command stores the matching MessageBoxResult in Result and then calls OnClosedRequest. Callers
 * read Result afterwards; it keeps its default value until a button runs.
 */
using System.CodeDom;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Shared.Common.ViewModels;
using miviVel.Video.Management.Managers;

namespace miviVel.Video.Management.ViewModels
{
    /// <summary>
    /// 弹出窗口
    /// </summary>
    public class MessageBoxViewModel : ModalPageViewModel
    {
        private readonly List<ButtonCommand> _commands;
        private MessageBoxButtonEnum _messageBoxButtonEnum;        
        private string _message;
        private string _title;
        private string _negativeText;
        private string _positiveText;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                OnPropertyChanged(() => Title);
            }
        }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value;
                OnPropertyChanged(() => Message);
            }
        }

        /// <summary>
        /// Buttons appear in creation order: OK or Yes first, then Cancel or No.
        /// </summary>
        public IReadOnlyList<ButtonCommand> Commands
        {
            get { return _commands; }
        }

        public MessageBoxButtonEnum MessageBoxButtonEnum
        {
            get
            {
                return _messageBoxButtonEnum;
            }

            set
            {
                _messageBoxButtonEnum = value;
                OnPropertyChanged(() => MessageBoxButtonEnum);
            }
        }

        public MessageBoxResult Result { get; private set; }
        public MessageBoxViewModel(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum, string negativeText="", string positiveText="")
        {
            Title = title;
            Message = message;
            _negativeText = negativeText;
            _positiveText = positiveText;
            // Setting the field rather than the property raises no change notification. Setting
            // MessageBoxButtonEnum later notifies listeners but does not rebuild Commands.
            _messageBoxButtonEnum = messageBoxButtonEnum;
            _commands = new List<ButtonCommand>();
            CreateCommands(_messageBoxButtonEnum);
        }

        private void CreateCommands(MessageBoxButtonEnum buttonType)
        {
            // Any MessageBoxButtonEnum value other than these three adds no buttons, leaving
            // Commands empty.
            switch (buttonType)
            {               
                // In the single-button layout the caption comes from negativeText, and
                // positiveText is not read. For example, passing "Close" as negativeText with Ok
                // shows "Close".
                case MessageBoxButtonEnum.Ok:
                    var okUiString = string.IsNullOrEmpty(_negativeText)? "OK": _negativeText;
                    _commands.Add(new ButtonCommand(OnOkCommandExecute) { Description = okUiString });
                    break;
                case MessageBoxButtonEnum.OkCancel:
                    // Null or empty texts fall back to the English defaults, so passing only
                    // positiveText "Save" gives "Save" and "Cancel".
                    var okCancelUiString = string.IsNullOrEmpty(_positiveText)? "OK" : _positiveText;
                    var cancelUiString = string.IsNullOrEmpty(_negativeText) ? "Cancel": _negativeText;
                    _commands.Add(new ButtonCommand(OnOkCommandExecute) { Description = okCancelUiString });
                    _commands.Add(new ButtonCommand(OnCancelCommandExecute) { Description = cancelUiString });
                    break;
                case MessageBoxButtonEnum.YesNo:
                    var yesUiString = string.IsNullOrEmpty(_positiveText) ? "Yes" : _positiveText;
                    var noUiString = string.IsNullOrEmpty(_negativeText) ? "No" : _negativeText;
                    _commands.Add(new ButtonCommand(OnYesCommandExecute) { Description = yesUiString });
                    _commands.Add(new ButtonCommand(OnNoCommandExecute) { Description = noUiString });
                    break;
            }
        }

        /// <summary>
        /// Each handler ignores its argument and sets Result before OnClosedRequest, so the result
        /// is already in place when closing begins.
        /// </summary>
        private void OnOkCommandExecute(object e)
        {
            Result = MessageBoxResult.Ok;
            OnClosedRequest();
        }
        private void OnCancelCommandExecute(object e)
        {
            Result = MessageBoxResult.Cancel;
            OnClosedRequest();
        }
        private void OnYesCommandExecute(object e)
        {
            Result = MessageBoxResult.Yes;
            OnClosedRequest();
        }
        private void OnNoCommandExecute(object e)
        {
            Result = MessageBoxResult.No;
            OnClosedRequest();
        }
    }
}
