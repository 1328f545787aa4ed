/*
 * Reads the OEM name once from OEM\Oem.xml beside the executable, in the static constructor, and
 * IsCarotid compares it to a fixed name. If the folder or the file is missing, or the XML can't be
 * read, OemName stays null and IsCarotid is false.
 */
using System.IO;
using System.Xml;

namespace Uninstaller
{
    internal class OEMHelper
    {
        /// <summary>
        /// 获取OEM名称
        /// </summary>
        public static string OemName { get; }

        /// <summary>
        /// 获取是否是颈动脉
        /// </summary>
        public static bool IsCarotid => OemName == "vCarotid";

        static OEMHelper()
        {
            string oemDir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "OEM");

            if (!Directory.Exists(oemDir)) return;

            string path = Path.Combine(oemDir, "Oem.xml");

            if (!File.Exists(path)) return;

            try
            {
                var xmlDoc = new XmlDocument();
                xmlDoc.Load(path);
                // The path selects the document's root element, and only when that element is
                // named Oem; otherwise node is null.
                var node = xmlDoc.SelectSingleNode("Oem");
                if (node?.Attributes != null)
                {
                    // A missing name attribute makes the indexer return null, so reading Value
                    // throws; the catch leaves OemName null.
                    OemName = node.Attributes["name"].Value;
                }
            }
            catch
            {
                // ignored
            }
        }
    }
}
