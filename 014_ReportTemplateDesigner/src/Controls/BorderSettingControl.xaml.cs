/*
 * Lets the user pick which of six border lines an edit applies to, and shows that choice by
 * drawing the picked line solid and the other five dashed. The BorderPosition dependency property
 * holds the choice. Each change runs a static callback that rewrites the StrokeDashArray of the
 * six named shapes Left, Top, Right, Bottom, Horizontal and Vertical.
 */
using System.Windows;
using System.Windows.Media;

namespace ReportTemplateDesigner.Controls
{
    /// <summary>
    /// BorderSettingControl.xaml 的交互逻辑
    /// </summary>
    public partial class BorderSettingControl
    {
        /// <summary>
        /// Defaults to Left. The callback runs only when the value changes, so the default by
        /// itself does not restyle the shapes; setting any other position does.
        /// </summary>
        public static readonly DependencyProperty BorderPositionProperty = DependencyProperty.Register(
            "BorderPosition", typeof(BorderPosition), typeof(BorderSettingControl), new PropertyMetadata(BorderPosition.Left,PropertyChangedCallback));

        public BorderPosition BorderPosition
        {
            get { return (BorderPosition)GetValue(BorderPositionProperty); }
            set { SetValue(BorderPositionProperty, value); }
        }
        public BorderSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds one 2,2 dash pattern, in which dashes and gaps are each two stroke thicknesses
        /// long, and gives that same collection to the five unselected shapes. Setting null draws
        /// the selected shape as a solid line. Each case sets all six shapes, so the result does
        /// not depend on the previous position. A value outside the six cases leaves the shapes as
        /// they were.
        /// </summary>
        private static void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BorderSettingControl control)
            {
                if (e.NewValue is BorderPosition border)
                {
                    DoubleCollection dash = new DoubleCollection(new double[] { 2, 2 });
                    switch (border)
                    {
                        // Left is solid; Top, Right, Bottom, Horizontal and Vertical are dashed.
                        // The cases below follow the same pattern with the solid shape swapped.
                        case BorderPosition.Left:
                            control.Left.StrokeDashArray = null;
                            control.Top.StrokeDashArray = dash;
                            control.Right.StrokeDashArray = dash;
                            control.Bottom.StrokeDashArray = dash;
                            control.Horizontal.StrokeDashArray = dash;
                            control.Vertical.StrokeDashArray = dash;
                            break;
                        case BorderPosition.Top:
                            control.Top.StrokeDashArray = null;
                            control.Left.StrokeDashArray = dash;
                            control.Right.StrokeDashArray = dash;
                            control.Bottom.StrokeDashArray = dash;
                            control.Horizontal.StrokeDashArray = dash;
                            control.Vertical.StrokeDashArray = dash;
                            break;
                        case BorderPosition.Right:
                            control.Right.StrokeDashArray = null;
                            control.Top.StrokeDashArray = dash;
                            control.Left.StrokeDashArray = dash;
                            control.Bottom.StrokeDashArray = dash;
                            control.Horizontal.StrokeDashArray = dash;
                            control.Vertical.StrokeDashArray = dash;
                            break;
                        case BorderPosition.Bottom:
                            control.Bottom.StrokeDashArray = null;
                            control.Top.StrokeDashArray = dash;
                            control.Right.StrokeDashArray = dash;
                            control.Left.StrokeDashArray = dash;
                            control.Horizontal.StrokeDashArray = dash;
                            control.Vertical.StrokeDashArray = dash;
                            break;
                        case BorderPosition.Horizontal:
                            control.Horizontal.StrokeDashArray = null;
                            control.Top.StrokeDashArray = dash;
                            control.Left.StrokeDashArray = dash;
                            control.Bottom.StrokeDashArray = dash;
                            control.Right.StrokeDashArray = dash;
                            control.Vertical.StrokeDashArray = dash;
                            break;
                        case BorderPosition.Vertical:
                            control.Vertical.StrokeDashArray = null;
                            control.Top.StrokeDashArray = dash;
                            control.Right.StrokeDashArray = dash;
                            control.Left.StrokeDashArray = dash;
                            control.Horizontal.StrokeDashArray = dash;
                            control.Bottom.StrokeDashArray = dash;
                            break;
                    }
                }
            }
        }
    }
}
