/*
 * Code-behind for the image adjuster control. It loads its XAML and sets a new
 * ThirdDicomImageAdjusterViewModel as its own data context, replacing any inherited one.
 */
using DicomDisplayPlugin.ViewModels;
using System.Windows.Controls;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// ThirdDicomImageAdjusterControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdDicomImageAdjusterControl : UserControl
    {
        public ThirdDicomImageAdjusterControl()
        {
            InitializeComponent();
            DataContext = new ThirdDicomImageAdjusterViewModel();
        }
    }
}
