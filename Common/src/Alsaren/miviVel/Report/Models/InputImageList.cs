using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Images filled in from the value of its tag, laid out in columns.
    /// </summary>
    [DataContract]
    public class InputImageList : BlockElement, IInputImageListElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public InputImageList()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public InputImageList(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        [DataMember]
        public int Column { get; set; } = 2;

        /// <summary>
        /// Width of one image in points.
        /// </summary>
        [DataMember]
        public double ImageWidth { get; set; } = 200;

        /// <summary>
        /// Height of one image in points.
        /// </summary>
        [DataMember]
        public double ImageHeight { get; set; } = 150;

        /// <summary>
        /// Whether the cells are spaced apart.
        /// </summary>
        [DataMember]
        public bool HasGap { get; set; }

        /// <summary>
        /// Whether each image gets a border.
        /// </summary>
        [DataMember]
        public bool HasImageBorder { get; set; }

        /// <summary>
        /// Whether the images keep a transparent background instead of black.
        /// </summary>
        [DataMember]
        public bool TransparentBackground { get; set; }

        /// <summary>
        /// The value a new report starts with: an empty image list.
        /// </summary>
        public IElementValue GetDefaultValue()
        {
            return new ImageListElementValue(new List<IImageElementValue>());
        }
    }
}
