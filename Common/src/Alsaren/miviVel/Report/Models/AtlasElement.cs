using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Pages of images filled in from the value of its tag: rows by columns a page, a new section for each further page.
    /// </summary>
    [DataContract]
    public class AtlasElement : BlockElement, IInputImageListElement
    {
        /// <summary>
        /// An element with no parent.
        /// </summary>
        public AtlasElement()
        {
        }

        /// <summary>
        /// An element held by the given parent.
        /// </summary>
        public AtlasElement(IReportElement parent) : base(parent)
        {
        }

        /// <summary>
        /// Rows a page.
        /// </summary>
        [DataMember]
        public int Row { get; set; } = 2;

        /// <summary>
        /// Columns a page.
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
