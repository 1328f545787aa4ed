using System.Runtime.Serialization;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// The four borders of a cell.
    /// </summary>
    [DataContract]
    public class RTBorders
    {
        /// <summary>
        /// Left border.
        /// </summary>
        [DataMember]
        public RTBorder Left { get; set; } = new RTBorder();

        /// <summary>
        /// Top border.
        /// </summary>
        [DataMember]
        public RTBorder Top { get; set; } = new RTBorder();

        /// <summary>
        /// Right border.
        /// </summary>
        [DataMember]
        public RTBorder Right { get; set; } = new RTBorder();

        /// <summary>
        /// Bottom border.
        /// </summary>
        [DataMember]
        public RTBorder Bottom { get; set; } = new RTBorder();
    }
}
