/*
 * Event data carrying one image index, set in the constructor and read-only to callers.
 */
using System;
using Alsaren.miviVel.Common.Vid2;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class ImageChangedArgs:EventArgs
    {
        public ImageChangedArgs(int index)
        {
            Index = index;
        }
        public int Index { get; private set; }
    }
}
