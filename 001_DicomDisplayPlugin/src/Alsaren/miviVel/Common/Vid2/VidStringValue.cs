namespace Alsaren.miviVel.Common.Vid2
{
    /// <summary>
    /// A tag value held as its DICOM text (multiple values separated by '\').
    /// </summary>
    public class VidStringValue : IVidValue
    {
        private readonly string _value;

        /// <summary>
        /// A value.
        /// </summary>
        public VidStringValue(string value)
        {
            _value = value;
        }

        /// <summary>
        /// The text.
        /// </summary>
        public object GetValue()
        {
            return _value;
        }
    }
}
