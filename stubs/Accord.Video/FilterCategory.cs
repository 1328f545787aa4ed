// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
using System;

namespace Accord.Video.DirectShow
{
    /// <summary>
    /// Device categories to enumerate.
    /// </summary>
    public static class FilterCategory
    {
        /// <summary>
        /// Video capture devices (cameras and capture cards).
        /// </summary>
        public static readonly Guid VideoInputDevice = new Guid("860BB310-5D01-11D0-BD3B-00A0C911CE86");
    }
}
