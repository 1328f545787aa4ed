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
    /// The Lorvizo (AI workstation) service over the server connection.
    /// </summary>
    public interface ILorvizoClient
    {
        /// <summary>Whether the account may do quality control.</summary>
        bool IfCurrenntAccountHasQualityControlJurisdiction();

        /// <summary>Whether an exam's report is finished.</summary>
        Task<bool> CheckRecordFinishedOrNotAsync(string examRecordId);

        /// <summary>Raised when <see cref="IfShowTextBox"/> changes.</summary>
        event EventHandler IfShowTextBoxHandler;

        /// <summary>Raised with the new <see cref="LoadOpinionIntoTextbox"/> value as sender.</summary>
        event EventHandler LoadOpinionIntoTextboxHandler;

        /// <summary>Raised when a quality-control score was deleted.</summary>
        event EventHandler OnDeleteQC;

        /// <summary>Visibility name ("Visible"/"Collapsed") of the quality-control opinion box.</summary>
        string IfShowTextBox { get; set; }

        /// <summary>Whether the account's own quality-control score is being edited.</summary>
        bool LoadOpinionIntoTextbox { get; set; }

        /// <summary>The exam data whose quality-control scores are shown.</summary>
        string SelectedImgId { get; set; }

        /// <summary>The quality-control scores given to an exam data.</summary>
        GetQCDataByIdResult GetQualityControlDatasById(string examDataId);

        /// <summary>Adds the account's quality-control score.</summary>
        Task<bool> AddQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);

        /// <summary>Changes the account's quality-control score.</summary>
        Task<bool> EditQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);
    }
}
