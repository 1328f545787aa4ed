/*
 * Holds process-wide settings as static properties: the push configuration filled by command-line
 * parsing, the parent pid and the chosen device frame sizes. It also holds the primary screen
 * size, rounded up to a multiple of 4 when the class is first used.
 */
using System.Drawing;
using System.Windows.Forms;

namespace PushApp.Helpers
{
    public class CommonConfig
    {
        public static PushConfig PushConfig { get; private set; } = new PushConfig();

        public static int ReceivedPid { get; set; }

        public static Size CameraResolution { get; set; }

        public static Size TerminalResolution { get; set; }

        public static Size ScreenResolution { get; private set; }

        static CommonConfig()
        {
            // Note：解决高分屏缩放后，分辨率落差问题

            // 对齐到偶数，防止后续采集到奇数分辨率
            int width = ByteAlign(Screen.PrimaryScreen.Bounds.Width, 4);
            // H264 只接受偶数
            int height = ByteAlign(Screen.PrimaryScreen.Bounds.Height, 4);

            ScreenResolution = new Size(width, height);
        }

        private static int ByteAlign(int x, int alignBytes)
        {
            // Because + binds tighter than &, this is (x + 3) & ~3 for an alignment of 4. So 1366
            // becomes 1368 and 1080 stays 1080. This only rounds correctly when alignBytes is a
            // power of two.
            return x + (alignBytes - 1) & ~(alignBytes - 1);
        }
    }
}
