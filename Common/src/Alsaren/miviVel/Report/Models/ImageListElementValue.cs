using System.Collections.Generic;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A list of images, for an image list or an atlas.
    /// </summary>
    public class ImageListElementValue : ElementValue<List<IImageElementValue>>
    {
        /// <summary>
        /// The given images.
        /// </summary>
        public ImageListElementValue(IEnumerable<IImageElementValue> value)
        {
            Value = new List<IImageElementValue>(value);
        }

        /// <summary>
        /// Appends an image.
        /// </summary>
        public void AddValue(IImageElementValue value)
        {
            Value.Add(value);
        }
    }
}
