using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A picture stored in the template.
    /// </summary>
    [DataContract]
    public class StaticImage : InlineElement, IImage
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public StaticImage()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public StaticImage(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// How the picture fills its size.
        /// </summary>
        [DataMember]
        public ImageStretch Stretch { get; set; } = ImageStretch.Uniform;

        /// <summary>
        /// The encoded picture.
        /// </summary>
        [DataMember]
        public byte[] Source { get; set; }

        /// <summary>
        /// Width in points.
        /// </summary>
        [DataMember]
        public double Width { get; set; } = 100;

        /// <summary>
        /// Height in points.
        /// </summary>
        [DataMember]
        public double Height { get; set; } = 100;
    }
}
