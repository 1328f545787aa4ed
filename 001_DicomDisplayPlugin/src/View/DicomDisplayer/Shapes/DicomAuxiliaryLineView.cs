/*
 * Draws a cursor overlay at the mouse position on a DICOM image. It is either a small or micro
 * crosshair built from reusable line geometries, or a big dashed cross spanning the visible image
 * region. Setting MouseLocation moves the whole element on its Canvas, so every stroke is built in
 * coordinates relative to that point. A change to any render-affecting property makes OnRender
 * rebuild the geometry through GenerateGeometry before drawing. The small and micro cursors are
 * stroked by the base Shape from _pathGeometry, while the big cross is drawn directly in OnRender
 * with a dashed pen, using sizes and offsets from the ThirdDicomImageControl found up the visual
 * tree.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using DicomDisplayPlugin.Managers.DicomMeasure.Common;
using DicomDisplayPlugin.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace DicomDisplayPlugin.View.DicomDisplayer.Shapes
{
    public class DicomAuxiliaryLineView : Shape
    {
        #region Private property

        /// <summary>
        /// Reusable line geometries, one per stroke a cursor style may need; each build moves their
        /// end points and adds them to _pathGeometry again rather than allocating new lines.
        /// </summary>
        readonly LineGeometry _horizontal = new LineGeometry();
        /// <summary>
        /// The path the base Shape strokes; it is cleared and refilled on every render, so it holds
        /// only the strokes of the current cursor style.
        /// </summary>
        readonly PathGeometry _pathGeometry = new PathGeometry();
        readonly LineGeometry _vertical = new LineGeometry();
        readonly LineGeometry _leftBias = new LineGeometry();
        readonly LineGeometry _rightBias = new LineGeometry();
        readonly LineGeometry _leftSide = new LineGeometry();
        readonly LineGeometry _topSide = new LineGeometry();
        readonly LineGeometry _rightSide = new LineGeometry();
        readonly LineGeometry _bottomSide = new LineGeometry();

        #endregion

        #region Public property

        /// <summary>
        /// Chooses between the small/micro crosshair cursors and the big cross; AffectsRender makes
        /// a change trigger a new OnRender and so a geometry rebuild.
        /// </summary>
        public static readonly DependencyProperty DicomAuxiliaryTypeProperty
            = DependencyProperty.Register("DicomAuxiliaryType", typeof(DicomAuxiliaryType), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(DicomAuxiliaryType.SmallCross, FrameworkPropertyMetadataOptions.AffectsRender));

        public MeasureDicomPoint MouseLocation
        {
            get => (MeasureDicomPoint)GetValue(MouseLocationProperty);
            set => SetValue(MouseLocationProperty, value);
        }

        /// <summary>
        /// No AffectsRender here: a new location only moves the element through
        /// OnMeasureDicomPointChanged, because the cursor strokes are laid out relative to the
        /// element's own origin.
        /// </summary>
        public static readonly DependencyProperty MouseLocationProperty
            = DependencyProperty.Register("MouseLocation", typeof(MeasureDicomPoint), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(new MeasureDicomPoint(0, 0), OnMeasureDicomPointChanged));

        protected override Geometry DefiningGeometry => _pathGeometry;

        public static readonly DependencyProperty VerticalMoveableProperty
            = DependencyProperty.Register("VerticalMoveable", typeof(bool), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Half-length in pixels of the small cursor strokes, halved again for MicroCross: the
        /// default 8 gives arms reaching 8 px, or 4 px in the micro style.
        /// </summary>
        public static readonly DependencyProperty CursorSizeProperty
            = DependencyProperty.Register("CursorSize", typeof(int), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(8, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty CursorTypeProperty
           = DependencyProperty.Register("CursorType", typeof(DicomCursorTypeEnum), typeof(DicomAuxiliaryLineView),
               new FrameworkPropertyMetadata(DicomCursorTypeEnum.CursorType1Icon, FrameworkPropertyMetadataOptions.AffectsRender));

        /// <summary>
        /// Holds fractions of the image control's size, and the default 0,0,1,1 covers the whole
        /// control; the big cross multiplies these by ActualWidth/ActualHeight to find how far its
        /// lines reach.
        /// </summary>
        public static readonly DependencyProperty CurrentVisualAreaRegionProperty
            = DependencyProperty.Register("CurrentVisualAreaRegion", typeof(MeasureDicomRect), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(new MeasureDicomRect(0, 0, 1, 1), FrameworkPropertyMetadataOptions.AffectsRender));

        public MeasureDicomRect CurrentVisualAreaRegion
        {
            get => (MeasureDicomRect)GetValue(CurrentVisualAreaRegionProperty);
            set => SetValue(CurrentVisualAreaRegionProperty, value);
        }

        public DicomCursorTypeEnum CursorType
        {
            get => (DicomCursorTypeEnum)GetValue(CursorTypeProperty);
            set => SetValue(CursorTypeProperty, value);
        }

        public DicomAuxiliaryType DicomAuxiliaryType
        {
            get => (DicomAuxiliaryType)GetValue(DicomAuxiliaryTypeProperty);
            set => SetValue(DicomAuxiliaryTypeProperty, value);
        }

        /// <summary>
        /// Dash pattern for the big cross pen, read only in OnRender; null by default.
        /// </summary>
        public static readonly DependencyProperty BigCrossDashArrayProperty
            = DependencyProperty.Register("BigCrossDashArray", typeof(DoubleCollection), typeof(DicomAuxiliaryLineView),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender));

        public static readonly DependencyProperty HorizontalMoveableProperty
           = DependencyProperty.Register("HorizontalMoveable", typeof(bool), typeof(DicomAuxiliaryLineView),
               new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsRender));

        public DoubleCollection BigCrossDashArray
        {
            get => (DoubleCollection)GetValue(BigCrossDashArrayProperty);
            set => SetValue(BigCrossDashArrayProperty, value);
        }

        public int CursorSize
        {
            get => (int)GetValue(CursorSizeProperty);
            set => SetValue(CursorSizeProperty, value);
        }

        public bool HorizontalMoveable
        {
            get => (bool)GetValue(HorizontalMoveableProperty);
            set => SetValue(HorizontalMoveableProperty, value);
        }

        public bool VerticalMoveable
        {
            get => (bool)GetValue(VerticalMoveableProperty);
            set => SetValue(VerticalMoveableProperty, value);
        }

        /// <summary>
        /// The point, in the element's own coordinates, around which every cursor stroke is drawn;
        /// it falls back to MouseLocation when no ThirdDicomImageControl ancestor is found.
        /// </summary>
        public MeasureDicomPoint MouseLocationOnScanImage
        {
            get
            {
                ThirdDicomImageControl imageControl = GetParentObject<ThirdDicomImageControl>(this);
                if (imageControl != null)
                {
                    double posX = 0 * imageControl.ActualWidth;
                    var vm = imageControl.DataContext as ThirdDicomImageDisplayerViewModel;
                    if (vm != null)
                    {
                        // The horizontal position is tested against four bounds built from
                        // CoerciveOffset. Between the offset and centre minus offset it is pushed
                        // right by the offset; between centre plus offset and width minus offset
                        // it is pushed left; inside the band around the centre it snaps to the
                        // centre. Example, width 800 and offset 50: bounds 50, 350, 450, 750, so
                        // 100 becomes 150, 700 becomes 650 and 400 becomes 400. Values exactly on
                        // a bound stay unchanged because every test is strict.
                        var left = vm.CoerciveOffset;
                        var left1 = imageControl.ActualWidth / 2 - vm.CoerciveOffset;
                        var right = imageControl.ActualWidth / 2 + vm.CoerciveOffset;
                        var right1 = imageControl.ActualWidth - vm.CoerciveOffset;
                        if (posX > left && posX < left1)
                        {
                            posX = posX + vm.CoerciveOffset;
                        }
                        else if (posX > right && posX < right1)
                        {
                            posX = posX - vm.CoerciveOffset;
                        }
                        else if (posX > left1 && posX < right)
                        {
                            posX = imageControl.ActualWidth / 2;
                        }
                    }

                    return new MeasureDicomPoint(posX, 0 * imageControl.ActualHeight);
                }

                return MouseLocation;
            }
        }

        /// <summary>
        /// The line ratio in non-cross line.
        /// </summary>
        private const double LineRatio = 0.8;

        #endregion 

        #region Pulic Method

        /// <summary>
        /// Initializes a new instance of the <see cref="DicomAuxiliaryLineView"/> class.
        /// </summary>
        public DicomAuxiliaryLineView()
        {
            // The field initialiser already built a PathGeometry; this replaces it, which a
            // readonly field allows inside a constructor, and seeds it with the two cross lines
            // until the first render clears it.
            _pathGeometry = new PathGeometry();
            _pathGeometry.AddGeometry(_vertical);
            _pathGeometry.AddGeometry(_horizontal);
        }

        #endregion 

        #region Protected Method

        /// <summary>
        /// Build the geometry object that represents the Shape.
        /// </summary>
        protected void GenerateGeometry()
        {
            // Clearing first keeps strokes from an earlier style or render from piling up, since
            // each helper adds its line again.
            _pathGeometry.Clear();

            switch (DicomAuxiliaryType)
            {
                case DicomAuxiliaryType.SmallCross:
                case DicomAuxiliaryType.MicroCross:
                    SetCursorType();
                    break;
                case DicomAuxiliaryType.BigCross:
                    // The parent control's size is needed to turn the fractional visible region
                    // into pixels.
                    var imageControl = GetParentObject<ThirdDicomImageControl>(this);
                    // A disabled axis keeps its previous end points; OnRender also skips drawing
                    // it.
                    if (HorizontalMoveable)
                    {
                        // Subtracting MouseLocation turns control coordinates into the element's
                        // local space, because the element itself sits at MouseLocation on the
                        // Canvas. Example: region left 0.25 and right 0.75, width 800, mouse X 300
                        // give a horizontal line from x = -100 to x = 300 relative to the element.
                        _horizontal.StartPoint = new Point(CurrentVisualAreaRegion.Left * imageControl.ActualWidth - MouseLocation.X,
                        MouseLocationOnScanImage.Y);
                        _horizontal.EndPoint = new Point(CurrentVisualAreaRegion.Right * imageControl.ActualWidth - MouseLocation.X,
                             MouseLocationOnScanImage.Y);
                    }

                    if (VerticalMoveable)
                    {
                        _vertical.StartPoint = new Point(MouseLocationOnScanImage.X,
                          CurrentVisualAreaRegion.Top * imageControl.ActualHeight - MouseLocation.Y);
                        _vertical.EndPoint = new Point(MouseLocationOnScanImage.X,
                            CurrentVisualAreaRegion.Bottom * imageControl.ActualHeight - MouseLocation.Y);
                    }
                    // Nothing is added to _pathGeometry in this case, so the base Shape strokes an
                    // empty path and the big cross comes only from the dashed drawing in OnRender.
                    break;
            }
        }

        /// <summary>
        /// Builds the small or micro cursor; each helper both places its line and appends it to
        /// _pathGeometry, so the switch alone decides which strokes appear.
        /// </summary>
        private void SetCursorType()
        {
            if (DicomAuxiliaryType != DicomAuxiliaryType.SmallCross && DicomAuxiliaryType != DicomAuxiliaryType.MicroCross)
            {
                return;
            }
            // These styles always use solid strokes of thickness 2, whatever was set on the
            // element.
            StrokeDashArray = null;
            // Example: CursorSize 8 gives offset 8 for SmallCross and 4 for MicroCross; the
            // division is done as a double, so an odd size keeps its half pixel (7 gives 3.5).
            double offset = (DicomAuxiliaryType == DicomAuxiliaryType.MicroCross ? CursorSize / 2d : CursorSize);
            StrokeThickness = 2;
            switch (CursorType)
            {
                case DicomCursorTypeEnum.CursorType1Icon:
                    VerticalLine(offset);
                    HorizontalLine(offset);
                    break;
                case DicomCursorTypeEnum.CursorType2Icon:
                    LeftBias(offset);
                    RightBias(offset);
                    break;
                case DicomCursorTypeEnum.CursorType3Icon:
                    HorizontalLine(offset);
                    LeftBias(offset);
                    RightBias(offset);
                    break;
                case DicomCursorTypeEnum.CursorType4Icon:
                    VerticalLine(offset);
                    LeftBias(offset);
                    RightBias(offset);
                    break;
                case DicomCursorTypeEnum.CursorType5Icon:
                    // The framed style first draws four box sides at the full offset, each side
                    // shortened to LineRatio of that offset. It then scales the offset so the
                    // inner cross stops short of the frame. With offset 8 the sides sit 8 px out
                    // and run 6.4 px either way from the centre lines, and the cross arms reach
                    // 6.4 px.
                    LeftSide(offset);
                    TopSide(offset);
                    RightSide(offset);
                    BottomSide(offset);

                    offset *= LineRatio;
                    VerticalLine(offset);
                    HorizontalLine(offset);
                    break;
                // Unlisted cursor types fall back to the plain cross.
                default:
                    VerticalLine(offset);
                    HorizontalLine(offset);
                    break;
            }
        }

        /// <summary>
        /// Vertical stroke of length 2·offset, centred on the cursor point.
        /// </summary>
        private void VerticalLine(double offset)
        {
            _vertical.StartPoint = new Point(MouseLocationOnScanImage.X, MouseLocationOnScanImage.Y - offset);
            _vertical.EndPoint = new Point(MouseLocationOnScanImage.X, MouseLocationOnScanImage.Y + offset);

            _pathGeometry.AddGeometry(_vertical);
        }

        private void HorizontalLine(double offset)
        {
            StrokeDashArray = null;
            _horizontal.StartPoint = new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y);
            _horizontal.EndPoint = new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y);


            _pathGeometry.AddGeometry(_horizontal);
        }

        /// <summary>
        /// Diagonal from upper left to lower right in screen coordinates, where y grows downward.
        /// </summary>
        private void LeftBias(double offset)
        {
            StrokeDashArray = null;
            _leftBias.StartPoint = new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y - offset);
            _leftBias.EndPoint = new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y + offset);

            _pathGeometry.AddGeometry(_leftBias);
        }

        /// <summary>
        /// The other diagonal, from lower left to upper right, crossing LeftBias to form an X.
        /// </summary>
        private void RightBias(double offset)
        {
            StrokeDashArray = null;
            _rightBias.StartPoint = new Point(MouseLocationOnScanImage.X - offset, MouseLocationOnScanImage.Y + offset);
            _rightBias.EndPoint = new Point(MouseLocationOnScanImage.X + offset, MouseLocationOnScanImage.Y - offset);

            _pathGeometry.AddGeometry(_rightBias);
        }

        /// <summary>
        /// Each side runs offset·LineRatio either side of the centre line while lying a full offset
        /// out, so the four sides leave open corners: with offset 8 a side ends 6.4 px from centre
        /// while the top side sits 8 px up.
        /// </summary>
        private void LeftSide(double offset)
        {
            StrokeDashArray = null;
            _leftSide.StartPoint = new Point(MouseLocationOnScanImage.X - offset,
                MouseLocationOnScanImage.Y - offset * LineRatio);
            _leftSide.EndPoint = new Point(MouseLocationOnScanImage.X - offset,
                MouseLocationOnScanImage.Y + offset * LineRatio);

            _pathGeometry.AddGeometry(_leftSide);
        }

        private void TopSide(double offset)
        {
            StrokeDashArray = null;
            _topSide.StartPoint = new Point(MouseLocationOnScanImage.X - offset * LineRatio,
                MouseLocationOnScanImage.Y - offset);
            _topSide.EndPoint = new Point(MouseLocationOnScanImage.X + offset * LineRatio,
                MouseLocationOnScanImage.Y - offset);

            _pathGeometry.AddGeometry(_topSide);
        }

        private void RightSide(double offset)
        {
            StrokeDashArray = null;
            _rightSide.StartPoint = new Point(MouseLocationOnScanImage.X + offset,
                MouseLocationOnScanImage.Y - offset * LineRatio);
            _rightSide.EndPoint = new Point(MouseLocationOnScanImage.X + offset,
                MouseLocationOnScanImage.Y + offset * LineRatio);

            _pathGeometry.AddGeometry(_rightSide);
        }

        /// <summary>
        /// Adds a filled, rotated arrow outline to the path in place of line strokes.
        /// </summary>
        private void ArrowCursor()
        {
            GeometryGroup geometryGroup = CreatArrowGeometry();
            _pathGeometry.AddGeometry(geometryGroup);
        }

        private void BottomSide(double offset)
        {
            StrokeDashArray = null;
            _bottomSide.StartPoint = new Point(MouseLocationOnScanImage.X - offset * LineRatio,
                MouseLocationOnScanImage.Y + offset);
            _bottomSide.EndPoint = new Point(MouseLocationOnScanImage.X + offset * LineRatio,
                MouseLocationOnScanImage.Y + offset);

            _pathGeometry.AddGeometry(_bottomSide);
        }

        /// <summary>
        /// The arrow is turned 150 degrees about the cursor point and frozen, so it can no longer
        /// be changed once it is in the group.
        /// </summary>
        private GeometryGroup CreatArrowGeometry()
        {
            GeometryGroup geometryGroup = new GeometryGroup();
            RotateTransform rotateTransform = new RotateTransform
            {
                Angle = 150,
                CenterX = MouseLocationOnScanImage.X,
                CenterY = MouseLocationOnScanImage.Y
            };

            StreamGeometry arrowStreamGeometry = new StreamGeometry
            {
                Transform = rotateTransform
            };

            using (StreamGeometryContext context = arrowStreamGeometry.Open())
            {
                DrawArrow(context);
            }
            arrowStreamGeometry.Freeze();
            geometryGroup.Children.Add(arrowStreamGeometry);
            return geometryGroup;
        }

        /// <summary>
        /// Traces a closed, filled seven-point arrow. Its shaft is 5 px wide and starts 20 px above
        /// the cursor point, widening at 10 px into a 15 px head whose tip lands exactly on the
        /// cursor point before rotation.
        /// </summary>
        private void DrawArrow(StreamGeometryContext context)
        {
            double y1 = MouseLocationOnScanImage.X - 2.5;
            double y0 = MouseLocationOnScanImage.Y - 20;
            Point p0 = new Point(y1, y0);
            Point p1 = new Point(y1, y0 + 10);
            Point p2 = new Point(y1 - 5, y0 + 10);
            Point p3 = new Point(y1 + 2.5, y0 + 20);
            Point p4 = new Point(y1 + 5 + 5, y0 + 10);
            Point p5 = new Point(y1 + 5, y0 + 10);
            Point p6 = new Point(y1 + 5, y0);

            context.BeginFigure(p0, true, true);
            context.LineTo(p1, true, true);
            context.LineTo(p2, true, true);
            context.LineTo(p3, true, true);
            context.LineTo(p4, true, true);
            context.LineTo(p5, true, true);
            context.LineTo(p6, true, true);
        }

        /// <summary>
        /// Rebuilds the geometry and draws the dashed big cross lines when needed.
        /// </summary>
        protected override void OnRender(DrawingContext drawingContext)
        {
            // The geometry is rebuilt on every render because every style reads the current mouse
            // point and control sizes.
            GenerateGeometry();

            if (DicomAuxiliaryType == DicomAuxiliaryType.BigCross)
            {
                // The stroke brush comes from the application resources when present; otherwise a
                // fixed colour literal is used.
                var brush = Application.Current.TryFindResource("Measure.Adorner.Stroke") as SolidColorBrush;
                DashStyle lineStyle = new DashStyle
                {
                    Dashes = BigCrossDashArray,
                    Offset = 0
                };
                var pen = new Pen
                {
                    StartLineCap = PenLineCap.Round,
                    EndLineCap = PenLineCap.Round,
                    Brush = brush ?? new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFFFFF00")),
                    Thickness = 2,
                    DashCap = PenLineCap.Round,
                    DashStyle = lineStyle,
                };

                // One pen serves both axes, and each axis is drawn only when it is enabled.
                if (HorizontalMoveable)
                {
                    drawingContext.DrawGeometry(pen.Brush, pen, _horizontal);
                }
                if (VerticalMoveable)
                {
                    drawingContext.DrawGeometry(pen.Brush, pen, _vertical);
                }
            }

            // The base Shape then strokes DefiningGeometry with the element's own Stroke; for the
            // big cross that path is empty.
            base.OnRender(drawingContext);
        }

        /// <summary>
        /// Places the element's top-left corner at the new point on its parent Canvas; all cursor
        /// geometry is relative to this origin.
        /// </summary>
        private static void OnMeasureDicomPointChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as DicomAuxiliaryLineView;
            if (view != null)
            {
                var measureDicomPoint = (MeasureDicomPoint)e.NewValue;
                double x = measureDicomPoint.X;
                double y = measureDicomPoint.Y;

                Canvas.SetLeft(view, x);
                Canvas.SetTop(view, y);
            }
        }

        /// <summary>
        /// Walks up the visual tree from obj and returns the nearest ancestor of type T, or null
        /// once the root is passed without a match; obj itself is never tested.
        /// </summary>
        public static T GetParentObject<T>(DependencyObject obj) where T : FrameworkElement
        {
            DependencyObject parent = VisualTreeHelper.GetParent(obj);

            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }

                parent = VisualTreeHelper.GetParent(parent);
            }

            return null;
        }

        #endregion 
    }
}
