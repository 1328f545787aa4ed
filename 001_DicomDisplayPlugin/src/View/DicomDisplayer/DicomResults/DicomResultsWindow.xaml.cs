/*
 * Code-behind for a results UserControl; it only loads its XAML.
 */
using System.Windows.Controls;

namespace DicomDisplayPlugin.View.DicomDisplayer.DicomResults
{
    /// <summary>
    /// DicomResultsWindow.xaml 的交互逻辑
    /// </summary>
    public partial class DicomResultsWindow : UserControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public DicomResultsWindow()
        {
            InitializeComponent();
        }
    }
}
