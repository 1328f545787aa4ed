/*
 * A placeholder text box that adds search and clear commands plus layout values for its template.
 * Pressing Enter executes SearchCommand. The key handler is attached on Loaded and detached on
 * Unloaded, so it listens only while the control is loaded, and repeated load and unload cycles
 * add and remove it in pairs. ClearCommand and the sizing properties have no logic in this class.
 */
using System.Windows;
using System.Windows.Input;

namespace miviVel.Video.Management.Views.Controls
{
    internal class SearchTextBox : PlaceHolderTextBox
    {

        /// <summary>
        /// This registration has SearchTextBox as its owner, so it is separate from ImageButton's
        /// property of the same name.
        /// </summary>
        public static readonly DependencyProperty ImageWidthProperty = DependencyProperty.Register(
            "ImageWidth", typeof(double), typeof(SearchTextBox), new PropertyMetadata((double)0));

        public static readonly DependencyProperty TextHeightProperty = DependencyProperty.Register(
            "TextHeight", typeof(double), typeof(SearchTextBox), new PropertyMetadata((double)0));

        /// <summary>
        /// There is no metadata, so the default is null and Enter then does nothing.
        /// </summary>
        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register("SearchCommand", typeof(ICommand), typeof(SearchTextBox));

        public static readonly DependencyProperty ClearCommandProperty =
            DependencyProperty.Register("ClearCommand", typeof(ICommand), typeof(SearchTextBox), new PropertyMetadata(null));


        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(SearchTextBox), new PropertyMetadata(new CornerRadius()));

        public ICommand ClearCommand
        {
            get => (ICommand)GetValue(ClearCommandProperty);
            set => SetValue(ClearCommandProperty, value);
        }

        public ICommand SearchCommand
        {
            get => (ICommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public double ImageWidth
        {
            get => (double)GetValue(ImageWidthProperty);
            set => SetValue(ImageWidthProperty, value);
        }


        public double TextHeight
        {
            get => (double)GetValue(TextHeightProperty);
            set => SetValue(TextHeightProperty, value);
        }

        /// <summary>
        /// Only the Loaded and Unloaded hooks are set here. KeyDown is wired later, when Loaded
        /// fires.
        /// </summary>
        public SearchTextBox()
        {
            Loaded += SearchTextBox_Loaded;
            Unloaded += SearchTextBox_Unloaded;
        }

        private void SearchTextBox_Unloaded(object sender, RoutedEventArgs e)
        {
            KeyDown -= SearchTextBox_KeyDown;
        }

        private void SearchTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            KeyDown += SearchTextBox_KeyDown;
        }

        /// <summary>
        /// Enter runs the search whether or not a ClearCommand is set.
        /// </summary>
        private void SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Key.Return and Key.Enter are the same enum value in WPF, so either name matches the
            // Enter key.
            if (e.Key == Key.Return)
            {
                // The parameter is null and CanExecute is not consulted first. e.Handled stays
                // false, so the key event keeps routing.
                SearchCommand?.Execute(null);
            }
        }
    }
}
