// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// A layer's rectangle inside the mixed picture, in pixels.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_RectRegion
    {
        public int x_;
        public int y_;
        public int width_;
        public int height_;
    }
}
