/*
 * Captures PCM audio from a DirectSound input device and streams it over a WebSocket as JSON
 * frames to a recognition service. start() builds an AudioRecorder whose callback appends bytes to
 * a shared byte queue, then opens the socket. The Opened handler starts a background sender thread
 * that drains the queue in FrameSize chunks and sends status 0 or 1 frames as _audioStatus allows.
 * stop() switches _audioStatus to last, so the sender sends a status 2 frame and exits. A received
 * message with status 2 or a nonzero code, or a socket error, calls end(), which stops the
 * recorder, disposes the socket, aborts the thread and clears the queue.
 */
using Newtonsoft.Json;
using Recorder;
using System;
using System.Collections.Generic;
using System.Linq;
using WebSocket4Net;
using Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation.result;
using System.Threading;
using Alsaren.miviVel.XunFeiAudio;

namespace Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation
{
    public class IatRecSDK
    {
        /// <summary>
        /// Raised with the raw socket message after this class has inspected it, and with a
        /// synthetic code -1 message on a socket error.
        /// </summary>
        public event EventHandler<MessageReceivedEventArgs> MessageReceived;


        WebSocket4Net.WebSocket _webSocket;


        /// <summary>
        /// Shared with the sender thread: only FIRST and CONTINUE let audio frames go out, and LAST
        /// makes it send the closing frame and stop; start() resets it to None.
        /// </summary>
        AudioStatus _audioStatus;
        /// <summary>
        /// True while not recording; the recorder callback drops incoming buffers while it is set.
        /// </summary>
        bool _stopRecord=true;
        /// <summary>
        /// Byte-level FIFO filled on the recorder's callback thread and drained by the sender
        /// thread; both lock on the queue itself while changing it.
        /// </summary>
        readonly Queue<byte> _bufferQueue = new Queue<byte>();
        Thread _recThread;
        string _scUrl;
      
        private Guid AudioDeviceId { get; set; }
        string _audioId;
        /// <summary>
        /// iatCommon and iatBusiness go only into the first frame. iatData is copied into each data
        /// frame, which then gets "status" and "audio" keys, so it must not already hold either key
        /// or the Add throws and ends the sender loop.
        /// </summary>
        Dictionary<string, object> iatCommon;
        Dictionary<string, object> iatBusiness;
        Dictionary<string, object> iatData;
        public IatRecSDK(Dictionary<string, object> iatCommon, Dictionary<string, object> iatBusiness, Dictionary<string, object> iatData, string url, string audioId)
        {
            this.iatCommon = iatCommon;
            this.iatBusiness = iatBusiness;
            this.iatData = iatData;
            _scUrl = url;
            _audioId = audioId;
        }

        /// <summary>
        /// Bytes taken from the queue per frame; the sender waits until strictly more than this
        /// many are queued.
        /// </summary>
        public int FrameSize = 1280;
        /// <summary>
        /// Milliseconds the sender sleeps after each loop pass; zero or less means no sleep.
        /// </summary>
        public int ThreadSleep = 20;

        /// <summary>
        /// Evaluated once when the object is built, so it follows the current directory at that
        /// moment.
        /// </summary>
        public string SaveVoiceRootDic = System.Environment.CurrentDirectory + "\\audio";

        /// <summary>
        /// Replaced with a new GUID on each start(), so this initial value is only seen before the
        /// first start.
        /// </summary>
        public string VoiceFlieName = Guid.NewGuid().ToString();

        public AudioRecorder SeaterAudioRecorder;

        /// <summary>
        /// Passed to the recorder on each start(); only the value 1 also sets its save folder and
        /// file name.
        /// </summary>
        public int IsSaveVoice = 0;

        /// <summary>
        /// Returns _stopRecord, so it is true when not recording: before the first start(), after
        /// stop() or end(), or after a failed start().
        /// </summary>
        public bool IsRec
        {
            get
            {
                return _stopRecord;
            }
        }

        public PcmFormat RecPcmFormat;

        public event EventHandler<PcmDataBufferAvailableEventArgs> PcmDataBufferAvailableEvent;

