/*
 * Pairs code and msg with a ret object holding xNosToken, bucket and objectName, the same three
 * values RecorderInfoModule has fields for. ret stays null unless assigned.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class InitUploadVideoParam
    {
        public InitUploadVideoRet ret { get; set; }
        public int code { get; set; }
        public string msg { get; set; }
    }
    public class InitUploadVideoRet
    {
        public string xNosToken { get; set; }
        public string bucket { get; set; }
        public string objectName { get; set; }
    }

}
