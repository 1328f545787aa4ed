using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A grid row: its height in points (NaN for automatic) and how it is taken.
    /// </summary>
    [DataContract]
    public class RTRowDefinition
    {
        /// <summary>
        /// Height in points.
        /// </summary>
        [DataMember]
        public double Height { get; set; } = 20;

        /// <summary>
        /// Least height in points, for rows that follow their content.
        /// </summary>
        [DataMember]
        public double MinHeight { get; set; } = 20;

        /// <summary>
        /// How the height is taken.
        /// </summary>
        [DataMember]
        public WidthTypeEnum Type { get; set; } = WidthTypeEnum.Auto;
    }
}
