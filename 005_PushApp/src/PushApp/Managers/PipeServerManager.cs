/*
 * Runs a named-pipe command server for a controlling process and routes its text commands to the
 * push, preview and device managers. A background thread started by Start reads each message and
 * HandleCommand acts on it. Replies go back over the same pipe through SendToClient. For streams
 * of frame bytes it opens one DatePushPipeClient per tag, named from the process id passed to
 * SetDataPipeName, and keeps them in _clients by name, where SendFrameData finds them from the
 * other managers' frame callbacks. SetDataPipeName therefore has to be called before any command
 * that opens a client pipe.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO.Pipes;
using System.Text;
using System.Threading;
using Accord.Video.DirectShow;
using PushApp.Helpers;
using Alsaren.miviVel.Push.Configuration;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

namespace PushApp.Managers
{
    public class PipeServerManager : IDisposable
    {
        private NamedPipeServerStream _messagePipeServer;
        private Thread _receiveCommandThread;
        /// <summary>
        /// Receive buffer for one read; each read yields at most 65535 bytes, which are decoded as
        /// UTF-8 into one command string.
        /// </summary>
        private byte[] _receiveData = new byte[65535];

        /// <summary>
        /// Process id of the pipe's peer, used as the prefix of every client pipe name; until
        /// SetDataPipeName is called it stays 0, so names come out as "0_Camera" and so on.
        /// </summary>
        private int _receivedProcessId;
        private string _pipeName;

        private static PipeServerManager _instance;

        /// <summary>
        /// Open client pipes keyed by full pipe name such as "4120_Camera"; a key present here
        /// means StartPushPipe has run and StopPushPipe has not yet been called for it.
        /// </summary>
        private ConcurrentDictionary<string, DatePushPipeClient> _clients;

        /// <summary>
        /// Created on first access, and the constructor opens the server pipe at that point, so
        /// merely touching Instance creates the pipe.
        /// </summary>
        public static PipeServerManager Instance => _instance ?? (_instance = new PipeServerManager());

        private PipeServerManager()
        {
            var pro = Process.GetCurrentProcess();
            // The pipe is named after this process's own id, so a peer that knows the id, for
            // example 4120, connects to the pipe named "4120".
            _pipeName = pro.Id.ToString();
            // Message mode keeps each Write a separate message, so a read returns at most one
            // command; at most two server instances may exist under this name.
            _messagePipeServer = new NamedPipeServerStream(_pipeName, PipeDirection.InOut, 2, PipeTransmissionMode.Message, PipeOptions.Asynchronous);
            _clients = new ConcurrentDictionary<string, DatePushPipeClient>();
        }

        public void Start()
        {
            // The null check makes repeated Start calls harmless; only the first one creates the
            // thread.
            if (_receiveCommandThread == null)
            {
                // A background thread, so it does not keep the process alive at exit.
                _receiveCommandThread = new Thread(ReceiveCommandThreadPrc) { IsBackground = true };
                _receiveCommandThread.Start();
                PushLogger.WriteLineInfo("Start Pipe Server");
            }
        }

        public void Stop()
        {
            // The server is only shut down while a client is connected; otherwise it is left open.
            if (_messagePipeServer.IsConnected)
            {
                ShutDownPipedStream();
            }
        }

        public void SetDataPipeName(int processId)
        {
            // Stored as given; it only affects names built by later StartPipe, StopPipe and
            // status-pipe calls, so a change between a start and its stop makes the stop miss the
            // open client.
            _receivedProcessId = processId;
        }

        private void ShutDownPipedStream()
        {
            if (_messagePipeServer != null)
            {
                // The field is set to null after Disconnect, Close and Dispose, so the null check
                // above stops a second shutdown from running.
                _messagePipeServer.Disconnect();
                _messagePipeServer.Close();
                _messagePipeServer.Dispose();
                _messagePipeServer = null;
            }
        }

        /// <summary>
        /// Blocks for a client, then loops on reads until the pipe can no longer be read; when the
        /// client closes its end, the pipe is disconnected and waits for the next client.
        /// </summary>
        private void ReceiveCommandThreadPrc()
        {
            // Blocks the receive thread until the first client connects; nothing is read before
            // that.
            _messagePipeServer.WaitForConnection();
            while (_messagePipeServer.CanRead)
            {
                try
                {
                    // A return of 0 means the client closed its end; no reply is sent for that pass.
                    var read = _messagePipeServer.Read(_receiveData, 0, _receiveData.Length);
                    if (read > 0)
                    {
                        var msg = UTF8Encoding.UTF8.GetString(_receiveData, 0, read);
                        PushLogger.WriteLineInfo("[PipeServerManager] ReceiveCmd:" + msg);
                        HandleCommand(msg);
                    }
                    else
                    {
                        _messagePipeServer.Disconnect();
                        _messagePipeServer.WaitForConnection();
                    }
                }
                catch (Exception ex)
                {
                    // A failure in a read or in handling a command is logged and answered with
                    // "Error", after which the loop reads again while the pipe can still be read.
                    PushLogger.WriteLineError($"Receive Cmd Error:{ex}");
                    SendToClient("Error");
                }
            }
        }

        /// <summary>
        /// Handles one command read from the pipe and sends its reply.
        /// </summary>
        internal void HandleCommand(string msg)
        {
            // An empty or null message only gets a "Success" reply and changes nothing.
            if (string.IsNullOrEmpty(msg)) { SendToClient("Success"); return; }
            // Commands are matched by exact text or by prefix, checked from top to bottom;
            // arguments follow an '=' and are extracted by GetArgValue.
            if (msg == "Kill")
            {
                // The reply is sent first because KillApp ends the process; SendToClient waits for
                // the pipe to drain, so the peer has read "Success" before the kill.
                SendToClient("Success");
                KillApp();
                return;
            }
            if (msg == "StartPush")
            {
                // The reply here comes from StartPipe as "StartMix=W|H", for example
                // "StartMix=1920|1080", not from the final "Success".
                PushManager.Instance.StartPusher();
                StartPipe(CommonConfig.ScreenResolution, "Mix");
                return;
            }
            if (msg == "StopPush")
            {
                PushManager.Instance.StopPusher();
                StopPipe("Mix");
                return;
            }
            // StartsWith means "StartPreviewCamera=abc" passes "abc" as the device id; the reply
            // is "StartPreviewCamera=W|H" from the selected camera's frame size.
            if (msg.StartsWith("StartPreviewCamera"))
            {
                var deviceId = GetArgValue(msg);
                var camera = DeviceHelper.Instance.SetSelectedCamera(deviceId);
                PreviewManager.Instance.StartPreviewCamera(camera.Source, camera.VideoResolution);
                StartPipe(camera.VideoResolution.FrameSize, "PreviewCamera");
                return;
            }
            // Stopping looks the camera up again by id and replies "StopPreviewCameraSuccess"
            // through StopPipe.
            if (msg.StartsWith("StopPreviewCamera"))  
            {
                var deviceId = GetArgValue(msg);
                var camera = DeviceHelper.Instance.SetSelectedCamera(deviceId);
                PreviewManager.Instance.StopPreviewCamera(camera.Source);
                StopPipe("PreviewCamera");
                return;
            }
            if (msg.StartsWith("StartPreviewTerminal"))
            {
                // The argument is "type,info", e.g. "TerminalLive,xyz" splits into "TerminalLive"
                // and "xyz"; a comma inside the info part gives more than two pieces and an
                // "Error" reply.
                var args = GetArgValue(msg).Split(',');
                if (args.Count() == 2)
                {
                    var terminalType = args[0];
                    var terminalInfo = args[1];
                    // "TerminalLive" selects a remote terminal described by the info string; any
                    // other type treats the info as a local capture device id.
                    if (terminalType == "TerminalLive")
                    {
                        var info = new TerminalInfo(terminalInfo);
                        PreviewManager.Instance.StartPreviewRemoteTerminal(info);
                        // A parsed width or height of 0 means no client pipe is opened and the
                        // peer gets "Error".
                        if (info.TerminalWidth != 0 && info.TerminalHeight != 0)
                        {
                            StartPipe(new System.Drawing.Size(info.TerminalWidth, info.TerminalHeight), "PreviewTerminal");
                        }
                        else
                        {
                            SendToClient("Error");
                        }
                    }
                    else
                    {
                        var terminal = DeviceHelper.Instance.SetSelectedCamera(terminalInfo);
                        PreviewManager.Instance.StartPreviewLocalTerminal(terminal.Source, terminal.VideoResolution);
                        StartPipe(terminal.VideoResolution.FrameSize, "PreviewTerminal");
                    }
                    return;
                }
                else
                {
                    SendToClient("Error");
                }
                return;
            }
            if (msg.StartsWith("StopPreviewTerminal"))
            {
                var args = GetArgValue(msg).Split(',');
                if (args.Count() == 2)
                {
                    var terminalType = args[0];
                    var terminalInfo = args[1];
                    if (terminalType == "TerminalLive")
                    {
                        // For a remote terminal the raw info string is passed on as the player id.
                        PreviewManager.Instance.StopPreviewRemoteTerminal(terminalInfo);
                    }
                    else
                    {
                        // A local terminal id with no matching device skips the stop, yet StopPipe
                        // below still replies "StopPreviewTerminalSuccess".
                        var startTerminal = DeviceHelper.Instance.SetSelectedTerminal(terminalInfo);
                        if (startTerminal != null)
                        {
                            PreviewManager.Instance.StopPreviewLocalTerminal(startTerminal.Source);
                        }
                    }
                    StopPipe("PreviewTerminal");
                }
                else
                {
                    SendToClient("Error");
                }
                return;
            }
            // This branch has no return, so after it the chain below still runs and
            // ends in the final "Success" reply.
            if (msg.StartsWith("EnableScreen"))
            {
                if (bool.TryParse(GetArgValue(msg), out var enableScreen))
                {
                    PushManager.Instance.EnableScreen = enableScreen;
                    //如果开启了手机端推流，则需要关闭终端推流
                    if (enableScreen)
                    {
                        PushManager.Instance.EnableTerminal = false;
                    }
                }
            }
            // An argument that does not parse as a bool skips the return, so the message falls
            // through to the final "Success" reply without changing anything.
            if (msg.StartsWith("EnableCamera"))
            {
                if (bool.TryParse(GetArgValue(msg), out var enableCamera))
                {
                    PushManager.Instance.EnableCamera = enableCamera;
                    if (enableCamera)
                    {
                        // The "Camera" pipe is opened or closed here even when the EnableCamera
                        // setter ignored the value because it was unchanged or no camera id is
                        // set.
                        StartPipe(CommonConfig.CameraResolution, "Camera");
                    }
                    else
                    {
                        StopPipe("Camera");
                    }
                    return;
                }
            }
            // Enabling opens the "TerminalStatus" pipe with the reply "TerminalStatus=True",
            // disabling replies "TerminalStatus=False" and closes it; an unparsable value falls
            // through to "Success".
            if (msg.StartsWith("EnableTerminal"))
            {
                if (bool.TryParse(GetArgValue(msg), out var enableTerminal))
                {
                    PushManager.Instance.EnableTerminal = enableTerminal;
                    //如果开启了终端推流，则需要关闭手机推流
                    if (enableTerminal)
                    {
                        PushManager.Instance.EnableScreen = false;
                        StartTerminalStatusPipe();
                    }
                    else
                    {
                        StopTerminalStatusaPipe();
                    }
                    return;
                }
            }
            // The guest info string is parsed by GuestInfo and the reply comes from
            // StartTerminalStatusPipe, so guest frames signal the same status pipe as terminal
            // frames.
            if (msg.StartsWith("GuestAcceptedInvitement"))
            {
                var guestInfo = new GuestInfo(GetArgValue(msg));
                PushManager.Instance.StartPullGuestUrl(guestInfo);
                StartTerminalStatusPipe();
                return;
            }
            if (msg.StartsWith("StopGuestPullUrl"))
            {
                PushManager.Instance.StopPullGuestUrl();
                StopTerminalStatusaPipe();
                return;
            }
            // From here the checks form one else-if chain; the branches that do not return
            // (CameraRegion, ImageRate, BackgroundPath, AudioIndex) end in the final "Success",
            // even when their value fails to parse.
            if (msg.StartsWith("CameraRegion"))
            {
                if (Enum.TryParse(GetArgValue(msg), out CameraRegion region))
                {
                    PushManager.Instance.ChangeRegion(region);
                }
            }
            else if (msg.StartsWith("ImageRate"))
            {
                if (double.TryParse(GetArgValue(msg), out var imageRate))
                {
                    PushManager.Instance.ChangeImageRate(imageRate);
                }
            }
            else if (msg.StartsWith("BackgroundPath"))
            {
                var path = GetArgValue(msg);
                PushManager.Instance.ChangeBackground(path);
            }
            else if (msg.StartsWith("TerminalDeviceId"))
            {
                var deviceId = GetArgValue(msg);
                var terminal = DeviceHelper.Instance.SetSelectedTerminal(deviceId);
                if (terminal != null)
                {
                    // The selected resolution is stored before ChangeTerminalDeviceId, which reads
                    // SelectedTerminalResolution to start the capture.
                    CommonConfig.TerminalResolution = terminal.VideoResolution.FrameSize;
                    PushManager.Instance.SelectedTerminalResolution = terminal.VideoResolution;
                    CommonConfig.PushConfig.IsLocalTerminal = true;
                    PushManager.Instance.ChangeTerminalDeviceId(terminal.Source);
                }
                // The reply is "TerminalSize=W|H"; when no device matched, it carries the size
                // stored by an earlier selection.
                var message = $"{"TerminalSize"}={CommonConfig.TerminalResolution.Width}|{CommonConfig.TerminalResolution.Height}";
                SendToClient(message);
                return;
            }
            else if (msg.StartsWith("CameraDeviceId"))
            {
                var deviceId = GetArgValue(msg);
                var device = DeviceHelper.Instance.SetSelectedCamera(deviceId);
                if (device != null)
                {
                    // SelectedCameraResolution is set before ChangeCameraDeviceId, which starts
                    // the capture with it; with no matching device the "CameraSize" reply repeats
                    // the earlier size.
                    CommonConfig.CameraResolution = device.VideoResolution.FrameSize;
                    PushManager.Instance.SelectedCameraResolution = device.VideoResolution;
                    PushManager.Instance.ChangeCameraDeviceId(device.Source);
                }
                var message = $"{"CameraSize"}={CommonConfig.CameraResolution.Width}|{CommonConfig.CameraResolution.Height}";
                SendToClient(message);
                return;
            }
            else if (msg.StartsWith("TerminalInfo"))
            {
                var info = GetArgValue(msg);
                // Switches to a remote terminal: the local flag is cleared first, and the reply
                // uses the width and height parsed from the info, which may differ from the player
                // resolution that ChangeTerminalInfo gives the pusher.
                CommonConfig.PushConfig.IsLocalTerminal = false;
                var terminalInfo = new TerminalInfo(info);
                PushManager.Instance.ChangeTerminalInfo(terminalInfo);
                CommonConfig.PushConfig.TerminalInfo = terminalInfo;
                var message = $"{"TerminalSize"}={terminalInfo.TerminalWidth}|{terminalInfo.TerminalHeight}";
                SendToClient(message);
                return;
            }
            else if (msg.StartsWith("AudioIndex"))
            {
                // The argument is "index,mode" with the second part an AudioMode name; a failed
                // index parse leaves index at 0, a failed mode parse leaves the default AudioMode,
                // and ChangeAudioIndex is called with those either way.
                var args = GetArgValue(msg).Split(',');
                if (args.Count() == 2)
                {
                    if (int.TryParse(args[0], out var index))
                    {
                        var result = DeviceHelper.Instance.SetSelectedAudioDevice(index);
                        // The stored index changes only when the device selection succeeded.
                        if (result)
                        {
                            if (index != CommonConfig.PushConfig.AudioDeviceIndex)
                            {
                                CommonConfig.PushConfig.AudioDeviceIndex = index;
                            }
                        }
                    }
                    if (Enum.TryParse(args[1], out AudioMode mode))
                    {
                        CommonConfig.PushConfig.Mode = mode;
                    }
                    PushManager.Instance.ChangeAudioIndex(index, mode);
                }
            }else if (msg.StartsWith("TerminalResolution"))
            {
                // The argument is a terminal id whose player resolution is queried; a zero width
                // or height opens no pipe and the peer gets "Error".
                var terminalId = GetArgValue(msg);
                var resolution = DataProviderManager.Instance.GetPlayerResolution(terminalId);
                if (resolution.Width != 0 && resolution.Height != 0)
                {
                    PushLogger.WriteLineInfo($"Get TerminalResolution:{resolution.Width},{resolution.Height}");
                    StartPipe(new System.Drawing.Size(resolution.Width, resolution.Height), "PreviewTerminal");
                }else{
                    SendToClient("Error");
                }

                return;
            }
            // Fallback reply for commands that matched nothing above or did not return, including
            // unknown commands.
            SendToClient("Success");
        }

        private void KillApp()
        {
            // Every client pipe is stopped before the process kills itself, since Kill ends the
            // process at once without running any disposal.
            foreach (var client in _clients.Values)
            {
                client.StopPushPipe();
            }
            _clients.Clear();
            PushLogger.WriteLineInfo("Kill push app");
            var pro = Process.GetCurrentProcess();
            pro.Kill();
        }

        private void StartPipe(Size resolution, string pipeTag)
        {
            // The peer is told the frame size first, e.g. tag "Camera" at 1280x720 sends
            // "StartCamera=1280|720", and only then is the client pipe "{pid}_Camera" created.
            var msg = $"Start{pipeTag}={resolution.Width}|{resolution.Height}";
            SendToClient(msg);
            var clientPipeName = $"{_receivedProcessId}_{pipeTag}";
            var client = new DatePushPipeClient(clientPipeName);
            // If a pipe with this name is already open, the new client is disposed and the
            // existing one keeps running; the peer has still received the Start reply.
            if (_clients.TryAdd(clientPipeName, client))
            {
                client.StartPushPipe();
            }
            else
            {
                client.Dispose();
            }
        }

        private void StopPipe(string pipeTag)
        {
            var clientPipeName = $"{_receivedProcessId}_{pipeTag}";
            // The "Stop{tag}Success" reply, e.g. "StopCameraSuccess", is sent whether or not a
            // client was open.
            if (_clients.TryRemove(clientPipeName, out var client))
            {
                client.StopPushPipe();
            }
            var message = "Stop" + $"{pipeTag}" + "Success";
            SendToClient(message);
        }

        /// <summary>
        /// 向C#端发送消息
        /// </summary>
        /// <param name="message"></param>
        private void SendToClient(string message)
        {
            PushLogger.WriteLineInfo("Send Message To Client:" + message);
            var messageByte = Encoding.UTF8.GetBytes(message);
            // Each call is one message in message mode; WaitForPipeDrain then blocks the calling
            // thread until the peer has read it.
            _messagePipeServer.Write(messageByte, 0, messageByte.Length);
            _messagePipeServer.WaitForPipeDrain();
        }

        public void SendFrameData(string pipeTag, byte[] data)
        {
            // Frames for a tag with no open client are dropped silently.
            var clientPipeName = $"{_receivedProcessId}_{pipeTag}";
            if (_clients.TryGetValue(clientPipeName, out var client))
            {
                client.SendFrameData(data);
            }
        }

        private void StartTerminalStatusPipe()
        {
            // Same pattern as StartPipe, with the fixed "TerminalStatus" tag and a
            // "TerminalStatus=True" reply instead of a size.
            SendToClient("TerminalStatus=True");
            var clientPipeName = $"{_receivedProcessId}_{"TerminalStatus"}";
            var client = new DatePushPipeClient(clientPipeName);
            if (_clients.TryAdd(clientPipeName, client))
            {
                client.StartPushPipe();
            }
            else
            {
                client.Dispose();
            }
        }
        private void StopTerminalStatusaPipe()
        {
            SendToClient("TerminalStatus=False");
            var clientPipeName = $"{_receivedProcessId}_{"TerminalStatus"}";
            if (_clients.TryRemove(clientPipeName, out var client))
            {
                client.StopPushPipe();
            }
        }

        public void NotifyTerminalActived()
        {
            var clientPipeName = $"{_receivedProcessId}_{"TerminalStatus"}";
            if (_clients.TryGetValue(clientPipeName, out var client))
            {
                // Each call sends a single byte of 1; it runs once per terminal or guest frame, so
                // the peer sees a stream of 1 bytes while such frames arrive.
                client.SendFrameData(new[] { Convert.ToByte(1) });
            }
        }

        private string GetArgValue(string arg)
        {
            // Returns the text after the first '=', e.g. "ImageRate=0.5" gives "0.5" and "a=b=c"
            // gives "b=c"; no '=' or an '=' at position 0 gives an empty string.
            var index = arg.IndexOf('=');
            if (index > 0)
            {
                return arg.Substring(index + 1, arg.Length - index - 1);
            }
            return string.Empty;
        }

        public void Dispose()
        {
            // Client pipes are stopped first; Stop then closes the server only if a client is
            // still connected.
            foreach (var client in _clients.Values)
            {
                client.StopPushPipe();
            }
            _clients.Clear();
            Stop();
        }
    }
}
