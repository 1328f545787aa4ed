namespace Alsaren.IUS.Common.Setting.ConfigModel.Serializable.Interface
{
    /// <summary>
    /// The written value of a range parameter: the value and its bounds.
    /// </summary>
    public class SerializableRange<T>
    {
        /// <summary>The value.</summary>
        public T Value { get; set; }

        /// <summary>The lowest value.</summary>
        public T MinValue { get; set; }

        /// <summary>The highest value.</summary>
        public T MaxValue { get; set; }
    }
}
