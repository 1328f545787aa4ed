/*
 * A WPF user control whose code-behind only loads its XAML and declares two Visibility properties,
 * both defaulting to Visible. They use the same names as the ones on DicomAreaControl but are
 * registered for this owner type, so they are separate properties. Neither has a change callback,
 * so HoldMeasureWhenSaveImage here only stores a value and does not hide the control.
 */
using System.Windows;
using System.Windows.Controls;
using DicomDisplayPlugin.DicomDisplayer;
using DisplayPlugin.Common.ImageStorager;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// ThirdDicomImageControl.xaml 的交互逻辑
    /// </summary>
    public partial class ThirdDicomImageControl : UserControl
    {
        /// <summary>
        /// Registered separately from the same-named property on DicomAreaControl, so a value set
        /// here does not reach that control unless a binding carries it over.
        /// </summary>
        public static readonly DependencyProperty IsVisibleAuxiliaryMeasureControlProperty =
            DependencyProperty.Register("IsVisibleAuxiliaryMeasureControl", typeof(Visibility),
                typeof(ThirdDicomImageControl), new PropertyMetadata(Visibility.Visible));

        public Visibility IsVisibleAuxiliaryMeasureControl
        {
            get => (Visibility)GetValue(IsVisibleAuxiliaryMeasureControlProperty);
            set => SetValue(IsVisibleAuxiliaryMeasureControlProperty, value);
        }

        /// <summary>
        /// Unlike the DicomAreaControl version, this metadata has no callback, so changing it never
        /// alters this control's own Visibility.
        /// </summary>
        public static readonly DependencyProperty HoldMeasureWhenSaveImageProperty =
            DependencyProperty.Register("HoldMeasureWhenSaveImage", typeof(Visibility), typeof(ThirdDicomImageControl),
                new PropertyMetadata(Visibility.Visible));

        public Visibility HoldMeasureWhenSaveImage
        {
            get => (Visibility)GetValue(HoldMeasureWhenSaveImageProperty);
            set => SetValue(HoldMeasureWhenSaveImageProperty, value);
        }


        public ThirdDicomImageControl()
        {
            InitializeComponent();
        }
    }
}
