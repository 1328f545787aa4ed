// Stand-in for the NT (Daniu) smart publisher/player SDK, a native library no registry serves.
using System;
using System.Runtime.InteropServices;

namespace NT
{
    /// <summary>
    /// Publisher events (connecting, connected, failed, disconnected); param5 carries the URL.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.StdCall)]
    public delegate void NT_PB_SDKEventCallBack(IntPtr handle, IntPtr user_data, uint event_id, long param1, long param2, ulong param3, ulong param4, [MarshalAs(UnmanagedType.LPStr)] string param5, [MarshalAs(UnmanagedType.LPStr)] string param6, IntPtr param7);
}
