/*
 * Loads its XAML layout; the minimise and maximise handlers come from CloseButtonGroupBaseView.
 */
using System.Windows.Controls;

namespace miviVel.Video.Management.Views.Controls
{
    public partial class BlackCloseButtonGroupView : CloseButtonGroupBaseView
    {
        public BlackCloseButtonGroupView()
        {
            InitializeComponent();
        }   
    }
}
