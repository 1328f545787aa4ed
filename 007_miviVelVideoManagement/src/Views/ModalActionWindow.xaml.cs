using System;
using System.Windows;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// ModalActionWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ModalActionWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModalActionWindow"/> class.
        /// </summary>
        public ModalActionWindow(Action action,string descpription = null)
        {
            this.InitializeComponent();
            var viewModel = new ModalActionViewModel(action,descpription);
            // The window closes when the action's view model asks for it. Close is called
            // directly, so the request must come on the UI thread.
            viewModel.ClosedRequest += this.OnClose;
            this.DataContext = viewModel;
        }

        private void OnClose(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
