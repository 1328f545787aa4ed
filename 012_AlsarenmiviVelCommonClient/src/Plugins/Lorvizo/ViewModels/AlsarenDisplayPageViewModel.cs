/*
 * Backs a display page for exam images. It mirrors the display channel manager's loading and
 * local-save events into IsBusy, opens an image grade page for the current channel, and forwards
 * AI detection results to the shared VAidDiagnosisViewModel singleton, either as a dictionary or
 * as JSON. The constructor pulls its services from AppManager and subscribes to channel events,
 * which DoDispose later detaches. On close, a handler may ask the user about report quality
 * control, then fetch server reports and open a preview page for each eligible one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Setting;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;
using Alsaren.miviVel.Report;
using Alsaren.miviVel.Report.Interfaces;
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Utilities;
using System.Collections.Concurrent;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class AlsarenDisplayPageViewModel : BasePageViewModel, IAlsarenDisplayPageViewModel
    {
        public ButtonCommand ImageGradeCommand { get; }
        public AbstractExamDatasViewModel ExamDatasViewModel { get; protected set; }
        protected readonly IDisplayChannelManager ChannelManager;
        private readonly IAccountManager _accountManager;
        private readonly IUIManager _uiManager;
        private readonly IPlatformManager _platformManager;
        public bool IsAlsarenImage { get; set; }

        public bool HasAIDiagnosis { get; private set; }
        /// <summary>
        /// AlsarenAID视图Model
        /// </summary>
        public VAidDiagnosisViewModel VAidDiagnosis { get; }

        public int AIIndex { get; set; }
        private IExamRecordManager _examRecordMananer;
        public string ExamDataId { get; set; }
        public AlsarenDisplayPageViewModel(AbstractExamDatasViewModel examDatasViewModel = null, bool isFromCommunity = false)
        {
            // -1 is the starting value until outside code assigns an index.
            AIIndex = -1;
            _examRecordMananer = AppManager.Instance.GetManager<IExamRecordManager>();
            // Page close is routed to the report quality-control prompt in
            // AlsarenDisplayPageViewModel_OnExcuteCloseHandler.
            OnExcuteCloseHandler += AlsarenDisplayPageViewModel_OnExcuteCloseHandler;
            // Every display page gets the same VAidDiagnosisViewModel instance, so a description
            // update from any page replaces what all of them show.
            VAidDiagnosis = VAidDiagnosisViewModel.GetInstance();
            ExamDatasViewModel = examDatasViewModel;
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            ImageGradeCommand = new ButtonCommand(OnExecuteGrade, "Grade");
            ChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
            // Both this event and SaveLocalImage write the same IsBusy, so whichever fires last
            // decides the busy state. DoDispose and the finalizer remove both subscriptions.
            ChannelManager.IsLoagingStateChanged += OnIsLoagingStateChanged;
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            var ldmkConfig = systemManager.GetValue<string>("ImageProcessingPriorType");
            var aiDiagnosis = systemManager.GetParameter<Alsaren.IUS.Common.Setting.ConfigModel.Parameters.BoolParameter>("AIDiagnosis");
            // AI diagnosis is on only if the AIDiagnosis parameter exists, its value is true and
            // the account has the feature. A missing parameter counts as false.
            HasAIDiagnosis = aiDiagnosis != null && aiDiagnosis.Value == true && _accountManager.HasAIDiagnosis;
            ChannelManager.SaveLocalImage += OnSaveLocalImage;
            _reportManager = AppManager.Instance.GetManager<INewReportManager>();
            var examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();
            // Both QC description flags on the exam record manager follow the account's QC
            // permission and are reset on every page construction.
            if (_accountManager.ifHasQCPermission)
            {
                examRecordManager.OnChangeQCScoreCommandDiscription = true;
                examRecordManager.ThirdDicomOnChangeQCScoreCommandDiscription = true;
            }
            else
            {
                examRecordManager.OnChangeQCScoreCommandDiscription = false;
                examRecordManager.ThirdDicomOnChangeQCScoreCommandDiscription = false;
            }
        }

        /// <summary>
        /// Picks a creator name in priority order: trimmed last name, then nickname, then user
        /// name, each skipped when missing or whitespace. After those comes the ReportPhysician
        /// element, and finally the translated NoValue text. Example: last name "  " and nickname
        /// "N" give "N". The close handler compares the result with "VAid" to skip such reports.
        /// </summary>
        private string GetCreateUserName(Dictionary<ElementTag, Alsaren.miviVel.Report.Models.IElementValue> elementValues)
        {
            var createUserName = string.Empty;
            var createNickName = string.Empty;
            var createUserLastName = string.Empty;
            if (elementValues.ContainsKey(ElementTag.CreateUserName))
            {
                createUserName = elementValues[ElementTag.CreateUserName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserNickName))
            {
                createNickName = elementValues[ElementTag.CreateUserNickName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserLastName))
            {
                createUserLastName = elementValues[ElementTag.CreateUserLastName].GetValue().ToString();
            }
            if (!string.IsNullOrWhiteSpace(createUserLastName))
            {
                return createUserLastName.Trim();
            }
            if (!string.IsNullOrWhiteSpace(createNickName))
            {
                return createNickName;
            }
            if (!string.IsNullOrWhiteSpace(createUserName))
            {
                return createUserName;
            }
            if (elementValues.ContainsKey(ElementTag.ReportPhysician))
            {
                return elementValues[ElementTag.ReportPhysician].GetValue().ToString();
            }
            return TranslateHelper.Translate("NoValue");
        }
        /// <summary>
        /// The Yes/No prompt appears only when the QualityControl feature exists, the exam was not
        /// opened from chat, and the account has QC permission. Any other case, or a No answer,
        /// does nothing here. Errors are logged, not rethrown.
        /// </summary>
        private async void AlsarenDisplayPageViewModel_OnExcuteCloseHandler(object sender, EventArgs e)
        {
            var currentFeature = AppManager.Instance.GetManager<IAccountManager>().CurrentAccountDetail.Features.FirstOrDefault(x => x.Name == "QualityControl");
            if (currentFeature != null && !_examRecordMananer.IfFromChat && _accountManager.ifHasQCPermission &&
                _uiManager.ShowMessageBox(TranslateHelper.Translate("Prompt"), TranslateHelper.Translate("ReportQC"), MessageBoxButtonEnum.MessageBoxButton_YesNo)
                == MessageBoxResult.Yes)
            {
                try
                {
                    // Reports are fetched by the chat exam record id when one is set, otherwise
                    // with an empty id.
                    var examRecordId = "";
                    if (_examRecordMananer.ExamRecordIdOfChat != null)
                    {
                        examRecordId = _examRecordMananer.ExamRecordIdOfChat;
                    }
                    var reports = await _reportManager.GetServerReports(examRecordId);
                    // Remote-diagnosis exams branch on the report count, and their single-report
                    // preview passes true as the last argument where the other branch passes
                    // false.
                    if (_examRecordMananer.IfFromRemoteDiagnosis)
                    {
                        if (reports.ToList().Count == 1)
                        {
                            // index counts reports that cannot be previewed, meaning already
                            // qualified (QualifiedState not 0) or created under the name VAid.
                            var index = 0;
                            foreach (var report in reports)
                            {
                                // A report without a template ends the whole flow with a hint.
                                if (report.Template == null)
                                {
                                    _uiManager.ShowHintMessage("PleaseSelectReportTemplate");
                                    return;
                                }
                                if (GetCreateUserName(report.ElementValues) != "VAid")
                                {
                                    if (report.QualifiedState == 0)
                                    {
                                        var NewPreviewReportPageViewModel = new NewPreviewReportPageViewModel(report, _examRecordMananer.SelectedExamRecord);
                                        await _uiManager.ShowPageAsync<INewPreviewReportPageViewModel>(NewPreviewReportPageViewModel, false, false, null, true);
                                    }
                                    else
                                    {
                                        index++;
                                    }
                                }
                                else
                                {
                                    index++;
                                }
                            }
                            // When every report was skipped, the user is told there is nothing to
                            // QC.
                            if (index == reports.ToList().Count)
                            {
                                _uiManager.ShowHintMessage("NoQCReportAvailable");
                                return;
                            }
                        }
                        else if (reports.ToList().Count == 0)
                        {
                            _uiManager.ShowHintMessage("NoReports");
                            return;
                        }
                        else if (reports.ToList().Count > 1)
                        {
                            // Counts leading reports with QualifiedState 0 and stops at the first
                            // non-zero one. Example: states [0, 0, 1] give 2, not 3, so
                            // ReportQualifiedAlready is shown. States [0, 0] give 2 of 2, so
                            // IfCloseMultiDisplayPanelViewModel is set and no hint appears.
                            var noQCRootNumber = 0;
                            foreach (var report in reports)
                            {
                                if (report.QualifiedState != 0)
                                {
                                    break;
                                }
                                noQCRootNumber++;
                            }
                            if (noQCRootNumber == reports.ToList().Count)
                            {
                                _examRecordMananer.IfCloseMultiDisplayPanelViewModel = true;
                                return;
                            }
                            _uiManager.ShowHintMessage("ReportQualifiedAlready");
                            return;
                        }
                    }
                    else
                    {
                        // Each unqualified report not created under VAid gets its own preview,
                        // awaited before the next. A template-less report met later still ends the
                        // loop with a hint after earlier previews were shown.
                        if (reports.ToList().Count > 0)
                        {
                            var index = 0;
                            foreach (var report in reports)
                            {
                                if (report.Template == null)
                                {
                                    _uiManager.ShowHintMessage("PleaseSelectReportTemplate");
                                    return;
                                }
                                if (GetCreateUserName(report.ElementValues) != "VAid")
                                {
                                    if (report.QualifiedState == 0)
                                    {
                                        var NewPreviewReportPageViewModel = new NewPreviewReportPageViewModel(report, _examRecordMananer.SelectedExamRecord);
                                        await _uiManager.ShowPageAsync<INewPreviewReportPageViewModel>(NewPreviewReportPageViewModel, false, false, null, false);
                                    }
                                    else
                                    {
                                        index++;
                                    }
                                }
                                else
                                {
                                    index++;
                                }
                            }
                            if (index == reports.ToList().Count)
                            {
                                _uiManager.ShowHintMessage("NoQCReportAvailable");
                                return;
                            }
                        }
                        else
                        {
                            _uiManager.ShowHintMessage("NoReports");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"Preview Report Error:{ex}");
                }
            }
        }
        /// <summary>
        /// 更新图像loading状态
        /// </summary>
        private void OnSaveLocalImage(object sender, bool e)
        {
            // Invoke runs synchronously on the main dispatcher, so IsBusy is always written on
            // that thread even when the event fires elsewhere.
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                IsBusy = e;
            }));
        }
        /// <summary>
        /// Detaches the same handlers as DoDispose, covering pages that are never disposed.
        /// </summary>
        ~AlsarenDisplayPageViewModel()
        {
            this.ChannelManager.IsLoagingStateChanged -= OnIsLoagingStateChanged;
            this.ChannelManager.SaveLocalImage -= OnSaveLocalImage;
        }

        private void OnIsLoagingStateChanged(object sender, bool b)
        {
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                IsBusy = b;
            }));
        }

        /// <summary>
        /// Opens the grade page for the channel currently shown, and does nothing when there is
        /// none. Exceptions are caught because an async void method would otherwise let them escape
        /// unobserved by any caller.
        /// </summary>
        private async void OnExecuteGrade(object o)
        {
            try
            {
                var channel = ChannelManager.CurrentDisplayChannel;
                if (channel != null)
                {
                    var imageGradePageViewModel = new ImageGradePageViewModel(channel.ExamData);
                    await _uiManager.ShowPageAsync<IImageGradePageViewModel>(imageGradePageViewModel, false, true, null, false);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"OnExecuteGrade ex :{ex}");
            }
        }

        protected override void OnExecuteClose(object o)
        {
            Logger.WriteLineInfo("OnExecuteClose DispalyWindow");
            base.OnExecuteClose(o);
        }

        /// <summary>
        /// Detaching from ChannelManager stops its events from calling into this disposed page.
        /// ExamDatasViewModel, passed in through the constructor, is disposed here, and a null one
        /// is skipped.
        /// </summary>
        protected override void DoDispose()
        {
            base.DoDispose();
            this.ChannelManager.IsLoagingStateChanged -= OnIsLoagingStateChanged;
            this.ChannelManager.SaveLocalImage -= OnSaveLocalImage;
            this.ExamDatasViewModel?.Dispose();
        }
        private INewReportManager _reportManager;
        /// <summary>
        /// 更新VInnoAid
        /// </summary>
        public void UpdateVaidDescription(Dictionary<int, DetectedObjectInfo> dicDescription, double lengthPerPixe = 1)
        {
            VAidDiagnosis?.UpdateDescription(dicDescription, lengthPerPixe);
        }
        /// <summary>
        /// 更新第三方Vaid描述
        /// </summary>
        public void UpdateVaidDescriptionThird(string data)
        {
            var dobj = JsonConvert.DeserializeObject<VaidDescriptionData>(data);
            if (dobj != null)
            {
                VAidDiagnosis?.UpdateDescription(dobj.DescriptionData, dobj.PixelLength);
            }
        }
    }
    /// <summary>
    /// Shape of the JSON read by UpdateVaidDescriptionThird. PixelLength is the factor that pixel
    /// lengths are multiplied by when sizes are shown.
    /// </summary>
    public class VaidDescriptionData
    {
        public Dictionary<int, DetectedObjectInfo> DescriptionData { get; set; }
        public double PixelLength { get; set; }
    }
}
