// Stand-in for Syncfusion's ButtonLayoutPanel (WPF tools): lays its ribbon buttons out in a row.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls
{
    /// <summary>
    /// A row of buttons.
    /// </summary>
    public class ButtonLayoutPanel : StackPanel
    {
        /// <summary>
        /// Creates a horizontal panel.
        /// </summary>
        public ButtonLayoutPanel()
        {
            Orientation = Orientation.Horizontal;
        }
    }
}
