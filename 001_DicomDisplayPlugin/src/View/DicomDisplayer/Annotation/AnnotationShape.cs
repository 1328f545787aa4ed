/*
 * Base class for annotation shapes that binds itself to its view model in code. Each DataContext
 * change clears the old bindings. If the new context is an AnnotationItemShapeViewModel, one-way
 * bindings are made for stroke thickness, active state, adorner region, border color and id.
 * Change callbacks turn these values into rendering: BorderStroke becomes the Stroke brush,
 * AdornerRegion sets the size, and becoming active forces a redraw. While the eraser is the
 * current tool, hit testing uses a widened stroke, so thin outlines are easier to hit.
 */
namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Shapes;

    using DicomDisplayPlugin.Manager;
    using DicomDisplayPlugin.Managers.DicomMeasure;
    using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;

    /// <summary>
    /// 标注图形形状
    /// </summary>
    public abstract class AnnotationShape : Shape, IShape
    {
        /// <summary>
        /// Stays an empty string until it is bound to the view model's Id.
        /// </summary>
        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
            "Id",
            typeof(string),
            typeof(AnnotationShape),
            new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Only a change to true leads to a redraw, through OnIsActiveChanged.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
        "IsActive",
        typeof(bool),
        typeof(AnnotationShape),
        new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        /// <summary>
        /// Empty by default, which OnBorderStrokeChanged ignores, so the yellow stroke from the
        /// constructor stays until a color string arrives.
        /// </summary>
        public static readonly DependencyProperty BorderStrokeProperty = DependencyProperty.Register(
            "BorderStroke",
            typeof(string),
            typeof(AnnotationShape),
            new FrameworkPropertyMetadata(
                string.Empty,
                OnBorderStrokeChanged));

        /// <summary>
        /// Defaults to an all-zero rect; each change of value runs OnAdornerRegionChanged, which
        /// resizes the shape through ReAdornerRegion.
        /// </summary>
        public static readonly DependencyProperty AdornerRegionProperty = DependencyProperty.Register(
            "AdornerRegion",
            typeof(MeasureDicomRect),
            typeof(AnnotationShape),
            new FrameworkPropertyMetadata(
                new MeasureDicomRect(0, 0, 0, 0),
                OnAdornerRegionChanged));

        /// <summary>
        /// Reused by IsContain on each hit test instead of allocating a new pen per call.
        /// </summary>
        private readonly Pen _pen;

        protected AnnotationShape()
        {
            this._pen = new Pen();
            // Default stroke color, kept until BorderStroke supplies a non-empty color string.
            this.Stroke = Brushes.Yellow;
            // Bindings follow the DataContext, so they are rebuilt each time it changes.
            this.DataContextChanged += this.OnDataContextChanged;
        }

        /// <summary>
        /// 边框颜色
        /// </summary>
        public string BorderStroke
        {
            get => (string)this.GetValue(BorderStrokeProperty);

            set => this.SetValue(BorderStrokeProperty, value);
        }

        public MeasureDicomRect AdornerRegion
        {
            get => (MeasureDicomRect)this.GetValue(AdornerRegionProperty);
            set => this.SetValue(AdornerRegionProperty, value);
        }

        public bool IsActive
        {
            get => (bool)this.GetValue(IsActiveProperty);
            set => this.SetValue(IsActiveProperty, value);
        }

        public string Id
        {
            get => (string)this.GetValue(IdProperty);
            set => this.SetValue(IdProperty, value);
        }


        /// <summary>
        /// Clearing comes before setting, so a shape given a new view model drops the bindings to
        /// the old one. A null new context leaves the shape unbound.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                this.ClearViewModelBinding();
            }

            if (e.NewValue != null)
            {
                this.SetViewModelBinding();
            }
        }


        /// <summary>
        /// ClearBinding removes each binding, and the property falls back to its default, for
        /// example IsActive to false and Id to empty.
        /// </summary>
        protected virtual void ClearViewModelBinding()
        {
            BindingOperations.ClearBinding(this, IsActiveProperty);
            BindingOperations.ClearBinding(this, StrokeThicknessProperty);
            BindingOperations.ClearBinding(this, StrokeProperty);
            BindingOperations.ClearBinding(this, StrokeDashArrayProperty);
            BindingOperations.ClearBinding(this, IdProperty);
        }

        /// <summary>
        /// Only AnnotationItemShapeViewModel contexts get bindings, and any other non-null
        /// DataContext leaves the properties as they are. Each binding names the context as its
        /// Source, so it does not depend on inherited DataContext.
        /// </summary>
        protected virtual void SetViewModelBinding()
        {
            if (this.DataContext == null)
            {
                return;
            }

            if (this.DataContext is AnnotationItemShapeViewModel)
            {
                Binding strokeThicknessBind = new Binding("StrokeThickness")
                                                  {
                                                      Mode = BindingMode.OneWay,
                                                      Source = this.DataContext
                                                  };
                this.SetBinding(StrokeThicknessProperty, strokeThicknessBind);

                Binding activeBind = new Binding("IsActive") { Mode = BindingMode.OneWay, Source = this.DataContext };
                this.SetBinding(IsActiveProperty, activeBind);


                // Each value arriving through this binding runs OnAdornerRegionChanged, which
                // resizes the shape.
                Binding adornerRegionBind = new Binding("AdornerRegion")
                                                { Mode = BindingMode.OneWay, Source = this.DataContext };
                this.SetBinding(AdornerRegionProperty, adornerRegionBind);

                // Each value arriving through this binding runs OnBorderStrokeChanged, which
                // converts the string into the Stroke brush.
                Binding borderStrokeBind = new Binding("BorderStroke")
                                               { Mode = BindingMode.OneWay, Source = this.DataContext };
                this.SetBinding(BorderStrokeProperty, borderStrokeBind);


                Binding idBind = new Binding("Id") {Mode = BindingMode.OneWay, Source = this.DataContext};
                this.SetBinding(IdProperty, idBind);
                

            }
        }


        /// <summary>
        /// While the eraser is the current auxiliary item, a point on the widened stroke counts as
        /// a hit even where the normal test would miss it. Otherwise the default hit test applies.
        /// The manager is looked up on every hit test.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (AppManager.Instance.GetManager<IDicomMeasureManager>().CurrentAuxiliaryItem is DicomMeasureEraserFeature
                && this.IsContain(hitTestParameters.HitPoint))
            {
                return new PointHitTestResult(this, hitTestParameters.HitPoint);
            }

            return base.HitTestCore(hitTestParameters);
        }

        /// <summary>
        /// Tests only the outline, not the interior. The pen is 6 wider than the stroke, so with
        /// StrokeThickness 2 the pen is 8 wide and a point up to 4 units from the line counts. A
        /// null geometry returns false.
        /// </summary>
        public virtual bool IsContain(Point point)
        {
            if (this.DefiningGeometry == null)
            {
                return false;
            }

            this._pen.Thickness = this.StrokeThickness + 6;
            this._pen.Brush = this.Stroke;
            return this.DefiningGeometry.StrokeContains(this._pen, point);
        }

        /// <summary>
        /// Null and empty strings are ignored and the current Stroke is kept. A non-empty string
        /// that BrushConverter cannot parse throws.
        /// </summary>
        private static void OnBorderStrokeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AnnotationShape shape))
            {
                return;
            }

            if (e.NewValue == null)
            {
                return;
            }

            string color = e.NewValue.ToString();

            if (string.IsNullOrEmpty(color))
            {
                return;
            }

            BrushConverter conv = new BrushConverter();
            Brush brush = (Brush)conv.ConvertFromString(color);
            shape.Stroke = brush;
        }

        /// <summary>
        /// A null region is ignored; any other region goes to the virtual ReAdornerRegion, which
        /// subclasses may override.
        /// </summary>
        private static void OnAdornerRegionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AnnotationShape shape))
            {
                return;
            }

            if (e.NewValue == null)
            {
                return;
            }

            shape.ReAdornerRegion((MeasureDicomRect)e.NewValue);
        }

        /// <summary>
        /// Reads only the size: a rect 40 wide and 20 high makes the shape 40 by 20.
        /// </summary>
        protected virtual void ReAdornerRegion(MeasureDicomRect rect)
        {
            this.Width = rect.Width;
            this.Height = rect.Height;
        }

        /// <summary>
        /// Redraws when the shape becomes active; becoming inactive causes no redraw here.
        /// </summary>
        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is AnnotationShape shape))
            {
                return;
            }

            if (shape.IsActive)
            {
                shape.InvalidateVisual();
            }
        }
    }
}
