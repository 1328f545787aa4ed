using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The meta of a number parameter that takes one of a fixed list of values.
    /// </summary>
    public class ArrayMeta : ParameterMeta
    {
        /// <summary>Makes the meta.</summary>
        public ArrayMeta(string name, float[] values)
            : base(name)
        {
            Values = values;
        }

        /// <summary>The allowed values, in order.</summary>
        public float[] Values { get; private set; }

        /// <summary>A new <see cref="FloatParameter"/> over <see cref="Values"/>.</summary>
        public override ParameterBase CreateParameter()
        {
            return new FloatParameter(this, Values);
        }
    }
}
