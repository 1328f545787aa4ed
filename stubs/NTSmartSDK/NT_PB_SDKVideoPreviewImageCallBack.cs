// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System;
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// Receives the mixed preview picture; image points at an NT_PB_Image valid during the call.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void NT_PB_SDKVideoPreviewImageCallBack(IntPtr handle, IntPtr user_data, IntPtr image);
}
