/*
 * A report list entry built from a ReportInfo. Its report type, update time and display name come
 * from the report's element-value dictionary, and they decide which commands exist and which are
 * visible. Delete is visible only for local reports. The share, message and AI-edit commands are
 * created only for Lorvizo logins on the cloud version with non-local reports. After the
 * constructor returns, GetIsFinish asks the cloud client whether the selected exam record is
 * finished and may then hide AI edit. Opening a report is left to derived classes through
 * OnExecuteOpen; the AI-edit command reaches it with true as the argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Plugins.Community.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public abstract class AbstractReportItemViewModel : DeletedViewModel
    {
        private readonly INewReportManager _reportManager;
        private readonly IPlatformManager _platformManager;
        private readonly IAccountManager _accountManager;
        private IShareManager _shareManager;
        private readonly INewReportManager _newReportManager;
        private readonly IvCloudClientManager _cloudClientManager;

        public ReportInfo ReportInfo { get; private set; }
        public EnumOrgansMirror EnumOrgansMirror { get; private set; }
        /// <summary>
        /// Read from the configuration manager on every access rather than cached.
        /// </summary>
        public bool IsCloudVersion
        {
            get
            {
                return AppManager.Instance.GetManager<IClientConfigurationManager>().IsCloudVersion;
            }
        }
        public string ReportType { get; private set; }
        public string Name { get; private set; }
        public string DownloadCode { get; private set; }
        public string Id { get; private set; }
        /// <summary>
        /// Raises the change notification on every assignment, even when the value is unchanged.
        /// </summary>
        public bool IfShowQCLogoOnReport
        {
            get => _ifShowQCLogoOnReport; set
            {
                if (_ifShowQCLogoOnReport != value)
                {
                    _ifShowQCLogoOnReport = value;
                }
                OnPropertyChanged(() => IfShowQCLogoOnReport);
            }
        }
        public DateTime UpdateTime { get; private set; }
        /// <summary>
        /// Raises the change notification on every assignment without comparing values.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected; set
            {
                _isSelected = value;
                OnPropertyChanged(() => IsSelected);
            }
        }
        public string ReportName { get; private set; }
        /// <summary>
        /// Returns early when the value is unchanged, so a notification fires only on a real
        /// change.
        /// </summary>
        public bool IsSubmited { get=>_isSubmited; 
            set {
                if(_isSubmited==value)
                {
                    return;
                }
            _isSubmited=value;                
                OnPropertyChanged(() => IsSubmited);
            } 
        }

        public ICommand OpenCommand { get; }
        public ICommand ReportQrCodeCommand { get; }
        public ButtonCommand SendMessageCommand { get; }
        public ButtonCommand EditAIReportCommand { get; }


        protected IUIManager UiManager { get; }
        protected IvCloudClientManager MiviVelClientManager { get; }

        /// <summary>
        /// beginAction and endAction are passed to the DeletedViewModel base. When the ReportType
        /// key is missing, ReportType stays null, so IsSubmited is false and Delete is hidden.
        /// </summary>
        public AbstractReportItemViewModel(ReportInfo reportInfo, Action beginAction, Action endAction) : base(beginAction, endAction)
        {
            _newReportManager = AppManager.Instance.GetManager<INewReportManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            UiManager = AppManager.Instance.GetManager<IUIManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            ReportInfo = reportInfo;
            Id = reportInfo.Id;
            Name = GetCreateUserName(reportInfo.ElementValues);
            _cloudClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            if (reportInfo.ElementValues.ContainsKey(ElementTag.ReportType))
            {
                ReportType = reportInfo.ElementValues[ElementTag.ReportType].GetValue().ToString();
            }
            if (reportInfo.ElementValues.ContainsKey(ElementTag.UpdateTime))
            {
                // The cast throws if the stored value is not a DateTime; a missing key leaves
                // UpdateTime at default(DateTime).
                UpdateTime = (DateTime)reportInfo.ElementValues[ElementTag.UpdateTime].GetValue();
            }

            // True only when the stored type text equals the RemoteReport enum name exactly.
            IsSubmited = ReportType == Managers.miviVelClient.ReportType.RemoteReport.ToString();
            ReportName = TranslateHelper.Translate(ReportType);
            OpenCommand = new ButtonCommand(OnExecuteOpen, "Open");
            EnumOrgansMirror = reportInfo.EnumOrgansMirror;
            MiviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            _shareManager = AppManager.Instance.GetManager<IShareManager>();
            this.DeleteCommand.IsVisible = ReportType == Managers.miviVelClient.ReportType.LocalReport.ToString();
            // The share, message and AI-edit commands exist only for Lorvizo logins, non-local
            // reports and the cloud version. Otherwise they stay null, and callers must check for
            // that.
            if (_platformManager.LoginSource == LoginSource.Lorvizo)
            {
                if (ReportType != Managers.miviVelClient.ReportType.LocalReport.ToString() && IsCloudVersion)
                {
                    ReportQrCodeCommand = new ButtonCommand(OnExecuteCopy, "GetReportQrCode");
                    SendMessageCommand = new ButtonCommand(OnSendMessage, "SendMessageInfo");
                    EditAIReportCommand = new ButtonCommand(OnExecuteOpenAIReportCommand, "OpenAICommand");
                    // Accounts with the "ReportAuditor" feature never see AI edit; GetIsFinish
                    // repeats this check later.
                    if(_accountManager.CurrentAccountDetail.Features.FirstOrDefault(x=>x.Name== "ReportAuditor")!=null)
                    {
                        this.EditAIReportCommand.IsVisible = false;
                    }
                    // The message button follows whether SMS sending is available at construction
                    // time.
                    this.SendMessageCommand.IsVisible = _shareManager.IsCanUseSms;
                }
            }
            // Not awaited, so the constructor finishes first and AI-edit visibility may change
            // afterwards.
            GetIsFinish();
        }

        /// <summary>
        /// Calls the cloud check even when EditAIReportCommand is null, with a null id if no record
        /// is selected. Checks run in order: quality-control jurisdiction hides, then ReportAuditor
        /// hides, and otherwise the command is visible only if the record is unfinished, the organ
        /// enum is above 0 and Name lowercases to "vaid". Example: result false, enum value 2, Name
        /// "VAID" makes it visible.
        /// </summary>
        private async void GetIsFinish()
        {
            try
            {
                var examRecord = AppManager.Instance.GetManager<IExamRecordManager>()?.SelectedExamRecord;
                var result = await _cloudClientManager.Lorvizo.CheckRecordFinishedOrNotAsync(examRecord?.Id);
                if (EditAIReportCommand != null)
                {
                    if (_cloudClientManager.Lorvizo.IfCurrenntAccountHasQualityControlJurisdiction())
                    {
                        this.EditAIReportCommand.IsVisible = false;
                        return;
                    }
                    if (_accountManager.CurrentAccountDetail.Features.FirstOrDefault(x => x.Name == "ReportAuditor") != null)
                    {
                        this.EditAIReportCommand.IsVisible = false;
                        return;
                    }
                    this.EditAIReportCommand.IsVisible = !result && (int)this.EnumOrgansMirror > 0 && Name?.ToLower() == "vaid";
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Error happened {e}");
            }
        }
        /// <summary>
        /// Passes a boxed true to OnExecuteOpen, while OpenCommand passes its own command
        /// parameter.
        /// </summary>
        private void OnExecuteOpenAIReportCommand(object obj)
        {
            this.OnExecuteOpen(true);
        }

        /// <summary>
        /// Priority is last name (trimmed), then nickname, then user name, then the ReportPhysician
        /// value, then the translated "NoValue". Example: a last name of only spaces and nickname
        /// "x" returns "x". ReportPhysician is returned even when its text is empty.
        /// </summary>
        private string GetCreateUserName(Dictionary<ElementTag, IElementValue> elementValues)
        {
            var name = string.Empty;
            var nickname = string.Empty;
            var lastName = string.Empty;
            if (elementValues.ContainsKey(ElementTag.CreateUserName))
            {
                name = elementValues[ElementTag.CreateUserName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserNickName))
            {
                nickname = elementValues[ElementTag.CreateUserNickName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserLastName))
            {
                lastName = elementValues[ElementTag.CreateUserLastName].GetValue().ToString();
            }
            if (!string.IsNullOrWhiteSpace(lastName))
            {
                return lastName.Trim();
            }
            else if (!string.IsNullOrWhiteSpace(nickname))
            {
                return nickname;
            }
            else if (!string.IsNullOrWhiteSpace(name))
            {
                return name;
            }
            else if (elementValues.ContainsKey(ElementTag.ReportPhysician))
            {
                return elementValues[ElementTag.ReportPhysician].GetValue().ToString();
            }
            return TranslateHelper.Translate("NoValue");
        }

        /// <summary>
        /// ShowSharePopupAsync is not awaited, so the handler returns as soon as the popup is
        /// started.
        /// </summary>
        private async void OnExecuteCopy(object o)
        {
            var viewModel = new ShareLorvizoPageViewModel(ShareType.Report, ReportInfo.Id);
            viewModel.ShowSharePopupAsync();
        }

        /// <summary>
        /// Errors from showing the page are logged rather than propagated, because an async void
        /// handler has no caller that could catch them.
        /// </summary>
        private async void OnSendMessage(object obj)
        {
            try
            {
                var viewModel = new SendMessagePageViewModel(ShareType.Report, ReportInfo.Id);
                await UiManager.ShowPageAsync<ISendMessagePageViewModel>(viewModel);
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Open SendMessagePage Exception :{e}");
            }

        }


        private bool _isSelected;
        private bool _isSubmited;
        private bool _ifShowQCLogoOnReport;

        /// <summary>
        /// Receives either OpenCommand's parameter or true from the AI-edit command.
        /// </summary>
        protected abstract void OnExecuteOpen(object o);

    }
}
