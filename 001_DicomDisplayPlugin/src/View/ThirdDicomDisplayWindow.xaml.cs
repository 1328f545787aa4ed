/*
 * Code-behind for a user control that only loads its XAML-defined content and holds no state or
 * logic.
 */
using System.Windows.Controls;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// ThirdDicomDisplayWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdDicomDisplayWindow : UserControl
    {
        public ThirdDicomDisplayWindow()
        {
            InitializeComponent();
        }
    }
}
