/*
 * Parses a terminal record of ten '|'-separated fields and formats it back the same way. The
 * fields are the id, protocol, url, three enable flags, the terminal size and the camera size.
 * Equality depends only on the terminal id and url.
 */
using System;
using System.Linq;

namespace PushApp.Helpers
{
    public class TerminalInfo
    {
        public string TerminalId { get; }

        public int LiveProtocol { get; }

        public string Url { get; }

        /// <summary>
        /// 是否启用端末
        /// </summary>
        public bool TerminalEnable { get; set; }

        /// <summary>
        /// 是否启用摄像机
        /// </summary>
        public bool CameraEnable { get; set; }

        /// <summary>
        /// 是否合并通道
        /// </summary>
        public bool IsMergeChannel { get; set; }

        public int TerminalWidth { get; set; }

        public int TerminalHeight { get; set; }

        public int CameraWidth { get; set; }

        public int CameraHeight { get; set; }

        public TerminalInfo(string info)
        {
            try
            {
                string[] split = info.Split('|');
                // Any other field count is logged and leaves every property at its default. A
                // field that fails to parse stops the assignments there, so earlier properties
                // keep their parsed values and later ones stay at their defaults.
                if (split != null && split.Count() == 10)
                {
                    TerminalId = split[0];
                    LiveProtocol = Int32.Parse(split[1]);
                    Url = split[2];
                    // Boolean.Parse accepts "True" or "False" in any case. This matches what
                    // ToString writes, so a formatted record parses back.
                    TerminalEnable = Boolean.Parse(split[3]);
                    CameraEnable = Boolean.Parse(split[4]);
                    IsMergeChannel = Boolean.Parse(split[5]);
                    TerminalWidth = Int32.Parse(split[6]);
                    TerminalHeight = Int32.Parse(split[7]);
                    CameraWidth = Int32.Parse(split[8]);
                    CameraHeight = Int32.Parse(split[9]);

                }
                else
                {
                    PushLogger.WriteLineError("Receive Terminal Info Error:" + info);
                }
            }
            catch (Exception ex)
            {
                PushLogger.WriteLineError($"Receive Terminal Info Error:{info},{ex}");
            }

        }

        public override bool Equals(object obj)
        {
            TerminalInfo info = obj as TerminalInfo;
            // The comparison is ordinal and case-sensitive. The enable flags and sizes are
            // ignored, so two records that differ only in those are equal.
            return info != null && string.Equals(TerminalId, info.TerminalId) && string.Equals(Url, info.Url);
        }



        public override string ToString()
        {
            // Writes the ten fields in the order the constructor parses them.
            return $"{TerminalId}|{LiveProtocol}|{Url}|{TerminalEnable}|{CameraEnable}|{IsMergeChannel}|{TerminalWidth}|{TerminalHeight}|{CameraWidth}|{CameraHeight}";
        }
    }
}
