using System.Threading.Tasks;
using System.Windows;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.ViewModels;
using MessageBoxResult = miviVel.Video.Management.Managers.MessageBoxResult;
using Window = System.Windows.Window;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// MessageBoxWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxWindow : IMessageBox
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageBoxWindow"/> class.
        /// </summary>
        /// <param name="title">Window Title</param>
        /// <param name="message">Message Content</param>
        /// <param name="messageBoxButtonEnum">MessageBox Button</param>
        /// <param name="owner">Parent</param>
        /// <param name="negativeText">Custom cancel button text</param>
        /// <param name="positiveText">Custom determine button text</param>
        public MessageBoxWindow(string title, string message, MessageBoxButtonEnum messageBoxButtonEnum = MessageBoxButtonEnum.Ok, IPage owner = null, string negativeText = "", string positiveText = "")
            : base(true)
        {
            this.InitializeComponent();
            this.CaptionElements = new FrameworkElement[] { this.HeaderBar };
            if (owner != null)
            {
                // An owner that is not a Window leaves Owner unset, and the message box has no
                // parent.
                this.Owner = owner as Window;
            }
            this.ViewModel = new MessageBoxViewModel(title, message, messageBoxButtonEnum, negativeText, positiveText);
        }

        /// <summary>
        /// Shows this instance.
        /// </summary>
        public MessageBoxResult Show()
        {
            // ShowDialog blocks until the dialog closes, so the result read below is final. It
            // runs on the window's dispatcher, so it can be called from any thread.
            this.Dispatcher.Invoke(this.ShowDialog);

            MessageBoxViewModel viewModel = this.ViewModel as MessageBoxViewModel;
            if (viewModel == null)
            {
                throw new System.NullReferenceException("ViewModel");
            }
            return viewModel.Result;
        }

        /// <summary>
        /// Shows asynchronous.
        /// </summary>
        public async Task<MessageBoxResult> ShowAsync()
        {
            // Task.Run keeps the caller from blocking while the modal dialog runs on the UI
            // thread.
            return await Task.Run(() => this.Show());
        }
    }
}
