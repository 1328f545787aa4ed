/*
 * Event data carrying one total count, set once in the constructor.
 */
using System;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class ResetEventArgs : EventArgs
    {
        public ResetEventArgs(int totalCount)
        {
            TotalCount = totalCount;
        }

        public int TotalCount { get; private set; }
    }
}
