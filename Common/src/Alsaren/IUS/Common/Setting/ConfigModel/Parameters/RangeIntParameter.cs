namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A int parameter kept within a range.
    /// </summary>
    public class RangeIntParameter : Parameter<int>
    {
        /// <summary>The lowest value.</summary>
        public int MinValue { get; set; }

        /// <summary>The highest value.</summary>
        public int MaxValue { get; set; }
    }
}
