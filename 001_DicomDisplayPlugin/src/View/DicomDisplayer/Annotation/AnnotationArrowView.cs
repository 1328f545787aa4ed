/*
 * Draws an arrow annotation as a WPF shape whose tail, tip and head size come from four dependency
 * properties. Each of these properties triggers a new measure and render when it changes. When the
 * DataContext is an arrow item view model, SetViewModelBinding binds the four properties one-way
 * to the view model; ClearViewModelBinding removes those bindings. Each read of DefiningGeometry
 * builds a new frozen StreamGeometry. InternalDrawArrowGeometry traces that geometry as one open
 * path: from the tail to a point just short of the tip, then out to each barb of the head.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.ViewModels.DicomMeasure.Annotations;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Annotation
{
    /// <summary>
    /// AnnotationArrowView
    /// 箭头
    /// </summary>
    public sealed class AnnotationArrowView : AnnotationShape
    {
        #region Properties


        /// <summary>
        /// 箭尾的坐标
        /// </summary>
        public MeasureDicomPoint StartPoint
        {
            get { return (MeasureDicomPoint)GetValue(StartPointProperty); }
            set { SetValue(StartPointProperty, value); }
        }

        /// <summary>
        /// 箭头的坐标
        /// </summary>
        public MeasureDicomPoint EndPoint
        {
            get { return (MeasureDicomPoint)GetValue(EndPointProperty); }
            set { SetValue(EndPointProperty, value); }
        }

        /// <summary>
        /// 箭头的宽度
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ArrowHeadWidth
        {
            get { return (double)GetValue(ArrowHeadWidthProperty); }
            set { SetValue(ArrowHeadWidthProperty, value); }
        }

        /// <summary>
        /// 箭头的高度
        /// </summary>
        [System.ComponentModel.TypeConverter(typeof(LengthConverter))]
        public double ArrowHeadHeight
        {
            get { return (double)GetValue(ArrowHeadHeightProperty); }
            set { SetValue(ArrowHeadHeightProperty, value); }
        }
        #endregion

        #region Dependency properties

        /// <summary>
        /// ArrowHeadWidthProperty
        /// </summary>
        public static readonly DependencyProperty ArrowHeadWidthProperty = DependencyProperty.Register(
            "ArrowHeadWidth",
            typeof(double),
            typeof(AnnotationArrowView),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure
                | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// ArrowHeadHeightProperty
        /// </summary>
        public static readonly DependencyProperty ArrowHeadHeightProperty = DependencyProperty.Register(
            "ArrowHeadHeight",
            typeof(double),
            typeof(AnnotationArrowView),
            new FrameworkPropertyMetadata(0.0,
                FrameworkPropertyMetadataOptions.AffectsMeasure
                | FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// 箭头起始点
        /// </summary>
        public static readonly DependencyProperty StartPointProperty = DependencyProperty.Register(
            "StartPoint",
            typeof(MeasureDicomPoint),
            typeof(AnnotationArrowView),
            new FrameworkPropertyMetadata(new MeasureDicomPoint(0, 0),
                FrameworkPropertyMetadataOptions.AffectsMeasure
                | FrameworkPropertyMetadataOptions.AffectsRender));


        /// <summary>
        /// 箭头终点
        /// </summary>
        public static readonly DependencyProperty EndPointProperty = DependencyProperty.Register(
            "EndPoint",
            typeof(MeasureDicomPoint),
            typeof(AnnotationArrowView),
            new FrameworkPropertyMetadata(new MeasureDicomPoint(0, 0),
               FrameworkPropertyMetadataOptions.AffectsMeasure
               | FrameworkPropertyMetadataOptions.AffectsRender));

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public AnnotationArrowView()
            : base()
        {
        }
        #endregion

        #region AnnotationShape Overrides


        /// <summary>
        /// ClearViewModelBinding
        /// </summary>
        protected override void ClearViewModelBinding()
        {
            // The base bindings are cleared first, then the four arrow bindings that
            // SetViewModelBinding adds.
            base.ClearViewModelBinding();

            BindingOperations.ClearBinding(this, StartPointProperty);

            BindingOperations.ClearBinding(this, EndPointProperty);

            BindingOperations.ClearBinding(this, ArrowHeadWidthProperty);

            BindingOperations.ClearBinding(this, ArrowHeadHeightProperty);
        }

        /// <summary>
        /// SetViewModelBinding
        /// </summary>
        protected override void SetViewModelBinding()
        {
            // With no DataContext the method returns before the base call, so neither the base
            // bindings nor the arrow bindings are set.
            if (DataContext == null)
            {
                return;
            }
            base.SetViewModelBinding();
            // Any other view model type gets only the base bindings, and the arrow keeps its
            // default points of (0,0) and head size of 0.
            if (DataContext is AnnotationArrowItemViewModel)
            {
                // Each binding names the DataContext as its source explicitly and runs one-way, so
                // the view never writes back to the view model.
                Binding b2 = new Binding("StartPoint")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(StartPointProperty, b2);

                Binding b3 = new Binding("EndPoint")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(EndPointProperty, b3);

                Binding b4 = new Binding("ArrowHeadWidth")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(ArrowHeadWidthProperty, b4);

                Binding b5 = new Binding("ArrowHeadHeight")
                {
                    Mode = BindingMode.OneWay,
                    Source = DataContext
                };
                SetBinding(ArrowHeadHeightProperty, b5);
            }
        }

        /// <summary>
        /// DefiningGeometry
        /// </summary>
        protected override Geometry DefiningGeometry
        {
            get
            {
                // A new geometry is built on every read, so it always reflects the current points
                // and head size.
                StreamGeometry geometry = new StreamGeometry();
                geometry.FillRule = FillRule.EvenOdd;
                using (StreamGeometryContext context = geometry.Open())
                {
                    InternalDrawArrowGeometry(context);
                }

                // Freeze the geometry (make it unmodifiable) for additional performance benefits. 
                geometry.Freeze();
                // The returned geometry is frozen and can't be changed; any change has to come
                // from a new read of this property.
                return geometry;
            }
        }

        /// <summary>
        /// InternalDrawArrowGeometry
        /// </summary>
        /// <param name="context"></param>
        private void InternalDrawArrowGeometry(StreamGeometryContext context)
        {
            // If either point is null, nothing is written to the context and the arrow is an empty
            // figure.
            if (StartPoint == null || EndPoint == null)
            {
                return;
            }

            double x1 = StartPoint.X;
            double y1 = StartPoint.Y;
            // The tip is pulled 2 units back on each axis. When the two coordinates are equal it
            // moves +2. For example, tail (0,0) and end (10,10) give a tip of (8,8), and tail
            // (0,0) and end (0,10) give (2,8).
            double x2 = (EndPoint.X > StartPoint.X) ? EndPoint.X - 2 : EndPoint.X + 2;
            double y2 = (EndPoint.Y > StartPoint.Y) ? EndPoint.Y - 2 : EndPoint.Y + 2;
            // The angle points from the tip back toward the tail. For tail (0,0) and tip (8,8) it
            // is atan2(-8,-8) = -135°.
            double angle = Math.Atan2((y1 - y2), (x1 - x2));

            double sin = Math.Sin(angle);
            double cos = Math.Cos(angle);

            var pt0 = new Point(x1, y1);
            var pt1 = new Point(x2, y2);
            // Each barb is the offset (ArrowHeadWidth, ±ArrowHeadHeight) rotated by the angle and
            // added to the tip. With tip (8,8), angle -135°, width 10 and height 5, pt2 is about
            // (4.46,-2.61) and pt3 is about (-2.61,4.46).
            var pt2 = new Point(x2 + (ArrowHeadWidth * cos - ArrowHeadHeight * sin), y2 + (ArrowHeadWidth * sin + ArrowHeadHeight * cos));
            var pt3 = new Point(x2 + (ArrowHeadWidth * cos + ArrowHeadHeight * sin), y2 - (ArrowHeadHeight * cos - ArrowHeadWidth * sin));

            // The figure is never closed: the path runs tail, tip, barb, tip, barb, so the head is
            // drawn as two strokes that share the tip.
            context.BeginFigure(pt0, true /* is filled */, false /* is closed */);
            context.LineTo(pt1, true /* is stroked */, true /* is smooth join */); //箭头底端
            context.LineTo(pt2, true /* is stroked */, true /* is smooth join */);//箭头头端
            context.LineTo(pt1, true /* is stroked */, true /* is smooth join */); //箭头底端
            context.LineTo(pt3, true /* is stroked */, true /* is smooth join */);//箭头头端
        }
        #endregion
    }
}
