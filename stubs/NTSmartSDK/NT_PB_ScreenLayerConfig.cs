// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// A layer showing the captured screen.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_ScreenLayerConfig
    {
        public NT_PB_LayerBaseConfig base_;
    }
}
