/*
 * A WPF user control whose code-behind only loads its XAML and adds two Visibility dependency
 * properties, both defaulting to Visible. IsVisibleAuxiliaryMeasureControl only stores its value.
 * HoldMeasureWhenSaveImage has a change callback that copies each new value onto the control's own
 * Visibility, so setting it to Collapsed hides the whole control.
 */
using System.Windows;
using DicomDisplayPlugin.DicomDisplayer;
using DicomDisplayPlugin.View.Controls;
using DicomDisplayPlugin.View.ViewControls;
using DisplayPlugin.Common.Interfaces;
using DisplayPlugin.Common.ViewModels;
using DisplayPlugin.DataItemInterface;
using DisplayPlugin.DataItemInterface.Data;
using DisplayPlugin.Layout;
using System.Windows.Controls;
using DicomDisplayPlugin.Controller.CineLoop;
using DicomDisplayPlugin.Controller.MouseInteraction.Strategies;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Observer;

namespace DicomDisplayPlugin.View.DicomDisplayer
{
    /// <summary>
    /// DicomAreaControl.xaml 的交互逻辑
    /// </summary>
    public partial class DicomAreaControl : UserControl
    {
        public DicomAreaControl()
        {
            InitializeComponent();
        }
        #region DependencyProperties

        /// <summary>
        /// Has no change callback, so a new value takes effect only through whatever binds to it.
        /// </summary>
        public static readonly DependencyProperty IsVisibleAuxiliaryMeasureControlProperty =
            DependencyProperty.Register("IsVisibleAuxiliaryMeasureControl", typeof(Visibility), typeof(DicomAreaControl), new PropertyMetadata(Visibility.Visible));

        public Visibility IsVisibleAuxiliaryMeasureControl
        {
            get => (Visibility)GetValue(IsVisibleAuxiliaryMeasureControlProperty);
            set => SetValue(IsVisibleAuxiliaryMeasureControlProperty, value);
        }

        public static readonly DependencyProperty HoldMeasureWhenSaveImageProperty =
            DependencyProperty.Register("HoldMeasureWhenSaveImage", typeof(Visibility), typeof(DicomAreaControl), new PropertyMetadata(Visibility.Visible, OnHoldMeasureWhenSaveImageChanged));

        /// <summary>
        /// Runs only when the value actually changes; a control whose property stays at its default
        /// Visible never has its Visibility touched here.
        /// </summary>
        private static void OnHoldMeasureWhenSaveImageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast guards against the callback being raised for another owner type; in that
            // case nothing happens.
            var control = d as DicomAreaControl;
            if (control != null)
            {
                // Overwrites any Visibility set on the control directly, because the two stay in
                // step only from this property to Visibility and never back.
                control.Visibility = (Visibility)e.NewValue;
            }
        }

        public Visibility HoldMeasureWhenSaveImage
        {
            get => (Visibility)GetValue(HoldMeasureWhenSaveImageProperty);
            set => SetValue(HoldMeasureWhenSaveImageProperty, value);
        }

        #endregion
    }
}
