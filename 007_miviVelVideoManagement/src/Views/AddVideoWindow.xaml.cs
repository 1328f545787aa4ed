/*
 * Code-behind for the add/edit video window. The parameterless constructor opens it for a new
 * video, while the two-argument one loads an existing video and relabels the submit button; both
 * give a new AddVideoViewModel to the ViewModel property. Mouse handlers forward poster, video and
 * cover choices to the view model and recolor the two cover options. Price input is checked
 * keystroke by keystroke, one tab selection is mirrored across two tab controls, and each
 * linked-item list asks the view model for more items of its own type once scrolled to the bottom.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using miviVel.Video.Management.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace miviVel.Video.Management.Views
{
    /// <summary>
    /// AddVideoWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddVideoWindow
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AddVideoWindow" /> class.
        /// </summary>
        public AddVideoWindow()
            : base(true)
        {
            InitializeComponent();
            LanguageStyle();
            var vm = new AddVideoViewModel();
            this.ViewModel = vm;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AddVideoWindow" /> class.
        /// </summary>
        /// <param name="videoId">The video identifier.</param>
        /// <param name="creatorId">The creator identifier.</param>
        public AddVideoWindow(string videoId, string creatorId)
            : base(true)
        {
            InitializeComponent();
            LanguageStyle();
            // Edit mode shows a translated "Save" label instead of the default submit text.
            SubmitBtn.Content = TranslateHelper.Translate("Save");
            var vm = new AddVideoViewModel(videoId, creatorId);
            this.ViewModel = vm;
        }

        private void LanguageStyle()
        {
            // For any language other than Chinese the vertical divider gets a left margin of 145;
            // Chinese keeps the margin set in markup.
            if (TranslateHelper.CurrentLanguage != "Chinese")
            {
                VerticalLine.Margin = new System.Windows.Thickness(145, 0, 0, 0);
            }

            ImageSource win_resource = (ImageSource)FindResource("AppIconBitmap");
            Icon = win_resource;
        }

        /// <summary>
        /// Called when [MouseDoubleClick] event occurs for select poster text box.
        /// </summary>
        private void SelectPosterTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((AddVideoViewModel)this.ViewModel).OnSelectPosterClick(sender);
        }

        /// <summary>
        /// Called when [MouseDoubleClick] event occurs for select Video text box.
        /// </summary>
        private void SelectVideoTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ((AddVideoViewModel)this.ViewModel).OnSelectVideoClick(sender);
        }

        private void UseDefaultCover_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ((AddVideoViewModel)this.ViewModel).OnUseDefaultCoverClick(sender);
            // Choosing the default cover highlights it in black and greys out the local-image
            // option, whatever the previous state was.
            this.UseDefaultCover.Foreground = new SolidColorBrush(Colors.Black);
            this.UseLocalImage.Foreground = new SolidColorBrush(Colors.Gray);
        }
        private void UseLocalImage_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            AddVideoViewModel viewModel = (AddVideoViewModel)this.ViewModel;
            viewModel.OnSelectPosterClick(sender);
            // The colors change only when PosterPath ends up non-blank after the selection, so a
            // selection that leaves it empty keeps the current highlight.
            if (!string.IsNullOrWhiteSpace(viewModel.PosterPath))
            {
                this.UseDefaultCover.Foreground = new SolidColorBrush(Colors.Gray);
                this.UseLocalImage.Foreground = new SolidColorBrush(Colors.Black);
            }
        }

        private void Price_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            var textBox = e.Source as TextBox;
            if (textBox != null)
            {
                // Builds the text as it would read after the keystroke: the selected span at the
                // caret is removed and the typed text is inserted there. For example, "12.3" with
                // the caret at the end and "4" typed gives "12.34".
                var text = textBox.Text.Remove(textBox.CaretIndex, textBox.SelectionLength).Insert(textBox.CaretIndex, e.Text);
                // Accepts 0, or a number of one to four digits with no leading zero, optionally
                // followed by a point and up to two decimals. "12.34", "5." and "9999" pass, while
                // "01", "12345" and "12.345" are blocked by setting Handled.
                var regex = new Regex(@"^(0|([1-9]\d{0,3}))(\.\d{0,2})?$");
                e.Handled = !regex.IsMatch(text);
            }
        }

        private void CommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Any command this binding is attached to is reported as unavailable, and Handled
            // stops the query from reaching other bindings.
            e.CanExecute = false;
            e.Handled = true;
        }

        // UserControl
        private void UserControlSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var userControl = sender as TabControl;
            if (userControl != null)
            {
                // Both tab controls are kept on the same index. Index 0 shows the user-group
                // search panel, index 1 shows the user search panel, and any other index collapses
                // both.
                this.SelectedUserControl.SelectedIndex = userControl.SelectedIndex;
                this.UserControl.SelectedIndex = userControl.SelectedIndex;
                this.UserGroupSearchPanel.Visibility = userControl.SelectedIndex == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                this.UserSearchPanel.Visibility = userControl.SelectedIndex == 1 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }
        }

        private void VideoLinkCoursesScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scv = e.OriginalSource as System.Windows.Controls.ScrollViewer;
            // Requiring ScrollableHeight above zero skips lists that fit without scrolling.
            // Otherwise an offset of 0 would equal a height of 0 and request more items on every
            // scroll change.
            if (scv != null && scv.ScrollableHeight > 0)
            {
                // Reaching the exact bottom asks the view model for the next batch of courses; the
                // three handlers below do the same for user groups, classes and users.
                if (scv.ScrollableHeight.Equals(scv.VerticalOffset))
                {
                    (this.ViewModel as AddVideoViewModel).ShowMoreCommand.Execute(VideoLinkItemType.Course);
                }
            }
        }

        private void VideoLinkUserGroupsScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scv = e.OriginalSource as System.Windows.Controls.ScrollViewer;
            if (scv != null && scv.ScrollableHeight > 0)
            {
                if (scv.ScrollableHeight.Equals(scv.VerticalOffset))
                {
                    (this.ViewModel as AddVideoViewModel).ShowMoreCommand.Execute(VideoLinkItemType.UserGroup);
                }
            }
        }

        private void VideoLinkClassesScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scv = e.OriginalSource as System.Windows.Controls.ScrollViewer;
            if (scv != null && scv.ScrollableHeight > 0)
            {
                if (scv.ScrollableHeight.Equals(scv.VerticalOffset))
                {
                    (this.ViewModel as AddVideoViewModel).ShowMoreCommand.Execute(VideoLinkItemType.Class);
                }
            }
        }

        private void VideoLinkUsersScrollChanged(object sender, System.Windows.Controls.ScrollChangedEventArgs e)
        {
            var scv = e.OriginalSource as System.Windows.Controls.ScrollViewer;
            if (scv != null && scv.ScrollableHeight > 0)
            {
                if (scv.ScrollableHeight.Equals(scv.VerticalOffset))
                {
                    (this.ViewModel as AddVideoViewModel).ShowMoreCommand.Execute(VideoLinkItemType.User);
                }
            }
        }

        private void SelectedClassControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }
    }
}
