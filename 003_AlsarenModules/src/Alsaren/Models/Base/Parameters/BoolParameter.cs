/*
 * Holds a yes/no setting. Its Value setter stores a new value and calls the base OnValueChanged,
 * which marks the parameter dirty and raises ValueChanged, and SetAsString turns text into a call
 * to that setter.
 */
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    /// <summary>
    /// A yes/no setting.
    /// </summary>
    public class BoolParameter : ParameterBase
    {
        private bool _value;

        /// <summary>Makes the parameter.</summary>
        public BoolParameter(ParameterMeta meta)
            : base(meta)
        {
        }

        /// <summary>The value.</summary>
        public bool Value
        {
            get { return _value; }
            set
            {
                // Assigning the value already held does nothing: no event fires and the dirty flag
                // stays as it was.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>"True" or "False".</summary>
        public override string GetAsString()
        {
            return Value.ToString();
        }

        /// <summary>Takes "True"/"False" (any case) or "1"/"0".</summary>
        public override bool SetAsString(string text)
        {
            bool value;
            if (bool.TryParse(text, out value) || text == "1" || text == "0")
            {
                // "1" and "0" fail bool.TryParse and leave value false, so this test makes "1"
                // true and "0" false.
                Value = value || text == "1";
                return true;
            }
            // Any other text, null included, leaves the value unchanged.
            return false;
        }
    }
}
