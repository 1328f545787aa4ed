using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// The cloud client's exam (Lorvizo) services: quality-control scores of an exam data.
    /// </summary>
    public interface ILorvizoManager
    {
        /// <summary>Raised when <see cref="IfShowTextBox"/> changes.</summary>
        event EventHandler IfShowTextBoxHandler;

        /// <summary>Raised with the new <see cref="LoadOpinionIntoTextbox"/> value as sender.</summary>
        event EventHandler LoadOpinionIntoTextboxHandler;

        /// <summary>Raised when a quality-control score was deleted.</summary>
        event EventHandler OnDeleteQC;

        /// <summary>Visibility name ("Visible"/"Collapsed") of the opinion box.</summary>
        string IfShowTextBox { get; set; }

        /// <summary>Whether the account's own score is being edited.</summary>
        bool LoadOpinionIntoTextbox { get; set; }

        /// <summary>The exam data whose scores are shown.</summary>
        string SelectedImgId { get; set; }

        /// <summary>The scores given to an exam data.</summary>
        GetQCDataByIdResult GetQualityControlDatasById(string examDataId);

        /// <summary>Adds the account's score.</summary>
        Task<bool> AddQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);

        /// <summary>Changes the account's score.</summary>
        Task<bool> EditQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems);
    }
}
