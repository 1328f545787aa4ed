using Alsaren.IUS.Common.IO;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// An encoded image, such as a preview of one page of a report.
    /// </summary>
    public class ImageInfo
    {
        /// <summary>
        /// The encoded image.
        /// </summary>
        public ByteBuffer ImageBuffer { get; set; }
    }
}
