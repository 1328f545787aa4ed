/*
 * Code-behind for a view derived from ImagePlaceHolderViewBase. It only loads its XAML content and
 * adds no handlers of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// ImagePlaceHolderView.xaml 的交互逻辑
    /// </summary>
    public partial class ImagePlaceHolderView : ImagePlaceHolderViewBase
    {
        #region constructor

        public ImagePlaceHolderView()
        {
            InitializeComponent();
        }

        #endregion

    }
}
