using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Alsaren.miviVel.XunFeiAudio;
using Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation;
using Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation.result;
using DictationService;
using Newtonsoft.Json;
using Recorder;
using SharpDX.DirectSound;

namespace miviVel.Examples
{
    /// <summary>
    /// dictate &lt;pcm-file&gt;: starts the dictation service stand-in on loopback, signs its URL and
    /// dictates a raw 16 kHz 16-bit mono PCM file through IatRecSDK, printing each answer's words.
    /// </summary>
    internal static class DictateExample
    {
        private const string ApiKey = "example-key";
        private const string ApiSecret = "example-secret";

        /// <summary>
        /// Runs the example.
        /// </summary>
        public static int Run(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.WriteLine("usage: dictate <pcm-file>   (raw 16 kHz 16-bit mono PCM)");
                return 1;
            }
            var length = new FileInfo(args[0]).Length;
            AudioRecorder.SourceFile = args[0];
            using (var service = new DictationServer(ApiKey, ApiSecret))
            {
                service.Start();
                var url = SkyNetAuth.generateAuthUrl(ApiKey, ApiSecret, service.Url);
                Console.WriteLine("signed URL: " + url);
                var sdk = new IatRecSDK(
                    new Dictionary<string, object> { { "app_id", "example-app" } },
                    new Dictionary<string, object> { { "language", "zh_cn" }, { "domain", "iat" }, { "accent", "mandarin" } },
                    new Dictionary<string, object> { { "format", "audio/L16;rate=16000" }, { "encoding", "raw" } },
                    url,
                    DirectSoundCapture.PcmFileModuleName);
                var answered = 0;
                var finished = new ManualResetEventSlim();
                var ok = false;
                sdk.MessageReceived += (s, e) =>
                {
                    var response = JsonConvert.DeserializeObject<ResponseData>(e.Message);
                    Interlocked.Increment(ref answered);
                    var words = response.Payload?.result?.Words?.SelectMany(w => w.Candidates).Select(c => c.Word);
                    Console.WriteLine("code {0} {1}: {2}", response.code, response.message, words == null ? string.Empty : string.Join(" ", words));
                    if (response.code != 0 || response.Payload?.status == 2)
                    {
                        ok = response.code == 0;
                        finished.Set();
                    }
                };
                sdk.start();
                // The recorder plays the file at capture speed. The sender sends a frame while more
                // than a frame is queued, so once every frame but the last (partial or full) one has
                // been answered, the file is through: end the session.
                var frames = (length - 1) / sdk.FrameSize;
                var deadline = DateTime.Now.AddMilliseconds(length / 32 + 5000);
                while (Volatile.Read(ref answered) < frames && !finished.IsSet && DateTime.Now < deadline)
                {
                    Thread.Sleep(50);
                }
                if (!finished.IsSet)
                {
                    sdk.stop();
                }
                if (!finished.Wait(10000))
                {
                    Console.WriteLine("no final answer");
                    return 1;
                }
                Console.WriteLine(ok ? "session finished" : "session failed");
                return ok ? 0 : 1;
            }
        }
    }
}
