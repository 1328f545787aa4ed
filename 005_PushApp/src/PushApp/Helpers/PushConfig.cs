/*
 * Holds the push settings that command-line parsing fills in. The constructor sets the defaults
 * that remain when an argument is absent or rejected.
 */
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Helpers
{
    public class PushConfig
    {
        public string Url { get; set; }

        public string CameraDeviceId { get; set; }

        public string TerminalDeviceId { get; set; }

        public TerminalInfo TerminalInfo { get; set; }

        /// <summary>
        /// Audio device index
        /// </summary>
        public int AudioDeviceIndex { get; set; }

        public CameraRegion Region { get; set; }

        /// <summary>
        /// 图像采集码率
        /// </summary>
        public double ImageRate { get; set; }

        /// <summary>
        /// 背景图像路径
        /// </summary>
        public string BackgroundPath { get; set; }

        /// <summary>
        /// 混音模式
        /// </summary>
        public AudioMode Mode { get; set; }

        public bool IsLocalTerminal { get; set; }

        public PushConfig()
        {
            Url = string.Empty;
            CameraDeviceId = string.Empty;
            TerminalDeviceId = string.Empty;
            // -1 stands for no accepted audio device. CmdParseHelper only stores indices that
            // SetSelectedAudioDevice confirmed are in range, and those are 0 or greater.
            AudioDeviceIndex = -1;
            // Stays 1 unless /p:rate parses as a double.
            ImageRate = 1;
        }
    }
}
