/*
 * Tests the dictation client end to end by checking its URL signing, then running IatRecSDK
 * against a local DictationServer that receives audio read from a temporary PCM file. Dictate is
 * the shared path: it writes the PCM, points the static AudioRecorder.SourceFile at it, starts the
 * SDK and gathers every JSON answer until the last frame or an error arrives. The session and
 * refusal tests then inspect those answers.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Alsaren.miviVel.XunFeiAudio;
using Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation;
using Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation.result;
using DictationService;
using Newtonsoft.Json;
using Recorder;
using SharpDX.DirectSound;
using Xunit;

namespace miviVel.Tests.XunFeiAudio
{
    public class DictationTests
    {
        private static string Signature(string host, string date, string requestLine, string secret)
        {
            // Reaches the non-public static getSignature through reflection; if that method is
            // renamed, GetMethod yields null and the call fails with a NullReferenceException.
            return (string)typeof(SkyNetAuth).GetMethod("getSignature", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { host, date, requestLine, secret });
        }

        [Fact]
        public void SignedUrlCarriesTheHmacAuthorization()
        {
            Assert.Equal("mSwQNRFzKQr4Fkg6SeAppgjAWCL5fB5R7YPBG2w1eQE=",
                Signature("localhost", "Wed, 10 Jul 2019 07:35:43 GMT", "GET /v2/iat HTTP/1.1", "test-secret"));

            var url = SkyNetAuth.generateAuthUrl("test-key", "test-secret", "ws://localhost:8080/v2/iat");
            Assert.StartsWith("ws://localhost:8080/v2/iat?authorization=%", url);
            // Each pair is split at '=' and only the second piece is kept, so this parse relies on
            // '=' inside values arriving percent-escaped.
            var query = url.Substring(url.IndexOf('?') + 1).Split('&')
                .ToDictionary(p => p.Split('=')[0], p => Uri.UnescapeDataString(p.Split('=')[1]));
            Assert.Equal("localhost", query["host"]);
            // The date is created when the URL is generated, so the expected signature has to be
            // recomputed from the date the URL actually carries.
            var signature = Signature("localhost", query["date"], "GET /v2/iat HTTP/1.1", "test-secret");
            Assert.Equal("hmac api_key=\"test-key\", algorithm=\"hmac-sha256\", headers=\"host date request-line\", signature=\"" + signature + "\"",
                System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(query["authorization"])));
        }

        /// <summary>
        /// Dictates pcm to a service stand-in through IatRecSDK, signing with the given secret, and
        /// stops once every frame the sender will send has been answered; returns the answers.
        /// </summary>
        private static List<ResponseData> Dictate(string secret, byte[] pcm)
        {
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, pcm);
            // This is static and is read when the SDK starts, so it has to be set before start.
            AudioRecorder.SourceFile = file;
            var answers = new ConcurrentQueue<ResponseData>();
            var finished = new ManualResetEventSlim();
            using (var service = new DictationServer("test-key", "test-secret"))
            {
                service.Start();
                var sdk = new IatRecSDK(
                    new Dictionary<string, object> { { "app_id", "test-app" } },
                    new Dictionary<string, object> { { "language", "zh_cn" }, { "domain", "iat" } },
                    new Dictionary<string, object> { { "format", "audio/L16;rate=16000" }, { "encoding", "raw" } },
                    SkyNetAuth.generateAuthUrl("test-key", secret, service.Url),
                    DirectSoundCapture.PcmFileModuleName);
                sdk.MessageReceived += (s, e) =>
                {
                    var answer = JsonConvert.DeserializeObject<ResponseData>(e.Message);
                    answers.Enqueue(answer);
                    // A nonzero code, or a payload with status 2 (the final frame), ends the wait.
                    if (answer.code != 0 || answer.Payload?.status == 2)
                    {
                        finished.Set();
                    }
                };
                sdk.start();
                // Polls for at most 200 × 50 ms = 10 s. With 1280-byte frames, 13440 bytes gives
                // (13440 − 1) / 1280 = 10 full frames to wait for.
                for (var i = 0; i < 200 && answers.Count < (pcm.Length - 1) / sdk.FrameSize && !finished.IsSet; i++)
                {
                    Thread.Sleep(50);
                }
                // Stopping makes the sender flush its final status-2 frame, which is skipped if an
                // error or the last frame has already ended the session.
                if (!finished.IsSet)
                {
                    sdk.stop();
                }
                // Waits up to 10 s for that final answer and does not throw on timeout, so any
                // missing answers surface in the asserts.
                finished.Wait(10000);
            }
            File.Delete(file);
            return answers.ToList();
        }

        [Fact]
        public void SessionRunsFromFirstToLastFrame()
        {
            // Ten frames and a half: the half stays queued, as the sender needs more than a frame.
            var answers = Dictate("test-secret", new byte[1280 * 10 + 640]);

            // Single() makes the test fail if any answer carries more or fewer than one word or
            // candidate.
            var words = answers.Select(a => a.Payload.result.Words.Single().Candidates.Single().Word).ToList();
            Assert.All(answers, a => Assert.Equal(0, a.code));
            Assert.Equal("frame 0: status 0, 1280 bytes", words.First());
            Assert.Equal(Enumerable.Range(1, 9).Select(n => "frame " + n + ": status 1, 1280 bytes"), words.Skip(1).Take(9));
            Assert.Equal("frame 10: status 2, 0 bytes", words.Last());
            Assert.Equal(11, answers.Count);
            Assert.Equal(2, answers.Last().Payload.status);
        }

        [Fact]
        public void WrongSecretIsRefused()
        {
            // 3840 bytes would be three frames, but the refused connection returns one error
            // answer, which sets finished at once.
            var answers = Dictate("wrong-secret", new byte[1280 * 3]);

            Assert.Equal(-1, answers.Single().code);
            Assert.Equal("WebSocket fall", answers.Single().message);
        }

        [Fact]
        public void StartWithNoMatchingCaptureDeviceFailsAndStaysStopped()
        {
            var sdk = new IatRecSDK(new Dictionary<string, object>(), new Dictionary<string, object>(), new Dictionary<string, object>(),
                "ws://localhost/v2/iat", "no-such-device");

            // The constructor accepts an unknown device name, and the failure appears only on
            // start.
            Assert.ThrowsAny<Exception>(() => sdk.start());
            // IsRec is true while stopped.
            Assert.True(sdk.IsRec);
        }
    }
}
