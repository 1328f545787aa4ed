using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Lives
{
    /// <summary>
    /// Live views of scanners' screens.
    /// </summary>
    public interface IUltrasonicMachineLive
    {
        /// <summary>Leaves a terminal's live view opened for that feature.</summary>
        void QuitLive(string terminalId, FeatureSource featureSource);
    }
}
