namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// The priority levels by name.
    /// </summary>
    public static class ParameterMetaPriorities
    {
        /// <summary>The shipped configuration.</summary>
        public const ParameterMetaPriority Root = ParameterMetaPriority.Root;

        /// <summary>The factory preset.</summary>
        public const ParameterMetaPriority FactoryDefault = ParameterMetaPriority.FactoryDefault;

        /// <summary>The user's own setting.</summary>
        public const ParameterMetaPriority UserDefined = ParameterMetaPriority.UserDefined;
    }
}
