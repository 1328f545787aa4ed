/*
 * Code-behind for a window that picks labels from the given list of VideoCategoryModel. It sets
 * the application icon, wraps the list in a SelectLabelViewModel, and runs that model's close
 * command once the window has closed.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.ViewModels;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// 标准库-标签
    /// </summary>
    public partial class SelectLabelWindow
    {
        public SelectLabelWindow(List<VideoCategoryModel> secoundVideoCategories)
            : base(true)
        {
            InitializeComponent();
            LanguageStyle();
            var viewModel = new SelectLabelViewModel(secoundVideoCategories);
            ViewModel = viewModel;
        }

        private void LanguageStyle()
        {
            ImageSource source = (ImageSource)FindResource("AppIconBitmap");
            Icon = source;
        }

        /// <summary>
        /// OnClosed runs however the window was closed, so the view model's CloseCommand always
        /// runs after the window is gone.
        /// </summary>
        protected override void OnClosed(System.EventArgs e)
        {
            if (DataContext is SelectLabelViewModel model)
            {
                model.CloseCommand.Execute(null);
            }

            base.OnClosed(e);
        }
    }
}
