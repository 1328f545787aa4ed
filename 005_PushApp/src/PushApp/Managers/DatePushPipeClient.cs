/*
 * Sends raw frame buffers one way over a local named pipe to a reader process. The stream is
 * created in the constructor, connected by StartPushPipe, written by SendFrameData and closed by
 * StopPushPipe or Dispose; after a stop the stream is null, so this instance cannot reconnect.
 */
using System;
using System.Diagnostics;
using System.IO.Pipes;
using PushApp.Helpers;

namespace PushApp.Managers {
    public class DatePushPipeClient :IDisposable {
        private NamedPipeClientStream _dataPipeClient;
        private string _pipeName;
        private object _locker = new object();

        public DatePushPipeClient(string pipeName) {
            _pipeName = pipeName;
            _dataPipeClient = new NamedPipeClientStream(".", pipeName, PipeDirection.Out, PipeOptions.WriteThrough);
        }

        public void StartPushPipe() {
            try {
                if (_dataPipeClient != null && !_dataPipeClient.IsConnected) {
                    // Waits up to 10 seconds for the reader; any failure, including a timeout,
                    // terminates the whole process.
                    _dataPipeClient.Connect(10000);
                    PushLogger.WriteLineInfo("Connect " + _pipeName + " Success");
                }
            }
            catch (Exception e) {
                PushLogger.WriteLineError($"StartPushPipe {_pipeName} Error:{e}");
                Process.GetCurrentProcess().Kill();
            }
        }

        public void StopPushPipe() {
            try {
                if (_dataPipeClient != null && _dataPipeClient.IsConnected) {
                    _dataPipeClient.Close();
                    _dataPipeClient.Dispose();
                    _dataPipeClient = null;

                    PushLogger.WriteLineInfo("Stop " + _pipeName + " Success");
                }
            }
            catch (Exception e) {
                PushLogger.WriteLineError($"StopPushPipe {_pipeName} Error:{e}");
            }
        }

        public void SendFrameData(byte[] frameData) {
            // The lock keeps concurrent frames from interleaving, and WaitForPipeDrain blocks
            // until the reader has consumed the bytes; errors are logged and the frame dropped, as
            // are frames sent while disconnected.
            lock (_locker) {
                try {
                    if (_dataPipeClient != null&& _dataPipeClient.IsConnected) {
                        _dataPipeClient.Write(frameData, 0, frameData.Length);
                        _dataPipeClient.WaitForPipeDrain();
                    }
                }
                catch (Exception e) {
                    PushLogger.WriteLineError($"SendFrameData Error:{_pipeName},{e}");
                }
            }
        }

        public void Dispose() {
            StopPushPipe();
            _pipeName = string.Empty;
        }
    }
}
