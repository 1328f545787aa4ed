using System;
using System.Globalization;
using Alsaren.Infrastructure.Collections;
using Alsaren.Models.Base.ParamMetas;

namespace Alsaren.Models.Base.Parameters
{
    /// <summary>
    /// A named setting with a value, a meta, and defaults at several priority levels.
    /// <see cref="ValueChanged"/> is raised when the value changes.
    /// </summary>
    public abstract class ParameterBase : INamedObject<string>
    {
        /// <summary>Makes the parameter of <paramref name="meta"/>.</summary>
        protected ParameterBase(ParameterMeta meta)
        {
            Meta = meta;
            Name = meta?.Name;
            Default = new ParameterDefaultValue();
        }

        /// <summary>Raised after the value changed.</summary>
        public event EventHandler ValueChanged;

        /// <summary>The parameter's name.</summary>
        public string Name { get; set; }

        /// <summary>What the parameter is.</summary>
        public ParameterMeta Meta { get; private set; }

        /// <summary>The defaults by priority.</summary>
        public ParameterDefaultValue Default { get; private set; }

        /// <summary>True once the value differs from the default it was given.</summary>
        public bool ParamValueDirty { get; protected set; }

        /// <summary>The value as text (invariant culture).</summary>
        public abstract string GetAsString();

        /// <summary>Sets the value from text; false when the text does not fit.</summary>
        public abstract bool SetAsString(string text);

        /// <summary>
        /// Records a default at its priority and takes the highest default as the value.
        /// </summary>
        public void SetDefaultInformation(DefaultValueToken token)
        {
            Default.SetPriorityValue(token.Priority, token.RawValue);
            SetAsString(Convert.ToString(Default.DefaultValue, CultureInfo.InvariantCulture));
            ParamValueDirty = false;
        }

        /// <summary>Raises <see cref="ValueChanged"/> and marks the value changed.</summary>
        protected void OnValueChanged()
        {
            ParamValueDirty = true;
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
