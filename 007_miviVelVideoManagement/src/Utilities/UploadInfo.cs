/*
 * Immutable pair of a play-video URL and a Vid value, both fixed when constructed.
 */
namespace miviVel.Video.Management.Utilities
{
    public class UploadInfo
    {      
        public string PlayVideoUrl { get; }
        public string Vid { get; }


        public UploadInfo(string playVideoUrl, string vid)
        {            
            this.PlayVideoUrl = playVideoUrl;
            this.Vid = vid;
        }
    }
}
