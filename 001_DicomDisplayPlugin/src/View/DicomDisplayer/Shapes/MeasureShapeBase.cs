/*
 * Provides the shared WPF shape logic for measurement overlays: a subclass-supplied geometry, a
 * text annotation near the first point, and a calliper mark per point. When a DicomShapeViewModel
 * becomes the DataContext, its points are copied into Points and kept in step through
 * CollectionChanged. Annotation, stroke, dash, thickness, active state and Id arrive through
 * one-way bindings. Replacing Points runs the stored update action, which rebuilds geometry,
 * annotation and callipers and then invalidates the visual. While the eraser feature is the
 * current measure item, hit testing switches to IsContain.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.ViewModels.DicomMeasure.ItemViewModels;
namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public abstract class MeasureShapeBase : System.Windows.Shapes.Shape, Annotation.IShape
    {
        /// <summary>
        /// A reused scratch pen for IsContain. Its thickness and brush are overwritten on every
        /// call.
        /// </summary>
        private readonly Pen _pen;
        private FormattedText _formattedAnnotation;
        /// <summary>
        /// (-1,-1) is the sentinel for "no annotation". OnRenderAnnotation skips drawing while
        /// either coordinate is negative.
        /// </summary>
        private Point _annotationPoint = new Point(-1, -1);
        /// <summary>
        /// This is null before any DataContext change, OnUpdated while a DataContext is set, and
        /// DoNoting after it is cleared. Without a view model, point changes rebuild nothing.
        /// </summary>
        private Action _updateAction;
        /// <summary>
        /// Starts empty so OnRenderCallipers can read Count before the first UpdateCalliper.
        /// </summary>
        private List<Geometry> _calliperGeometryList;

        public static readonly DependencyProperty IdProperty = DependencyProperty.Register(
            nameof(Id), typeof(string), typeof(MeasureShapeBase), new FrameworkPropertyMetadata(string.Empty));

        /// <summary>
        /// Reuses the Polyline Points property key with this class's own default and a callback
        /// that routes replacement of the collection into Update.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = System.Windows.Shapes.Polyline.PointsProperty.AddOwner(
            typeof(MeasureShapeBase), new FrameworkPropertyMetadata(new PointCollection(), OnPointsChanged));

        public static readonly DependencyProperty NormalStrokeProperty = DependencyProperty.Register(
            "NormalStroke", typeof(Brush), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(Brushes.Yellow, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.Register(
            nameof(IsActive), typeof(bool), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(false, OnIsActiveChanged));

        public static readonly DependencyProperty ActiveStrokeProperty = DependencyProperty.Register(
            nameof(ActiveStroke), typeof(Brush), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(Brushes.LimeGreen, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Calliper, both calliper pens and CalliperSize all share OnCalliperChanged, which
        /// rebuilds the calliper list and redraws.
        /// </summary>
        public static readonly DependencyProperty CalliperProperty = DependencyProperty.Register(
            nameof(Calliper), typeof(ICalliper), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(Callipers.XCross, OnCalliperChanged));

        public static readonly DependencyProperty CalliperPenProperty = DependencyProperty.Register(
            nameof(CalliperPen), typeof(Pen), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(new Pen(Brushes.Yellow, 1), OnCalliperChanged));

        public static readonly DependencyProperty ActiveCalliperPenProperty = DependencyProperty.Register(
            nameof(ActiveCalliperPen), typeof(Pen), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(new Pen(Brushes.LimeGreen, 1), OnCalliperChanged));

        public static readonly DependencyProperty AnnotationProperty = DependencyProperty.Register(
            nameof(Annotation), typeof(string), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(string.Empty, OnAnnotationChanged));

        public static readonly DependencyProperty CalliperSizeProperty = DependencyProperty.Register(
            nameof(CalliperSize), typeof(int), typeof(MeasureShapeBase),
            new FrameworkPropertyMetadata(10, OnCalliperChanged));


        /// <summary>
        /// The default is 10. A change recomputes the annotation text and its location.
        /// </summary>
        public static readonly DependencyProperty AnnotationFontSizeProperty =
            DependencyProperty.Register("AnnotationFontSize", typeof(int), typeof(MeasureShapeBase),
                new FrameworkPropertyMetadata(10, MeasureShapeBase.OnAnnotationFontSizeChanged));

        /// <summary>
        /// Colour text that BrushConverter parses into Stroke on each change. It is bound from the
        /// view model's BorderStroke.
        /// </summary>
        public static readonly DependencyProperty StrokeforStringProperty =
            DependencyProperty.Register(nameof(StrokeforString), typeof(string), typeof(MeasureShapeBase),
                new PropertyMetadata("#EEEE00", OnStrokeforStringPropertyChanged));
        /// <summary>
        /// Bound from the view model's StrokeDashArray and copied into the Shape's StrokeDashArray.
        /// A null value becomes an empty list, which draws a solid line.
        /// </summary>
        public static readonly DependencyProperty StrokeDashListProperty =
           DependencyProperty.Register("StrokeDashList ", typeof(List<Double>), typeof(MeasureShapeBase),
               new PropertyMetadata(null, OnStrokeDashListPropertyChanged));

        public List<double> StrokeDashList
        {
            get => (List<double>)GetValue(StrokeDashListProperty);
            set => SetValue(StrokeDashListProperty, value);
        }

        public string StrokeforString
        {
            get => (string)GetValue(StrokeforStringProperty);
            set => SetValue(StrokeforStringProperty, value);
        }
        public int CalliperSize
        {
            get => (int)GetValue(CalliperSizeProperty);
            set => SetValue(CalliperSizeProperty, value);
        }

        public PointCollection Points
        {
            get => (PointCollection)GetValue(PointsProperty);
            set => SetValue(PointsProperty, value);
        }

        public bool IsActive
        {
            get => (bool)GetValue(IsActiveProperty);
            set => SetValue(IsActiveProperty, value);
        }

        public Brush ActiveStroke
        {
            get => (Brush)GetValue(ActiveStrokeProperty);
            set => SetValue(ActiveStrokeProperty, value);
        }

        public ICalliper Calliper
        {
            get => (ICalliper)GetValue(CalliperProperty);
            set => SetValue(CalliperProperty, value);
        }

        public Pen CalliperPen
        {
            get => (Pen)GetValue(CalliperPenProperty);
            set => SetValue(CalliperPenProperty, value);
        }

        public Pen ActiveCalliperPen
        {
            get => (Pen)GetValue(ActiveCalliperPenProperty);
            set => SetValue(ActiveCalliperPenProperty, value);
        }

        public string Annotation
        {
            get => (string)GetValue(AnnotationProperty);
            set => SetValue(AnnotationProperty, value);
        }

        public int AnnotationFontSize
        {
            get => (int)GetValue(AnnotationFontSizeProperty);
            set => SetValue(AnnotationFontSizeProperty, value);
        }

        public string Id
        {
            get => (string)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        /// <summary>
        /// Never assigned here, so it stays null unless a subclass overrides it. IsContain checks
        /// for that case.
        /// </summary>
        protected override Geometry DefiningGeometry { get; }

        protected MeasureShapeBase()
        {
            _pen = new Pen();

            // Property callbacks do not run for default values, so the default colour string is
            // converted to Stroke here.
            Stroke = (Brush)new BrushConverter().ConvertFromString(StrokeforString);

            DataContextChanged += OnDataContextChanged;
            _calliperGeometryList = new List<Geometry>();
        }

        ~MeasureShapeBase()
        {
            DataContextChanged -= OnDataContextChanged;
        }

        /// <summary>
        /// Order matters here. The update action is chosen before binding because
        /// SetViewModelBinding assigns Points, whose callback calls Update and builds geometry,
        /// annotation and callipers right away with the new action.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.NewValue != null)
            {
                _updateAction = OnUpdated;
            }
            else
            {
                _updateAction = DoNoting;
            }

            // The previous view model's bindings and CollectionChanged handler are removed so its
            // later changes no longer reach this shape.
            if (e.OldValue != null)
            {
                ClearViewModelBinding();
                if (e.OldValue is DicomShapeViewModel oldShape)
                {
                    oldShape.Points.CollectionChanged -= Points_CollectionChanged;
                }
            }

            if (e.NewValue != null)
            {
                SetViewModelBinding();
            }
        }

        private static void OnAnnotationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureShapeBase shapeBase = d as MeasureShapeBase;
            if (shapeBase != null) {
                shapeBase.UpdateAnnotation();
                shapeBase.InvalidateVisual();
            }
        }

        /// <summary>
        /// Fires when Points is replaced, as SetViewModelBinding does, and defers to the current
        /// update action.
        /// </summary>
        protected static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            MeasureShapeBase shapeBase = d as MeasureShapeBase;
            if (shapeBase != null) {
                shapeBase.Update();
            }
        }

        private static void OnCalliperChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureShapeBase shapeBase = d as MeasureShapeBase;
            if (shapeBase != null)
            {
                shapeBase.UpdateCalliper();
                shapeBase.InvalidateVisual();
            }
        }
        private static void OnStrokeDashListPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MeasureShapeBase dT) {
                dT.StrokeDashArray =
                    new DoubleCollection((List<double>)e.NewValue ?? new List<double>());
            }
        }

        private static void OnStrokeforStringPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is MeasureShapeBase dT) {
                // A string that BrushConverter cannot parse makes ConvertFromString throw.
                dT.Stroke = (Brush)new BrushConverter().ConvertFromString(e.NewValue.ToString());
            }
        }

        private static void OnIsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureShapeBase measureShapeBase = d as MeasureShapeBase;
            // Redraws only when the shape becomes active.
            if (measureShapeBase != null && measureShapeBase.IsActive)
            {
                measureShapeBase.InvalidateVisual();
            }
        }

        private static void OnDicomPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        private static void OnAnnotationFontSizeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MeasureShapeBase shapeBase = d as MeasureShapeBase;
            if (shapeBase != null) {
                shapeBase.UpdateAnnotation();
                shapeBase.InvalidateVisual();
            }
        }

        /// <summary>
        /// While the eraser is the current auxiliary measure item, hits come from IsContain: the
        /// shape is found near its stroke, or inside it for trace areas, and a miss returns null.
        /// Otherwise the usual Shape hit test applies.
        /// </summary>
        protected override HitTestResult HitTestCore(PointHitTestParameters hitTestParameters)
        {
            if (AppManager.Instance.GetManager<IDicomMeasureManager>().CurrentAuxiliaryItem is DicomMeasureEraserFeature)
            {
                if (IsContain(hitTestParameters.HitPoint))
                {
                    return new PointHitTestResult(this, hitTestParameters.HitPoint);
                }
                return null;
            }

            return base.HitTestCore(hitTestParameters);
        }

        /// <summary>
        /// Counts a hit if the point lies within a band StrokeThickness + 6 wide centred on the
        /// geometry's outline. With thickness 1 the band is 7 wide, 3.5 on each side of the line.
        /// </summary>
        public virtual bool IsContain(Point point)
        {
            if (DefiningGeometry != null)
            {
                _pen.Thickness = StrokeThickness + 6.0d;
                _pen.Brush = Stroke;
                return DefiningGeometry.StrokeContains(_pen, point);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the location and text computed by the overridable method so OnRenderAnnotation
        /// can draw them.
        /// </summary>
        protected void UpdateAnnotation()
        {
            OnUpdateAnnotationAndLocation(out _annotationPoint, out _formattedAnnotation);
        }

        /// <summary>
        /// Places the text relative to the first point, first shifted up and left by CalliperSize.
        /// The switch always takes BottomRight, moving left by the full text width and up by
        /// extend. Example: first point (100,80), CalliperSize 10, width 30 and extend 5 give
        /// (90,70) and then (60,65). Negative results are clamped to 0 so the text still draws.
        /// With no points, the (-1,-1) sentinel and null text suppress drawing.
        /// </summary>
        protected virtual void OnUpdateAnnotationAndLocation(out Point location, out FormattedText formattedText)
        {
            if (Points != null && Points.Count > 0)
            {
                formattedText = GetFormattedText();
                var width = formattedText.Width;
                var height = formattedText.Height;
                // Half of the sum of the space below the baseline and the ink height.
                var extend = (formattedText.Height - formattedText.Baseline + formattedText.Extent) / 2.0d;

                var offsetX = 0d;
                var offsetY = 0d;

                location = Points[0];
                location.Offset(-CalliperSize, -CalliperSize);
                switch (Managers.DicomMeasure.Common.AnnotationLocationEnum.BottomRight)
                {
                    case Managers.DicomMeasure.Common.AnnotationLocationEnum.BottomLeft:
                        offsetY = -extend;
                        break;
                    case Managers.DicomMeasure.Common.AnnotationLocationEnum.BottomCenter:
                        offsetX = -width / 2.0;
                        offsetY = -height;
                        break;
                    case Managers.DicomMeasure.Common.AnnotationLocationEnum.BottomRight:
                        offsetX = -width;
                        offsetY = -extend;
                        break;
                }

                location.Offset(offsetX, offsetY);

                if (location.X < 0)
                {
                    location.X = 0;
                }

                if (location.Y < 0)
                {
                    location.Y = 0;
                }
            }
            else
            {
                location = new Point(-1, -1);
                formattedText = null;
            }
        }

        /// <summary>
        /// Invokes whatever action OnDataContextChanged last stored. Before any DataContext change
        /// it is null and nothing happens.
        /// </summary>
        private void Update()
        {
            _updateAction?.Invoke();
        }

        protected void UpdateCalliper()
        {
            _calliperGeometryList = OnUpdateCalliperGeometry();
        }

        private void DoNoting()
        {
        }

        /// <summary>
        /// The default builds one calliper of CalliperSize at each point, in point order. No points
        /// gives an empty list.
        /// </summary>
        protected virtual List<Geometry> OnUpdateCalliperGeometry()
        {
            List<Geometry> list = new List<Geometry>();
            if (Points != null && Points.Count > 0)
            {
                foreach (Point p in Points)
                {
                    list.Add(Calliper.GetCalliper(p, CalliperSize));
                }
            }
            return list;
        }

        /// <summary>
        /// Rebuilds geometry first, then the annotation and callipers from Points, and only then
        /// invalidates, so OnRender sees all three up to date.
        /// </summary>
        protected virtual void OnUpdated()
        {
            OnUpdateGeometry();
            UpdateAnnotation();
            UpdateCalliper();
            this.InvalidateVisual();
        }

        /// <summary>
        /// Culture, typeface and brush are fixed, so text from here is yellow Calibri regardless of
        /// Stroke. A null Annotation renders as empty text.
        /// </summary>
        protected FormattedText GetFormattedText()
        {
            return new FormattedText(Annotation ?? string.Empty, System.Globalization.CultureInfo.GetCultureInfo("en-us"),
                FlowDirection.LeftToRight, new Typeface("Calibri"), AnnotationFontSize, Brushes.Yellow);
        }

        /// <summary>
        /// A hook for subclasses to rebuild their DefiningGeometry from Points. The base class has
        /// no geometry to build.
        /// </summary>
        protected virtual void OnUpdateGeometry()
        {

        }

        private void OnRenderAnnotation(DrawingContext drawingContext)
        {
            // Both coordinates must be non-negative. The clamp in OnUpdateAnnotationAndLocation
            // keeps real positions at 0 or above, so only the sentinel is filtered out.
            if (_formattedAnnotation != null && _annotationPoint.X >= 0 && _annotationPoint.Y >= 0)
            {
                drawingContext.DrawText(_formattedAnnotation, _annotationPoint);
            }
        }

        /// <summary>
        /// Null entries from a subclass list are skipped. Every calliper uses CalliperPen with a
        /// transparent fill, whatever IsActive is.
        /// </summary>
        private void OnRenderCallipers(DrawingContext drawingContext)
        {
            int count = _calliperGeometryList.Count;

            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    if (_calliperGeometryList[i] != null)
                    {
                        drawingContext.DrawGeometry(Brushes.Transparent, CalliperPen, _calliperGeometryList[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the bindings on every property a view model may drive, then detaches the points
        /// handler from the current DataContext.
        /// </summary>
        protected virtual void ClearViewModelBinding()
        {
            BindingOperations.ClearBinding(this, PointsProperty);
            BindingOperations.ClearBinding(this, IsActiveProperty);
            BindingOperations.ClearBinding(this, AnnotationProperty);
            BindingOperations.ClearBinding(this, CalliperProperty);
            BindingOperations.ClearBinding(this, CalliperSizeProperty);
            BindingOperations.ClearBinding(this, StrokeThicknessProperty);
            BindingOperations.ClearBinding(this, NormalStrokeProperty);
            BindingOperations.ClearBinding(this, StrokeProperty);
            BindingOperations.ClearBinding(this, StrokeDashArrayProperty);
            BindingOperations.ClearBinding(this, StrokeforStringProperty);
            BindingOperations.ClearBinding(this, StrokeDashListProperty);
            BindingOperations.ClearBinding(this, IdProperty);

            if (DataContext is DicomShapeViewModel dshape)
            {
                dshape.Points.CollectionChanged -= Points_CollectionChanged;
            }
        }

        /// <summary>
        /// Points is copied once from the view model and afterwards kept in sync only through
        /// Points_CollectionChanged. All other values flow one way from the view model.
        /// </summary>
        protected virtual void SetViewModelBinding()
        {
            if (DataContext == null)
            {
                return;
            }

            // A DataContext of any other type gets no bindings and no points.
            if (DataContext is DicomShapeViewModel dshape)
            {
                // A new collection is built from the view model's points. Assigning it runs
                // OnPointsChanged.
                Points = new PointCollection(dshape.Points.Select(v => new Point(v.X, v.Y)).ToList());

                dshape.Points.CollectionChanged += Points_CollectionChanged;

                var isActiveBinding = new Binding(nameof(IsActive))
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(IsActiveProperty, isActiveBinding);

                var annotationBinding = new Binding(nameof(Annotation))
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(AnnotationProperty, annotationBinding);

                var AnnotationFontSizeBinding = new Binding(nameof(AnnotationFontSize))
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(MeasureShapeBase.AnnotationFontSizeProperty, AnnotationFontSizeBinding);

                var strokeThicknessBinding = new Binding(nameof(StrokeThickness))
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(StrokeThicknessProperty, strokeThicknessBinding);

                // The view model's BorderStroke feeds StrokeforString, which converts it into
                // Stroke.
                var strokeBinding = new Binding("BorderStroke")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(MeasureShapeBase.StrokeforStringProperty, strokeBinding);

                // The view model's StrokeDashArray feeds StrokeDashList, whose callback turns it
                // into the Shape's dash array.
                var strokeDashListBinding = new Binding("StrokeDashArray")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(MeasureShapeBase.StrokeDashListProperty, strokeDashListBinding);

                var idBinding = new Binding(nameof(Id))
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(IdProperty, idBinding);
            }
        }

        /// <summary>
        /// Mirrors view model point edits into Points. A removal deletes the first point with equal
        /// coordinates rather than working by index. Additions are appended in order. A replacement
        /// writes each new item at NewStartingIndex. Reset and Move actions change nothing here.
        /// </summary>
        private void Points_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null && (e.Action == NotifyCollectionChangedAction.Remove))
            {
                foreach (var item in e.OldItems)
                {
                    var oldItem = (MeasureDicomPoint)item;
                    var p = Points.FirstOrDefault(v => v.X == oldItem.X && v.Y == oldItem.Y);
                    Points.Remove(p);
                }
            }

            if (e.NewItems != null)
            {
                if (e.Action == NotifyCollectionChangedAction.Add)
                {
                    foreach (var item in e.NewItems)
                    {
                        var newItem = (MeasureDicomPoint)item;
                        Points.Add(new Point(newItem.X, newItem.Y));
                    }
                }

                if (e.Action == NotifyCollectionChangedAction.Replace)
                {
                    foreach (var item in e.NewItems)
                    {
                        var newItem = (MeasureDicomPoint)item;
                        Points[e.NewStartingIndex] = new Point(newItem.X, newItem.Y);
                    }
                }
            }
        }

        /// <summary>
        /// The base Shape draws DefiningGeometry first, so the annotation and callipers paint on
        /// top of the line.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            OnRenderAnnotation(drawingContext);
            OnRenderCallipers(drawingContext);
        }
    }
}
