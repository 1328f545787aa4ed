/*
 * Draws AI detection overlays on a canvas laid over a DICOM image, and tells the view model which
 * detections to describe. The view model raises a rectangle event for each frame. Its handler
 * filters the detections, scales image-pixel coordinates to the canvas, draws bounding boxes and
 * remembers the kept detections. On the last frame, or when the outline event fires with IsHideAI
 * true, contours, 1-based numbers and measurement lines are added and the boxes are collapsed.
 * Mouse moves and visibility changes then pass a numbered dictionary (or null) to
 * UpdateVaidDescription, and _isLastHasAiRect records whether one is currently shown. Every
 * drawing and hit-test step uses the scale factors set in the rectangle handler, so outlines
 * depend on a rectangle event with detections having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;
using DicomDisplayPlugin.ViewModels;
using DicomDisplayPlugin.Common.Models;
using System.Windows.Input;
using Alsaren.IUS.Common.Log;
using System.Windows.Shapes;
using System.Windows.Media;
using Newtonsoft.Json.Linq;

namespace DicomDisplayPlugin.View
{
    /// <summary>
    /// 三代系统的dicom播放控件
    /// </summary>
    public partial class ThirdDicomDisplayPanel : UserControl
    {
        /// <summary>
        /// Detections kept from the most recent frame, in the order they are handled. Each one's
        /// position plus one is the number drawn next to its outline and its key in the dictionary
        /// sent to the view model. It is emptied, not set to null, when frame data is null.
        /// </summary>
        private List<DetectedObjectInfo> _lastAIRectInfos;
        /// <summary>
        /// Detections from the most recent frame that pass GetRectInfo. It is null before the first
        /// frame and after null frame data, and the outline handler then draws nothing.
        /// </summary>
        private List<DetectedObjectInfo> _currentAIRectInfos;

        /// <summary>
        /// True while the view model holds a description dictionary pushed from this control, so
        /// the clearing call UpdateVaidDescription(null) is only needed when something is shown.
        /// </summary>
        private bool _isLastHasAiRect;
        /// <summary>
        /// Canvas units per image pixel horizontally, computed as ActualWidth divided by
        /// ImageWidth. For example, an 800-unit canvas over a 1600-pixel image gives 0.5. It is set
        /// only when a frame has detections and is reused by every later drawing and hit test.
        /// </summary>
        private double _wRate;
        /// <summary>
        /// Vertical counterpart of _wRate: ActualHeight divided by ImageHeight.
        /// </summary>
        private double _hRate;

        /// <summary>
        /// 三代系统的dicom播放控件
        /// </summary>
        public ThirdDicomDisplayPanel()
        {
            InitializeComponent();
            // Created here because the rectangle handler clears this list and the hover handler
            // iterates it, possibly before any frame has arrived.
            _lastAIRectInfos = new List<DetectedObjectInfo>();
            // The two AI event handlers follow whichever view model becomes the data context.
            DataContextChanged += OnDataContextChanged;
        }

        ~ThirdDicomDisplayPanel()
        {
            DataContextChanged -= OnDataContextChanged;
        }
        /// <summary>
        /// 绑定数据改变
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unsubscribing from the previous view model keeps a replaced one from drawing on this
            // canvas.
            if (e.OldValue != null)
            {
                var item = e.OldValue as ThirdDicomImageDisplayerViewModel;
                if (item != null)
                {
                    item.AIRecetangleChanged -= OnAIRecetangleChanged;
                    item.AIOutLineChanged -= OnAIOutLineChanged;
                }
            }

            // A data context of any other type gets no subscriptions, so the canvas stays idle.
            if (e.NewValue != null)
            {
                var item = e.NewValue as ThirdDicomImageDisplayerViewModel;
                if (item != null)
                {
                    item.AIRecetangleChanged += OnAIRecetangleChanged;
                    item.AIOutLineChanged += OnAIOutLineChanged;
                }
            }
        }

        /// <summary>
        /// Adds contour polygons, detection numbers and measurement lines for the current
        /// detections on top of the boxes already on the canvas, or clears everything when IsHideAI
        /// is false. It is called from the view model's outline event, and directly with null
        /// arguments on the last frame.
        /// </summary>
        private void OnAIOutLineChanged(object sender, EventArgs e)
        {
            var item = this.DataContext as ThirdDicomImageDisplayerViewModel;
            if (item != null)
            {
                // The overlay is drawn when IsHideAI is true; false removes it.
                if (item.IsHideAI)//显示
                {
                    if (_currentAIRectInfos != null && _currentAIRectInfos.Count > 0)
                    {
                        //新生成测量点
                        var index = 1;
                        foreach (var currentAIRectInfos in _currentAIRectInfos)
                        {
                            // (-1,-1) marks that no point has been seen yet. The loop then keeps
                            // the contour point with the smallest scaled X, taking the first one
                            // on ties, as the anchor for the number label.
                            var leftTopP = new Point(-1, -1);
                            if (currentAIRectInfos.Contor != null && currentAIRectInfos.Contor.Count() > 0)
                            {
                                PointCollection myPointCollection = new PointCollection();

                                foreach (var c in currentAIRectInfos.Contor)
                                {
                                    // Contour points are in image pixels, so they are scaled into
                                    // canvas units.
                                    var newCenterPoint = new Point(c.X * _wRate, c.Y * _hRate);
                                    if (leftTopP.X < 0 && leftTopP.Y < 0)
                                    {
                                        leftTopP = newCenterPoint;
                                    }
                                    else
                                    {
                                        if (leftTopP.X > newCenterPoint.X)
                                        {
                                            leftTopP = newCenterPoint;
                                        }
                                    }

                                    myPointCollection.Add(newCenterPoint);
                                }

                                // Only labels below Nodule get a dashed outline polygon. Nodule
                                // and above still get a label, but with empty text.
                                if (myPointCollection.Count > 0 && currentAIRectInfos.Label < AILabelEnum.Nodule)
                                {
                                    var newTargetLine = new Polygon();
                                    newTargetLine.Stroke = GetBrushColor(currentAIRectInfos.Label);
                                    newTargetLine.StrokeThickness = 2;
                                    newTargetLine.StrokeDashArray = DoubleCollection.Parse("2,8");
                                    newTargetLine.Points = myPointCollection;
                                    AICanvas.Children.Add(newTargetLine);
                                }

                                var lesionColor = GetBrushColor(currentAIRectInfos.Label);
                                // The index counts every detection in list order, so it
                                // matches the position numbers used in the hover list.
                                var tb = new TextBlock { Text = currentAIRectInfos.Label < AILabelEnum.Nodule ? index.ToString() : "" };
                                tb.Foreground = lesionColor;
                                tb.FontSize = 20;
                                // The number sits 25 units left of the leftmost contour point, at
                                // the same height.
                                Canvas.SetLeft(tb, leftTopP.X - 25);
                                Canvas.SetTop(tb, leftTopP.Y);
                                AICanvas.Children.Add(tb);
                            }
                            // Incremented for every detection, including those with no contour, so
                            // numbering stays aligned with list position.
                            index += 1;

                            var listPointRect = new List<Point>();
                            if (currentAIRectInfos.Descriptions != null)
                            {
                                foreach (var description in currentAIRectInfos.Descriptions)
                                {
                                    // For LesionSize descriptions the JSON object is read one
                                    // property at a time. Each property whose key lacks "Pixel"
                                    // gives one endpoint: X is the first value under the property
                                    // value's first child and Y the first value under its second.
                                    // For example, a value {"X":120,"Y":45} with both rates at 0.5
                                    // gives (60, 22.5). Points keep property order, which
                                    // SetLinePoint pairs as 0-1 and 2-3.
                                    if (description.DescriptionType.ToString() == "LesionSize")
                                    {
                                        var jobject = JObject.Parse(description.Description);
                                        foreach (var kv in jobject)
                                        {
                                            var key = kv.Key;
                                            var token = kv.Value;
                                            if (!key.Contains("Pixel"))
                                            {
                                                var x = Convert.ToInt32(token.First.First);
                                                var y = Convert.ToInt32(token.First.Next.First);
                                                listPointRect.Add(new Point(x * _wRate, y * _hRate));
                                            }
                                        }
                                    }
                                }
                            }
                            // Called for every detection, even one with fewer than two points, in
                            // which case SetLinePoint draws nothing.
                            SetLinePoint(listPointRect, currentAIRectInfos.Label);
                        }

                        // Boxes drawn by the rectangle handler are collapsed, not removed, so the
                        // canvas still counts as non-empty for the hover and ShowMessage checks.
                        foreach (UIElement uiElement in AICanvas.Children)
                        {
                            if (uiElement is Rectangle)
                            {
                                uiElement.Visibility = Visibility.Collapsed;
                            }
                            else
                            {
                                uiElement.Visibility = Visibility.Visible;
                            }
                        }
                        // Publishes every current detection to the view model once the outlines
                        // are visible.
                        ShowMessage();
                    }
                }
                else
                {
                    // The description is cleared only if this control had set one; the canvas is
                    // cleared, boxes included, either way.
                    if (_isLastHasAiRect)
                    {
                        item.UpdateVaidDescription(null);
                    }
                    AICanvas.Children.Clear();
                }
            }
        }

        /// <summary>
        /// Draws up to two dashed segments (points 0-1 and 2-3) with a 10 px cross at each end; a
        /// segment is drawn only when both of its points exist.
        /// </summary>
        private void SetLinePoint(List<Point> listPoint, AILabelEnum aILabel)
        {
            if (listPoint.Count > 1)
            {
                // The loop bound allows a second segment only when four points exist. For example,
                // with three points only 0-1 is drawn and the third point is ignored.
                for (int index = 0; index < 2 && 2 * index + 1 < listPoint.Count; index++)
                {
                    // Dashed line between the pair, thinner and with sparser dashes than the
                    // contour outline.
                    var ph = new System.Windows.Shapes.Path();
                    ph.Stroke = GetBrushColor(aILabel);
                    ph.StrokeThickness = 1;
                    ph.StrokeDashArray = DoubleCollection.Parse("2,9");
                    ph.Data = new LineGeometry(listPoint[2 * index], listPoint[2 * index + 1]);
                    AICanvas.Children.Add(ph);

                    // The start point gets a horizontal and then a vertical 10-unit stroke,
                    // forming a cross.
                    var ph1 = new System.Windows.Shapes.Path();
                    ph1.Stroke = GetBrushColor(aILabel);
                    ph1.StrokeThickness = 1;
                    var p1 = new Point(listPoint[2 * index].X + 5, listPoint[2 * index].Y);
                    var p2 = new Point(listPoint[2 * index].X - 5, listPoint[2 * index].Y);
                    ph1.Data = new LineGeometry(p1, p2);
                    AICanvas.Children.Add(ph1);

                    ph1 = new System.Windows.Shapes.Path();
                    ph1.Stroke = GetBrushColor(aILabel);
                    ph1.StrokeThickness = 1;
                    p1 = new Point(listPoint[2 * index].X, listPoint[2 * index].Y + 5);
                    p2 = new Point(listPoint[2 * index].X, listPoint[2 * index].Y - 5);
                    ph1.Data = new LineGeometry(p1, p2);
                    AICanvas.Children.Add(ph1);

                    // The same cross at the end point, with the vertical stroke drawn first.
                    var ph2 = new System.Windows.Shapes.Path();
                    ph2.Stroke = GetBrushColor(aILabel);
                    ph2.StrokeThickness = 1;
                    var p3 = new Point(listPoint[2 * index + 1].X, listPoint[2 * index + 1].Y + 5);
                    var p4 = new Point(listPoint[2 * index + 1].X, listPoint[2 * index + 1].Y - 5);
                    ph2.Data = new LineGeometry(p3, p4);
                    AICanvas.Children.Add(ph2);

                    ph2 = new System.Windows.Shapes.Path();
                    ph2.Stroke = GetBrushColor(aILabel);
                    ph2.StrokeThickness = 1;
                    p3 = new Point(listPoint[2 * index + 1].X + 5, listPoint[2 * index + 1].Y);
                    p4 = new Point(listPoint[2 * index + 1].X - 5, listPoint[2 * index + 1].Y);
                    ph2.Data = new LineGeometry(p3, p4);
                    AICanvas.Children.Add(ph2);
                }
            }
        }

        /// <summary>
        /// Flattens detections from all organs into one list, keeping those the conditions below
        /// accept. A null result or organ list gives an empty list, and organs with no detections
        /// are skipped.
        /// </summary>
        private List<DetectedObjectInfo> GetRectInfo(AIDiagResultInfo aiResut)
        {
            List<DetectedObjectInfo> tempList = new List<DetectedObjectInfo>();
            if (aiResut.AIDiagResult != null && aiResut.AIDiagResult.OrganDiagResults != null)
            {
                foreach (AIDiagResultPerOrganInfo organInfo in aiResut.AIDiagResult.OrganDiagResults)
                {
                    if (organInfo.DetectedObjects == null) continue;
                    foreach (DetectedObjectInfo detectedObjectInfo in organInfo.DetectedObjects)
                    {
                        // 综合描述分支条件：存在综合描述信息且综合描述个数大于等于1(说明最终输入的结沿显肿瘤)
                        var condition1 = detectedObjectInfo.Label > AILabelEnum.Background &&
                                         detectedObjectInfo.Descriptions != null && detectedObjectInfo.Descriptions.Count() > 0;

                        // 病灶分支条件：病灶标签大于等于12(说明算法识别输出的是病灶(肿瘤))
                        var condition2 = detectedObjectInfo.Label >= AILabelEnum.Nodule;
                        if (condition1 || condition2)
                        {
                            tempList.Add(detectedObjectInfo);
                        }
                    }
                }
            }
            return tempList;
        }

        /// <summary>
        /// Redraws the overlay for one frame. It clears the canvas, recomputes the scale and
        /// bounding boxes, replaces _lastAIRectInfos, and then decides whether outlines and
        /// descriptions are shown. Any exception is logged rather than passed back to the view
        /// model.
        /// </summary>
        private void OnAIRecetangleChanged(object sender, DrawAIRectangleInfo data)
        {
            try
            {
                // Cleared first so each frame starts from an empty overlay, because the outline
                // handler only appends.
                AICanvas.Children.Clear();

                // Null data resets the detection lists, while _wRate and _hRate keep their last
                // values.
                if (data == null)
                {
                    _currentAIRectInfos = null;
                    _lastAIRectInfos.Clear();
                    return;
                }

                _currentAIRectInfos = GetRectInfo(data.AIDiagResultInfo);

                if (_currentAIRectInfos.Count > 0)
                {
                    // The rates are recomputed only when there is something to draw.
                    _wRate = AICanvas.ActualWidth / data.ImageWidth;
                    _hRate = AICanvas.ActualHeight / data.ImageHeight;

                    var tempList = new List<DetectedObjectInfo>();

                    var tempArray = new List<Tuple<SolidColorBrush, MivivelRectangle>>();
                    foreach (var record in _currentAIRectInfos)
                    {
                        // Background detections are left out of both the drawing and
                        // _lastAIRectInfos.
                        if (record.Label == AILabelEnum.Background) continue;
                        var brush = GetBrushColor(record.Label);
                        _lastAIRectInfos.FirstOrDefault(a => a.BondingBox != null && record.BondingBox != null && CompareRect(a.BondingBox, record.BondingBox));
                        MivivelRectangle newRect = record.BondingBox;
                        // Added before the box check, so a detection without a bounding box still
                        // gets a number and a description. IsInRect never matches a null box, so
                        // it cannot be hovered.
                        tempList.Add(record);

                        if (newRect != null)
                        {
                            // 左侧空间小于110，上下边界距离作相应调整
                            bool adjustBoarder = (newRect.Left < 110 || data.ImageWidth - newRect.Right < 110 ||
                                                  newRect.Top < 30 || data.ImageHeight - newRect.Bottom < 30);

                            double x = adjustBoarder ? newRect.Left : newRect.Left - 15;
                            double y = adjustBoarder ? newRect.Top : newRect.Top - 15;
                            double w = adjustBoarder ? newRect.Width : newRect.Width + 30;
                            double h = adjustBoarder ? newRect.Height : newRect.Height + 30;
                            var rect = new Rectangle { Width = w * _wRate, Height = h * _hRate, Stroke = brush, StrokeThickness = 2 };
                            if (rect.Width > double.MaxValue)
                            {
                                if (tempList.Count > 0)
                                {
                                    tempList.RemoveAt(tempList.Count - 1);
                                }
                                continue;
                            }
                            // Position and size use the same rates, so the box lines up with the
                            // scaled image.
                            Canvas.SetLeft(rect, x * _wRate);
                            Canvas.SetTop(rect, y * _hRate);
                            if (record.Label < AILabelEnum.Nodule)
                            {//仅外轮廓和病灶类型显示外框
                                AICanvas.Children.Add(rect);
                                tempArray.Add(new Tuple<SolidColorBrush, MivivelRectangle>(brush, newRect));
                            }
                        }
                    }
                    // Replaced as a whole, so hovering and numbering from here on refer only to
                    // this frame.
                    _lastAIRectInfos = tempList;

                    if (DataContext is ThirdDicomImageDisplayerViewModel item)
                    {
                        // Index is zero-based, so this holds only on the last frame; for example,
                        // FrameCount 10 matches Index 9. Only then are outlines drawn, through the
                        // outline handler, which appends to the boxes just drawn.
                        if (data.AIDiagResultInfo.FrameCount - 1 == data.AIDiagResultInfo.Index)
                        {
                            //最后一帧
                            if (item.IsHideAI)
                            {//显示
                                OnAIOutLineChanged(null, null);
                            }
                            else
                            {
                                if (_isLastHasAiRect)
                                {
                                    item.UpdateVaidDescription(null);
                                }
                                AICanvas.Children.Clear();
                            }
                        }
                        else if (_isLastHasAiRect)
                        {
                            // On other frames, while a hover description is showing, it is
                            // refreshed with all of this frame's detections keyed from 1. This
                            // happens only if every one is Nodule or above; any lower label clears
                            // the description instead.
                            Dictionary<int, DetectedObjectInfo> dic = new Dictionary<int, DetectedObjectInfo>();
                            var i = 0;
                            foreach (var selectedDetect in _lastAIRectInfos)
                            {
                                i++;
                                dic.Add(i, selectedDetect);
                            }
                            if (dic != null && dic.Count > 0 &&
                                dic.Values.All(c => c.Label >= AILabelEnum.Nodule))
                            {
                                item?.UpdateVaidDescription(dic);
                            }
                            else
                            {
                                item.UpdateVaidDescription(null);
                            }
                        }

                    }
                }
                else
                {
                    // A frame with no qualifying detections leaves the canvas empty and drops any
                    // description still shown.
                    var item = this.DataContext as ThirdDicomImageDisplayerViewModel;
                    if (item != null && _isLastHasAiRect)
                    {//有AI病灶显示，但未找到AI数据
                        item.UpdateVaidDescription(null);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Draw AI Rectangle error: {ex}");
            }
        }

        /// <summary>
        /// 核对颜色
        /// </summary>
        private SolidColorBrush GetBrushColor(AILabelEnum label)
        {
            // The result is Lime for the Normal range, Orange for the Abnormal range and for
            // CalcifiedNodule, and Lime for every other label. One branch always replaces this
            // initial Orange.
            SolidColorBrush colorBrush = Brushes.Orange;

            if (label >= AILabelEnum.Normal && label <= AILabelEnum.NormalEnd)
            {
                colorBrush = Brushes.Lime;
            }
            else if (label >= AILabelEnum.Abnormal && label <= AILabelEnum.AbnormalEnd)
            {
                colorBrush = Brushes.Orange;
            }
            else if (label == AILabelEnum.CalcifiedNodule)
            {
                colorBrush = Brushes.Orange;
            }
            else
            {
                colorBrush = Brushes.Lime;
            }
            return colorBrush;
        }

        /// <summary>
        /// 获取序号左上角坐标
        /// </summary>
        private Tuple<double, double> GetIndexPosition(List<DetectedObjectInfo> newAiRectInfo, MivivelRectangle rect)
        {
            double left = rect.Left * _wRate - 20;
            double top = rect.Top * _hRate;
            if (left > 0)
            {
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }

                top = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }

                left = (rect.Left + rect.Width) * _wRate + 10;
                if (left > AICanvas.ActualWidth)
                {
                    left = (rect.Left + rect.Width) * _wRate;
                }
                top = Math.Max(rect.Top * _hRate - 5, 1);
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }
                top = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }
            }
            else
            {
                left = (rect.Left + rect.Width) * _wRate + 10;
                if (left > AICanvas.ActualWidth)
                {
                    left = (rect.Left + rect.Width) * _wRate;
                }
                top = Math.Max(rect.Top * _hRate - 5, 1);
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }
                top = Math.Max((rect.Top + rect.Height) * _hRate - 30, 1);
                if (CheckPosition(new Point(left, top), newAiRectInfo))
                {
                    return new Tuple<double, double>(left, top);
                }
            }

            left = Math.Max(rect.Left * _wRate - 20, 1);
            top = rect.Top * _hRate;

            return new Tuple<double, double>(left, top);
        }

        /// <summary>
        /// 检测坐标点是否不在任何矩形中
        /// </summary>
        private bool CheckPosition(Point position, List<DetectedObjectInfo> newAiRectInfo)
        {
            foreach (var rectInfo in newAiRectInfo)
            {
                if (IsInRect(rectInfo.BondingBox, position))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Decides whether two image-pixel boxes overlap enough to count as the same detection.
        /// When the old box fully contains the new one, overlap divided by union must round above
        /// 0.7; otherwise overlap divided by the larger area must round above 0.9. For example, old
        /// (0,0,100,100) and new (5,5,90,90) give 8100/10000 = 0.81, a match, while new
        /// (10,10,80,80) gives 0.64, not a match.
        /// </summary>
        private bool CompareRect(MivivelRectangle oldBoundingBox, MivivelRectangle newBoundingBox)
        {
            var left = Math.Max(oldBoundingBox.Left, newBoundingBox.Left);
            var right = Math.Min(oldBoundingBox.Left + oldBoundingBox.Width, newBoundingBox.Left + newBoundingBox.Width);
            var top = Math.Max(oldBoundingBox.Top, newBoundingBox.Top);
            var bottom = Math.Min(oldBoundingBox.Top + oldBoundingBox.Height, newBoundingBox.Top + newBoundingBox.Height);
            var w = right - left;
            var h = bottom - top;

            // Boxes that only touch, or do not meet at all, have no positive overlap and never
            // match.
            if (w > 0 && h > 0)
            {
                double oldS = oldBoundingBox.Width * oldBoundingBox.Height;
                double newS = newBoundingBox.Width * newBoundingBox.Height;
                double repeateS = w * h;

                double unionS = oldS + newS - repeateS;

                if (oldBoundingBox.Left <= newBoundingBox.Left
                    && (oldBoundingBox.Left + oldBoundingBox.Width) >= (newBoundingBox.Left + newBoundingBox.Width)
                    && oldBoundingBox.Top <= newBoundingBox.Top
                    && (oldBoundingBox.Top + oldBoundingBox.Height) >= (newBoundingBox.Top + newBoundingBox.Height))
                {
                    if (unionS > 0 && Math.Round(repeateS / unionS, 2) > 0.7)
                    {
                        return true;
                    }
                }
                else if (unionS > 0 && Math.Round(repeateS / Math.Max(newS, oldS), 2) > 0.9)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断点坐标是否在rect矩形内
        /// </summary>
        private bool IsInRect(MivivelRectangle bondingBox, Point point)
        {
            // A missing box is never hit.
            if (bondingBox == null) return false;
            // 调整至绘制的矩形框大小
            var rectX = bondingBox.Left * _wRate;
            var rectWidth = bondingBox.Width * _wRate;
            var rectY = bondingBox.Top * _hRate;
            var rectHeight = bondingBox.Height * _hRate;

            // Compares against the raw bounding box scaled to canvas units, not the padded box
            // that may be drawn. Points on an edge count as inside.
            return point.X >= rectX && point.X <= rectX + rectWidth && point.Y >= rectY && point.Y <= rectY + rectHeight;

        }

        /// <summary>
        /// 窗口刷新鼠标滑动事件
        /// </summary>
        private void Grid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var item = this.DataContext as ThirdDicomImageDisplayerViewModel;
            if (item != null)
            {
                // An empty canvas means no overlay is shown, so the description is cleared once
                // and the flag is reset.
                if (AICanvas.Children.Count == 0)
                {
                    if (_isLastHasAiRect)
                    {
                        item.UpdateVaidDescription(null);
                        _isLastHasAiRect = false;
                    }
                    return;
                }
                var mousePos = e.GetPosition(AICanvas);
                // Hit-tests the mouse position, in canvas units, against every remembered
                // detection, so overlapping boxes can all match at once.
                var tempList = _lastAIRectInfos.Where(a => IsInRect(a.BondingBox, mousePos)).ToList();
                if (tempList.Count > 0)
                {
                    Dictionary<int, DetectedObjectInfo> dic = new Dictionary<int, DetectedObjectInfo>();

                    foreach (var tempRecord in tempList)
                    {
                        // Keys are list position plus one, matching the numbers drawn beside the
                        // outlines, whatever order the hits come in.
                        var i = _lastAIRectInfos.IndexOf(tempRecord);
                        dic.Add(i + 1, tempRecord);
                    }

                    item.UpdateVaidDescription(dic);
                    _isLastHasAiRect = true;
                }
                else
                {
                    // Being outside every box clears the description on each mouse move.
                    item.UpdateVaidDescription(null);
                    _isLastHasAiRect = false;
                }
            }
        }

        /// <summary>
        /// Pushes every remembered detection to the view model keyed 1 to n, or clears the
        /// description when the canvas or the list is empty, and keeps _isLastHasAiRect in step. It
        /// is called after outlines are drawn and when the canvas becomes visible.
        /// </summary>
        private void ShowMessage()
        {
            var item = this.DataContext as ThirdDicomImageDisplayerViewModel;
            if (item != null)
            {
                if (item != null)
                {
                    if (AICanvas.Children.Count == 0)
                    {
                        if (_isLastHasAiRect)
                        {
                            item.UpdateVaidDescription(null);
                            _isLastHasAiRect = false;
                        }
                        return;
                    }

                    // Collapsed boxes still count as canvas children, so the empty-canvas check
                    // above passes in outline mode.
                    if (_lastAIRectInfos.Count > 0)
                    {
                        Dictionary<int, DetectedObjectInfo> dic = new Dictionary<int, DetectedObjectInfo>();

                        var i = 0;
                        foreach (var selectedDetect in _lastAIRectInfos)
                        {
                            i++;
                            dic.Add(i, selectedDetect);
                        }

                        item.UpdateVaidDescription(dic);
                        _isLastHasAiRect = true;
                    }
                    else
                    {
                        item.UpdateVaidDescription(null);
                        _isLastHasAiRect = false;
                    }
                }
            }
        }

        /// <summary>
        /// Showing the canvas republishes its detections, and hiding it clears a description this
        /// control had set.
        /// </summary>
        private void AICanvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AICanvas.IsVisible)
            {
                this.ShowMessage();
            }
            else
            {
                var item = this.DataContext as ThirdDicomImageDisplayerViewModel;
                if (item != null && _isLastHasAiRect)
                {
                    item.UpdateVaidDescription(null);
                }
            }
        }
    }
}
