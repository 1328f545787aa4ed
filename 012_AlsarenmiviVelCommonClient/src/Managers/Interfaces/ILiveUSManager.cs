using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Protocol.Messages.Client.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.Enum;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.AfterSales.RemoteControl;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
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
