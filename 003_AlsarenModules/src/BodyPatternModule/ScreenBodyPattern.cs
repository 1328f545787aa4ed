/*
 * Links a visual's body pattern to the WPF control that shows it on the main monitor, and reports
 * that control's centre in screen coordinates.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Alsaren.Models.Base.Visuals;

namespace Alsaren.Modules.BodyPatternModule
{
    public class ScreenBodyPattern
    {
        public FrameworkElement MainMonitorBodyPatternControl { get; set; }

        public BodyPattern BodyPattern
        {
            get { return Visual.BodyPattern; }
        }

        public IVisual Visual
        {
            get;
            private set;
        }

        public ScreenBodyPattern(IVisual visual, FrameworkElement mainMonitorBodyPatternControl = null)
        {
            if (visual == null)
            {
                throw new ArgumentNullException("visual");
            }
            Visual = visual;
            MainMonitorBodyPatternControl = mainMonitorBodyPatternControl;
        }

        /// <summary>
        /// All four checks must pass before PointToScreen, which throws when the element is not
        /// connected to a PresentationSource. BodyPattern is read from the visual on each call.
        /// </summary>
        public bool IsValid()
        {
            return (MainMonitorBodyPatternControl != null) && ((MainMonitorBodyPatternControl.IsLoaded)) && (BodyPattern != null) && (PresentationSource.FromVisual(MainMonitorBodyPatternControl)!=null);
        }

        public Point GetControlCenterOnScreen()
        {
            if (IsValid())
            {
                // Centre in control coordinates; for example, a 200 by 100 control gives (100,
                // 50). PointToScreen then maps it to the screen.
                Point p = new Point(MainMonitorBodyPatternControl.ActualWidth / 2, MainMonitorBodyPatternControl.ActualHeight / 2);
                return MainMonitorBodyPatternControl.PointToScreen(p);
            }
            // Without a valid control the result is (0, 0).
            return new Point(0, 0);
        }
    }
}
