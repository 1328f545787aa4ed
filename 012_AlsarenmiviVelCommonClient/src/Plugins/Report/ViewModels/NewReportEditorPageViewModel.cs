/*
 * Runs a modal report editor for one exam record and, optionally, an existing report. The report
 * manager builds the report data, and the chosen template's header, body and footer elements
 * become block view models bound to that report's element values. Construction runs in a fixed
 * order: CreateEntity sets up managers, commands and term events, InitializeReportData builds the
 * report, image tabs, AI flags and template list, and InitTheAIReportTobeEdit loads the list of AI
 * reports. InitializeReportAsync then loads server data while IsBusy blocks saving, committing and
 * image selection. Commit uploads, Save stores locally, and OnClosedRequest caches, disposes image
 * tabs, unhooks events and resets the manager's report data.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Enums;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.DiagnosisTerm.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels.Carotid3D;
using Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels.Section;
using Alsaren.miviVel.Common.Client.Plugins.ReportTemplate.ViewModels;
using Alsaren.miviVel.Common.Client.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Report.Interfaces;
using Alsaren.miviVel.Report.Models;
using Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces;
using Alsaren.miviVel.ReportTemplate.ViewModel.ViewModels;
using page = Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.ViewModels;
using ModalPageResult = Alsaren.miviVel.Common.Client.Shared.Common.ViewModels.ModalPageResult;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels
{
    public class NewReportEditorPageViewModel :
        ModalPageViewModel,
        INewReportEditorPageViewModel
    {
        /// <summary>
        /// Each manager field is resolved once from AppManager in CreateEntity and is not
        /// reassigned anywhere else in this class.
        /// </summary>
        private IAIDiagnosisManager _aiDiagnosisManager;

        private IExamDataManager _examDataManager;

        private INewReportManager _reportManager;

        private IDiagnosisTermManager _termManager;

        private IPlatformManager _platformManager;

        private IAccountManager _accountManager;

        private ISystemManager _systemManager;

        private IExamRecordManager _examRecordManager;

        private ILocalDataManager _localDataManager;

        private IUIManager _uiManager;

        /// <summary>
        /// The report being edited. InitializeReportData replaces it with the manager's
        /// NewReportInfo, so the instance passed to the constructor need not be the one edited
        /// afterwards. Block view models, custom tag trees and image tabs all write into its
        /// ElementValues.
        /// </summary>
        private ReportInfo _reportInfo;

        private ExamRecord _examRecord;

        /// <summary>
        /// Backing field for CurrentElement; its IsSelected flag is kept in step by the setter.
        /// </summary>
        private IElementViewModel _currentElement;

        /// <summary>
        /// Set through the SelectedReportTemplate setter or directly by InitializeReportData. The
        /// direct assignment skips the setter's gender reset, block rebuild and notifications.
        /// </summary>
        private IReportTemplateDocument _selectedReportTemplate;

        private INewReportManager _newReportManager;

        /// <summary>
        /// Captured from the first image list view model built while this is still zero. Math.Max
        /// keeps it at least 1, so later image lists never overwrite it.
        /// </summary>
        private double _imageListWidth;

        private double _width;

        /// <summary>
        /// Decided in InitializeReportData, on PC only, before any blocks are built. It is passed
        /// to every REInputImageListViewModel that InitBlocks creates afterwards.
        /// </summary>
        private bool _isImageListIndexVisible;

        /// <summary>
        /// The "AIDiagnosis" system parameter. CheckIsAI treats AI as enabled only when this
        /// parameter exists and its value is true.
        /// </summary>
        private BoolParameter _aiDiagnosis;

        /// <summary>
        /// Template list offered for selection. InitializeReportData fills it only for Auto login,
        /// and may drop the AuxiliaryAdvice template from it. LoadAIReportTemplate can reload it in
        /// full.
        /// </summary>
        private IEnumerable<IReportTemplateDocument> _reportTemplate;

        /// <summary>
        /// Taken from the exam record's HasCarotid3D flag at construction. It is false when no
        /// record is given and does not change later.
        /// </summary>
        private bool _hasCarotidAIReport;

        /// <summary>
        /// Set by CheckIsAI on PC when there is no carotid report. OnClosedRequest uses it to
        /// decide which manager event to unhook.
        /// </summary>
        private bool _hasAIReport;

        /// <summary>
        /// Set by OnNotifyImageLoadFailed and cleared in InitializeReportAsync on the Auto login
        /// path.
        /// </summary>
        private bool _existDownLoadImageFail;

        private ObservableCollection<CustomTagsTreeViewModel> _customTagsTrees;

        private ReportInfoWithAIStatus _reportInfoWithAIStatus;

        /// <summary>
        /// True when the constructor received no report. It stops InitializeReportData from adding
        /// the AI index flag to a newly created report.
        /// </summary>
        private bool _isCreateNewReport;

        /// <summary>
        /// Stays null until InitailizeCustomTags runs, which happens only when an exam record is
        /// present. Commit and Save both enumerate it.
        /// </summary>
        public ObservableCollection<CustomTagsTreeViewModel> CustomTagsTrees
        {
            get => _customTagsTrees;
            set
            {
                if (_customTagsTrees != value)
                {
                    _customTagsTrees = value;
                    OnPropertyChanged(() => CustomTagsTrees);
                }
            }
        }

        /// <summary>
        /// Raised by the CurrentElement setter after the selection flags and image tab state have
        /// been updated.
        /// </summary>
        public event EventHandler CurrentElementChanged;
        public event EventHandler RemoteImagesCompleted;
        /// <summary>
        /// Raised in the finally block of InitializeReportAsync, so listeners hear it even when
        /// initialization failed.
        /// </summary>
        public event EventHandler ReportInitFinished;

        public IElementViewModel CurrentElement
        {
            get => _currentElement;
            // Clears the old element's IsSelected flag before setting the new one. It then pushes
            // the new element's value to the image tabs before raising events, so listeners see
            // consistent state. Assigning the same element does nothing.
            set
            {
                if (_currentElement != value)
                {
                    if (_currentElement != null)
                    {
                        _currentElement.IsSelected = false;
                    }

                    _currentElement = value;
                    if (_currentElement != null)
                    {
                        _currentElement.IsSelected = true;
                    }

                    UpdateImagesSelectedState();
                    CurrentElementChanged?.Invoke(this, EventArgs.Empty);
                    OnPropertyChanged(() => CurrentElement);
                }
            }
        }


        /// <summary>
        /// True from construction. Save sets it false before closing so OnClosedRequest skips the
        /// report cache. Commit passes its negation to the uploader.
        /// </summary>
        public bool IsSaveReportCache { get; set; }

        /// <summary>
        /// True once CreateEntity finishes and false once OnClosedRequest has run.
        /// </summary>
        public bool IsOpened { get; set; }

        /// <summary>
        /// Blocks, Headers and Footers are created once and then cleared and refilled by
        /// InitializeBlocks. Bindings therefore keep the same collection instances.
        /// </summary>
        public ObservableCollection<IBlockViewModel> Blocks { get; private set; }

        public ObservableCollection<IBlockViewModel> Headers { get; private set; }

        public ObservableCollection<IBlockViewModel> Footers { get; private set; }

        public ReportImageTabControlViewModel ImagesSection
        {
            get;
            private set;
        }

        public page.TermsViewModel TermDiagnose { get; private set; }

        /// <summary>
        /// Reads the current report's template directly, so it needs both _reportInfo and its
        /// Template to be set.
        /// </summary>
        public double Height => _reportInfo.Template.PageSize.Height;

        public double Width
        {
            get { return _width; }
            set
            {
                if (_width != value)
                {
                    _width = value;
                    OnPropertyChanged(() => Width);
                }
            }
        }

        /// <summary>
        /// The SelectedReportTemplate setter raises a change notification for this property,
        /// because it depends on the report's template.
        /// </summary>
        public RTThickness Padding => _reportInfo.Template.PagePadding;

        /// <summary>
        /// Hidden at creation. OnAllCarotidAIImageLoadChanged shows it, and LoadCarotidAIInfo hides
        /// it again when run.
        /// </summary>
        public ButtonCommand LoadCarotidAICommand
        {
            get;
            private set;
        }

        public ICommand PreviewCommand
        {
            get;
            private set;
        }

        public ButtonCommand CommitCommand
        {
            get;
            private set;
        }

        public ICommand SaveCommand
        {
            get;
            private set;
        }

        public ButtonCommand LoadAICommand
        {
            get;
            private set;
        }

        /// <summary>
        /// Assigned in InitializeReportData to the same object as _reportInfo. UpdateRemoteImages
        /// passes this property to the manager.
        /// </summary>
        public ReportInfo ReportInfo
        {
            get; set;
        }

        public ExamRecord Record => _examRecord;

        public IEnumerable<IReportTemplateDocument> ReportTemplates => _reportTemplate;

        public IReportTemplateDocument SelectedReportTemplate
        {
            get => _selectedReportTemplate;
            // The new value must not be null, because its Name and PageSize are read without a
            // check. Width is set first, then the report's template, then the blocks are rebuilt,
            // so the rebuilt blocks see the new template.
            set
            {
                if (_selectedReportTemplate != value)
                {
                    if (_selectedReportTemplate != null)
                    {
                        // True exactly when one of the two names contains the translated "Pet"
                        // text and the other does not. For example, moving from a Pet template to
                        // a general one triggers the gender reset, while moving between two
                        // general templates does not.
                        if ((!_selectedReportTemplate.Name.Contains(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Pet")) && value.Name.Contains(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Pet"))) ||
                            (_selectedReportTemplate.Name.Contains(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Pet")) && !value.Name.Contains(Alsaren.IUS.Common.Utilities.TranslateHelper.Translate("Pet"))))
                        {
                            ResetGender(value.Name);
                        }
                    }
                    _selectedReportTemplate = value;
                    Width = _selectedReportTemplate.PageSize.Width;
                    _reportInfo.Template = _selectedReportTemplate;
                    InitializeBlocks(_selectedReportTemplate);
                    OnPropertyChanged(() => SelectedReportTemplate);
                    OnPropertyChanged(() => Padding);
                }
            }
        }

        /// <summary>
        /// Rewrites the PatientGender text value so it matches the kind of template named by
        /// currentName. Nothing happens when the tag is missing or holds a non-text value.
        /// </summary>
        private void ResetGender(string currentName)
        {
            if (ReportInfo.ElementValues.TryGetValue(ElementTag.PatientGender, out IElementValue iValue))
            {
                if (iValue is TextElementValue value && value != null)
                {
                    // For Pet templates, only the two fixed human gender strings are mapped to
                    // their animal counterparts. Any other text is kept as it is.
                    if (currentName.Contains(TranslateHelper.Translate("Pet")))
                    {
                        if (!string.IsNullOrEmpty(value.Value))
                        {
                            if (value.Value.Contains("男"))
                            {
                                value.Value = "雄性";
                            }
                            else if (value.Value.Contains("女"))
                            {
                                value.Value = "雌性";
                            }
                        }
                    }
                    else if (TranslateHelper.Translate("GeneralInfo").Contains(currentName))
                    {
                        if (!string.IsNullOrEmpty(value.Value))
                        {
                            // The animal gender strings map back to the translated Male and Female
                            // words.
                            if (value.Value.Contains("雄性"))
                            {
                                value.Value = TranslateHelper.Translate("Male");
                            }
                            else if (value.Value.Contains("雌性"))
                            {
                                value.Value = TranslateHelper.Translate("Female");
                            }
                            else if (TranslateHelper.CurrentLanguage.ToLower() == "chinese")
                            {
                                value.Value = string.Empty;
                            }
                            else if (value.Value.Contains(TranslateHelper.Translate("Male")) || value.Value.Contains(TranslateHelper.Translate("Female")))
                            {
                                value.Value = string.Empty;
                            }
                        }
                    }
                }
            }
        }

        public ICommand SelectImagesCommand
        {
            get;
            private set;
        }

        public ICommand SelectTermsCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// ReportDescription and ReportSummary are created only when the login source is not Auto.
        /// OnSelectTermCompleted writes into both.
        /// </summary>
        public ReportTextViewModel ReportDescription
        {
            get;
            private set;
        }

        public ReportTextViewModel ReportSummary
        {
            get;
            private set;
        }

        /// <summary>
        /// Filled by InitTheAIReportTobeEdit with the AI-generated reports for this exam and their
        /// AI status.
        /// </summary>
        public ObservableCollection<ReportInfoWithAIStatus> ReportInfosWithAIStatus
        {
            get;
            set;
        }

        public bool IsFromAIEdit { get; set; }

        /// <summary>
        /// The setter only swaps _reportInfo and raises a notification. Reloading the report
        /// happens in SelectedReportInfoWithAIStatus.
        /// </summary>
        public ReportInfo SelectedReportInfo
        {
            get => _reportInfo;
            set
            {
                if (_reportInfo != value)
                {
                    _reportInfo = value;
                    OnPropertyChanged(() => SelectedReportInfo);
                }
            }
        }

        public ReportInfoWithAIStatus SelectedReportInfoWithAIStatus
        {
            get => _reportInfoWithAIStatus;
            set
            {
                // A non-null choice makes its report current and reruns InitializeReportData. That
                // rebuilds the image tabs only when the report id differs. Setting null keeps the
                // current report loaded.
                if (_reportInfoWithAIStatus != value)
                {
                    _reportInfoWithAIStatus = value;
                    OnPropertyChanged(() => SelectedReportInfoWithAIStatus);
                    if (_reportInfoWithAIStatus != null)
                    {
                        SelectedReportInfo = _reportInfoWithAIStatus.ReportInfo;
                        InitializeReportData();
                    }
                }
            }
        }

        /// <summary>
        /// A null reportInfo means a new report is being created. The AI list load starts last and
        /// runs on without being awaited, because it is async void.
        /// </summary>
        public NewReportEditorPageViewModel(ExamRecord examRecord, ReportInfo reportInfo = null, bool isFromAIEdit = false)
        {
            _isCreateNewReport = reportInfo == null;
            CreateEntity(examRecord, reportInfo, isFromAIEdit);
            InitializeReportData();
            InitTheAIReportTobeEdit();
        }

        private void CreateEntity(ExamRecord examRecord, ReportInfo reportInfo = null, bool isFromAIEdit = false)
        {
            // The collections and managers are created first, because InitializeReportData and the
            // event handlers rely on them.
            Blocks = new ObservableCollection<IBlockViewModel>();
            Headers = new ObservableCollection<IBlockViewModel>();
            Footers = new ObservableCollection<IBlockViewModel>();
            ReportInfosWithAIStatus = new ObservableCollection<ReportInfoWithAIStatus>();
            _newReportManager = AppManager.Instance.GetManager<INewReportManager>();
            _aiDiagnosisManager = AppManager.Instance.GetManager<IAIDiagnosisManager>();
            _examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _reportManager = AppManager.Instance.GetManager<INewReportManager>();
            _termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            _localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _examRecordManager = AppManager.Instance.GetManager<IExamRecordManager>();

            PreviewCommand = new ButtonCommand(Preview, "Preview");
            SaveCommand = new ButtonCommand(Save, "Save");
            CommitCommand = new ButtonCommand(Commit, "Commit");
            // Both AI commands start hidden. Only the carotid command is shown later, by the image
            // load handler.
            LoadCarotidAICommand = new ButtonCommand(LoadCarotidAIInfo, "LoadCarotidAIInfo") { IsVisible = false };
            LoadAICommand = new ButtonCommand(LoadAIData, "LoadAI") { IsVisible = false };
            _aiDiagnosis = _systemManager.GetParameter<BoolParameter>("AIDiagnosis");

            // These term manager subscriptions are removed in OnClosedRequest.
            _termManager.SelectedTemplateChanged += OnSelectedTemplateChanged;
            _termManager.SelectTermCompleted += OnSelectTermCompleted;

            _examRecord = examRecord;
            IsSaveReportCache = true;
            IsFromAIEdit = isFromAIEdit;
            _hasCarotidAIReport = examRecord?.HasCarotid3D ?? false;
            _reportInfo = reportInfo;
            // Does nothing for a new report, because _reportInfo is still null at this point.
            this.SetReportInfoToLocalUser(_reportInfo);

            SelectImagesCommand = new RelayCommand(OnShowSelectImage);
            SelectTermsCommand = new ButtonCommand(OnShowSelectTerm, "");
            // Reuses the DiagnosisTerm plugin's TermsViewViewModel when one is available,
            // otherwise creates one. Either way Initialize is called before it is used.
            var termPugin = ClientPluginContainer.AvailablePlugins.FirstOrDefault(x => x.Type == PluginType.DiagnosisTerm);

            if (termPugin?.ViewModel is page.TermsViewViewModel termsVm)
            {
                termsVm.Initialize();
                TermDiagnose = termsVm;
            }
            else
            {
                TermDiagnose = new page.TermsViewViewModel();
                TermDiagnose.Initialize();
            }
            IsOpened = true;
        }
        /// <summary>
        /// Builds the report from the manager, rebuilds the image tabs when needed, applies AI
        /// flags on PC, and sets up either templates and blocks (Auto login) or the description and
        /// summary models. It then starts the async server load. It runs at construction and again
        /// on every AI report switch.
        /// </summary>
        private void InitializeReportData()
        {
            _reportManager.InitializeReportData(_examRecord, _reportInfo);
            var reportData = _reportManager.ReportData;
            // From here on the editor works on the manager's NewReportInfo rather than the report
            // it was given.
            _reportInfo = reportData.NewReportInfo;
            // Writes the field directly, so no Width change notification is raised here.
            _width = _reportInfo.Template.PageSize.Width;
            ReportInfo = _reportInfo;
            // The image tab view model is rebuilt only the first time or when the report id
            // changes. The old handler is detached first so the discarded tabs stop driving
            // IsBusy.
            if (ImagesSection == null || ImagesSection.ReportData.NewReportInfo.Id != ReportInfo.Id)
            {
                if(ImagesSection != null)
                {
                    this.ImagesSection.RemoteImages.PropertyChanged -= RemoteImages_PropertyChanged;
                }
                ImagesSection = new ReportImageTabControlViewModel(reportData);
                this.ImagesSection.RemoteImages.PropertyChanged += RemoteImages_PropertyChanged;
                this.OnPropertyChanged(() => this.ImagesSection);
            }

            if (_examRecord != null)
            {
                InitailizeCustomTags(_reportInfo);
            }

            if (_platformManager.OSType == OSType.PC)
            {
                // For carotid reports the image list index is always shown, and the AIIndexFlag
                // tag is added with the text "AI" if it is missing. The handler is removed before
                // being added so repeated calls don't subscribe it twice.
                if (_hasCarotidAIReport)
                {
                    _isImageListIndexVisible = true;
                    if (!_reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag))
                    {
                        _reportInfo.ElementValues.Add(ElementTag.AIIndexFlag, new TextElementValue("AI"));
                    }
                    _reportManager.CarotidReportGenerator.ImageLoaded -= OnAllCarotidAIImageLoadChanged;
                    _reportManager.CarotidReportGenerator.ImageLoaded += OnAllCarotidAIImageLoadChanged;
                    // When there are at least two image tabs, the second one is selected.
                    if (ImagesSection.TabItems.Count > 1)
                    {
                        ImagesSection.SelectedIndex = 1;
                    }
                }
                else if (ImagesSection.TabItems.Count > 0)
                {
                    if (ImagesSection.TabItems.Count > 1)
                    {
                        ImagesSection.SelectedIndex = 1;
                    }
                    else
                    {
                        this.ImagesSection.SelectedIndex = 0;
                    }
                }
                if (!_hasCarotidAIReport)
                {
                    // The index is visible when the report already carries the AI flag or the exam
                    // has AI results. For example, a new report on an exam with AI status shows
                    // the index, but because _isCreateNewReport is true it does not receive the
                    // flag.
                    var isExistAI = _reportInfo.ElementValues != null && _reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag);
                    _hasAIReport = CheckIsAI();
                    _isImageListIndexVisible = isExistAI || _hasAIReport;
                    if (_hasAIReport)
                    {
                        _reportManager.NotifyImageLoadFailed -= OnNotifyImageLoadFailed;
                        _reportManager.NotifyImageLoadFailed += OnNotifyImageLoadFailed;
                        if (!_reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag) && !_isCreateNewReport)
                        {
                            _reportInfo.ElementValues.Add(ElementTag.AIIndexFlag, new TextElementValue("AI"));
                        }
                    }
                }
            }

            // For Auto login, the template list is refreshed. The AuxiliaryAdvice template is
            // forced onto reports carrying the AI flag and removed from the list for reports
            // without it.
            if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource == LoginSource.Auto)
            {
                var templateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
                templateManager.Refresh();
                var templates = templateManager.ReportTemplates.ToList();

                var aiTemplate = templates.FirstOrDefault(f => f.Name == TranslateHelper.Translate("AuxiliaryAdvice"));
                if (aiTemplate != null)
                {
                    if (_reportInfo.ElementValues.ContainsKey(ElementTag.AIIndexFlag))
                    {
                        _reportInfo.Template = aiTemplate;
                    }
                    else
                    {
                        templates.Remove(aiTemplate);
                    }
                }
                _reportTemplate = templates;

                // Both branches look up the template whose name matches the report's current
                // template. The field is set directly, so the setter's side effects do not run.
                if (!_hasCarotidAIReport && _hasAIReport)
                {
                    string nameTemp = _reportInfo?.Template?.Name;
                    _selectedReportTemplate = _reportTemplate.FirstOrDefault(f => f.Name == nameTemp);
                }
                else
                {
                    _selectedReportTemplate = _reportTemplate.FirstOrDefault(f => f.Name == _reportInfo?.Template?.Name);
                }
                // Blocks are built from the report's own template, which may be the forced
                // AuxiliaryAdvice template.
                InitializeBlocks(_reportInfo.Template);
            }
            else
            {
                // The indexer needs the ReportDescription and ReportSummary tags to exist, and
                // each view model gets null when its value is not a TextElementValue.
                ReportDescription = new ReportTextViewModel(_reportInfo.ElementValues[ElementTag.ReportDescription] as TextElementValue);
                OnPropertyChanged(() => ReportDescription);

                ReportSummary = new ReportTextViewModel(_reportInfo.ElementValues[ElementTag.ReportSummary] as TextElementValue);
                OnPropertyChanged(() => ReportSummary);
            }
            // Started without awaiting. IsBusy stays true until the server load finishes.
            InitializeReportAsync();
        }

        /// <summary>
        /// Stamps the current account onto the report's creator and physician fields, and sets
        /// ReportTime to the current time. Only tags already in ElementValues are written; none are
        /// added. Both first and last name receive the account's DisplayName. When there is no
        /// account detail, null is passed to SetValue.
        /// </summary>
        private void SetReportInfoToLocalUser(ReportInfo c)
        {
            if (c == null)
            {
                return;
            }

            var currentUserInfo = AppManager.Instance.GetManager<IAccountManager>()?.CurrentAccountDetail;
            string accountId = currentUserInfo?.Id;
            string nickName = currentUserInfo?.NickName;
            string firstName = currentUserInfo?.DisplayName;
            string lastName = currentUserInfo?.DisplayName;
            string name = currentUserInfo?.Name;
            if (c.ElementValues.ContainsKey(ElementTag.CreateUserId))
            {
                c.ElementValues[ElementTag.CreateUserId].SetValue(accountId);
            }

            if (c.ElementValues.ContainsKey(ElementTag.CreateUserNickName))
            {
                c.ElementValues[ElementTag.CreateUserNickName].SetValue(nickName);
            }

            if (c.ElementValues.ContainsKey(ElementTag.CreateUserFirstName))
            {
                c.ElementValues[ElementTag.CreateUserFirstName].SetValue(firstName);
            }

            if (c.ElementValues.ContainsKey(ElementTag.CreateUserLastName))
            {
                c.ElementValues[ElementTag.CreateUserLastName].SetValue(lastName);
            }

            if (c.ElementValues.ContainsKey(ElementTag.CreateUserName))
            {
                c.ElementValues[ElementTag.CreateUserName].SetValue(name);
            }

            if (c.ElementValues.ContainsKey(ElementTag.ReportPhysician))
            {
                c.ElementValues[ElementTag.ReportPhysician].SetValue(firstName);
            }

            if (c.ElementValues.ContainsKey(ElementTag.ReportTime))
            {
                c.ElementValues[ElementTag.ReportTime].SetValue(DateTime.Now);
            }
        }

        /// <summary>
        /// 获取AI图文报告得创建人
        /// </summary>
        private string GetCreateUserName(Dictionary<ElementTag, IElementValue> elementValues)
        {
            string createUserName = string.Empty;
            string createUserNickName = string.Empty;
            string createUserLastName = string.Empty;
            if (elementValues.ContainsKey(ElementTag.CreateUserName))
            {
                createUserName = elementValues[ElementTag.CreateUserName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserNickName))
            {
                createUserNickName = elementValues[ElementTag.CreateUserNickName].GetValue().ToString();
            }
            if (elementValues.ContainsKey(ElementTag.CreateUserLastName))
            {
                createUserLastName = elementValues[ElementTag.CreateUserLastName].GetValue().ToString();
            }
            if (!string.IsNullOrWhiteSpace(createUserLastName))
            {
                return createUserLastName.Trim();
            }
            if (!string.IsNullOrWhiteSpace(createUserNickName))
            {
                return createUserNickName;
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

        private async void InitTheAIReportTobeEdit()
        {
            // Works only in AI edit mode. It lists the exam's server reports that have an organ
            // set and whose creator name, lowercased, equals "vaid", each paired with the AI
            // status for the same organ.
            if (IsFromAIEdit)
            {
                //加载AI图文报告列表
                var reports = await _reportManager?.GetServerReports(_examRecord?.Id);
                if (reports == null)
                {
                    return;
                }
                var reportInfos = reports.Where(x => x.EnumOrgansMirror > 0);
                ReportInfosWithAIStatus.Clear();
                foreach (var item in reportInfos)
                {
                    var aiStatus = _examRecord.AIDiagnosisRecordInfos.FirstOrDefault(x => x.Organ == item.EnumOrgansMirror);
                    // The creator is read here, before the loop below restamps each report with
                    // the local user. Reversing the two loops would overwrite the creator fields
                    // this filter depends on.
                    if (GetCreateUserName(item.ElementValues)?.ToLower() == "vaid")
                    {
                        ReportInfosWithAIStatus.Add(new ReportInfoWithAIStatus { ReportInfo = item, AIStatusInfo = aiStatus });
                    }
                }
                // Every fetched report is stamped, including those left out of the list above.
                foreach (var report in reports)
                {
                    this.SetReportInfoToLocalUser(report);
                }
                // Selecting the entry whose id matches the current report runs the setter, which
                // reloads the report data a second time.
                SelectedReportInfoWithAIStatus = ReportInfosWithAIStatus.FirstOrDefault(x => x.ReportInfo.Id == _reportInfo.Id);
            }

        }

        /// <summary>
        /// The bound collection is replaced synchronously with an empty one. It is filled on the
        /// main dispatcher once the server tag trees arrive, so a Commit or Save in between sees
        /// fewer trees.
        /// </summary>
        private async void InitailizeCustomTags(ReportInfo reportInfo)
        {
            CustomTagsTrees = new ObservableCollection<CustomTagsTreeViewModel>();
            var customTagsTree = await _reportManager.GetCustomTagTrees();
            _platformManager.MainDispatcher.Invoke(() =>
            {
                foreach (var model in customTagsTree)
                {
                    CustomTagsTrees.Add(new CustomTagsTreeViewModel(reportInfo, model));
                }
                OnPropertyChanged(() => CustomTagsTrees);
            });
        }

        /// <summary>
        /// Subscribed only when the report is an AI report without a carotid report. It records
        /// that some image failed to download.
        /// </summary>
        private void OnNotifyImageLoadFailed(object sender, EventArgs e)
        {
            if (!_hasCarotidAIReport)
            {
                _existDownLoadImageFail = true;
            }
        }

        /// <summary>
        /// True only when the account has AI diagnosis, the AIDiagnosis parameter is on, and the
        /// record's AI status is above None. A null record gives a lifted comparison with null,
        /// which is false.
        /// </summary>
        private bool CheckIsAI()
        {
            if (_accountManager.HasAIDiagnosis && _aiDiagnosis != null && _aiDiagnosis.Value)
            {
                return _examRecord?.GetExistAIDiagnosisStatus() > AIDiagnosisState.None;
            }

            return false;
        }

        /// <summary>
        /// Switches to the AuxiliaryAdvice template, marks the report data as newly generated and
        /// reruns the async load. It does nothing when the manager has no report data.
        /// </summary>
        private void LoadAIData(object obj)
        {
            if (_reportManager.ReportData != null)
            {
                LoadAIReportTemplate();
                _reportManager.ReportData.IsNewGeneratedReportInfo = true;
                this.InitializeReportAsync();
            }
        }

        protected override void OnClosedRequest()
        {
            // The report is cached and AI images are checked before the tabs are disposed and the
            // report data is reset, because CheckLocalImages reads _reportManager.ReportData.
            base.OnClosedRequest();
            if (IsSaveReportCache)
            {
                _reportManager.SaveReportCache(_reportInfo);
                CheckLocalImages();
            }

            // Each tab item is disposed first, then the image tab view model itself further down.
            var items = ImagesSection?.TabItems;
            if (items != null)
            {
                foreach (var item in items)
                {
                    item.Dispose();
                }
            }
            IsOpened = false;
            if (_termManager != null)
            {
                _termManager.SelectedTemplateChanged -= OnSelectedTemplateChanged;
                _termManager.SelectTermCompleted -= OnSelectTermCompleted;
            }

            if (ImagesSection != null && ImagesSection.RemoteImages != null)
            {
                this.ImagesSection.RemoteImages.PropertyChanged -= RemoteImages_PropertyChanged;
                this.ImagesSection.Dispose();
                this.ImagesSection = null;
            }

            // Unhooks only the handler that InitializeReportData subscribed for this report type.
            // It then resets the manager's report data last, after everything that reads it.
            if (_reportManager != null)
            {
                if (_hasCarotidAIReport)
                {
                    _reportManager.CarotidReportGenerator.ImageLoaded -= OnAllCarotidAIImageLoadChanged;
                }

                if (_hasAIReport)
                {
                    _reportManager.NotifyImageLoadFailed -= OnNotifyImageLoadFailed;
                }
                _reportManager.RestReportData();
            }
        }

        /// <summary>
        /// 检查是否缓存AI图片
        /// </summary>
        private void CheckLocalImages()
        {
            // For each report image whose name contains "-", checks whether the file exists under
            // AccountIdFolder/ExamRecords/<exam id>/AIDiagnosisImages. Missing files are stored
            // through the local data manager from the image buffer. Any exception, including a
            // failed FileImageValue cast, is logged and not rethrown.
            if (_reportInfo == null || _reportInfo.ElementValues == null)
            {
                return;
            }

            try
            {
                if (_reportInfo.ElementValues.ContainsKey(ElementTag.ReportImages))
                {
                    var valuesObj = this._reportInfo.ElementValues[ElementTag.ReportImages];
                    if (valuesObj != null)
                    {
                        if (valuesObj is ImageListElementValue listObj)
                        {
                            if (listObj != null && listObj.Value != null)
                            {
                                var imagesInfo = _reportManager.ReportData.Images;
                                foreach (FileImageValue image in listObj.Value)
                                {
                                    if (!string.IsNullOrEmpty(image.Value) && image.Value.Contains("-"))//AI图片
                                    {
                                        if (!File.Exists(Path.Combine(_platformManager.AccountIdFolder, "ExamRecords", _examRecord.Id, "AIDiagnosisImages", image.Value)))
                                        {
                                            // Images are stored only when the report data carries
                                            // image info.
                                            if (imagesInfo != null)
                                            {
                                                var imageInfo = imagesInfo.FirstOrDefault(a => a.Name == image.Value);
                                                // 0.1 is used whenever no matching image info exists
                                                // or its PixelLength is not positive.
                                                double pixelLength = 0.1;
                                                if (imageInfo != null && imageInfo.PixelLength > 0)
                                                {
                                                    pixelLength = imageInfo.PixelLength;
                                                }
                                                AIDiagnosisImage aiDiagnosisImage = new AIDiagnosisImage(image.Value, image.ImageBuffer?.GetBytes(),
                                                                          _examRecord.Id, pixelLength);
                                                _localDataManager.Store(aiDiagnosisImage);
                                            }

                                        }
                                    }
                                }

                            }
                        }
                    }
                }

            }
            catch (Exception e)
            {
                Logger.WriteLineError($"Check Local Images Fail" + e);
            }
        }

        /// <summary>
        /// Clears earlier selections and sets description mode when the parameter text equals
        /// "Description". It then shows the term page; the chosen terms come back through
        /// SelectTermCompleted to OnSelectTermCompleted.
        /// </summary>
        private async void OnShowSelectTerm(object o)
        {
            var termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            termManager.ClearSelectTermItems();
            termManager.IsDescription = o.ToString().Equals("Description");
            await _uiManager.ShowPageAsync<Alsaren.miviVel.Common.Client.Plugins.DiagnosisTerm.Interfaces.ITermCarouselPageViewModel>(TermDiagnose);
        }

        private async void OnShowSelectImage()
        {
            // IsBusy is true while the server load or remote image loading runs, so the picker is
            // refused with a hint.
            if (IsBusy)
            {
                _uiManager.ShowHintMessage(TranslateHelper.Translate("ImagesNotLoaded"));
                return;
            }

            await _uiManager.ShowPageAsync<ISelectReportImagesPageViewModel>(ImagesSection);
        }

        /// <summary>
        /// A current element that is not an input element pushes null, which passes no element
        /// value to the image tabs.
        /// </summary>
        private void UpdateImagesSelectedState()
        {
            IElementValue elementValue = null;
            if (CurrentElement is IInputElementViewModel ele)
            {
                elementValue = ele.GetElementValue();
            }

            UpdateImagesSelectedState(elementValue);
        }

        /// <summary>
        /// All four image sources receive the same value so their selection marks follow the
        /// current element.
        /// </summary>
        private void UpdateImagesSelectedState(IElementValue elementValue)
        {
            this.ImagesSection.RemoteImages.SetReportElementValue(elementValue);
            this.ImagesSection.LocalImages.SetReportElementValue(elementValue);
            this.ImagesSection.OBGraphes.SetReportElementValue(elementValue);
            this.ImagesSection.Worksheets.SetReportElementValue(elementValue);
        }

        /// <summary>
        /// Stops at the first custom tag tree that fails validation. The button is disabled for the
        /// upload, and the finally block re-enables it even after an early return or exception.
        /// </summary>
        private async void Commit(object obj)
        {
            try
            {
                if (IsBusy)
                {
                    _uiManager.ShowHintMessage(TranslateHelper.Translate("ResourceNotLoaded"));
                    return;
                }
                var validate = true;
                foreach (var item in CustomTagsTrees)
                {
                    validate = item.Validate();
                    if (!validate)
                        break;
                }
                if (validate)
                {
                    CommitCommand.IsEnabled = false;
                    // The confirmation appears only when the ReportImages tag exists. For example,
                    // an ImageListElementValue with zero entries sets hasImages false and asks the
                    // user; answering No returns without uploading. When the tag is absent there
                    // is no prompt.
                    if (this._reportInfo.ElementValues.ContainsKey(ElementTag.ReportImages))
                    {
                        var images = this._reportInfo.ElementValues[ElementTag.ReportImages];
                        // True when images exist. A list with no entries
                        // asks for confirmation before continuing without images.
                        var hasImages = images != null;
                        if (images != null)
                        {
                            if (images is ImageListElementValue listValue)
                            {
                                hasImages = listValue.Value.Any();
                            }
                        }

                        if (!hasImages)
                        {
                            var res = await ConfirmWithMessageBox(TranslateHelper.Translate("ContinueWithoutImageConfirmation"));
                            if (!res)
                            {
                                return;
                            }
                        }
                    }
                    var platformManager = AppManager.Instance.GetManager<IPlatformManager>();
                    List<string> tagCodeList = new List<string>();
                    foreach (var customTagViewModel in CustomTagsTrees)
                    {
                        tagCodeList.AddRange(customTagViewModel.GetSubmitTagResult());
                    }
                    // Remote image changes are pushed to the manager before the upload reads the
                    // report data.
                    await this.UpdateRemoteImages();
                    if (IsFromAIEdit)
                    {
                        // In AI edit mode, the current report data is uploaded together with data
                        // built for every other listed AI report in a single call.
                        List<ReportData> reportDatas = new List<ReportData>();
                        reportDatas.Add(this._reportManager.ReportData);
                        var otherReports = ReportInfosWithAIStatus?.Select(x => x.ReportInfo).Where(t => t.Id != _reportInfo.Id);
                        var otherData = _reportManager.GetRerportDataByRecordsAnReportsInfo(_examRecord, otherReports.ToList());
                        reportDatas.AddRange(otherData);
                        await _reportManager.ReportUploader.Upload(reportDatas, tagCodeList, !IsSaveReportCache);
                    }
                    else
                    {
                        await _reportManager.ReportUploader.Upload(_reportManager.ReportData, tagCodeList, !IsSaveReportCache);
                    }
                    // For Online login the result is set to Skip before closing.
                    if (platformManager.LoginSource == LoginSource.Online)
                    {
                        Result = ModalPageResult.Skip;
                    }
                    // Closing runs before the manager caches are cleared, so the report cache is
                    // written while the data still exists.
                    OnClosedRequest();
                    _examDataManager.Clear_examDatas();
                    _newReportManager.Clear__reportInfos();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError(string.Format("OnUploadExecute exception: {0}", ex));
            }

            finally
            {
                CommitCommand.IsEnabled = true;
            }
        }

        private async void Preview(object obj)
        {
            // Previewing needs a template on the report; without one a hint is shown and nothing
            // else happens.
            try
            {
                if (_reportInfo.Template == null)
                {
                    _uiManager.ShowHintMessage("PleaseSelectReportTemplate");
                    return;
                }
                var previewReportPageViewModel = new NewPreviewReportPageViewModel(_reportInfo, _examRecord);
                await this._uiManager.ShowPageAsync<INewPreviewReportPageViewModel>(previewReportPageViewModel, false, false, null, true);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Preview Report Error:{ex}");
            }
        }

        /// <summary>
        /// Refused while busy. The all-in-one disk warning is not awaited, so saving continues
        /// whatever the free space is.
        /// </summary>
        private void Save(object obj)
        {
            if (IsBusy)
            {
                _uiManager.ShowHintMessage(TranslateHelper.Translate("ResourceNotLoaded"));
                return;
            }
            var configurationManager = AppManager.Instance.GetManager<IClientConfigurationManager>();
            if (configurationManager.IsAllInOneVersion)
            {
                CheckHardDiskLeftSpace();
            }

            if (IsFromAIEdit)
            {
                // In AI edit mode, every listed AI report gets the selected template and is saved
                // with false. The list is then refreshed without being awaited.
                var otherReports = ReportInfosWithAIStatus?.Select(x => x.ReportInfo);
                foreach (var report in otherReports)
                {
                    report.Template = _selectedReportTemplate;
                    this._reportManager.SaveReport(report, false);
                }
                this._reportManager.GetReortInfosAsync(_examRecord.Id);
                _uiManager.ShowHintMessage("SaveSuccess");
                IsSaveReportCache = false;
                OnClosedRequest();

            }
            else
            {
                _reportInfo.Template = _selectedReportTemplate;
                // Each save appends the submitted tag codes of every tree to the report's
                // CustomTagList.
                foreach (var customTagViewModel in CustomTagsTrees)
                {
                    _reportInfo.CustomTagList.AddRange(customTagViewModel.GetSubmitTagResult());
                }
                this._reportManager.SaveReport(_reportInfo, true);
                _uiManager.ShowHintMessage("SaveSuccess");
                // Clearing IsSaveReportCache makes the following OnClosedRequest skip the report
                // cache and the local image check.
                IsSaveReportCache = false;
                OnClosedRequest();
            }

        }

        private void CheckHardDiskLeftSpace()
        {
            // GetHardDiskFreeSpace returns megabytes, so the warning fires at 1024 MB or less.
            // That includes the value 0 returned when no C drive is found.
            if (GetHardDiskFreeSpace("c") <= 1024)
            {
                _uiManager.ShowMessageBoxAsync("HardDiskNotEnough", "HardDiskForSaveIsNotEnough", MessageBoxButtonEnum.Ok);
            }
        }

        /// <summary>
        /// Appends ":\\" to the name, so "c" becomes "c:\\", compared case-insensitively with each
        /// drive's name. Bytes are divided by 1024*1024; for example, 5368709120 free bytes gives
        /// 5120.
        /// </summary>
        private long GetHardDiskFreeSpace(string str_HardDiskName)
        {
            long freeSpace = 0;
            str_HardDiskName = str_HardDiskName + ":\\";

            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                if (drive.Name.ToUpper() == str_HardDiskName.ToUpper())
                {
                    freeSpace = drive.TotalFreeSpace / (1024 * 1024);
                }
            }
            return freeSpace;
        }

        /// <summary>
        /// IsBusy is raised first and the manager's server load runs on the thread pool. The
        /// finally block raises ReportInitFinished and clears IsBusy on every path, including the
        /// early return.
        /// </summary>
        private async void InitializeReportAsync()
        {
            try
            {
                this.IsBusy = true;
                if (_examRecord != null)
                {
                    await Task.Run(() => { _reportManager.InitializeReportDataFromServer(_examRecord); });
                }

                // For non-Auto logins, the image tabs are given the report images value directly.
                // This needs the ReportImages tag to exist.
                if (AppManager.Instance.GetManager<IPlatformManager>().LoginSource != LoginSource.Auto)
                {
                    this.UpdateImagesSelectedState(_reportInfo.ElementValues[ElementTag.ReportImages]);
                    return;
                }
                if (LoadAICommand != null)
                {
                    _existDownLoadImageFail = false;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"Initialize Report Fail," + ex);
            }
            finally
            {
                ReportInitFinished?.Invoke(this, EventArgs.Empty);
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// 初始化报告内容
        /// </summary>
        /// <param name="reportTemplateDocument"></param>
        private void InitializeBlocks(IReportTemplateDocument reportTemplateDocument)
        {
            if (reportTemplateDocument == null)
            {
                return;
            }

            Headers.Clear();
            InitBlocks(reportTemplateDocument.Header, Headers);
            Blocks.Clear();
            InitBlocks(reportTemplateDocument.Blocks, Blocks);
            Footers.Clear();
            InitBlocks(reportTemplateDocument.Footer, Footers);
        }

        /// <summary>
        /// Maps paragraphs, tables, image lists and atlas elements to their view models. Any other
        /// block type is skipped.
        /// </summary>
        private void InitBlocks(IReadOnlyList<IBlockElement> blockElements, ObservableCollection<IBlockViewModel> blocks)
        {
            foreach (var block in blockElements)
            {
                if (block is Paragraph p)
                {
                    var vm = new ParagraphViewModel(p, _reportInfo);
                    blocks.Add(vm);
                }
                else if (block is RTTable rtTable)
                {
                    var vm = new RETableViewModel(rtTable, _reportInfo);
                    blocks.Add(vm);
                }
                else if (block is InputImageList imageList)
                {
                    var value = GetImageListElementValue(_reportInfo, imageList) as ImageListElementValue;
                    var vm = new REInputImageListViewModel(imageList, value, _isImageListIndexVisible);
                    // Image list callbacks open the single display page or the carotid 3D page for
                    // a clicked image.
                    vm.SkipToOriginal = ShowDisplayPage;
                    vm.SkipToCarotid3D = ShowCarotid3DPage;
                    if (_imageListWidth == 0)
                    {
                        _imageListWidth = Math.Max(vm.ImageWidth, 1);
                    }

                    blocks.Add(vm);
                }
                else if (block is AtlasElement atlasElement)
                {
                    var atlasElementImage = GetAtlasElementValue(_reportInfo, atlasElement) as ImageListElementValue;
                    var vm = new AtlasViewModel(atlasElement, atlasElementImage);
                    blocks.Add(vm);
                }
            }
        }

        /// <summary>
        /// Makes sure the report holds a value of the template's default value type under the image
        /// list tag. A missing entry is added; an entry with null or a different ValueType is
        /// replaced, which discards its content. A null report or tag returns null.
        /// </summary>
        private IElementValue GetImageListElementValue(ReportInfo reportInfo, InputImageList inputImageList)
        {
            IElementValue value = null;
            ElementTag tag = inputImageList.Tag;
            if (reportInfo != null && tag != null)
            {
                if (reportInfo.ElementValues.ContainsKey(tag))
                {
                    value = reportInfo.ElementValues[tag];
                    IElementValue newValue = inputImageList.GetDefaultValue();
                    if (value == null || value.ValueType != newValue.ValueType)
                    {
                        value = newValue;
                        reportInfo.ElementValues[tag] = newValue;
                    }
                }
                else
                {
                    value = inputImageList.GetDefaultValue();
                    reportInfo.ElementValues.Add(tag, value);
                }
            }
            return value;
        }

        /// <summary>
        /// Follows the same rules as GetImageListElementValue, applied to an atlas element's tag.
        /// </summary>
        private IElementValue GetAtlasElementValue(ReportInfo reportInfo, AtlasElement inputImageList)
        {
            IElementValue value = null;
            ElementTag tag = inputImageList.Tag;
            if (reportInfo != null && tag != null)
            {
                if (reportInfo.ElementValues.ContainsKey(tag))
                {
                    value = reportInfo.ElementValues[tag];
                    IElementValue newValue = inputImageList.GetDefaultValue();
                    if (value == null || value.ValueType != newValue.ValueType)
                    {
                        value = newValue;
                        reportInfo.ElementValues[tag] = newValue;
                    }
                }
                else
                {
                    value = inputImageList.GetDefaultValue();
                    reportInfo.ElementValues.Add(tag, value);
                }
            }
            return value;
        }

        /// <summary>
        /// Only a Yes answer returns true; any other result returns false.
        /// </summary>
        private async Task<bool> ConfirmWithMessageBox(string message)
        {
            var title = TranslateHelper.Translate("Warning");
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            if (MessageBoxResult.Yes == await uiManager.ShowMessageBoxAsync(title, message, MessageBoxButtonEnum.YesNo))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds the term categories from the newly selected template and selects the first
        /// category. A null template leaves the categories unchanged.
        /// </summary>
        private void OnSelectedTemplateChanged(object sender, EventArgs e)
        {
            var termManager = AppManager.Instance.GetManager<IDiagnosisTermManager>();
            if (termManager.SelectedTemplate != null)
            {
                TermDiagnose.TermTemplate.Categories.Clear();
                foreach (var term in termManager.SelectedTemplate.Categories)
                {
                    TermDiagnose.TermTemplate.Categories.Add(
                        new page.TermCategoryViewModel(term, TermDiagnose.TermTemplate));
                }

                TermDiagnose.TermTemplate.SelectedCategory = TermDiagnose.TermTemplate.Categories.FirstOrDefault();
            }

        }

        /// <summary>
        /// Joins each list with CRLF, trims the trailing break, and appends the result on a new
        /// line, or replaces the text when it is blank. For example, old "A" with new items "B" and
        /// "C" gives "A\r\nB\r\nC". ReportDescription and ReportSummary exist only outside Auto
        /// login.
        /// </summary>
        private void OnSelectTermCompleted(object sender, TermSelectedArgs e)
        {
            var description = new global::System.Text.StringBuilder();
            var summary = new global::System.Text.StringBuilder();
            foreach (var item in e.Descriptions)
            {
                description.Append(item).Append("\r\n");
            }

            foreach (var item in e.Summarys)
            {
                summary.Append(item).Append("\r\n");
            }

            var newDecription = description.ToString().TrimEnd();
            var oldDescription = ReportDescription.Value;
            ReportDescription.Value =
                string.IsNullOrWhiteSpace(oldDescription) ? newDecription : oldDescription + "\r\n" + newDecription;

            var newSummary = summary.ToString().TrimEnd();
            var oldSummary = ReportSummary.Value;
            ReportSummary.Value =
                string.IsNullOrWhiteSpace(oldSummary) ? newSummary : oldSummary + "\r\n" + newSummary;
        }

        /// <summary>
        /// Mirrors the remote image tab's busy state onto the page, so save, commit and image
        /// selection wait while remote images load.
        /// </summary>
        private void RemoteImages_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsBusy")
            {
                this.IsBusy = this.ImagesSection.RemoteImages.IsBusy;
            }
        }
        public async Task UpdateRemoteImages()
        {
            await this._reportManager.UpdateRemoteImagesAsync(this.ReportInfo);
        }

        /// <summary>
        /// The carotid AI button is shown only when the generator reports false and the report is
        /// not being edited as an AI report.
        /// </summary>
        private void OnAllCarotidAIImageLoadChanged(object sender, bool e)
        {
            LoadCarotidAICommand.IsVisible = !e && !IsAIEditReport();
        }

        /// <summary>
        /// A report counts as AI-edited when it has an organ set or the page was opened from AI
        /// editing.
        /// </summary>
        private bool IsAIEditReport()
        {
            var isAIEdit = _reportInfo.EnumOrgansMirror > 0;
            return IsFromAIEdit || isAIEdit;
        }

        /// <summary>
        /// 跳转单屏显示界面
        /// </summary>
        /// <param name="imageName"></param>
        private async void ShowDisplayPage(string imageName)
        {
            if (string.IsNullOrEmpty(imageName))
            {
                return;
            }
            string examDataId = string.Empty;
            string index = string.Empty;
            if (imageName.Contains("-"))//AI影像
            {
                var list = imageName.Split('-');
                if (list.Length == 2)
                {
                    examDataId = list[0];
                    index = list[1];
                }
            }

            var examData = _examDataManager.ExamDatas.FirstOrDefault(a => a.Id == examDataId);

            if (examData == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(index))
            {
                return;
            }

            try
            {
                Logger.WriteLineInfo("ShowDisplayPage");
                if (examData.DataType == VidType.Pet || examData.DataType == VidType.Fmri ||
                    examData.DataType == VidType.Cr || examData.DataType == VidType.Dr)
                {
                    var examDataViewModel = new ExamDatasViewModel(this);
                    var groups = this.ImagesSection.RemoteImages.Groups;

                    var exmDatas = groups.SelectMany(g => g.ExamDatas).Select(v => v.Model).ToList();
                    exmDatas.AddRange(groups.SelectMany(g => g.ExamDatas).Select(v => v.Model).ToList());
                    exmDatas.AddRange(groups.SelectMany(g => g.ChildGroups.SelectMany(x => x.ExamDatas)).Select(v => v.Model).ToList());
                    examDataViewModel.InitializeDatas(exmDatas);
                    examDataViewModel.SetSelectedExamData(examData);
                    var displayViewModel = new AlsarenDisplayPageViewModel(examDataViewModel)
                    {
                        IsAlsarenImage = examData.IsAlsarenImage,
                        AIIndex = Convert.ToInt32(index),
                        ExamDataId = examDataId
                    };
                    // ConfigureAwait(false) lets the display channel request resume without
                    // returning to the captured context.
                    await _uiManager.ShowPageAsync<IAlsarenDisplayPageViewModel>(displayViewModel).ConfigureAwait(false);

                    var displayChannelManager = AppManager.Instance.GetManager<IDisplayChannelManager>();
                    await displayChannelManager.RequestCreateDisplayChannelAsync(examData);
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ShowDisplayPage {ex}");
            }
        }

        /// <summary>
        /// Hides the button before switching to the AuxiliaryAdvice template, marking the data as
        /// new and reloading. Errors are logged.
        /// </summary>
        private async void LoadCarotidAIInfo(object obj)
        {
            try
            {
                LoadCarotidAICommand.IsVisible = false;
                LoadAIReportTemplate();
                _reportManager.ReportData.IsNewGeneratedReportInfo = true;
                this.InitializeReportAsync();
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"LoadCarotidAIInfo {ex}");
            }
        }

        /// <summary>
        /// Does nothing when the AuxiliaryAdvice template is already selected. If the template was
        /// dropped from the list, the list is reloaded in full first. The template is then set
        /// through the property so the setter rebuilds the blocks.
        /// </summary>
        private void LoadAIReportTemplate()
        {
            var aiTemplateName = TranslateHelper.Translate("AuxiliaryAdvice");
            if (SelectedReportTemplate.Name != aiTemplateName)
            {
                if (!_reportTemplate.Any(f => f.Name == aiTemplateName))
                {
                    var templateManager = AppManager.Instance.GetManager<IReportTemplateManager>();
                    templateManager.Refresh();
                    _reportTemplate = templateManager.ReportTemplates.ToList();
                    OnPropertyChanged(() => ReportTemplates);
                }
                SelectedReportTemplate = _reportTemplate.FirstOrDefault(f => f.Name == aiTemplateName);
            }
        }


        /// <summary>
        /// 跳转AI 三维界面
        /// </summary>
        /// <param name="examDataIndex"></param>
        private async void ShowCarotid3DPage(int examDataIndex)
        {
            var examData = _examDataManager.ExamDatas.FirstOrDefault(x => x.Index == examDataIndex);
            if (examData == null)
            {
                return;
            }

            var carotidManager = AppManager.Instance.GetManager<IUIManager>();
            var oldPageViewModel = carotidManager.GetPageViewModel<ICarotidDisplayPageViewModel>();
            try
            {
                var examDataViewModel = new ExamDatasViewModel(this);
                var groups = this.ImagesSection.RemoteImages.Groups;

                var exmDatas = groups.SelectMany(g => g.ExamDatas).Select(v => v.Model).ToList();
                exmDatas.AddRange(groups.SelectMany(g => g.ExamDatas).Select(v => v.Model).ToList());
                exmDatas.AddRange(groups.SelectMany(g => g.ChildGroups.SelectMany(x => x.ExamDatas)).Select(v => v.Model).ToList());
                examDataViewModel.InitializeDatas(exmDatas);
                examDataViewModel.SetSelectedExamData(examData);

                if (oldPageViewModel != null)
                {
                    oldPageViewModel.ChangeExamDatasViewModel(examDataViewModel);
                }
                else
                {
                    oldPageViewModel = new CarotidDisplayPageViewModel(examDataViewModel);
                }

                await carotidManager.ShowPageAsync<ICarotidDisplayPageViewModel>(oldPageViewModel, content: true);
                var carotidToken = examData.CarotidInfo.Carotid3DTokens;

                var carotidPluginViewModel = AppManager.Instance.GetManager<ICarotidManager>();
                carotidPluginViewModel.DownloadFiles(examData, carotidToken.SurfaceFileToken, carotidToken.MdlFileToken);
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"ShowCarotid3DPage {ex}");
            }
        }
    }
}
