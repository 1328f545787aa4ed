using System.Collections.Generic;
using System.Runtime.Serialization;
using Alsaren.miviVel.Report.Interfaces;

namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// Base of the inline elements written as text.
    /// </summary>
    [DataContract]
    public abstract class TextElement : InlineElement, ITextElement
    {
        /// <summary>
        /// Creates an element with no parent.
        /// </summary>
        protected TextElement()
        {
            SetDefaults();
        }

        /// <summary>
        /// Creates an element held by the given paragraph.
        /// </summary>
        protected TextElement(IReportElement parent) : base(parent)
        {
            SetDefaults();
        }

        /// <summary>
        /// Font family name.
        /// </summary>
        [DataMember]
        public string FontName { get; set; }

        /// <summary>
        /// Font size in points.
        /// </summary>
        [DataMember]
        public double FontSize { get; set; }

        /// <summary>
        /// Styles switched on.
        /// </summary>
        [DataMember]
        public List<RTFontStyle> FontStyles { get; set; }

        /// <summary>
        /// Text colour.
        /// </summary>
        [DataMember]
        public RTColor FontColor { get; set; }

        /// <summary>
        /// Number of characters the value is padded to when LineWidth is not set.
        /// </summary>
        [DataMember]
        public int LineLength { get; set; }

        /// <summary>
        /// Width in points the value is padded to; wins over LineLength when positive.
        /// </summary>
        [DataMember]
        public double LineWidth { get; set; }

        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            SetDefaults();
        }

        private void SetDefaults()
        {
            FontName = "Microsoft YaHei";
            FontSize = 10.5;
            FontStyles = new List<RTFontStyle>();
            FontColor = RTColor.Black;
        }
    }
}
