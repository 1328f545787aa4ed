// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System;
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// A picture handed to or from the publisher: format, size and up to four planes, each with
    /// its bytes per row and its byte count.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_Image
    {
        public uint cb_size_;
        public int format_;
        public int width_;
        public int height_;
        public long timestamp_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public IntPtr[] plane_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] stride_;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public int[] plane_size_;
    }
}
