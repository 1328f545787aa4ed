using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The Lorvizo (AI workstation) service over the server connection.
    /// </summary>
    public interface ILorvizoClient
    {
        /// <summary>Whether the account may do quality control.</summary>
        bool IfCurrenntAccountHasQualityControlJurisdiction();

        /// <summary>Whether an exam's report is finished.</summary>
        Task<bool> CheckRecordFinishedOrNotAsync(string examRecordId);
    }
}
