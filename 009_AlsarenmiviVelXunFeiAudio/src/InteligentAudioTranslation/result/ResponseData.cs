/*
 * Newtonsoft.Json fills these classes from the recognition service's JSON replies. ResponseData
 * holds the code, message, sid and data part; Data holds the status and result; Result splits the
 * recognized text into word segments, each with candidate words. Short JSON keys are mapped to
 * readable property names.
 */
using Newtonsoft.Json;

namespace Alsaren.miviVel.XunFeiAudio.InteligentAudioTranslation.result
{
    public class Vad
    {
        [JsonProperty("ws")]
        public WordSegment[] Words { get; set; }
    }

    public class WordSegment
    {
        [JsonProperty("cw")]
        public CandidateWord[] Candidates { get; set; }
        [JsonProperty("bg")]
        public int? BeginTime { get; set; }

        [JsonProperty("ed")]
        public int? EndTime { get; set; }

        [JsonProperty("eg")]
        public float? Weight { get; set; }
    }

    public class CandidateWord
    {
        [JsonProperty("sc")]
        public int? Score { get; set; }
        [JsonProperty("w")]
        public string Word { get; set; }
        [JsonProperty("wp")]
        public string PartOfSpeech { get; set; }
    }


    public class Result
    {
        [JsonProperty("bg")]
        public int? BeginTime { get; set; }
        [JsonProperty("ed")]
        public int? EndTime { get; set; }
        [JsonProperty("pgs")]
        public string ProgressMode { get; set; }
        [JsonProperty("rg")]
        public int[] ReplaceRange { get; set; }
        [JsonProperty("sn")]
        public int? SentenceNumber { get; set; }
        [JsonProperty("ws")]
        public WordSegment[] Words { get; set; }
        [JsonProperty("ls")]
        public bool IsLast { get; set; }

        [JsonProperty("vad")]
        public Vad VoiceActivity { get; set; }
    }

    public class Data
    {
        /// <summary>
        /// These carry no JsonProperty, so they bind by property name; IatRecSDK ends the session
        /// when status is 2.
        /// </summary>
        public int status { get; set; }
        public Result result { get; set; }
    }

    public class ResponseData
    {
        /// <summary>
        /// Nullable, so a reply without a code reads as null, which IatRecSDK treats as a failure.
        /// </summary>
        public int? code { get; set; }
        public string message { get; set; }
        public string sid { get; set; }
        [JsonProperty("data")]
        public Data Payload { get; set; }
    }
}
