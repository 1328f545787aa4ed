/*
 * Wraps one native player instance as a source of video frames and status changes for the app. The
 * constructor initializes the library, opens a handle, turns on fast startup, low latency and
 * download-speed reporting, and registers the video-frame callback. Play then applies the buffer
 * size and URL, starts playback and registers the event callback, while Stop removes that callback
 * and stops pulling and playing. Decoded frames arrive in VideoDataCallback, are copied into a
 * byte array that is reused while the frame size stays the same, and are raised through
 * VideoFrameReceived. Native events become LiveStatusData on StatusChanged, and Dispose or the
 * finalizer stops playback, ends any recording and closes the handle.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using NT;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Daniu
{
	public class GuestSmartPlayer : IDataProvider
	{
		/// <summary>
		/// Milliseconds a buffering episode must last, measured with Environment.TickCount, before
		/// BufferingBegin and progress are reported, so shorter stalls raise nothing until
		/// BufferingEnd.
		/// </summary>
		private const int _bufferingTimeout = 2000;

		/// <summary>
		/// Native event IDs that EventCallback compares against event_id; any ID not listed here
		/// falls through the switch and is ignored.
		/// </summary>
		private const uint EventUrlConnectionSuccess = 16777218;
		private const uint EventUrlConnectionFailed = 16777219;
		private const uint EventStreamDisconnected = 16777220;
		private const uint EventDataReceiveTimeout = 16777221;
		private const uint EventRecvedFirstKeyVideoPacket = 16777222;
		private const uint EventRecorderWriteSuccess = 16777223;
		private const uint EventStreamChange = 16777224;
		private const uint EventPlayBufferingBegin = 16777345;
		private const uint EventPlayBufferingProgress = 16777346;
		private const uint EventPlayBufferingEnd = 16777347;
		private const uint EventRecvDataCallback = 16777361;

		#region Private Fields

		/// <summary>
		/// Set once BufferingBegin has been raised for the current episode, so that it is raised
		/// only once per episode; _bufferingStartTick holds the tick count at which the episode
		/// began.
		/// </summary>
		private bool _bufferingStarted;
		private int _bufferingStartTick;

		/// <summary>
		/// Holds the latest frame; the CustomFrameData wrapper in _customFrame is rebuilt only when
		/// this object is replaced.
		/// </summary>
		private VideoFrameData _videoFrameData;

		private readonly IntPtr _playerHandle;
		/// <summary>
		/// The delegates live in readonly fields so they stay reachable for the player's whole
		/// lifetime; passing a method group straight to the native call would create a delegate the
		/// collector could reclaim while native code still holds its pointer.
		/// </summary>
		private readonly SP_SDKVideoFrameCallBack _videoDataCallback;
		private readonly SP_SDKEventCallBack _eventCallback;
		#endregion


		#region Private Properties

		private bool _disposed;
		/// <summary>
		/// Sent to NT_SP_SetBuffer only when Play runs, so a change made after Play takes effect on
		/// the next Play.
		/// </summary>
		private int _buffer;
		private bool _isMute;
		private bool _recording;

		#endregion

		#region IDataProvider

		/// <summary>
		/// Becomes true only after every native call in Play succeeds, and false only after Stop
		/// succeeds; an exception in either leaves the previous value in place.
		/// </summary>
		public bool IsPlaying { get; private set; }

		#endregion

		#region Public Propertices

		public bool IsMute
		{
			get { return _isMute; }
			set
			{
				// The native call is made only when the value changes. The field is updated before
				// the call, so after a failed call that throws, IsMute still returns the requested
				// value.
				if (_isMute != value)
				{
					_isMute = value;
					// Every native call picks the x64 or x86 binding from
					// Environment.Is64BitProcess, and a nonzero result is turned into an
					// InvalidOperationException; mute is sent as 1 or 0.
					uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0) : NTSmartPlayerSDK_x86.NT_SP_SetMute(_playerHandle, _isMute ? 1 : 0);
					if (result != 0)
					{
						throw new InvalidOperationException("Set mute failed.");
					}
				}
			}
		}

		public int Buffer
		{
			get { return _buffer; }
			set
			{
				if (_buffer != value)
				{
					_buffer = value;
				}
			}
		}

		#endregion

		#region Constructor

		public GuestSmartPlayer(string url, string guestPlayerKey)
		{
			// Sets the default before any native call so that Play always has a buffer value to
			// send.
			Buffer = 800;
			_currentUrl = url;
			
			ProviderTypes = new List<string> { "GuestPullUrl"};
			Key = guestPlayerKey;

			//初始化SDK
			uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_Init(0, IntPtr.Zero) : NTSmartPlayerSDK_x86.NT_SP_Init(0, IntPtr.Zero);
			// Each setup step must succeed before the next one runs, and the first nonzero result
			// aborts construction with an exception.
			if (result != 0)
			{
				throw new InvalidOperationException("Initialize SDK failed.");
			}

			//成员变量初始化
			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero) : NTSmartPlayerSDK_x86.NT_SP_Open(out _playerHandle, IntPtr.Zero, 0, IntPtr.Zero);
			if (result != 0)
			{
				throw new InvalidOperationException("Open player failed.");
			}

			// These options apply to the handle that NT_SP_Open just returned, so they must follow
			// it.
			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetFastStartup(_playerHandle, 1) : NTSmartPlayerSDK_x86.NT_SP_SetFastStartup(_playerHandle, 1);
			if (result != 0)
			{
				throw new InvalidOperationException("Set fast startup failed.");
			}

			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetLowLatencyMode(_playerHandle, 1) : NTSmartPlayerSDK_x86.NT_SP_SetLowLatencyMode(_playerHandle, 1);
			if (result != 0)
			{
				throw new InvalidOperationException("Set low latency failed.");
			}

			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1) : NTSmartPlayerSDK_x86.NT_SP_SetReportDownloadSpeed(_playerHandle, 1, 1);
			if (result != 0)
			{
				throw new InvalidOperationException("Set report download speed failed.");
			}

			//设置视频数据回调函数
			_videoDataCallback = VideoDataCallback;
			// Both callbacks are bound to fields before InitPlayer hands _videoDataCallback to
			// native code; the event callback is registered later, in Play.
			_eventCallback = EventCallback;
			InitPlayer();
		}

		/// <summary>
		/// Runs ReleaseResources only when Dispose has not already suppressed finalization.
		/// </summary>
		~GuestSmartPlayer()
		{
			ReleaseResources();
		}

		/// <summary>
		/// The frame callback is registered once for the handle's lifetime, unlike the event
		/// callback, which Play and Stop register and remove.
		/// </summary>
		private void InitPlayer()
		{
			//设置视频数据回调函数
			uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback) : NTSmartPlayerSDK_x86.NT_SP_SetVideoFrameCallBack(_playerHandle, 1, IntPtr.Zero, _videoDataCallback);
			if (result != 0)
			{
				throw new InvalidOperationException("Register VideoDataCallback failed.");
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// lock(this) serializes concurrent Stop calls only, since Play and ReleaseResources do not
		/// take the lock. The event callback is removed before pulling and playing stop, and any
		/// failing step throws and leaves IsPlaying true.
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				// A zero handle makes Stop do nothing.
				if (_playerHandle != IntPtr.Zero)
				{
					//注销事件回调函数
					uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null) : NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, null);
					if (result != 0)
					{
						throw new InvalidOperationException("unRegister EventCallback failed.");
					}
					//停止从RTSP服务器拉流
					result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_StopPullStream(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_StopPullStream(_playerHandle);
					if (result != 0)
					{
						throw new InvalidOperationException("NT_SP_StopPullStream failed.");
					}

					//停止播放音视频
					result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
					if (result != 0)
					{
						throw new InvalidOperationException("Stop player failed.");
					}
					IsPlaying = false;
				}
			}
		}

		#endregion
		
		/// <summary>
		/// The URL is stored before the native call, so even if the switch fails and throws, a
		/// later Play uses the new URL.
		/// </summary>
		public void SwitchUrl(string url)
		{
			_currentUrl = url;
			uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SwitchURL(_playerHandle, _currentUrl, 0, 0) : NTSmartPlayerSDK_x86.NT_SP_SwitchURL(_playerHandle, _currentUrl, 0, 0);
			if (result != 0)
			{
				throw new InvalidOperationException("Player switch url failed._currentUrl:" + _currentUrl );
			}
		}
		/// <summary>
		/// The buffer and URL must be set before StartPlay. The event callback is registered only
		/// after StartPlay succeeds, and Stop removes it again.
		/// </summary>
		public void Play()
		{
			// A null or empty URL is rejected before any native call is made.
			if (string.IsNullOrEmpty(_currentUrl))
				throw new InvalidOperationException("url is Empty.");
			uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetBuffer(_playerHandle, Buffer) : NTSmartPlayerSDK_x86.NT_SP_SetBuffer(_playerHandle, Buffer);
			if (result != 0)
			{
				throw new InvalidOperationException("Set buffer failed.");
			}
			//设置RTSP视频监控地址
			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetURL(_playerHandle, _currentUrl) : NTSmartPlayerSDK_x86.NT_SP_SetURL(_playerHandle, _currentUrl);
			if (result != 0)
			{
				throw new InvalidOperationException("Set url failed.");
			}

			//播放设置的RTSP视频监控
			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_StartPlay(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_StartPlay(_playerHandle);
			if (result != 0)
			{
				throw new InvalidOperationException("Start player failed.");
			}

			result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback) : NTSmartPlayerSDK_x86.NT_SP_SetEventCallBack(_playerHandle, IntPtr.Zero, _eventCallback);
			if (result != 0)
			{
				throw new InvalidOperationException("Register EventCallback failed.");
			}

			IsPlaying = true;
		}

		#region IDisposable Members

		public event EventHandler<CustomFrameData> VideoFrameReceived;
		public event EventHandler<LiveStatusData> StatusChanged;

		/// <summary>
		/// Starts empty, so the first frame always resizes it. VideoFrameData.Data and the event
		/// arguments reference this same array, so each new frame overwrites what earlier handlers
		/// were given.
		/// </summary>
		private byte[] _frameBuffer = new byte[0];
		private DateTime _lastTime = DateTime.Now.AddSeconds(-10);
		private string _currentUrl;
		private CustomFrameData _customFrame;

		/// <summary>
		/// Runs StopPlay, then StopRecord, then Close. _disposed is set only at the end, so if any
		/// step throws, a later call retries from the start, and once it completes, further calls
		/// do nothing.
		/// </summary>
		private void ReleaseResources()
		{
			if (!_disposed)
			{
				//播放器句柄不为NULL时
				if (_playerHandle != IntPtr.Zero)
				{
					//停止播放音视频
					uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_StopPlay(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_StopPlay(_playerHandle);
					if (result != 0)
					{
						throw new InvalidOperationException("Stop player failed.");
					}

					StopRecord();

					//关闭播放器
					result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_Close(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_Close(_playerHandle);
					if (result != 0)
					{
						throw new InvalidOperationException("Close player failed.");
					}
				}
				_disposed = true;
			}
		}

		/// <summary>
		/// Calls the native recorder stop only while _recording is set, and clears the flag only
		/// after that call succeeds, so a failure leaves it set for a retry.
		/// </summary>
		public void StopRecord()
		{
			if (_recording)
			{
				// mp4 文件需要调用停止录像接口保存录像数据
				uint result = Environment.Is64BitProcess ? NTSmartPlayerSDK_x64.NT_SP_StopRecorder(_playerHandle) : NTSmartPlayerSDK_x86.NT_SP_StopRecorder(_playerHandle);
				if (result != 0)
				{
					throw new InvalidOperationException("Stop recorder failed.");
				}
				_recording = false;
			}
		}

		#endregion

		#region Private Callback Methods

		/// <summary>
		/// Reads the frame header from the native pointer and copies height * stride0_ bytes of
		/// plane0_ into _frameBuffer. For example, height 720 and stride0_ 2560 give 1,843,200
		/// bytes, and the array is resized only when that total changes.
		/// </summary>
		private void VideoDataCallback(IntPtr handle, IntPtr userData, uint status, IntPtr frame)
		{
			NT_SP_VideoFrame frameData = Marshal.PtrToStructure<NT_SP_VideoFrame>(frame);
			var width = frameData.width_;
			var height = frameData.height_;
			var totalSize = height * frameData.stride0_;
			
			if (_frameBuffer.Length != totalSize)
				Array.Resize(ref _frameBuffer, totalSize);
			Marshal.Copy(frameData.plane0_, _frameBuffer, 0, totalSize);
			
			// A new VideoFrameData is created only when none exists or when both width and height
			// differ; otherwise the existing object is updated in place. A change from 1280x720 to
			// 1280x1080 is updated in place because the width matches.
			if (_videoFrameData == null || _videoFrameData != null && _videoFrameData.Width != width && _videoFrameData.Height != height)
			{
				_videoFrameData = new VideoFrameData(width, height, _frameBuffer);
			}
			else
			{
				_videoFrameData.Width = width;
				_videoFrameData.Height = height;
				_videoFrameData.Data = _frameBuffer;
			}

			// The wrapper is reused for every frame until the frame object above is replaced.
			if (_customFrame == null || _customFrame.FrameData != _videoFrameData)
				_customFrame = new CustomFrameData(ProviderTypes, _videoFrameData);
			// Raised synchronously inside the native callback with the shared buffer, so a handler
			// that keeps the pixels must copy them before returning.
			VideoFrameReceived?.Invoke(this, _customFrame);
		}

		/// <summary>
		/// Maps native event IDs to StatusChanged notifications. For stream-change and
		/// buffering-progress events, param1 carries the detail value and is cast to int.
		/// </summary>
		private void EventCallback(IntPtr handle, IntPtr userData, uint eventID, long param1, long param2, ulong param3, string param4, string param5, IntPtr param6)
		{
			switch (eventID)
			{
				case EventUrlConnectionSuccess: //连接地址成功
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.StatusSucceed));
					break;
				case EventUrlConnectionFailed: //连接地址失败
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.StatusError));
					break;
				case EventStreamDisconnected: //与流媒体服务器断开连接
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.StatusError));
					break;
				// A receive timeout is reported as LiveStatus.CustomData rather than as an error
				// status.
				case EventDataReceiveTimeout: //超时没有数据收到
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.CustomData));
					break;
				case EventStreamChange: //监控点状态变化
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.StatusClosed, (int)param1));
					break;
				// Only records the start tick and resets the flag; nothing is raised until the
				// timeout passes.
				case EventPlayBufferingBegin: //播放器缓冲一次缓冲开始
					_bufferingStarted = false;
					_bufferingStartTick = Environment.TickCount;
					break;
				case EventPlayBufferingProgress: //播放器缓冲中
					// Reports progress only once the episode has lasted at least
					// _bufferingTimeout, and the first qualifying event raises BufferingBegin
					// first. With begin at tick 10,000, progress at 11,500 is dropped, while
					// progress at 12,100 raises BufferingBegin and then BufferingProgress. The int
					// subtraction stays correct when TickCount wraps.
					if (Environment.TickCount - _bufferingStartTick >= _bufferingTimeout)
					{
						if (!_bufferingStarted)
						{
							StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferingBegin));
							_bufferingStarted = true;
						}
						StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferingProgress, (int)param1));
					}
					break;
				// BufferingEnd is raised even when BufferingBegin never was, as happens for a
				// stall shorter than _bufferingTimeout.
				case EventPlayBufferingEnd: //播放器缓冲结束
					_bufferingStarted = false;
					StatusChanged?.Invoke(this, new LiveStatusData(LiveStatus.BufferingEnd));
					break;
				//接收到数据(param1为间隔时间内累计的数据量)
				case EventRecvDataCallback:
					int rDataLength = (int)param1;
					if ((DateTime.UtcNow - _lastTime >= TimeSpan.FromMinutes(1)) && (rDataLength / 1024) <= 100)
					{
						_lastTime = DateTime.UtcNow;
					}
					break;
				case EventRecvedFirstKeyVideoPacket:
					break;
				//录像文件写文件成功
				case EventRecorderWriteSuccess:
					break;
			}
		}

		/// <summary>
		/// If ReleaseResources throws, SuppressFinalize is not reached and the finalizer will
		/// attempt the release again.
		/// </summary>
		public void Dispose()
		{
			ReleaseResources();
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// The constructor fixes ProviderTypes to the single entry "GuestPullUrl" and sets Key from
		/// guestPlayerKey; neither can change afterwards.
		/// </summary>
		public IList<string> ProviderTypes { get; }
		public string Key { get; }

		#endregion
	}
}
