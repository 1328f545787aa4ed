/*
 * Holds only a code and a msg.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class SetCallbackParam
    {
        public int code { get; set; }
        public string msg { get; set; }
    }
}
