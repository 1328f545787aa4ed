using System;
using System.Collections.Generic;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;

namespace Alsaren.miviVel.Common.Client.Lives
{
    /// <summary>
    /// The live ultrasound sessions with terminals.
    /// </summary>
    public interface ILiveUSManager
    {
        /// <summary>The live view of scanners.</summary>
        IUltrasonicMachineLive UltrasonicMachineLive { get; }
    }
}
