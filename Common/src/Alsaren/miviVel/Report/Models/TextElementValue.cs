namespace Alsaren.miviVel.Report.Models
{
    /// <summary>
    /// A text value.
    /// </summary>
    public class TextElementValue : ElementValue<string>
    {
        /// <summary>
        /// An empty text.
        /// </summary>
        public TextElementValue()
        {
        }

        /// <summary>
        /// The given text.
        /// </summary>
        public TextElementValue(string value)
        {
            Value = value;
        }

        /// <summary>
        /// Replaces the text with the value written as text.
        /// </summary>
        public override void SetValue(object value)
        {
            Value = value?.ToString();
        }
    }
}
