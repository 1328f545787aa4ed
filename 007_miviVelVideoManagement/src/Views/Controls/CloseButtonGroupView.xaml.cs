/*
 * Loads its XAML layout and inherits the window-button handlers of CloseButtonGroupBaseView.
 */
using System.Windows.Controls;

namespace miviVel.Video.Management.Views.Controls
{
    public partial class CloseButtonGroupView : CloseButtonGroupBaseView
    {
        public CloseButtonGroupView()
        {
            InitializeComponent();
        }
    }
}
