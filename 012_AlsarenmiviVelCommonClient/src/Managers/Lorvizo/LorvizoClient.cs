/*
 * Wraps the quality-control requests of the Lorvizo service over the server connection. It also
 * keeps two values that the quality-control page watches through events. Each request first checks
 * the connection and yields false or null when it is down. The lookup of an item's quality-control
 * data is synchronous; the other requests are asynchronous. Adding and editing a score share one
 * sending method, which fills in the request and succeeds only on CCR.OK.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// The Lorvizo service over the server connection: quality-control scores of exam data and
    /// whether an exam's report is finished, with the quality-control page's shared state.
    /// </summary>
    public class LorvizoClient : ILorvizoClient
    {
        private const int Timeout = 10000;
        private readonly IvCloudClientManager _cloud;
        private string _ifShowTextBox;
        private bool _loadOpinionIntoTextbox;

        /// <summary>
        /// Creates the service on the client's server connection.
        /// </summary>
        public LorvizoClient(IvCloudClientManager cloud)
        {
            _cloud = cloud;
        }

        /// <inheritdoc />
        public event EventHandler IfShowTextBoxHandler;

        /// <inheritdoc />
        public event EventHandler LoadOpinionIntoTextboxHandler;

        /// <inheritdoc />
        public event EventHandler OnDeleteQC;

        /// <inheritdoc />
        public string IfShowTextBox
        {
            get => _ifShowTextBox;
            set
            {
                // Raises IfShowTextBoxHandler only on a real change, so setting the same string
                // again notifies nobody.
                if (_ifShowTextBox != value)
                {
                    _ifShowTextBox = value;
                    IfShowTextBoxHandler?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <inheritdoc />
        public bool LoadOpinionIntoTextbox
        {
            get => _loadOpinionIntoTextbox;
            set
            {
                // Unlike IfShowTextBox, this notifies on every set, even when the value is
                // unchanged, and it passes the new bool as the sender.
                _loadOpinionIntoTextbox = value;
                LoadOpinionIntoTextboxHandler?.Invoke(value, EventArgs.Empty);
            }
        }

        /// <inheritdoc />
        public string SelectedImgId { get; set; }

        /// <inheritdoc />
        public bool IfCurrenntAccountHasQualityControlJurisdiction()
        {
            // If no account manager is registered, the comparison with true yields false.
            return AppManager.Instance.GetManager<IAccountManager>()?.ifHasQCPermission == true;
        }

        /// <inheritdoc />
        public async Task<bool> CheckRecordFinishedOrNotAsync(string examRecordId)
        {
            if (!_cloud.IsConnected)
            {
                return false;
            }
            var result = CheckRecordFinishedResult.Convert(await _cloud.Leaf.SendAsync(new CheckRecordFinishedRequest { ExamRecordId = examRecordId }, Timeout));
            // A null answer counts as not finished.
            return result != null && result.IsFinished;
        }

        /// <inheritdoc />
        public GetQCDataByIdResult GetQualityControlDatasById(string examDataId)
        {
            // Blocks the caller until the answer arrives or the Timeout passes. Returns null when
            // disconnected.
            return _cloud.IsConnected ? GetQCDataByIdResult.Convert(_cloud.Leaf.Send(new GetQualityControlDatasByIdRequest { ExamDataId = examDataId }, Timeout)) : null;
        }

        /// <inheritdoc />
        public Task<bool> AddQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems)
        {
            return SendQCAsync(new AddQualityControlDataRequest(), examDataId, accountId, opinion, scoreItems);
        }

        /// <inheritdoc />
        public Task<bool> EditQC(string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems)
        {
            // The edit request is passed where an add request is expected, so it gets the same
            // fields and the same rule for success.
            return SendQCAsync(new EditQualityControlDataRequest(), examDataId, accountId, opinion, scoreItems);
        }

        private async Task<bool> SendQCAsync(AddQualityControlDataRequest request, string examDataId, string accountId, string opinion, List<QualityControlScoreItemClientMessage> scoreItems)
        {
            if (!_cloud.IsConnected)
            {
                return false;
            }
            // Fields are set on the request passed in, which AddQC and EditQC create fresh on each
            // call.
            request.ExamDataId = examDataId;
            request.AccountId = accountId;
            request.Opinion = opinion;
            request.ScoreItems = scoreItems;
            request.AccountData = _cloud.AccountMessage();
            // Any result other than CCR.OK reads as failure.
            return ResultMessage.Convert(await _cloud.Leaf.SendAsync(request, Timeout)) == CCR.OK;
        }
    }
}