        /// <summary>
        /// Each call makes a new file name and recorder, but the websocket is reused if one already
        /// exists; an error is written to the console, leaves the state stopped and is thrown on.
        /// </summary>
        public void start()
        {
            try
            {
                // Drops audio left from an earlier session so the first frame holds only new
                // audio.
                _bufferQueue.Clear();
                _stopRecord = false;

                _audioStatus = AudioStatus.None;
                // A sender thread still running from a previous session is aborted so it does not
                // drain the new session's queue.
                if (_recThread != null && _recThread.ThreadState != ThreadState.Stopped)
                {
                    _recThread.Abort();
                    _recThread = null;
                }


                // Picks the first capture device whose lowercased module name equals _audioId, so
                // _audioId must be lowercase to match. With no match the lookup yields null, the
                // dereference throws, and the catch below marks the state stopped and rethrows.
                InputDevice audioSource = new InputDevice(SharpDX.DirectSound.DirectSoundCapture.GetDevices().FirstOrDefault(x => x.ModuleName.ToLower() == _audioId).DriverGuid);
                SeaterAudioRecorder = new AudioRecorder(audioSource);
                //  是否保存录音文件
                SeaterAudioRecorder.IsSaveVoice = IsSaveVoice;
                VoiceFlieName = Guid.NewGuid().ToString();
                if (IsSaveVoice == 1)
                {
                    SeaterAudioRecorder.SaveVoiceRootDic = SaveVoiceRootDic;
                    SeaterAudioRecorder.RootDirectory = SaveVoiceRootDic;
                    SeaterAudioRecorder.FileName = VoiceFlieName;
                }
                // Removing before adding keeps the handler attached once to this recorder.
                SeaterAudioRecorder.PcmDataBufferAvailable -= AudioRecorder_PcmDataBufferAvailable;
                SeaterAudioRecorder.PcmDataBufferAvailable += AudioRecorder_PcmDataBufferAvailable;
                // A null RecPcmFormat falls back to a default-constructed PcmFormat.
                SeaterAudioRecorder.StartMonitoring(RecPcmFormat != null ? RecPcmFormat : new Recorder.PcmFormat());

                // The socket and its handlers are created only when none exists; end() nulls it,
                // so the next start() after a finished session builds a fresh one.
                if (_webSocket == null)
                {
                    _webSocket = new WebSocket(_scUrl);
                    _webSocket.Opened += WebSocket_OpenedByRec;
                    _webSocket.Error += WebSocket_Error;
                    _webSocket.MessageReceived += WebSocket_MessageReceived;
                }
                _webSocket.Open();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                _stopRecord = true;
                throw;
            }
        }

