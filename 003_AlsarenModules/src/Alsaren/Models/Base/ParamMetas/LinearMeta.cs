using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The meta of a number parameter that takes <c>count</c> evenly spaced values from
    /// <c>min</c> to <c>max</c>.
    /// </summary>
    public class LinearMeta : ParameterMeta
    {
        /// <summary>Makes the meta.</summary>
        public LinearMeta(string name, float min, float max, int count)
            : base(name)
        {
            Min = min;
            Max = max;
            Count = count;
        }

        /// <summary>The smallest value.</summary>
        public float Min { get; private set; }

        /// <summary>The largest value.</summary>
        public float Max { get; private set; }

        /// <summary>How many values.</summary>
        public int Count { get; private set; }

        /// <summary>A new <see cref="FloatParameter"/> over the values.</summary>
        public override ParameterBase CreateParameter()
        {
            var values = new float[System.Math.Max(Count, 1)];
            for (var i = 0; i < values.Length; i++)
            {
                values[i] = values.Length == 1 ? Min : Min + (Max - Min) * i / (values.Length - 1);
            }
            return new FloatParameter(this, values);
        }
    }
}
