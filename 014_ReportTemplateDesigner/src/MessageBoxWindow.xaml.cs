/*
 * Shows a modal message dialog whose title, text and buttons come from a MessageBoxViewModel built
 * in the constructor. Show opens the dialog through the window's dispatcher and, once it closes,
 * returns the result stored in that view model; ShowAsync runs Show on a thread-pool task.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using MessageBoxResult = Alsaren.IUS.Common.Client.Enums.MessageBoxResult;

namespace ReportTemplateDesigner
{
    public partial class MessageBoxWindow : BaseWindow, IMessageBox
    {
        public MessageBoxWindow(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.OkOnly, IPage owner = null, string negativeText = "", string positiveText = "")
        {
            InitializeComponent();
            CaptionElements = new FrameworkElement[] { HeaderBar };
            if (owner != null)
            {
                // An owner that is not a Window casts to null, so the dialog is left without an
                // owner.
                Owner = owner as Window;
            }
            ViewModel = new MessageBoxViewModel(title, message, messageBoxButtonEnum, negativeText, positiveText);
        }

        public MessageBoxResult Show()
        {
            // Invoke blocks until ShowDialog returns, so the result is read only after the dialog
            // has closed.
            Dispatcher.Invoke(ShowDialog);
            if (!(ViewModel is MessageBoxViewModel messageBoxViewModel))
            {
                throw new NullReferenceException(nameof(ViewModel));
            }
            return messageBoxViewModel.Result;
        }

        public async Task<MessageBoxResult> ShowAsync()
        {
            // The blocking dispatcher call runs off the caller's thread while the caller awaits.
            return await Task.Run(() => { return Show(); });
        }
    }
}
