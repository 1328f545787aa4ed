namespace Alsaren.Models.Base.ParamMetas
{
    /// <summary>
    /// Where a parameter's default comes from; a later level overrides an earlier one.
    /// </summary>
    public enum ParameterMetaPriority
    {
        /// <summary>The shipped configuration.</summary>
        Root,

        /// <summary>The factory preset.</summary>
        FactoryDefault,

        /// <summary>The user's own setting.</summary>
        UserDefined,
    }
}
