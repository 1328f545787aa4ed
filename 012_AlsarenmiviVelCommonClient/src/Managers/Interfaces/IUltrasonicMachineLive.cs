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
    /// Live views of scanners' screens.
    /// </summary>
    public interface IUltrasonicMachineLive
    {
        /// <summary>Leaves a terminal's live view opened for that feature.</summary>
        void QuitLive(string terminalId, FeatureSource featureSource);
    }
}
