/*
 * Text annotation control that takes its Id from its DataContext through a one-way binding. The
 * binding is rebuilt on each DataContext change and is made for any non-null context. Hit testing
 * depends on the current auxiliary item. With the eraser selected, the control reports a hit for
 * any point inside its own bounds and no hit elsewhere, so the text can be erased by clicking
 * anywhere within it. With any other tool, the default UserControl hit test applies.
 */
namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;

    using DicomDisplayPlugin.Manager;
    using DicomDisplayPlugin.Managers.DicomMeasure;

    /// <summary>
    /// AnnotationTextControl.xaml 的交互逻辑
    /// </summary>
    public partial class AnnotationTextControl : UserControl, IShape
    {
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
            "Id",
            typeof(string),
            typeof(AnnotationTextControl),
            new FrameworkPropertyMetadata(string.Empty));
        /// <summary>
        /// Has no change callback, so unlike AnnotationShape, setting this region does not resize
        /// the control.
        /// </summary>
        public static readonly DependencyProperty AdornerRegionProperty = DependencyProperty.Register(
           "AdornerRegion",
           typeof(MeasureDicomRect),
           typeof(AnnotationTextControl),
           new FrameworkPropertyMetadata(
               new MeasureDicomRect(0, 0, 0, 0)));

        public MeasureDicomRect AdornerRegion
        {
            get => (MeasureDicomRect)this.GetValue(AdornerRegionProperty);
            set => this.SetValue(AdornerRegionProperty, value);
        }


        public string Id
        {
            get => (string)this.GetValue(IdProperty);
            set => this.SetValue(IdProperty, value);
        }

        public AnnotationTextControl()
        {
            this.InitializeComponent();
            this.DataContextChanged += this.OnDataContextChanged;
        }


        ~AnnotationTextControl()
        {
            this.DataContextChanged -= this.OnDataContextChanged;
        }

        /// <summary>
        /// Unlike AnnotationShape, the Id binding is made for any non-null context and not just one
        /// view model type. If the new context is null, Id falls back to its default after the
        /// clear.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                BindingOperations.ClearBinding(this, IdProperty);
            }

            if (e.NewValue != null)
            {
                if (this.DataContext == null)
                {
                    return;
                }

                if (this.DataContext != null)
                {
                    Binding idBind = new Binding("Id") { Mode = BindingMode.OneWay, Source = this.DataContext };
                    this.SetBinding(IdProperty, idBind);
                }
            }
        }

        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (AppManager.Instance.GetManager<IDicomMeasureManager>().CurrentAuxiliaryItem is DicomMeasureEraserFeature)
            {
                if (this.IsContain(hitTestParameters.HitPoint))
                {
                    return new PointHitTestResult(this, hitTestParameters.HitPoint);
                }
                // Outside its bounds, the control reports no hit of its own while the eraser is
                // active.
                return null;
            }


            return base.HitTestCore(hitTestParameters);
        }


        /// <summary>
        /// Uses the rendered bounds in local coordinates: for a 100 by 30 control, (50, 10) is
        /// inside and (120, 10) is not.
        /// </summary>
        public virtual bool IsContain(Point point)
        {

            Rect rect = (new Rect(new Point(0, 0), new Size(this.ActualWidth, this.ActualHeight)));
            return rect.Contains(point);
        }
    }
}
