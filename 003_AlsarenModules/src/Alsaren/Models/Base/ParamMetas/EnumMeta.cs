using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The meta of a text parameter that takes one of a list of values.
    /// </summary>
    public class EnumMeta : ParameterMeta
    {
        /// <summary>Makes the meta.</summary>
        public EnumMeta(string name, string[] values)
            : base(name)
        {
            Values = values;
        }

        /// <summary>The allowed values, in order.</summary>
        public string[] Values { get; private set; }

        /// <summary>A new <see cref="StringParameter"/> set to the first value.</summary>
        public override ParameterBase CreateParameter()
        {
            return new StringParameter(this) { Value = Values.Length > 0 ? Values[0] : null };
        }
    }
}
