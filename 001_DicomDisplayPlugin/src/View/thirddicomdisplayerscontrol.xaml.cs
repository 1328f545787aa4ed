/*
 * Code-behind for the displayers user control. Its constructor only calls InitializeComponent to
 * load the XAML, so any behavior is defined outside this class.
 */
using System.Windows.Controls;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.ViewModels;
using System.Windows;
using DicomDisplayPlugin.Common.Interfaces;
using DisplayPlugin.Manager;
using DicomDisplayPlugin.Common.Delegates;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// Interaction logic for ThirdDicomDisplayersControl.xaml
    /// </summary>
    public partial class ThirdDicomDisplayersControl : UserControl
    {
        public ThirdDicomDisplayersControl()
        {
            InitializeComponent();
        }
    }
}
