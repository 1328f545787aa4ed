using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.RegisterAccount;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.IUS.Common.Network.Leaf;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Reports of exams.
    /// </summary>
    public interface INewReportManager
    {
        /// <summary>The exam's reports on the server.</summary>
        Task<IEnumerable<Alsaren.miviVel.Report.Models.ReportInfo>> GetServerReports(string examRecordId);
    }
}
