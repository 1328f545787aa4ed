 /*
  * Declares the managed side of the native player library's interop surface: sequential-layout
  * structs that must match the native field order exactly, and StdCall delegate types that native
  * code calls back into. The structs are read from native pointers, as GuestSmartPlayer does with
  * NT_SP_VideoFrame through Marshal.PtrToStructure. Any delegate instance handed to native code
  * has to stay referenced from managed code for as long as native code may call it, or the garbage
  * collector can reclaim it.
  */
 using System;
using System.Runtime.InteropServices;
 
 namespace NT
{
	/// <summary>
	/// Field order and field widths define the native layout, so reordering fields or changing a
	/// width, such as UInt64 to int, shifts every later field and misreads the native data.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NT_SP_PullStreamAuidoDataInfo
	{
		public int is_key_frame_;				//是否是关键帧，1是，0不是
		public UInt64 timestamp_;				//时间戳
		public int sample_rate_;				//音频采样率
		public int channel_;					//声道数
		public IntPtr parameter_info_;			//音频参数信息
		public UInt32 parameter_info_size_;		//音频参数信息大小
		public UInt64 reserve_;					//预留参数
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct NT_SP_PullStreamVideoDataInfo
	{
		public int is_key_frame_;				//是否是关键帧，1是，0不是
		public UInt64 timestamp_;				//时间戳
		public int width_;						//视频宽度
		public int height_;						//视频高度
		public IntPtr parameter_info_;			//视频参数信息
		public UInt32 parameter_info_size_;		//视频参数信息大小
		public UInt64 presentation_timestamp_;	//显示时间戳
	}

	/// <summary>
	/// CharSet.Ansi together with LPStr marshals file_name_prefix_ as a null-terminated ANSI
	/// character pointer, so characters outside the ANSI code page may not survive the conversion.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
	public struct NT_SP_RecorderFileNameRuler
	{
		public uint type_;						//录像文件命名类型		
		[MarshalAs(UnmanagedType.LPStr)]
		public string file_name_prefix_;		//文件名前缀
		public int append_date_;				//追加日期
		public int append_time_;				//追加时间
	}

	/// <summary>
	/// Describes one decoded frame as up to four planes, each with its own pointer and stride
	/// (bytes per row). GuestSmartPlayer reads only plane0_ and sizes its copy as height_ *
	/// stride0_, so a frame with height 720 and stride0_ 5120 copies 3,686,400 bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct NT_SP_VideoFrame
	{
		public int format_;
		public int width_;
		public int height_;
		public long timestamp_;
		public IntPtr plane0_;
		public IntPtr plane1_;
		public IntPtr plane2_;
		public IntPtr plane3_;
		public int stride0_;
		public int stride1_;
		public int stride2_;
		public int stride3_;
	}


	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKAudioPCMFrameCallBack(IntPtr handle, IntPtr user_data, uint status, IntPtr data, uint size, int sample_rate, int channel, int per_channel_sample_number);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKCaptureImageCallBack(IntPtr handle, IntPtr user_data, uint result, IntPtr file_name);

	/// <summary>
	/// param4 and param5 are converted from native ANSI strings into managed strings for the
	/// duration of the call, while param6 is passed through as a raw pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKEventCallBack(IntPtr handle, IntPtr user_data, uint event_id, Int64 param1, Int64 param2, UInt64 param3, [MarshalAs(UnmanagedType.LPStr)] string param4, [MarshalAs(UnmanagedType.LPStr)] string param5, IntPtr param6);
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKPullStreamAudioDataCallBack(IntPtr handle, IntPtr user_data, uint auido_codec_id, IntPtr data, uint size, IntPtr info, IntPtr reserve);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKPullStreamVideoDataCallBack(IntPtr handle, IntPtr user_data, uint video_codec_id, IntPtr data, uint size, IntPtr info, IntPtr reserve);
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKRecorderCallBack(IntPtr handle, IntPtr user_data, uint status, [MarshalAs(UnmanagedType.LPStr)] string file_name);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKRenderVideoFrameTimestampCallBack(IntPtr handle, IntPtr user_data, UInt64 timestamp, UInt64 reserve1, IntPtr reserve2);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKSEIDataCallBack(IntPtr handle, IntPtr user_data, IntPtr data, uint size, UInt64 timestamp, UInt64 reserve1, Int64 reserve2, IntPtr reserve3);
	
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKStartPlayCallBack(IntPtr handle, IntPtr user_data, UInt16 result);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKUserDataCallBack(IntPtr handle, IntPtr user_data, uint data_type, IntPtr data, uint size, UInt64 timestamp, UInt64 reserve1, Int64 reserve2, IntPtr reserve3);

	/// <summary>
	/// frame is a native pointer that GuestSmartPlayer reads as an NT_SP_VideoFrame and copies from
	/// while still inside the callback.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKVideoFrameCallBack(IntPtr handle, IntPtr user_data, uint status, IntPtr frame);

	[UnmanagedFunctionPointer(CallingConvention.StdCall)]
	public delegate void SP_SDKVideoSizeCallBack(IntPtr handle, IntPtr user_data, int width, int height);
}
