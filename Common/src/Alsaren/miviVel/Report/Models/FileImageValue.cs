using Alsaren.IUS.Common.IO;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// An image known by its file name, with its bytes once they are loaded.
    /// </summary>
    public class FileImageValue : ElementValue<string>, IImageElementValue
    {
        /// <summary>
        /// The encoded image, or null before it is loaded.
        /// </summary>
        public ByteBuffer ImageBuffer { get; set; }
    }
}
