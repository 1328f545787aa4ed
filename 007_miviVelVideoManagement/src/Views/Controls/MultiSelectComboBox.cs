/*
 * A combo box with a select-all check box in its markup, kept in step with the SelectAll property
 * in both directions. The check box's Checked and Unchecked handlers write the property, and the
 * property's change callback writes the check box back. An equality guard in the callback ends the
 * round trip. SummaryText and NewItemsSource are plain bindable values with no logic here.
 */
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace miviVel.Video.Management.Views.Controls
{
    /// <summary>
    /// MultiSelectComboBox.xaml 的交互逻辑
    /// </summary>
    public partial class MultiSelectComboBox : ComboBox
    {
        /// <summary>
        /// Defaults to false. Every change runs OnSelectAllChanged, which pushes the new value into
        /// the check box.
        /// </summary>
        public static readonly DependencyProperty SelectAllProperty
            = DependencyProperty.Register(
                                          nameof(SelectAll),
                                          typeof(bool),
                                          typeof(MultiSelectComboBox),
                                          new PropertyMetadata(false, OnSelectAllChanged));


        public static readonly DependencyProperty SummaryTextProperty =
            DependencyProperty.Register(nameof(SummaryText), typeof(string), typeof(MultiSelectComboBox));

        public static readonly DependencyProperty NewItemsSourceProperty =
            DependencyProperty.Register(nameof(NewItemsSource), typeof(IEnumerable), typeof(MultiSelectComboBox)
                                      );

        public IEnumerable NewItemsSource
        {
            get => (IEnumerable)GetValue(NewItemsSourceProperty);
            set => SetValue(NewItemsSourceProperty, value);
        }


        public string SummaryText
        {
            get => (string)GetValue(SummaryTextProperty);
            set => SetValue(SummaryTextProperty, value);
        }

        public bool SelectAll
        {
            get => (bool)GetValue(SelectAllProperty);
            set => SetValue(SelectAllProperty, value);
        }

        public MultiSelectComboBox()
        {
            InitializeComponent();
        }

        private static void OnSelectAllChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MultiSelectComboBox;
            if (control == null) return;
            // When the change began in the check box's own handler, IsChecked already matches the
            // new value, so nothing is written back and the cycle ends after one pass.
            if (control.SelectAllCheckBox.IsChecked != (bool)e.NewValue)
            {
                control.SelectAllCheckBox.IsChecked = (bool)e.NewValue;
            }
        }

        /// <summary>
        /// Setting SelectAll triggers OnSelectAllChanged. The callback finds IsChecked already
        /// equal and stops there.
        /// </summary>
        private void CheckBox_OnChecked(object sender, RoutedEventArgs e)
        {
            SelectAll = true;
        }

        private void CheckBox_OnUnchecked(object sender, RoutedEventArgs e)
        {
            SelectAll = false;
        }
    }
}
