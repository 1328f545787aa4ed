/*
 * Carries a request id, an offset, a context string and two message fields. offset is a long, so
 * positions past 2 GB fit.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class QueryOffsetParam
    {
        public string requestId { get; set; }
        public long offset { get; set; }
        public string context { get; set; }
        public string errMsg { get; set; }
        public string callbackRetMsg { get; set; }
    }
}
