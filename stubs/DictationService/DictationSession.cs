// Stand-in for the cloud dictation service (outside, cannot be reached from here): one client's
// dictation session. It recognises no speech: frame n's answer carries one word, "frame n: status
// s, b bytes", and the answer to the status 2 frame has status 2, ending the session.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DictationService
{
    /// <summary>
    /// Answers the frames of one connection.
    /// </summary>
    internal class DictationSession
    {
        private readonly string _sid = Guid.NewGuid().ToString("N");
        private int _frame;

        /// <summary>
        /// The answer to one frame: an error for a first frame without status 0, common.app_id
        /// and business, else one word saying what the frame held.
        /// </summary>
        public string Answer(string text)
        {
            var frame = JObject.Parse(text);
            var status = (int?)frame["data"]?["status"] ?? -1;
            var audio = Convert.FromBase64String((string)frame["data"]?["audio"] ?? string.Empty);
            if (_frame == 0 && (status != 0 || frame["common"]?["app_id"] == null || frame["business"] == null))
            {
                return JsonConvert.SerializeObject(new { code = 10106, message = "first frame needs status 0, common.app_id and business", sid = _sid });
            }
            var word = string.Format("frame {0}: status {1}, {2} bytes", _frame, status, audio.Length);
            var result = new { sn = _frame + 1, ls = status == 2, ws = new[] { new { bg = 0, cw = new[] { new { sc = 0, w = word } } } } };
            _frame++;
            return JsonConvert.SerializeObject(new { code = 0, message = "success", sid = _sid, data = new { status = status == 2 ? 2 : 1, result } });
        }
    }
}
