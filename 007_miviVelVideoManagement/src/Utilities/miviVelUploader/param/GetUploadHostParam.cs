/*
 * A result shape with an lbs string, a list named upload, a numeric code and a Message. Nothing
 * here checks or fills them.
 */
using System.Collections.Generic;

namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{ 
    public class GetUploadHostParam
    {
        public string lbs { get; set; }
        public List<string> upload { get; set; }
        public int code { get; set; }
        public string Message { get; set; }
    }
}
