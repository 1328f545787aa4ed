/*
 * Holds a text setting whose Value setter raises a change through the base class only when the
 * text differs, and which accepts any text, null included.
 */
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    /// <summary>
    /// A text setting.
    /// </summary>
    public class StringParameter : ParameterBase
    {
        private string _value;

        /// <summary>Makes the parameter.</summary>
        public StringParameter(ParameterMeta meta)
            : base(meta)
        {
        }

        /// <summary>The value.</summary>
        public string Value
        {
            get { return _value; }
            set
            {
                // The != operator on strings compares their content, so an equal string held in a
                // different instance is not a change.
                if (_value != value)
                {
                    _value = value;
                    OnValueChanged();
                }
            }
        }

        /// <summary>The value.</summary>
        public override string GetAsString()
        {
            return Value;
        }

        /// <summary>Takes any text.</summary>
        public override bool SetAsString(string text)
        {
            Value = text;
            // This parse never fails, so a default passed through SetDefaultInformation is always
            // taken as the value.
            return true;
        }
    }
}
