/*
 * Links one objectName to numeric vid and imgId values.
 */
namespace miviVel.Video.Management.Utilities.miviVelUploader.param
{
    public class QueryVideoIDorWatermarkIDListParam
    {
        public string objectName { get; set; }

        public long vid { get; set; }

        public long imgId { get; set; }
    }
}
