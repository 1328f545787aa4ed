using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Reports of consultations.
    /// </summary>
    public interface IConsultationReportManager
    {
        /// <summary>Loads a consultation's reports.</summary>
        Task GetReortInfosAsync(string consultationRecordId);

        /// <summary>The consultation's reports.</summary>
        List<Alsaren.miviVel.Report.Models.ReportInfo> ConsultationReportInfos { get; }
    }
}
