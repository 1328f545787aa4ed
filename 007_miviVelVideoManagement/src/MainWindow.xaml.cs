/*
 * Code-behind for the main window. It records itself in a static Instance, creates a
 * MainPageViewModel and adapts one control's width to the current language. Closing asks the user
 * to confirm while any transfer row shows a Cancel button, and a completed close shuts down the
 * whole application. The checkbox handlers copy each row's check state into its UploadVideoModel
 * and keep the view model's select-all flags in step with the list.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using miviVel.Video.Management.Managers;
using miviVel.Video.Management.Models;
using miviVel.Video.Management.ViewModels;
using miviVel.Video.Management.Views;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;

namespace miviVel.Video.Management
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// 上传客户端主界面
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed main window.
        /// </summary>
        public static MainWindow Instance { get; set; }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MainWindow()
            : base()
        {
            Instance = this;
            ResizeMode = ResizeMode.CanResize;
            InitializeComponent();
            // Any language other than Chinese sets DG_Available's width to 150.
            if (TranslateHelper.CurrentLanguage != "Chinese")
            {
                DG_Available.Width = 150;
            }
            ViewModel = new MainPageViewModel
            {
                IsVisible = false
            };
            Icon = (ImageSource) FindResource("AppIconBitmap");
        }

        /// <summary>
        ///     Called by the <see cref="E:System.Windows.Window.Closing"/> event.Cancels the close operation.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Setting Cancel keeps the window open; OnClosed and the app shutdown then do not run.
            if (!CanExit())
                e.Cancel = true;
            base.OnClosing(e);
        }

        /// <summary>
        ///     Called by the <see cref="E:System.Windows.Window.Closed"/> event.Closes the App.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(EventArgs e)
        {
            // Closing the main window ends the whole application, even while other windows are
            // still open.
            Application.Current.Shutdown();
            base.OnClosed(e);
        }

        /// <summary>
        /// 判断是否可以退出
        /// </summary>
        private bool CanExit()
        {
            if (ViewModel is MainPageViewModel vm)
            {
                // A row counts as blocking only if its button is visible and its text equals the
                // translated Cancel string, which is compared in the current language.
                if (vm.VideoTransferListPageViewModel.VideoUploadInfoes.Any(v =>
                        v.ButtonVisible && v.ButtonText == TranslateHelper.Translate("Cancel")))
                {
                    // Any result other than Ok, including dismissing the box, keeps the window
                    // open.
                    if (AppManager.Instance.GetManager<IUIManager>().ShowMessageBox(
                            TranslateHelper.Translate("PromptMessage"),
                            TranslateHelper.Translate("ConfirmExit"),
                            MessageBoxButtonEnum.OkCancel, null) != Managers.MessageBoxResult.Ok)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is CheckBox cb)
            {
                if (cb.DataContext is UploadVideoModel uploadVideoModel)
                {
                    uploadVideoModel.IsCheck = true;
                }
            }

            if (DataContext is MainPageViewModel main)
            {
                // The list is built with ToList and so is never null. Zero unchecked items, which
                // includes an empty VideoList, means everything is checked.
                var lis = main.VideoList.Where(a => a.IsCheck == false).ToList();
                if (lis != null && lis.Count == 0)
                {
                    // IsClickAll is lowered only while IsAllCheck changes and is raised again at
                    // once; the same order appears in the unchecked handler.
                    main.IsClickAll = false;
                    main.IsAllCheck = true;
                    main.IsClickAll = true;
                }
            }
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is CheckBox cb)
            {
                if (cb.DataContext is UploadVideoModel uploadVideoModel)
                {
                    uploadVideoModel.IsCheck = false;
                }
            }

            if (DataContext is MainPageViewModel main)
            {
                // Unchecking any single item always clears IsAllCheck, wrapped in the same
                // IsClickAll sequence.
                main.IsClickAll = false;
                main.IsAllCheck = false;
                main.IsClickAll = true;
            }
        }
    }
}
