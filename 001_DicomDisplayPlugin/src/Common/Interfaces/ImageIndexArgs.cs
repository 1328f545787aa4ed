/*
 * Event data with a get-only image index fixed at construction.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class ImageIndexArgs : EventArgs
    {
        public int Index { get;}
        public ImageIndexArgs(int index)
        {
            Index = index;
        }
    }
}
