// Stand-in for Syncfusion's DropDownButton (WPF tools): a toggle button that shows its content
// in a popup while IsDropDownOpen is true.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Markup;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A button that drops its content down.
    /// </summary>
    [ContentProperty("DropDownContent")]
    public class DropDownButton : ToggleButton
    {
        private readonly Popup _popup;

        /// <summary>
        /// Creates the button and its popup.
        /// </summary>
        public DropDownButton()
        {
            _popup = new Popup { PlacementTarget = this, StaysOpen = false };
            _popup.SetBinding(Popup.IsOpenProperty, new Binding("IsChecked") { Source = this, Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// What the drop-down shows.
        /// </summary>
        public UIElement DropDownContent
        {
            get => _popup.Child;
            set => _popup.Child = value;
        }

        /// <summary>
        /// Whether the drop-down is shown.
        /// </summary>
        public bool IsDropDownOpen
        {
            get => IsChecked == true;
            set => IsChecked = value;
        }
    }
}
