// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// The part every layer configuration starts with: type, index in the mix, whether it is
    /// shown, where it sits, and the offset and size of the whole configuration.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NT_PB_LayerBaseConfig
    {
        public int type_;
        public int index_;
        public int enable_;
        public NT_PB_RectRegion region_;
        public int offset_;
        public uint cb_size_;
    }
}
