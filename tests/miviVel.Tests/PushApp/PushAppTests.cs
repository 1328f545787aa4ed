/*
 * Exercises the push application through its shared static configuration and singletons. It covers
 * command-line parsing into CommonConfig.PushConfig, TerminalInfo round-tripping, PushManager
 * starting and stopping a publisher, the PipeServerManager command pipe, and the video callbacks
 * of both player classes. Publisher layers are inspected through
 * NTSmartPublisherSDK_x64.Publishers. CommonConfig, PushManager.Instance and
 * DataProviderManager.Instance live for the whole process, so tests put back what later tests
 * would trip over, such as the audio mode, the background path and the camera listener. Where a
 * type needs a message-mode pipe, it is made with FormatterServices.GetUninitializedObject, and
 * its private fields and methods are reached by reflection.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.miviVel.Push.Configuration;
using miviVel.Windows.Player;
using NT;
using PushApp.Helpers;
using PushApp.Managers;
using Xunit;

namespace miviVel.Tests.PushApp
{
    public class PushAppTests
    {
        [Fact]
        public void CmdParseHelperAppliesKeysAndKeepsSettingsOnBadValues()
        {
            // The URL holds a second '=' so the Url assertion can check that the value is
            // everything after the key's own '=', not cut at the next one.
            CmdParseHelper.ParseCommand(new[]
            {
                "/p:pushurl=rtmp://127.0.0.1/live/a=b", "/p:type=0", "/p:region=BottomLeft", "/p:rate=0.5",
                "/p:adp=0", "/p:mode=Loudback", "/p:cid=standin-camera", "/p:tid=standin-capture"
            });
            var config = CommonConfig.PushConfig;
            Assert.Equal("rtmp://127.0.0.1/live/a=b", config.Url);
            // type=0 gives a local terminal; type=1 in the second parse turns it off again.
            Assert.True(config.IsLocalTerminal);
            Assert.Equal(CameraRegion.BottomLeft, config.Region);
            Assert.Equal(0.5, config.ImageRate);
            Assert.Equal(0, config.AudioDeviceIndex);
            Assert.Equal(AudioMode.Loudback, config.Mode);
            // Contains, not Equal: the stored id only has to include the given camera id.
            Assert.Contains("standin-camera", config.CameraDeviceId);
            // The largest capability within 1280x720 is chosen.
            Assert.Equal(new System.Drawing.Size(640, 480), CommonConfig.CameraResolution);
            Assert.Equal(new System.Drawing.Size(1280, 720), CommonConfig.TerminalResolution);

            // A missing audio device, an unknown camera and a bad number change nothing.
            CmdParseHelper.ParseCommand(new[] { "/p:adp=7", "/p:cid=nosuchcamera", "/p:rate=x", "/p:type=1" });
            Assert.Equal(0, config.AudioDeviceIndex);
            Assert.Contains("standin-camera", config.CameraDeviceId);
            Assert.Equal(0.5, config.ImageRate);
            // type=1 is the only valid pair in the second parse, so it alone takes effect.
            Assert.False(config.IsLocalTerminal);
            // Loudback was set above; it is put back because PushConfig is shared with the other
            // tests.
            config.Mode = AudioMode.Normal;
        }

        [Fact]
        public void GetLogPathTakesPlpOrFallsBackToLogFolder()
        {
            // plp is picked out from among other keys, and the space inside its value is kept.
            Assert.Equal("/tmp/push logs", CmdParseHelper.GetLogPath(new[] { "/p:pid=1", "/p:plp=/tmp/push logs" }));
            // An empty plp value counts as absent, so the path falls back to a Log folder under
            // the application base directory.
            var fallback = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            Assert.Equal(fallback, CmdParseHelper.GetLogPath(new[] { "/p:plp=" }));
        }

        [Fact]
        public void TerminalInfoSurvivesToStringAndBack()
        {
            // Ten pipe-separated fields: id, protocol, URL, three flags as "True"/"False", then
            // terminal and camera width and height.
            var info = new TerminalInfo("T1|1|rtmp://127.0.0.1/live/t1|True|False|True|1920|1080|640|480");
            // ToString must write the same form the constructor reads, so parsing it again gives
            // an equal object.
            var copy = new TerminalInfo(info.ToString());
            Assert.Equal(info, copy);
            // Compared field by field as well, so ToString output that drops or reorders fields
            // fails here even if Equals passes.
            Assert.Equal(new object[] { "T1", 1, true, false, true, 1920, 1080, 640, 480 },
                new object[] { copy.TerminalId, copy.LiveProtocol, copy.TerminalEnable, copy.CameraEnable, copy.IsMergeChannel,
                    copy.TerminalWidth, copy.TerminalHeight, copy.CameraWidth, copy.CameraHeight });
        }

        [Fact]
        public void StartAndStopPushDriveThePublisherAndItsLayers()
        {
            // Both push tests call Init before any publisher is created.
            SuperMixStreamPusher.Init();
            CommonConfig.PushConfig.Region = CameraRegion.BottomLeft;
            // At rate 1 the screen layer is at full output size, so the later 0.5 halves it.
            CommonConfig.PushConfig.ImageRate = 1;

            // Without a URL the publisher refuses to start; the pipe answers "Error".
            CommonConfig.PushConfig.Url = string.Empty;
            // Init is repeated after each URL change, before StartPusher.
            PushManager.Instance.Init();
            Assert.Throws<InvalidOperationException>(() => PushManager.Instance.StartPusher());
            Assert.False(PushManager.Instance.IsPushing);

            // A fresh GUID makes the URL unique, so Single finds this test's publisher among any
            // others left in the shared registry.
            var url = "rtmp://127.0.0.1/live/" + Guid.NewGuid().ToString("N");
            CommonConfig.PushConfig.Url = url;
            PushManager.Instance.Init();
            PushManager.Instance.StartPusher();
            var publisher = NTSmartPublisherSDK_x64.Publishers.Values.Single(p => p.Url == url);
            Assert.True(publisher.IsPublishing);
            Assert.True(publisher.IsPreviewing);
            // Start creates layers 0 to 5; below, 2 is the screen layer and 5 the camera layer.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, publisher.Layers.Keys.OrderBy(k => k));

            // Turning the screen on shows its layer at the 960x540 output size.
            PushManager.Instance.EnableScreen = true;
            var screen = publisher.Layers[2];
            Assert.Equal(1, screen.enable_);
            Assert.Equal(540, screen.region_.height_);
            // Height 540 at rate 1 becomes 270 at 0.5, so the layer region scales with the image
            // rate.
            PushManager.Instance.ChangeImageRate(0.5);
            Assert.Equal(270, publisher.Layers[2].region_.height_);
            // A camera in a left corner sits at the picture's left edge (240 to 720 at half size),
            // one in a right corner at its right edge.
            CommonConfig.CameraResolution = new System.Drawing.Size(1280, 720);
            CommonConfig.PushConfig.CameraDeviceId = "standin-camera";
            PushManager.Instance.EnableCamera = true;
            PushManager.Instance.ChangeRegion(CameraRegion.UpperLeft);
            Assert.Equal(240, publisher.Layers[5].region_.x_);
            PushManager.Instance.ChangeRegion(CameraRegion.LowerRight);
            // 720 is the picture's right edge at half size, less 120, so the camera layer's right
            // edge meets it.
            Assert.Equal(720 - 120, publisher.Layers[5].region_.x_);
            PushManager.Instance.EnableCamera = false;
            PushManager.Instance.EnableScreen = false;
            // Turning the screen off clears enable_ on its layer; the layer itself stays in the
            // map.
            Assert.Equal(0, publisher.Layers[2].enable_);

            PushManager.Instance.StopPusher();
            Assert.False(publisher.IsPublishing);
            // Both the publisher and the manager must report the stop.
            Assert.False(PushManager.Instance.IsPushing);
            // Stopping what is not pushing is a no-op.
            PushManager.Instance.StopPusher();
        }

        [Fact]
        public void ChangingTheAudioDeviceRestartsThePushWithItsBackgroundImage()
        {
            SuperMixStreamPusher.Init();
            // A 4x4 PNG under a unique temp name serves as the background, and it is deleted at
            // the end.
            var background = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            using (var bitmap = new System.Drawing.Bitmap(4, 4))
            {
                bitmap.Save(background);
            }
            var url = "rtmp://localhost/live/" + Guid.NewGuid().ToString("N");
            CommonConfig.PushConfig.Url = url;
            CommonConfig.PushConfig.BackgroundPath = background;
            PushManager.Instance.Init();
            PushManager.Instance.StartPusher();
            // Layer 1 is the background layer. It is posted asynchronously, hence the SpinUntil
            // waits, and PostedLayers is read under a lock on the publisher.
            Func<NTPublisherState, bool> hasBackground = p => { lock (p) { return p.PostedLayers.Contains(1); } };
            var first = NTSmartPublisherSDK_x64.Publishers.Values.Single(p => p.Url == url);
            Assert.True(SpinWait.SpinUntil(() => hasBackground(first), 5000));

            // A new audio index restarts the push: a new publisher replaces the first under the
            // same URL and must post the background again.
            PushManager.Instance.ChangeAudioIndex(CommonConfig.PushConfig.AudioDeviceIndex + 1, CommonConfig.PushConfig.Mode);
            var publisher = NTSmartPublisherSDK_x64.Publishers.Values.Single(p => p.Url == url);
            Assert.NotSame(first, publisher);
            Assert.True(publisher.IsPublishing);
            Assert.True(SpinWait.SpinUntil(() => hasBackground(publisher), 5000));
            PushManager.Instance.StopPusher();
            // Cleared so that later tests start without this background.
            CommonConfig.PushConfig.BackgroundPath = null;
            File.Delete(background);
        }

        [Fact]
        public void CameraDeviceIdCommandStartsTheNewCameraAtItsOwnSize()
        {
            // Sets a starting camera so that the command below switches to a different id.
            CmdParseHelper.ParseCommand(new[] { "/p:cid=standin-camera" });
            // The command pipe is message mode, which Mono lacks: the manager is built around a
            // byte-mode pipe with a client on it to answer on.
            var name = "pushapp-test-" + Guid.NewGuid().ToString("N");
            // GetUninitializedObject skips the constructor, so no pipe is opened; the fields that
            // HandleCommand uses are set by reflection instead.
            var manager = (PipeServerManager)FormatterServices.GetUninitializedObject(typeof(PipeServerManager));
            using (var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous))
            using (var client = new NamedPipeClientStream(".", name, PipeDirection.InOut))
            using (var frame = new ManualResetEventSlim())
            {
                // WaitForConnection blocks, so it runs on a task while the client connects; both
                // must finish before the server is used.
                var connected = Task.Run(() => server.WaitForConnection());
                client.Connect(5000);
                connected.Wait();
                var fields = BindingFlags.Instance | BindingFlags.NonPublic;
                typeof(PipeServerManager).GetField("_messagePipeServer", fields).SetValue(manager, server);
                typeof(PipeServerManager).GetField("_clients", fields).SetValue(manager, new System.Collections.Concurrent.ConcurrentDictionary<string, DatePushPipeClient>());
                // It stands as the instance too, as PushManager hands each camera frame to it.
                typeof(PipeServerManager).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, manager);
                var size = System.Drawing.Size.Empty;
                // The handler records the frame size and signals the event the test waits on.
                EventHandler<VideoFrameData> onFrame = (s, e) => { size = new System.Drawing.Size(e.Width, e.Height); frame.Set(); };
                DataProviderManager.Instance.CameraFrameReceived += onFrame;
                try
                {
                    // The reply is written, then Mono refuses WaitForPipeDrain.
                    try { manager.HandleCommand("CameraDeviceId=standin-capture"); }
                    catch (PlatformNotSupportedException) { }
                    var reply = new byte[64];
                    // The reply is read on the client end. It carries the new camera's own size,
                    // 1280|720, as "CameraSize=width|height".
                    Assert.Equal("CameraSize=1280|720", Encoding.UTF8.GetString(reply, 0, client.Read(reply, 0, reply.Length)));
                    Assert.True(frame.Wait(5000));
                    Assert.Equal(new System.Drawing.Size(1280, 720), size);
                }
                finally
                {
                    DataProviderManager.Instance.CameraFrameReceived -= onFrame;
                    // The handler is removed and the camera the command started is stopped,
                    // because DataProviderManager is shared.
                    DataProviderManager.Instance.StopCamera(CommonConfig.PushConfig.CameraDeviceId, "Camera");
                }
            }
        }

        [Fact]
        public void CommandPipeWaitsForTheNextClientOnceItsClientCloses()
        {
            // A byte-mode pipe stands for the message-mode one, as in the test above. The server is
            // left open: the receive thread keeps waiting on it for a further client, until the test
            // host aborts it and Mono's WaitForPipeDrain fails its "Error" reply.
            var name = "pushapp-test-" + Guid.NewGuid().ToString("N");
            var manager = (PipeServerManager)FormatterServices.GetUninitializedObject(typeof(PipeServerManager));
            var server = new NamedPipeServerStream(name, PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            var fields = BindingFlags.Instance | BindingFlags.NonPublic;
            typeof(PipeServerManager).GetField("_messagePipeServer", fields).SetValue(manager, server);
            // The 65535-byte buffer that the receive loop reads into is set here, since the
            // constructor never ran.
            typeof(PipeServerManager).GetField("_receiveData", fields).SetValue(manager, new byte[65535]);
            var receive = typeof(PipeServerManager).GetMethod("ReceiveCommandThreadPrc", fields);
            // The loop runs on a background thread. Exceptions are swallowed so that the thread
            // ends quietly when the host aborts it.
            new Thread(() => { try { receive.Invoke(manager, null); } catch (Exception) { } }) { IsBackground = true }.Start();
            using (var first = new NamedPipeClientStream(".", name, PipeDirection.InOut))
            {
                first.Connect(5000);
                Assert.True(SpinWait.SpinUntil(() => server.IsConnected, 5000));
            }
            // Disposing the first client must show up as a disconnect on the server.
            Assert.True(SpinWait.SpinUntil(() => !server.IsConnected, 5000));
            using (var second = new NamedPipeClientStream(".", name, PipeDirection.InOut))
            {
                second.Connect(5000);
                // The second client connects only if the loop has gone back to waiting for a
                // connection.
                Assert.True(SpinWait.SpinUntil(() => server.IsConnected, 5000));
            }
        }

        [Fact]
        public void GuestPullFrameOfANewWidthAndHeightReachesListenersAtThatSize()
        {
            // Frames are fed straight into the private VideoDataCallback, with no stream playing.
            var player = new global::PushApp.Daniu.GuestSmartPlayer("rtmp://127.0.0.1/live/guest", "guest");
            try
            {
                VideoFrameData received = null;
                player.VideoFrameReceived += (s, e) => received = e.FrameData;
                // Send builds a native NT_SP_VideoFrame over a pinned, unpadded buffer of 4 bytes
                // per pixel, invokes the callback, then frees the struct and the pin.
                void Send(int width, int height)
                {
                    var plane = new byte[width * 4 * height];
                    var pinned = GCHandle.Alloc(plane, GCHandleType.Pinned);
                    var frame = Marshal.AllocHGlobal(Marshal.SizeOf<NT_SP_VideoFrame>());
                    try
                    {
                        Marshal.StructureToPtr(new NT_SP_VideoFrame { width_ = width, height_ = height, plane0_ = pinned.AddrOfPinnedObject(), stride0_ = width * 4 }, frame, false);
                        typeof(global::PushApp.Daniu.GuestSmartPlayer).GetMethod("VideoDataCallback", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(player, new object[] { IntPtr.Zero, IntPtr.Zero, 0u, frame });
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(frame);
                        pinned.Free();
                    }
                }
                Send(2, 2);
                // The stream changes both its width and its height.
                Send(4, 3);
                // 4x3 at 4 bytes per pixel is 48 bytes, so the frame buffer was resized from the
                // first frame's 16 bytes.
                Assert.Equal(new[] { 4, 3, 48 }, new[] { received.Width, received.Height, received.Data.Length });
            }
            finally
            {
                player.Dispose();
            }
        }

        [Fact]
        public void GuestFrameWithAPaddedStrideCopiesEachRowIntoTheFrameBuffer()
        {
            // The guest string carries 2|2 after the URL, matching the 2x2 frame sent below.
            var player = new SmartPlayer(new GuestInfo("rtmp://127.0.0.1/live/guest|2|2"), "guest");
            byte[] received = null;
            player.VideoFrameReceived += (s, e) => received = e.FrameData.Data.ToArray();
            // Two rows of 2 pixels, each row padded to a 16-byte stride.
            var plane = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();
            var pinned = GCHandle.Alloc(plane, GCHandleType.Pinned);
            var frame = Marshal.AllocHGlobal(Marshal.SizeOf<NT_SP_VideoFrame>());
            try
            {
                // A stride of 16 with a width of 2 means each 8-byte row is followed by 8 bytes of
                // padding.
                Marshal.StructureToPtr(new NT_SP_VideoFrame { width_ = 2, height_ = 2, plane0_ = pinned.AddrOfPinnedObject(), stride0_ = 16 }, frame, false);
                typeof(SmartPlayer).GetMethod("VideoDataCallback", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(player, new object[] { IntPtr.Zero, IntPtr.Zero, 0u, frame });
            }
            finally
            {
                Marshal.FreeHGlobal(frame);
                pinned.Free();
            }
            // Expected bytes are 0 to 7, then 16 to 23: each row's pixel bytes with its padding
            // skipped.
            Assert.Equal(plane.Take(8).Concat(plane.Skip(16).Take(8)), received);
        }
    }
}
