using System;

namespace ReportTemplateDesigner.Enums
{
    /// <summary>
    /// Options of the bool-to-visibility converter, combinable.
    /// </summary>
    [Flags]
    public enum BoolToVisibilityEnums
    {
        /// <summary>True shows, false hides (collapsed).</summary>
        None = 0,

        /// <summary>False shows, true hides.</summary>
        Revert = 1,

        /// <summary>Hiding keeps the element's space (Hidden instead of Collapsed).</summary>
        InvisibleHidden = 2
    }
}
