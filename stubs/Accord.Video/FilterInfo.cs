// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
namespace Accord.Video.DirectShow
{
    /// <summary>
    /// One device: its display name and the moniker string that opens it.
    /// </summary>
    public class FilterInfo
    {
        /// <summary>
        /// The device's display name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The string that identifies and opens the device.
        /// </summary>
        public string MonikerString { get; }

        /// <summary>
        /// Describes a device.
        /// </summary>
        public FilterInfo(string name, string monikerString)
        {
            Name = name;
            MonikerString = monikerString;
        }
    }
}
