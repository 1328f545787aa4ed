/*
 * Draws the AI findings for a DICOM image as overlays on AICanvas, in step with a
 * ThirdDicomImageDisplayerViewModel that arrives as the DataContext. The view model's rectangle
 * event hands over a diagnosis result, which is filtered into _currentAIRectInfos and turned into
 * the scale factors _wRate and _hRate. Its outline event then redraws the canvas from that shared
 * state: dashed contour polygons, numbered labels and measurement lines. The rectangle handler
 * must therefore run before the outline handler for scaling to be current. A canvas resize replays
 * both handlers in that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using DicomDisplayPlugin.Common.Models;
using System.Windows.Threading;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;
using DicomDisplayPlugin.ViewModels;
using Alsaren.IUS.Common.Log;
using DicomDisplayPlugin.Extensions;
using Newtonsoft.Json.Linq;

namespace DicomDisplayPlugin.View.Controls
{
    /// <summary>
    /// DisplayPluginImageTemplate.xaml 的交互逻辑
    /// </summary>
    public partial class DisplayPluginImageTemplate : UserControl
    {
        /// <summary>
        /// Detected objects from the latest result that passed GetRectInfo's filter.
        /// OnAIOutLineChanged draws from this list.
        /// </summary>
        private List<DetectedObjectInfo> _currentAIRectInfos;
        /// <summary>
        /// Last data received, kept even when null, so that AICanvas_SizeChanged can recompute the
        /// scale factors against the new canvas size.
        /// </summary>
        private DrawAIRectangleInfo _drawAIRectangleInfo;
        /// <summary>
        /// View model whose two events are currently subscribed. OnAIOutLineChanged also reads
        /// IsHideAI from it.
        /// </summary>
        private ThirdDicomImageDisplayerViewModel viewModel;
        /// <summary>
        /// Canvas pixels per image pixel, horizontally. For example, a canvas 800 wide over an
        /// image 400 wide gives 2.0, so a contour X of 100 is drawn at 200.
        /// </summary>
        double _wRate;
        double _hRate;

        public DisplayPluginImageTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Moves both event subscriptions from the old view model to the new one, so the control
        /// reacts to one view model at a time. A DataContext of another type subscribes nothing.
        /// </summary>
        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue!=null)
            {
                viewModel = e.OldValue as ThirdDicomImageDisplayerViewModel;
                if (viewModel!=null)
                {
                    viewModel.AIRecetangleChanged -= OnAIRecetangleChanged;
                    viewModel.AIOutLineChanged -= OnAIOutLineChanged;
                }
            }
            if (e.NewValue!=null)
            {
                viewModel = e.NewValue as ThirdDicomImageDisplayerViewModel;
                if (viewModel!=null)
                {
                    viewModel.AIRecetangleChanged += OnAIRecetangleChanged;
                    viewModel.AIOutLineChanged += OnAIOutLineChanged;
                }
            }
        }

        /// <summary>
        /// Rebuilds every overlay from scratch. Overlays are drawn only while viewModel.IsHideAI is
        /// true; otherwise the canvas is left empty. It uses the scale factors from the last
        /// OnAIRecetangleChanged.
        /// </summary>
        private void OnAIOutLineChanged(object sender, EventArgs e)
        {
            AICanvas.Children.Clear();
            if (viewModel.IsHideAI)
            {
                if (_currentAIRectInfos != null && _currentAIRectInfos.Count > 0)
                {
                    // One-based number shown beside each object. It advances only for objects that
                    // have a contour, so an object without one gets no number and consumes none.
                    int index = 1;
                    foreach (var item in _currentAIRectInfos)
                    {
                        // (-1,-1) marks "not set yet"; it is then replaced by the contour point
                        // with the smallest X, and ties keep the earlier point. For scaled points
                        // (30,10), (20,40), (20,5) the result is (20,40), which anchors the number
                        // label.
                        Point pointA = new Point(-1, -1);
                        if (item.Contor != null && item.Contor.Count() > 0)
                        {
                            PointCollection points = new PointCollection();
                            foreach (var poi in item.Contor)
                            {
                                Point p = new Point(poi.X * this._wRate, poi.Y * this._hRate);
                                if (pointA.X < 0 && pointA.Y < 0)
                                {
                                    pointA = p;
                                }
                                else
                                {
                                    if (pointA.X > p.X)
                                    {
                                        pointA = p;
                                    }
                                }
                                points.Add(p);
                            }
                            if (points.Count > 0)
                            {
                                Polygon polygon = new Polygon();
                                polygon.Stroke = GetBrushColor(item.Label);
                                polygon.StrokeThickness = 2;
                                // Dash values are in multiples of StrokeThickness, so this is 4 px
                                // drawn and 16 px gap at thickness 2.
                                polygon.StrokeDashArray =  DoubleCollection.Parse("2,8");
                                polygon.Points = points;
                                AICanvas.Children.Add(polygon);
                            }
                            //line distance
                            List<Point> pointList = new List<Point>();
                            //get normal describe
                            foreach (var aIDiagnosisDescriptionInfo in item.Descriptions)
                            {
                                // Only LesionSize descriptions carry measurement endpoints as a
                                // JSON object. Each key not containing "Pixel" supplies one point:
                                // the first child token of its value gives X and the next gives Y,
                                // each through its own first child. Points are added in JSON key
                                // order, and SetLinePoint pairs them consecutively.
                                if (aIDiagnosisDescriptionInfo.DescriptionType.ToString() == "LesionSize")
                                {
                                    var descriptionObject = JObject.Parse(aIDiagnosisDescriptionInfo.Description);
                                    foreach (var keyValuePair in descriptionObject)
                                    {
                                        if (!keyValuePair.Key.Contains("Pixel"))
                                        {
                                            int startPointX = Convert.ToInt32(keyValuePair.Value.First.First);
                                            int startPointY = Convert.ToInt32(keyValuePair.Value.First.Next.First);
                                            pointList.Add(new Point(startPointX * this._wRate, startPointY * this._hRate));
                                        }
                                    }
                                }
                            }

                            // Called per object after its polygon, so the measurement lines sit
                            // above the contour in canvas order.
                            SetLinePoint(pointList, item.Label);

                            SolidColorBrush brushColor = GetBrushColor(item.Label);
                            TextBlock textBlock = new TextBlock();
                            textBlock.Text = index.ToString();
                            textBlock.Foreground = brushColor;
                            textBlock.FontSize = 20;
                            // The number sits 25 px left of the leftmost contour point, at that
                            // point's height.
                            Canvas.SetLeft(textBlock, pointA.X - 25);
                            Canvas.SetTop(textBlock, pointA.Y);
                            AICanvas.Children.Add(textBlock);

                           index++;
                        }
                    }
                }
            }
            else
            {
                AICanvas.Children.Clear();
            }

        }

        /// <summary>
        /// Draws up to two dashed measurement lines, from points 0 to 1 and 2 to 3, in the label's
        /// colour. Each endpoint gets a 10 px cross made of a horizontal and a vertical tick of ±5
        /// px. Points beyond the fourth are ignored, so five points still give two lines.
        /// </summary>
        private void SetLinePoint(List<Point> listPoint, AILabelEnum aILabel)
        {
            if (listPoint.Count > 1)
            {
                // Each pair is read only when both of its points are present. With only two or
                // three points, just the first line is drawn.
                for (int i = 0; i < 2 && 2 * i + 1 < listPoint.Count; i++)
                {
                    var line = new Path();
                    line.Stroke = GetBrushColor(aILabel);
                    line.StrokeThickness = 1;
                    line.StrokeDashArray = DoubleCollection.Parse("2,9");
                    line.Data = new LineGeometry(listPoint[2 * i], listPoint[2 * i + 1]);
                    this.AICanvas.Children.Add(line);

                    var start1X = new Path();
                    start1X.Stroke = GetBrushColor(aILabel);
                    start1X.StrokeThickness = 1;
                    var lineA = new Point(listPoint[2 * i].X + 5, listPoint[2 * i].Y);
                    var lineB = new Point(listPoint[2 * i].X - 5, listPoint[2 * i].Y);
                    start1X.Data = new LineGeometry(lineA, lineB);
                    this.AICanvas.Children.Add(start1X);

                    var start1Y = new Path();
                    start1Y.Stroke = GetBrushColor(aILabel);
                    start1Y.StrokeThickness = 1;
                    var lineC = new Point(listPoint[2 * i].X, listPoint[2 * i].Y + 5);
                    var lineD = new Point(listPoint[2 * i].X, listPoint[2 * i].Y - 5);
                    start1Y.Data = new LineGeometry(lineC, lineD);
                    this.AICanvas.Children.Add(start1Y);

                    var end2Y = new Path();
                    end2Y.Stroke = GetBrushColor(aILabel);
                    end2Y.StrokeThickness = 1;
                    var lineE = new Point(listPoint[2 * i + 1].X, listPoint[2 * i + 1].Y + 5);
                    var lineF = new Point(listPoint[2 * i + 1].X, listPoint[2 * i + 1].Y - 5);
                    end2Y.Data = new LineGeometry(lineE, lineF);
                    this.AICanvas.Children.Add(end2Y);

                    var end2X = new Path();
                    end2X.Stroke = GetBrushColor(aILabel);
                    end2X.StrokeThickness = 1;
                    var lineG = new Point(listPoint[2 * i + 1].X + 5, listPoint[2 * i + 1].Y);
                    var lineH = new Point(listPoint[2 * i + 1].X - 5, listPoint[2 * i + 1].Y);
                    end2X.Data = new LineGeometry(lineG, lineH);
                    this.AICanvas.Children.Add(end2X);
                }
            }
        }

        /// <summary>
        /// Flattens the detected objects of every organ result into one list. Null result sections
        /// are skipped, so missing data yields an empty list rather than an exception.
        /// </summary>
        private List<DetectedObjectInfo> GetRectInfo(AIDiagResultInfo aiResut)
        {
            List<DetectedObjectInfo> ret = new List<DetectedObjectInfo>();
            if (aiResut.AIDiagResult != null && aiResut.AIDiagResult.OrganDiagResults != null)
            {
                foreach (var item in aiResut.AIDiagResult.OrganDiagResults)
                {
                    if (item.DetectedObjects != null)
                    {
                        foreach (var det in item.DetectedObjects)
                        {
                            // Keeps objects with a label value above zero that also have at least
                            // one description; OnAIOutLineChanged reads those descriptions.
                            if (det.Label > 0 && det.Descriptions != null && det.Descriptions.Count() > 0)
                            {
                                ret.Add(det);
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only stores data and recomputes scaling; nothing is drawn here, since drawing waits for
        /// the outline event. Null data is stored as well, and any exception is logged rather than
        /// thrown to the view model.
        /// </summary>
        private void OnAIRecetangleChanged(object sender, DrawAIRectangleInfo data)
        {
            try
            {
                _drawAIRectangleInfo = data;
                if (data == null)
                    return;
                _currentAIRectInfos = GetRectInfo(data.AIDiagResultInfo);
                if (_currentAIRectInfos.Count > 0)
                {
                    // ActualWidth is a double, so this is floating-point division. Example: a
                    // 600×400 canvas over a 1200×800 image gives 0.5 for both rates. The rates are
                    // left unchanged when no object passed the filter.
                    this._wRate = AICanvas.ActualWidth / data.ImageWidth;
                    this._hRate = AICanvas.ActualHeight / data.ImageHeight;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError(string.Format("Draw AI Rectangle error: {0}", e));
            }
        }

        /// <summary>
        /// Picks the colour by enum order: labels after Nodule are orange, Nodule and those before
        /// it are lime.
        /// </summary>
        private SolidColorBrush GetBrushColor(AILabelEnum label)
        {
            SolidColorBrush brushColor = Brushes.Red;
            if (label > AILabelEnum.Nodule)
            {
                brushColor = Brushes.Orange;
            }
            else if (label <= AILabelEnum.Nodule)
            {
                brushColor = Brushes.Lime;
            }
            return brushColor;
        }

        /// <summary>
        /// Rates must be recomputed for the new canvas size before the redraw. Reversing these two
        /// calls would draw with the previous size's scaling.
        /// </summary>
        private void AICanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            OnAIRecetangleChanged(null, this._drawAIRectangleInfo);
            OnAIOutLineChanged(null, null);
        }
    }
}
