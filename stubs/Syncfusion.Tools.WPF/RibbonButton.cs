// Stand-in for Syncfusion's RibbonButton (WPF tools): a button with a selected state that a
// click toggles when IsToggle is set, raising IsSelectedChanged.
using System.Windows;
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A ribbon button.
    /// </summary>
    public class RibbonButton : Button
    {
        /// <summary>
        /// Whether the button shows as selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(RibbonButton),
            new PropertyMetadata(false, (d, e) => ((RibbonButton)d).IsSelectedChanged?.Invoke(d, e)));

        /// <summary>
        /// Raised when IsSelected changes.
        /// </summary>
        public event PropertyChangedCallback IsSelectedChanged;

        /// <summary>
        /// Whether the button shows as selected.
        /// </summary>
        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Whether a click toggles IsSelected.
        /// </summary>
        public bool IsToggle { get; set; }

        /// <summary>
        /// The button's label.
        /// </summary>
        public string Label
        {
            get => Content as string;
            set => Content = value;
        }

        /// <inheritdoc />
        protected override void OnClick()
        {
            if (IsToggle)
            {
                IsSelected = !IsSelected;
            }
            base.OnClick();
        }
    }
}
