using System;

namespace Alsaren.IUS.Common.Setting.ConfigModel.Parameters
{
    /// <summary>
    /// One named setting in a section, with its current, saved and initial values.
    /// </summary>
    public interface IParameter
    {
        /// <summary>The parameter's name, unique in a setting file.</summary>
        string Name { get; set; }

        /// <summary>The section the parameter is written under.</summary>
        string Section { get; set; }

        /// <summary>Whether the value differs from the initial (loaded) value.</summary>
        bool IsChanged { get; }

        /// <summary>The current value, untyped.</summary>
        object ObjectValue { get; }

        /// <summary>Raised when the value changes.</summary>
        event EventHandler ValueChanged;

        /// <summary>Takes the current value as the initial one.</summary>
        void ChangeInitialValue();

        /// <summary>Takes the current value as the saved one.</summary>
        void ChangeSavedValue();

        /// <summary>Takes the value of another parameter of the same kind.</summary>
        void ChangeParameterValue(IParameter parameter);
    }
}
