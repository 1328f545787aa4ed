using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of the blocks laying the images of their tag out in a grid: image lists and atlases.
    /// </summary>
    [DataContract]
    public abstract class ImageGridElement : BlockElement, IInputImageListElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        protected ImageGridElement()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        protected ImageGridElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Number of columns.
        /// </summary>
        [DataMember]
        public int Column { get; set; } = 2;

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
