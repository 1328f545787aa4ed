/*
 * A TickBar that draws a red scale of five evenly spaced vertical ticks with a baseline along the
 * bottom and an optional text label to the right. Setting Location moves the bar on its parent
 * Canvas, skipping any infinite coordinate. Changing TickBarLabel to a non-null value triggers a
 * redraw.
 */
using DicomDisplayPlugin.Managers.DicomMeasure;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace DicomDisplayPlugin.View.DicomDisplayer.Controls
{
    /// <summary>
    /// RadarTickBar
    /// </summary>
    public class RadarTickBar : TickBar
    {
        #region dependency property

        /// <summary>
        /// TickBarLabelProperty
        /// </summary>
        public static readonly DependencyProperty TickBarLabelProperty = DependencyProperty.Register(
            "TickBarLabel", typeof(string), typeof(RadarTickBar), new FrameworkPropertyMetadata(string.Empty, OnTickBarLabelChanged));

        /// <summary>
        /// LocationProperty
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register(
            "Location", typeof(MeasureDicomPoint), typeof(RadarTickBar), new FrameworkPropertyMetadata(new MeasureDicomPoint(0, 0), OnLocationChanged));



        private static void OnLocationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null new point is ignored, so the bar stays where it is.
            if (d is RadarTickBar element && e.NewValue != null)
            {
                MeasureDicomPoint newPt = (MeasureDicomPoint)e.NewValue;
                element.SetLocation(newPt.X, newPt.Y);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// LocationProperty
        /// </summary>
        public MeasureDicomPoint Location
        {
            get { return (MeasureDicomPoint)GetValue(LocationProperty); }
            set { SetValue(LocationProperty, value); }
        }



        /// <summary>
        ///  TickBarLabel
        /// </summary>
        public string TickBarLabel
        {
            get { return (string)GetValue(TickBarLabelProperty); }
            set { SetValue(TickBarLabelProperty, value); }
        }

        #endregion

        #region hidden functions

        private void SetLocation(double left, double top)
        {
            // An infinite coordinate leaves that Canvas position unchanged, while the other axis
            // can still be set.
            if (!double.IsInfinity(left))
            {
                Canvas.SetLeft(this, left);
            }

            if (!double.IsInfinity(top))
            {
                Canvas.SetTop(this, top);
            }
        }

        private static void OnTickBarLabelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is RadarTickBar element)
            {
                // A null label does not trigger a redraw. An empty string does, and then draws no
                // text.
                if (e.NewValue != null)
                {
                    element.InvalidateVisual();
                }
            }
        }

        #endregion


        /// <summary>
        /// OnRender
        /// </summary>
        /// <param name="dc"></param>
        protected override void OnRender(DrawingContext dc)
        {

            // These values are reset on every render, so any Maximum, Minimum, Placement,
            // TickFrequency or Fill set elsewhere is replaced before drawing.
            Maximum = 100;
            Minimum = 0;
            Placement = TickBarPlacement.Bottom;
            TickFrequency = 25;
            Fill = Brushes.Red;

            // 刻度线宽度 
            const int LineWidth = 2;
            // 刻度线统一颜色
            Brush currentColor = Fill;
            // 刻度线 
            var tickPen = new Pen(currentColor, LineWidth);
            // 刻度尺的值
            FormattedText lengthText = null;
            var tickBarSize = new Size(this.ActualWidth, this.ActualHeight);
            int currentTick;
            double tickDistance; //刻度尺之间的距离 

            // (100 - 0) / 25 + 1 = 5. The range is an exact multiple of 25, so 592 brings it to 4,
            // and the loop from 0 through 4 draws 5 ticks.
            currentTick = (int)((Maximum - Minimum) / TickFrequency) + 1;

            // 一般情况下, Maximum-Minimum 都会是 TickFrequency 的整数倍 

            if ((Maximum - Minimum) % TickFrequency == 0)
            {
                currentTick--;
            }

            // For a bar 200 wide, the spacing is 200 * 25 / 100 = 50, giving ticks at x = 0, 50,
            // 100, 150 and 200.
            tickDistance = tickBarSize.Width * TickFrequency / (Maximum - Minimum);

            // 绘制刻度（竖线） 
            string label = TickBarLabel;
            for (int i = 0; i <= currentTick; i += 1)
            {
                // Each tick runs the full height of the bar.
                dc.DrawLine(tickPen, new Point(tickDistance * i, 0), new Point(tickDistance * i, ActualHeight));
            }

            // The baseline runs along the bottom edge, across the full width.
            dc.DrawLine(tickPen, new Point(0, ActualHeight), new Point(ActualWidth, ActualHeight));

            if (!string.IsNullOrEmpty(label))
            {
                // 绘制长度值 
                lengthText = new FormattedText(
                    label,
                    CultureInfo.GetCultureInfo("en-us"),
                    FlowDirection.LeftToRight,
                    new Typeface("Verdana"),
                    12,
                    currentColor
                );
                // The label is drawn 10 units past the right edge at the top. It uses Verdana 12
                // in the tick colour, so it lies outside the bar's own bounds.
                dc.DrawText(lengthText, new Point(ActualWidth + 10, 0));
            }
        }
    }
}
