/*
 * Code-behind for the annotation menus view: it only loads its XAML and has no logic of its own.
 */
namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// AnnotationMenusViewControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotationMenusViewControl : UserControl
    {
        public AnnotationMenusViewControl()
        {
            InitializeComponent();
        }
    }
}
