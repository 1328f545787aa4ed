/*
 * Fetches the reports of one consultation from the server and turns each one into a report info,
 * using the templates held by the report template manager. The Leaf connection and the account
 * come from the IvCloudClientManager that is looked up when this manager is built.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Report;
using Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis;
using Alsaren.miviVel.Protocol.Messages.Client.Report;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Managers.RemoteDiagnosis
{
    /// <summary>
    /// Loads a consultation's reports from the server over the Leaf client.
    /// </summary>
    internal class ConsultationReportManager : ClientManager, IConsultationReportManager
    {
        private readonly IvCloudClientManager _miviVelClientManager;

        /// <summary>
        /// Creates the manager over the registered <see cref="IvCloudClientManager"/>.
        /// </summary>
        public ConsultationReportManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
        }

        /// <summary>
        /// The list starts empty and each load replaces it rather than filling it, so it is never
        /// null.
        /// </summary>
        public List<ReportInfo> ConsultationReportInfos { get; private set; } = new List<ReportInfo>();

        /// <summary>
        /// Replaces <see cref="ConsultationReportInfos"/> with the consultation's reports; empty when
        /// the server does not answer them.
        /// </summary>
        public async Task GetReortInfosAsync(string consultationRecordId)
        {
            var account = _miviVelClientManager.Account;
            var leaf = _miviVelClientManager.Leaf;
            GetConsultationReportsResult result = null;
            // All three conditions must hold for a request to be sent. Otherwise the result stays
            // null and the list below ends up empty.
            if (leaf != null && _miviVelClientManager.IsConnected && account != null)
            {
                result = GetConsultationReportsResult.Convert(await leaf.SendAsync(new GetConsultationReportsRequest
                {
                    AccountData = _miviVelClientManager.AccountMessage(),
                    ConsultationRecordId = consultationRecordId,
                }));
            }
            if (result == null)
            {
                // This only logs; the method still goes on and sets an empty list.
                Logger.WriteLineError($"ConsultationReportManager: no reports of consultation {consultationRecordId}");
            }
            // The templates may be null when no template manager is registered; they are passed to
            // the converter as they are.
            var templates = AppManager.Instance.GetManager<IReportTemplateManager>()?.ReportTemplates;
            // Example: a null answer gives an empty list, and three reports give three infos in
            // the order the server sent them.
            ConsultationReportInfos = (result?.Reports ?? new List<ReportMessage>()).Select(r => ReportMessageConverter.ToReportInfo(r, templates)).ToList();
        }
    }
}
