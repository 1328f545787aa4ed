using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A grid column: its width in points (NaN for automatic) and how it is taken.
    /// </summary>
    [DataContract]
    public class RTColumnDefinition
    {
        /// <summary>
        /// Width in points.
        /// </summary>
        [DataMember]
        public double Width { get; set; } = 100;

        /// <summary>
        /// How the width is taken.
        /// </summary>
        [DataMember]
        public WidthTypeEnum Type { get; set; } = WidthTypeEnum.Fixed;
    }
}
