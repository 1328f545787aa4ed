namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A long parameter kept within a range.
    /// </summary>
    public class RangeLongParameter : Parameter<long>
    {
        /// <summary>The lowest value.</summary>
        public long MinValue { get; set; }

        /// <summary>The highest value.</summary>
        public long MaxValue { get; set; }
    }
}