        /// <summary>
        /// Marks the stream as last so the sender thread sends the final status 2 frame; the
        /// session ends when the service answers it.
        /// </summary>
        public void stop()
        {
            try
            {
                _stopRecord = true;
                if (SeaterAudioRecorder != null)
                {
                    SeaterAudioRecorder.StopRecording();
                    SeaterAudioRecorder = null;
                }
                _audioStatus = AudioStatus.SCY_AUDIO_SAMPLE_LAST;
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// With forceStop the session is torn down at once through end() instead of waiting for the
        /// service's status 2 answer; otherwise it behaves like stop().
        /// </summary>
        public void stop(Boolean forceStop)
        {
            if (forceStop)
            {
                _audioStatus = AudioStatus.SCY_AUDIO_SAMPLE_LAST;
                end();
            }
            else
            {
                stop();
            }
        }
        /// <summary>
        /// Runs on the recorder's callback; once _stopRecord is set, buffers are neither queued nor
        /// forwarded.
        /// </summary>
        private void AudioRecorder_PcmDataBufferAvailable(object sender, PcmDataBufferAvailableEventArgs e)
        {
            if (_stopRecord)
            {
                return;
            }
            int length = e.PcmDataBuffer.Length;
            byte[] data = new byte[length];
            Array.Copy(e.PcmDataBuffer, data, length);
            lock (_bufferQueue)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    _bufferQueue.Enqueue(data[i]);
                }
            }

            // Subscribers receive the original event args; any exception they throw is swallowed
            // so it cannot break the recorder callback.
            if (PcmDataBufferAvailableEvent != null)
            {
                try
                {
                    PcmDataBufferAvailableEvent(sender, e);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Runs on each successful open, so each start() that opens the socket gets its own sender
        /// thread; as a background thread it does not keep the process alive.
        /// </summary>
        private void WebSocket_OpenedByRec(object sender, EventArgs e)
        {
            _recThread = new Thread(AudioThreadRun);
            _recThread.IsBackground = true;
            _recThread.Start();
        }
        private void AudioThreadRun()
        {
            try
            {
                while (true)
                {
                    byte[] arrayBytes = null;
                    // Strictly greater than: with FrameSize 1280, a queue of 1280 bytes waits for
                    // the next callback, while 1281 bytes yields one frame and leaves 1. Bytes
                    // still below the threshold when stop() runs are not sent.
                    if (_bufferQueue.Count > FrameSize)
                    {
                        lock (_bufferQueue)
                        {
                            List<byte> data = new List<byte>();
                            for (int i = 0; i < FrameSize; i++)
                            {
                                data.Add(_bufferQueue.Dequeue());
                            }
                            arrayBytes = data.ToArray();
                        }
                    }

                    //  发送数据
                    if (arrayBytes != null && arrayBytes.Length > 0 && _audioStatus != AudioStatus.SCY_AUDIO_SAMPLE_LAST)
                    {
                        // Each frame is a fresh dictionary; the status 0 frame also carries the
                        // common and business sections.
                        Dictionary<string, object> send = new Dictionary<string, object>();
                        if (_audioStatus == AudioStatus.SCY_AUDIO_SAMPLE_FIRST)
                        {
                            Dictionary<string, object> data = new Dictionary<string, object>(iatData);
                            data.Add("status", 0);
                            data.Add("audio", Convert.ToBase64String(arrayBytes));
                            send.Add("common", iatCommon);
                            send.Add("business", iatBusiness);
                            send.Add("data", data);
                            // If the socket is not open the frame is dropped, yet the status still
                            // moves to CONTINUE.
                            if (_webSocket != null && _webSocket.State == WebSocketState.Open)
                            {
                                _webSocket.Send(JsonConvert.SerializeObject(send, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                            }
                            _audioStatus = AudioStatus.SCY_AUDIO_SAMPLE_CONTINUE;
                        }
                        else if (_audioStatus == AudioStatus.SCY_AUDIO_SAMPLE_CONTINUE)
                        {
                            Dictionary<string, object> data = new Dictionary<string, object>(iatData);
                            data.Add("status", 1);
                            data.Add("audio", Convert.ToBase64String(arrayBytes));
                            send.Add("data", data);

                            if (_webSocket != null && _webSocket.State == WebSocketState.Open)
                            {
                                _webSocket.Send(JsonConvert.SerializeObject(send, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                            }
                        }
                    }
                    else if (_audioStatus == AudioStatus.SCY_AUDIO_SAMPLE_LAST)
                    {
                        // Reached when the status is LAST; any chunk dequeued in this pass is
                        // discarded, and a status 2 frame with empty audio closes the stream.
                        Dictionary<string, object> send = new Dictionary<string, object>();
                        {
                            Dictionary<string, object> data = new Dictionary<string, object>(iatData);
                            data.Add("status", 2);
                            data.Add("audio", "");
                            send.Add("data", data);

                            // With the socket closed or already disposed by end(), the thread
                            // returns without sending the closing frame.
                            if (_webSocket == null || _webSocket.State != WebSocketState.Open)
                            {
                                return;
                            }
                            _webSocket.Send(JsonConvert.SerializeObject(send, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore }));
                            // After the closing frame the loop ends and the thread finishes; the
                            // service's reply then triggers end() through the message handler.
                            break;
                        }
                    }
                    // The sleep is skipped once end() has cleared _recThread; an abort during the
                    // sleep lands in the outer catch.
                    if (ThreadSleep > 0)
                    {
                        try
                        {
                            if (_recThread != null && _recThread.IsAlive)
                            {
                                Thread.Sleep(ThreadSleep);
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        private void WebSocket_MessageReceived(object sender, MessageReceivedEventArgs e)
        {
            try
            {
                if (e != null && !string.IsNullOrEmpty(e.Message))
                {
                    // A null or empty message skips parsing and is only forwarded; a parse failure
                    // throws into the empty catch, so that message is not forwarded.
                    ResponseData rspData = JsonConvert.DeserializeObject<ResponseData>(e.Message);
                    // A null result or any nonzero code is treated as an error and ends the
                    // session; with code 0, only a payload status of 2 ends it.
                    if (rspData != null && 0 == rspData.code)
                    {
                        if (rspData.Payload != null)
                        {
                            Data data = rspData.Payload;
                            if (2 == data.status)
                            {
                                //遇到识别的最后一帧，结束
                                end();
                            }
                        }
                    }
                    else
                    {
                        //出现错误，结束
                        end();
                    }
                }
                // end() runs before forwarding, so subscribers already see the session stopped
                // when handling the final or error message.
                if (MessageReceived != null)
                {
                    MessageReceived(sender, e);
                }
            }
            catch (Exception)
            {
            }
        }
        private void WebSocket_Error(object sender, EventArgs e)
        {
            // Tears down first, then reports the failure to subscribers as a ResponseData with
            // code -1 serialized to JSON, so they can parse it like a service reply.
            end();
            if (MessageReceived != null)
            {
                MessageReceivedEventArgs message = new MessageReceivedEventArgs(JsonConvert.SerializeObject(new ResponseData { code = -1, message = "WebSocket fall" }));
                MessageReceived(sender, message);
            }
        }
        /// <summary>
        /// Each step sits in its own try, so a failure in one still lets the rest run; because each
        /// field is checked and nulled, repeated calls are harmless.
        /// </summary>
        private void end()
        {
            try
            {
                _stopRecord = true;
                if (SeaterAudioRecorder != null)
                {
                    SeaterAudioRecorder.StopRecording();
                    SeaterAudioRecorder = null;
                }
            }
            catch (Exception)
            {

            }
            try
            {
                if (_webSocket != null)
                {
                    _webSocket.Dispose();
                    _webSocket = null;
                }
            }
            catch (Exception)
            {

            }
            try
            {
                // Aborting ends the sender wherever it is, so any frame not yet sent is lost; the
                // next start() begins again with a cleared queue.
                if (_recThread != null)
                {
                    _recThread.Abort();
                    _recThread = null;
                }
            }
            catch (Exception)
            {

            }
            try
            {
                if (_bufferQueue != null)
                {
                    _bufferQueue.Clear();
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
