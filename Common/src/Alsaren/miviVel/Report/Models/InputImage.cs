using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A picture filled in from the value of its tag.
    /// </summary>
    [DataContract]
    public class InputImage : InlineElement, IImage, IInputImageListElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public InputImage()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public InputImage(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Colour of the border drawn round input images.
        /// </summary>
        public static readonly RTColor ImageBorderColor = RTColor.Gray;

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

        /// <summary>
        /// Number of columns; one picture takes one.
        /// </summary>
        [DataMember]
        public int Column { get; set; } = 1;

        /// <summary>
        /// Whether the cells are spaced apart.
        /// </summary>
        [DataMember]
        public bool HasGap { get; set; }

        /// <summary>
        /// Whether the picture gets a border.
        /// </summary>
        [DataMember]
        public bool HasImageBorder { get; set; }

        /// <summary>
        /// Whether the picture keeps a transparent background instead of black.
        /// </summary>
        [DataMember]
        public bool TransparentBackground { get; set; }
    }
}
