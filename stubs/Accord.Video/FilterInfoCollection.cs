// Stand-in for the Accord.Video / Accord.Video.DirectShow camera libraries, which no registry serves.
using System;
using System.Collections.Generic;

namespace Accord.Video.DirectShow
{
    /// <summary>
    /// The devices of one category. The stand-in machine has two video devices, a camera and a
    /// capture card; other categories are empty.
    /// </summary>
    public class FilterInfoCollection : List<FilterInfo>
    {
        /// <summary>
        /// Lists the devices of a category.
        /// </summary>
        public FilterInfoCollection(Guid category)
        {
            if (category == FilterCategory.VideoInputDevice)
            {
                Add(new FilterInfo("Stand-in Camera", VideoCaptureDevice.CameraMoniker));
                Add(new FilterInfo("Stand-in Capture Card", VideoCaptureDevice.CaptureCardMoniker));
            }
        }
    }
}
