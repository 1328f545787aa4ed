using System;

namespace Alsaren.Models.Base.Modes
{
    /// <summary>
    /// A 3D/4D mode.
    /// </summary>
    public interface IThreeD
    {
        /// <summary>True while the volume is being prepared.</summary>
        bool InPre3D { get; }

        /// <summary>Raised when 4D starts or stops.</summary>
        event EventHandler FourDStateChanged;
    }
}
