/*
 * Shows an eraser control centred on the mouse point: setting MouseLocation moves the control on
 * its parent Canvas so its middle, not its corner, sits on that point.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using System.Windows;
using System.Windows.Controls;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    /// <summary>
    /// Interaction logic for DicomEraserView.xaml
    /// </summary>
    public partial class DicomEraserView : UserControl
    {
        public DicomEraserView()
        {
            InitializeComponent();
        }

        public static readonly DependencyProperty MouseLocationProperty
          = DependencyProperty.Register("MouseLocation", typeof(MeasureDicomPoint), typeof(DicomEraserView),
              new FrameworkPropertyMetadata(new MeasureDicomPoint(0, 0), OnMeasureDicomPointChanged));
        public MeasureDicomPoint MouseLocation
        {
            get => (MeasureDicomPoint)GetValue(MouseLocationProperty);
            set => SetValue(MouseLocationProperty, value);
        }
        private static void OnMeasureDicomPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as DicomEraserView;
            if (view != null)
            {
                var measureDicomPoint = (MeasureDicomPoint)e.NewValue;
                var x = measureDicomPoint.X;
                var y = measureDicomPoint.Y;

                // Subtracting half the rendered size centres the control: a 20×20 control at (100,
                // 50) gets its corner at (90, 40). Before the first layout pass ActualWidth and
                // ActualHeight are 0, so the corner lands on the point itself.
                Canvas.SetLeft(view, x - view.ActualWidth / 2);
                Canvas.SetTop(view, y - view.ActualHeight / 2);
            }
        }
    }
}
