namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// A default value read from a settings section at one priority level.
    /// </summary>
    public class DefaultValueToken
    {
        /// <summary>Makes the token.</summary>
        public DefaultValueToken(string name, string rawValue, string section, ParameterMetaPriority priority)
        {
            Name = name;
            RawValue = rawValue;
            Section = section;
            Priority = priority;
        }

        /// <summary>The parameter's name.</summary>
        public string Name { get; private set; }

        /// <summary>The value as written.</summary>
        public string RawValue { get; private set; }

        /// <summary>The section it was read from.</summary>
        public string Section { get; private set; }

        /// <summary>Its priority level.</summary>
        public ParameterMetaPriority Priority { get; private set; }
    }
}
