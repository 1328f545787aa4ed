// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// A layer filled with one colour.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_RGBARectangleLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
        public byte red_;
        public byte green_;
        public byte blue_;
        public byte alpha_;
    }
}
