/*
 * Code-behind for the cine player user control. It only loads its XAML through InitializeComponent
 * and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using DicomDisplayPlugin.Common.Delegates;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Resources;
using Alsaren.IUS.Common.Log;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// Interaction logic for ThirdDicomCinePlayerControl.xaml
    /// </summary>
    public partial class ThirdDicomCinePlayerControl : UserControl
    {
        public ThirdDicomCinePlayerControl()
        {
            InitializeComponent();
        }
    }
}
