// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// A layer whose pictures the caller posts with NT_PB_PostLayerImage.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_ExternalVideoFrameLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
    }
}
