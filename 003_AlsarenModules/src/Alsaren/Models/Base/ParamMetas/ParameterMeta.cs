using Alsaren.Models.Base.Parameters;

namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// What a parameter is: its name, the settings section it belongs to, the value text read
    /// for it, and how to make the parameter.
    /// </summary>
    public class ParameterMeta
    {
        /// <summary>Makes the meta of <paramref name="name"/>.</summary>
        public ParameterMeta(string name, string rawValue = null, string section = null)
        {
            Name = name;
            RawValue = rawValue;
            Section = section;
        }

        /// <summary>The parameter's name.</summary>
        public string Name { get; private set; }

        /// <summary>The value text read from the settings.</summary>
        public string RawValue { get; set; }

        /// <summary>The settings section.</summary>
        public string Section { get; set; }

        /// <summary>A new parameter of this meta (a string parameter unless a subclass says otherwise).</summary>
        public virtual ParameterBase CreateParameter()
        {
            return new StringParameter(new StringMeta(Name)) { Value = RawValue };
        }
    }
}
