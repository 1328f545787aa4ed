/*
 * Extension helpers for System.Windows.Point. A fixed sentinel point stands for "empty". Another
 * helper converts a point in a visual area to screen coordinates through the registered render
 * service, then moves the mouse cursor there with the Win32 SetCursorPos call.
 */
using System.Runtime.InteropServices;
using System.Windows;
using Alsaren.Infrastructure;
using Alsaren.Models.Base.VisualAreas;
using Alsaren.Modules.RenderModule;

namespace Alsaren.Modules.MeasureModule
{
    public static class PointExtension
    {
        /// <summary>
        /// Both coordinates are double.MinValue, and IsEmpty compares X and Y exactly against this
        /// value, so only this exact point counts as empty.
        /// </summary>
        private static readonly Point _empty = new Point(double.MinValue, double.MinValue);
        public static Point Empty { get { return _empty; } }
        public static bool IsEmpty(this Point point)
        {
            return point == _empty;
        }
       
        [DllImport("user32.dll")]
        static extern int SetCursorPos(int x, int y);
        /// <summary>
        /// Returns false on every path, whether or not the cursor moved. Nothing happens when
        /// hostArea is null or no render service is found.
        /// </summary>
        public static bool SynchToMainMonitorScreen(this Point point, IVisualArea hostArea)
        {
            if (hostArea != null)
            {
                var service = ServiceManager.Instance.GetService<IRenderService>();
                if (service != null)
                {
                    var positionOnMainMonitorScreen = service.ConvertToScreenPosition(hostArea, point);
                    // Casting to int truncates fractional screen coordinates toward zero before
                    // the cursor moves.
                    SetCursorPos((int)positionOnMainMonitorScreen.X, (int)positionOnMainMonitorScreen.Y);
                }
            }
            return false;
        }

    }

}
