using System;
using System.Collections.Generic;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// A parameter holding a value of type T.
    /// </summary>
    public abstract class Parameter<T> : IParameter
    {
        private T _value;

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public string Section { get; set; }

        /// <summary>The current value; setting a different one raises ValueChanged.</summary>
        public T Value
        {
            get => _value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(_value, value))
                {
                    _value = value;
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>The value last saved.</summary>
        public T SavedValue { get; protected set; }

        /// <summary>The value loaded from the setting file.</summary>
        public T InitialValue { get; protected set; }

        /// <inheritdoc />
        public bool IsChanged => !EqualityComparer<T>.Default.Equals(Value, InitialValue);

        /// <inheritdoc />
        public object ObjectValue => Value;

        /// <inheritdoc />
        public event EventHandler ValueChanged;

        /// <inheritdoc />
        public void ChangeInitialValue()
        {
            InitialValue = Value;
            SavedValue = Value;
        }

        /// <inheritdoc />
        public void ChangeSavedValue()
        {
            SavedValue = Value;
        }

        /// <inheritdoc />
        public void ChangeParameterValue(IParameter parameter)
        {
            if (parameter?.ObjectValue is T value)
            {
                Value = value;
                SavedValue = value;
            }
        }

        /// <summary>The value as text.</summary>
        public override string ToString()
        {
            return Value?.ToString();
        }
    }
}
