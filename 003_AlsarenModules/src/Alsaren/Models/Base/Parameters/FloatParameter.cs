using System;
using System.Globalization;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    /// <summary>
    /// A number setting; with a list of allowed values, <see cref="Index"/> picks one of them and
    /// setting <see cref="Value"/> picks the nearest.
    /// </summary>
    public class FloatParameter : ParameterBase
    {
        private readonly float[] _values;
        private float _value;

        /// <summary>Makes the parameter; <paramref name="values"/> may be null for any number.</summary>
        public FloatParameter(ParameterMeta meta, float[] values = null)
            : base(meta)
        {
            _values = values;
        }

        /// <summary>The value.</summary>
        public float Value
        {
            get { return _value; }
            set
            {
                var index = NearestIndex(value);
                var newValue = index < 0 ? value : _values[index];
                if (!_value.Equals(newValue))
                {
                    _value = newValue;
                    OnValueChanged();
                }
            }
        }

        /// <summary>The index of the value in the allowed values (-1 without a list).</summary>
        public int Index
        {
            get { return NearestIndex(_value); }
            set
            {
                if (_values != null && value >= 0 && value < _values.Length)
                {
                    Value = _values[value];
                }
            }
        }

        /// <summary>The value in the invariant culture.</summary>
        public override string GetAsString()
        {
            return Value.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>Takes a number in the invariant culture.</summary>
        public override bool SetAsString(string text)
        {
            float value;
            if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
            {
                Value = value;
                return true;
            }
            return false;
        }

        private int NearestIndex(float value)
        {
            if (_values == null || _values.Length == 0)
            {
                return -1;
            }
            var best = 0;
            for (var i = 1; i < _values.Length; i++)
            {
                if (Math.Abs(_values[i] - value) < Math.Abs(_values[best] - value))
                {
                    best = i;
                }
            }
            return best;
        }
    }
}
