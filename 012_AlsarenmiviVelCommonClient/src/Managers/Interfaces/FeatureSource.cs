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
    /// Which feature opened a live view.
    /// </summary>
    public enum FeatureSource
    {
        /// <summary>Remote control.</summary>
        RemoteControl,

        /// <summary>Telemedicine.</summary>
        Telemedicine,

        /// <summary>Medical treatment.</summary>
        MedicalTreatment,
    }
}
