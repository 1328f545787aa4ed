/*
 * Has the same fields as QueryOffsetParam, declared in a different order, and no logic of its own.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class UploadVideoFragmentParam
    {
        public string requestId { get; set; }
        public long offset { get; set; }
        public string context { get; set; }
        public string callbackRetMsg { get; set; }
        public string errMsg { get; set; }
    }
}
