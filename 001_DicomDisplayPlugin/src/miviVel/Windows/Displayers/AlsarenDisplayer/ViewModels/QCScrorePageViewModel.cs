/*
 * Backs a quality-control scoring page for one selected exam image. The user enters five item
 * scores and an opinion, and the page submits them through the shared Lorvizo manager, either as a
 * new QC record or as an edit of the current account's record. Initialize must run first, because
 * it stores the display channel and the image id that refreshQCList and OnClickSubmitQC use. Each
 * score setter normalises its input and raises a private event that recomputes
 * ComprehensiveScoreEdit as the sum of the five items. refreshQCList reloads all records for the
 * image, puts the current account's record first and toggles the shared IfShowTextBox, while
 * LoadOpinionIntoTextbox events pull that record back into the fields for editing.
 */
using DisplayPlugin.Common.Managers.Interfaces;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo;
using Alsaren.miviVel.Common.Client.ViewModels;
using Alsaren.miviVel.Protocol;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace miviVel.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    /// <summary>
    /// Holds scores as strings. A value that fails IsNumber is stored as an empty string, which
    /// StringToDouble later reads as 0 and OnClickSubmitQC rejects as missing.
    /// </summary>
    public class QCScrorePageViewModel : BasePageViewModel, IQCScrorePageViewModel
    {
        public bool IsBusy { get; set; }
        public string Description { get; set; }

        public event EventHandler ClosedRequest;

        public ButtonCommand CloseQCCommand { get; }
        public ButtonCommand SubmitCommand { get; set; }

        /// <summary>
        /// The QCRecords setter raises no change notification, so bindings see only in-place
        /// changes. The collection created in the constructor is cleared and refilled rather than
        /// replaced.
        /// </summary>
        private ObservableCollection<QCRecord> _qcRecords;
        private IPlatformManager _platFormManager;
        private readonly IvCloudClientManager _miviVelClientManager;
        private ILocalDataManager localDataManager;
        /// <summary>
        /// Id of the exam shown in the display channel, set by Initialize. It is the key for
        /// loading, adding and editing records, and it is copied onto each QCRecord.
        /// </summary>
        private string SelectedImgId;

        /// <summary>
        /// Logged-in account id. A record whose Id equals it is treated as this user's own record
        /// when ordering the list, hiding the input and loading the edit fields.
        /// </summary>
        private string AccountId;

        private GetQCDataByIdResult GetQCDataByIdResult;

        private string _qcOpnion;

        private string _ifShowTextBox;
        private IExamDataManager examDataManager;
        public IUIManager uIManager { get;  }
        private string _imageSharpnessScore; private string _imageMarkerScore; private string _imageBodyMarkScore; private string _centerImageScore; private string _positiveLesionMeasurementScore; private string _comprehensiveScore; private string _comprehensiveScoreEdit;

        public ObservableCollection<QCRecord> QCRecords
        {
            get { return _qcRecords; }
            set
            {
                if (_qcRecords != value)
                {
                    _qcRecords = value;
                }
            }
        }
        /// <summary>
        /// Raises PropertyChanged on every assignment, including when the value is unchanged, so
        /// clearing it to an empty string always refreshes the bound text.
        /// </summary>
        public string QCOpinion
        {
            get
            {
                return _qcOpnion;
            }
            set
            {
                if (_qcOpnion != value)
                {
                    _qcOpnion = value;
                }
                this.OnPropertyChanged(() => QCOpinion);
            }
        }

        /// <summary>
        /// Holds a Visibility name as text, copied from the Lorvizo manager. Like QCOpinion, it
        /// notifies on every set.
        /// </summary>
        public string IfShowTextBox
        {
            get
            {
                return _ifShowTextBox;
            }
            set
            {
                if (_ifShowTextBox != value)
                {
                    _ifShowTextBox = value;
                }
                this.OnPropertyChanged(() => IfShowTextBox);
            }
        }

        IVidDisplayChannel _displayChannel { get; set; }

        /// <summary>
        /// Each of the five score setters raises this after storing the normalised value and before
        /// PropertyChanged, so ComprehensiveScoreEdit is recomputed ahead of the score's own
        /// notification.
        /// </summary>
        private event EventHandler OnScoreCHangedHandler;
        public string ImageSharpnessScore
        {
            get
            {
                return _imageSharpnessScore;
            }
            set
            {
                // The comparison uses the raw input, but the stored value is the formatted one.
                // For example, typing "8" stores "8.0", while "abc" or "-1" stores "" because
                // IsNumber rejects both.
                if (_imageSharpnessScore != value)
                {

                    if (IsNumber(value))
                    {
                        _imageSharpnessScore = FormatString(value);
                    }
                    else
                    {
                        _imageSharpnessScore = "";
                    }
                    OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => ImageSharpnessScore);
                }
            }
        }

        /// <summary>
        /// Same normalise-then-recompute rule as ImageSharpnessScore; it is sent at Sort position
        /// 1.
        /// </summary>
        public string ImageMarkerScore
        {
            get
            {
                return _imageMarkerScore;
            }
            set
            {
                if (_imageMarkerScore != value)
                {
                    if (IsNumber(value))
                    {
                        _imageMarkerScore = FormatString(value);
                    }
                    else
                    {
                        _imageMarkerScore = "";
                    }
                    OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => ImageMarkerScore);

                }
            }
        }
        /// <summary>
        /// Same rule as the other scores; it is sent at Sort position 2.
        /// </summary>
        public string ImageBodyMarkScore
        {
            get
            {
                return _imageBodyMarkScore;
            }
            set
            {
                if (_imageBodyMarkScore != value)
                {
                    if (IsNumber(value))
                    {
                        _imageBodyMarkScore = FormatString(value);
                    }
                    else
                    {
                        _imageBodyMarkScore = "";
                    }
                    OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => ImageBodyMarkScore);
                }
            }
        }

        /// <summary>
        /// Same rule as the other scores; it is sent at Sort position 3.
        /// </summary>
        public string CenterImageScore
        {
            get
            {
                return _centerImageScore;
            }
            set
            {
                if (_centerImageScore != value)
                {
                    if (IsNumber(value))
                    {
                        _centerImageScore = FormatString(value);
                    }
                    else
                    {

                        _centerImageScore = "";
                    }
                    OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => CenterImageScore);
                }
            }
        }

        /// <summary>
        /// Same rule as the other scores; it is sent at Sort position 4.
        /// </summary>
        public string PositiveLesionMeasurementScore
        {
            get
            {
                return _positiveLesionMeasurementScore;
            }
            set
            {
                if (_positiveLesionMeasurementScore != value)
                {

                    if (IsNumber(value))
                    {
                        _positiveLesionMeasurementScore = FormatString(value);
                    }
                    else
                    {
                        _positiveLesionMeasurementScore = "";
                    }
                    OnScoreCHangedHandler?.Invoke(this, null);
                    this.OnPropertyChanged(() => PositiveLesionMeasurementScore);
                }

            }
        }

        /// <summary>
        /// Filled only from a loaded record's QCScore and never recomputed; the live total that
        /// gets submitted is ComprehensiveScoreEdit.
        /// </summary>
        public string ComprehensiveScore
        {
            get
            {
                return _comprehensiveScore;
            }
            set
            {
                _comprehensiveScore = value;
                this.OnPropertyChanged(() => ComprehensiveScore);
            }


        }
        /// <summary>
        /// The sum of the five item scores with one decimal, written by the score-changed handler.
        /// OnClickSubmitQC parses it into ExamData.CurrentQCScore.
        /// </summary>
        public string ComprehensiveScoreEdit
        {
            get
            {
                return _comprehensiveScoreEdit;
            }
            set
            {
                _comprehensiveScoreEdit = value;
                this.OnPropertyChanged(() => ComprehensiveScoreEdit);
            }
        }
        /// <summary>
        /// Rebuilt on each submit with exactly five items. Their Sort runs 0 to 4 in the order
        /// sharpness, marker, body mark, center image, lesion measurement, and refreshQCList reads
        /// server data back by the same positions.
        /// </summary>
        public List<QualityControlScoreItemClientMessage> ScoreItems { get; set; }

        private event EventHandler LoadOpinionIntoTextboxHandler;
        private bool _loadOpinionIntoTextBox;
        /// <summary>
        /// Passes the new bool as the event sender, the same shape
        /// Lorvizo_LoadOpinionIntoTextboxHandler expects when it casts sender to bool.
        /// </summary>
        public bool LoadOpinionIntoTextbox
        {
            get
            {
                return _loadOpinionIntoTextBox;
            }
            set
            {
                _loadOpinionIntoTextBox = value;
                LoadOpinionIntoTextboxHandler?.Invoke(value, EventArgs.Empty);

            }
        }



        /// <summary>
        /// Resolves managers from AppManager and wires the handlers. QCRecords and ScoreItems are
        /// created here, so they stay non-null unless replaced through their public setters.
        /// </summary>
        public QCScrorePageViewModel()
        {
            examDataManager = AppManager.Instance.GetManager<IExamDataManager>();
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
            localDataManager = AppManager.Instance.GetManager<ILocalDataManager>();
            // This view model subscribes to events on the shared lorvizo manager and then sets
            // the shared IfShowTextBox to Visible. Dispose does not unsubscribe, so the manager
            // keeps this instance alive.
            _miviVelClientManager.Lorvizo.IfShowTextBoxHandler += QCScrorePageViewModel_IfShowCheckBox;
            // The input starts visible; refreshQCList collapses it when the current account
            // already has a record.
            _miviVelClientManager.Lorvizo.IfShowTextBox = Visibility.Visible.ToString();
            SubmitCommand = new ButtonCommand(OnClickSubmitQC, "Commit");
            AccountId = localDataManager.AccountId;
            uIManager = AppManager.Instance.GetManager<IUIManager>();
            _miviVelClientManager.Lorvizo.LoadOpinionIntoTextboxHandler += Lorvizo_LoadOpinionIntoTextboxHandler;
            _miviVelClientManager.Lorvizo.OnDeleteQC += Lorvizo_OnDeleteQC;
            QCRecords = new ObservableCollection<QCRecord>();
            _platFormManager = AppManager.Instance.GetManager<IPlatformManager>();
            CloseQCCommand = new ButtonCommand(OnCloseQCCommand, "Close");
            // Wired once here so every score setter recomputes ComprehensiveScoreEdit.
            OnScoreCHangedHandler += QCScrorePageViewModel_OnScoreCHangedHandler;
            AccountId = localDataManager.AccountId;//当前账户ID
            ScoreItems = new List<QualityControlScoreItemClientMessage>();

        }

        private string FormatString(string str)
        {

            return string.Format("{0:N1}", Convert.ToDouble(str));
        }

        private double StringToDouble(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return 0.0;
            }
            return Convert.ToDouble(str);
        }

        /// <summary>
        /// Accepts unsigned decimals only: no sign, no exponent, no group separator and at most one
        /// fractional part.
        /// </summary>
        public Boolean IsNumber(String number)
        {
            if (string.IsNullOrEmpty(number))//检验是否为空
            {
                return false;
            }
            // Matches zero-led forms such as "0", "000", ".5" and "0.25". The empty string would
            // also match, which is why the null or empty check above returns first.
            string ZeroPattern = @"^[0]*([.]\d+)?$";//全0，如果输入的内容都是0就返回true
            // Matches numbers without a leading zero, such as "7", "10" and "9.75"; "07" matches
            // neither pattern and is rejected.
            string Pattern = @"^[1-9][0-9]*([.]\d+)?$";//除去开头的0才能是数字
            Regex ZeroReg = new Regex(ZeroPattern);
            Regex reg = new Regex(Pattern);
            return (ZeroReg.IsMatch(number) || reg.IsMatch(number));
        }
        /// <summary>
        /// Example: "8.0", "9.0", "", "10.0" and "6.5" sum to 8+9+0+10+6.5 = 33.5, giving "33.5".
        /// Blanks count as zero here, although submit still refuses them.
        /// </summary>
        private void QCScrorePageViewModel_OnScoreCHangedHandler(object sender, EventArgs e)
        {
            ComprehensiveScoreEdit = string.Format("{0:N1}", StringToDouble(ImageSharpnessScore) + StringToDouble(ImageMarkerScore) + StringToDouble(ImageBodyMarkScore) + StringToDouble(CenterImageScore) + StringToDouble(PositiveLesionMeasurementScore));
        }
        private void OnCloseQCCommand(object obj)
        {
            // Hides the page through the base IsVisible flag.
            this.IsVisible = false;
        }
        /// <summary>
        /// Must be called before refreshQCList or OnClickSubmitQC. It stores the channel whose
        /// ExamData a successful submit updates and the image id used for every server call; a null
        /// channel leaves SelectedImgId null.
        /// </summary>
        public void Initialize(IVidDisplayChannel DisplayChannel)
        {
            _displayChannel = DisplayChannel;
            SelectedImgId = DisplayChannel?.ExamData.Id;
        }

        public void ClearData()
        {
            // Runs on the UI thread because QCRecords and QCOpinion are bound. Unlike
            // refreshQCList, it leaves the five score fields untouched.
            _platFormManager.MainDispatcher.Invoke(
                   () =>
                   {
                       QCRecords.Clear();
                       QCOpinion = "";
                   });
        }

        private void Lorvizo_OnDeleteQC(object sender, EventArgs e)
        {
            // A delete on the shared manager triggers a full reload, so the list and the input
            // visibility match the server again.
            refreshQCList();
        }

        /// <summary>
        /// Moves the current account's record into the edit fields and out of the list, so it is
        /// not shown twice while being edited. Each score assignment runs its setter, which
        /// reformats the value and recomputes ComprehensiveScoreEdit.
        /// </summary>
        private void Lorvizo_LoadOpinionIntoTextboxHandler(object sender, EventArgs e)
        {
            // The sender carries the flag. A sender that is not a bool throws InvalidCastException
            // on this cast, and false does nothing.
            if ((bool)sender)
            {
                foreach (QCRecord qCRecord in QCRecords)
                {
                    if (qCRecord.Id == AccountId)
                    {
                        this.QCOpinion = qCRecord.QCOpinions;
                        this.ComprehensiveScore = qCRecord.QCScore.ToString();
                        this.ImageSharpnessScore = (qCRecord.ImageSharpnessScore.ToString());
                        this.ImageMarkerScore = qCRecord.ImageMarkerScore.ToString();
                        this.ImageBodyMarkScore = qCRecord.ImageBodyMarkScore.ToString();
                        this.CenterImageScore = qCRecord.CenterImageScore.ToString();
                        this.PositiveLesionMeasurementScore = qCRecord.PositiveLesionMeasurementScore.ToString();
                        QCRecords.Remove(qCRecord);
                        // Returning right after Remove ends the foreach before the changed
                        // collection is enumerated again.
                        return;
                    }
                }

            }
        }

        private void QCScrorePageViewModel_IfShowCheckBox(object sender, EventArgs e)
        {
            // Mirrors the shared manager's visibility text into this page's bound property.
            this.IfShowTextBox = _miviVelClientManager.Lorvizo.IfShowTextBox;
        }

        public GetQCDataByIdResult getQCDataByImgId(string selectedQCImgId)
        {
            // Synchronous fetch of all QC records for one image; refreshQCList treats a null
            // result as no data.
            return _miviVelClientManager.Lorvizo.GetQualityControlDatasById(selectedQCImgId);
        }

        /// <summary>
        /// 刷新质控列表处理方法
        /// </summary>
        public void refreshQCList()
        {
            // First clears the list, the opinion and all five scores on the UI thread. Each score
            // that was not already empty counts as a change and recomputes the total.
            _platFormManager.MainDispatcher.Invoke(
                   () =>
                   {
                       QCRecords.Clear();
                       QCOpinion = "";
                       ImageSharpnessScore = ("");
                       ImageMarkerScore = ("");
                       ImageBodyMarkScore = ("");
                       CenterImageScore = ("");
                       PositiveLesionMeasurementScore = ("");

                   });
            // The server call runs on the calling thread, outside the dispatcher. Records are
            // built into a local list and then added to the bound collection in one UI-thread
            // pass.
            GetQCDataByIdResult = getQCDataByImgId(SelectedImgId);

            if (GetQCDataByIdResult != null)
            {
                List<QCRecord> listTemp = new List<QCRecord>();

                foreach (var QualityControlDataItem in GetQCDataByIdResult?.QualityControlDatas)
                {
                    // Expects each server item to carry at least five ScoreItems, read by
                    // positions 0 to 4 in the same order as the Sort values OnClickSubmitQC sends.
                    // ControlTime is converted to local time and shown as yyyy-MM-dd HH:mm:ss.
                    QCRecord qc = new QCRecord(QualityControlDataItem.ControlPersonId)
                    {
                        SelectedImgId = SelectedImgId,
                        QCOpinions = QualityControlDataItem.Opinion,
                        QCScore = QualityControlDataItem.Score,
                        QCPersonnel = QualityControlDataItem.ControlPersonName,
                        QCTime = QualityControlDataItem.ControlTime.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss"),
                        ComprehensiveScore = QualityControlDataItem.Score,
                        ImageSharpnessScore = QualityControlDataItem.ScoreItems[0].Score,
                        ImageMarkerScore = QualityControlDataItem.ScoreItems[1].Score,
                        ImageBodyMarkScore = QualityControlDataItem.ScoreItems[2].Score,
                        CenterImageScore = QualityControlDataItem.ScoreItems[3].Score,
                        PositiveLesionMeasurementScore = QualityControlDataItem.ScoreItems[4].Score
                    };
                    listTemp.Add(qc);


                }

                _platFormManager.MainDispatcher.Invoke(() =>
                {
                    foreach (var item in listTemp)
                    {
                        QCRecords.Add(item);
                    }
                    //当质控列表有当前登录账户时，隐藏提交质控信息输入框
                    int i = 0;
                    // Finds the current account's record, collapses the input box and moves that
                    // record to index 0. The break is needed because Remove and Insert change the
                    // collection being enumerated.
                    foreach (var QCRecord in QCRecords)
                    {
                        if (QCRecord.Id == AccountId)
                        {
                            _miviVelClientManager.Lorvizo.IfShowTextBox = Visibility.Collapsed.ToString();
                            //delete current account qc list
                            QCRecords.Remove(QCRecord);
                            //display current account on first one of list
                            QCRecords.Insert(0, QCRecord);
                            break;
                        }
                        i += 1;
                    }
                    // i reaches Count only when the loop ran to the end without a match. For
                    // example, three records, none of them belonging to AccountId, leave i at 3,
                    // so the input is shown again.
                    if (i == QCRecords.Count)
                    {
                        _miviVelClientManager.Lorvizo.IfShowTextBox = Visibility.Visible.ToString();
                    }
                });
               
            }
        }
        /// <summary>
        /// 提交质控信息处理方法
        /// </summary>
        /// <param name="obj"></param>
        public async void OnClickSubmitQC(object obj)
        {
            // Checks run in this order: all five fields filled, every score at most 10, a
            // non-empty opinion; only then is the server called. Fields hold "" after a failed
            // IsNumber as well, so invalid input is reported here as empty.
            if (string.IsNullOrEmpty(this.ImageSharpnessScore) || string.IsNullOrEmpty(this.ImageMarkerScore) || string.IsNullOrEmpty(this.ImageBodyMarkScore) || string.IsNullOrEmpty(this.CenterImageScore) || string.IsNullOrEmpty(this.PositiveLesionMeasurementScore))
            {
                uIManager.ShowHintMessage(TranslateHelper.Translate("AllScoringItemsCannotBeEmpty"));
                return;
            }
            // ScoreItems is shared across submits, so it is cleared before the five new items are
            // added.
            ScoreItems.Clear();
            //根据质控分数组装数据，传给服务端
            #region Data
            QualityControlScoreItemClientMessage ImageSharpness = new QualityControlScoreItemClientMessage { };
            QualityControlScoreItemClientMessage ImageMarker = new QualityControlScoreItemClientMessage { };
            QualityControlScoreItemClientMessage BodyMark = new QualityControlScoreItemClientMessage { };
            QualityControlScoreItemClientMessage CenterImage = new QualityControlScoreItemClientMessage { };
            QualityControlScoreItemClientMessage MeasureImage = new QualityControlScoreItemClientMessage { };

            // Sort values 0 to 4 fix the item order that refreshQCList relies on when it reads
            // ScoreItems by index.
            ImageSharpness.Sort = 0;
            ImageSharpness.Score = StringToDouble(ImageSharpnessScore);
            ImageMarker.Sort = 1;
            ImageMarker.Score = StringToDouble(ImageMarkerScore);
            BodyMark.Sort = 2;
            BodyMark.Score = StringToDouble(ImageBodyMarkScore);
            CenterImage.Sort = 3;
            CenterImage.Score = StringToDouble(CenterImageScore);
            MeasureImage.Sort = 4;
            MeasureImage.Score = StringToDouble(PositiveLesionMeasurementScore);
            ScoreItems.Add(ImageSharpness);
            ScoreItems.Add(ImageMarker);
            ScoreItems.Add(BodyMark);
            ScoreItems.Add(CenterImage);
            ScoreItems.Add(MeasureImage);
            #endregion
            #region Math.IsNegative
            string strRegex = "[^0-9]";

            MatchCollection mc = Regex.Matches(ImageSharpness.Score.ToString(), strRegex);
            #endregion
            #region Math.OutOfRange
            // Only an upper bound is checked. The fields are set only through setters that reject
            // a sign, so scores here are non-negative; for example, 10 passes and 10.5 is refused.
            if (ImageSharpness.Score > 10 || ImageMarker.Score > 10 || BodyMark.Score > 10 || CenterImage.Score > 10
            || MeasureImage.Score > 10)
            {

                uIManager.ShowHintMessage(TranslateHelper.Translate("OutOfRange"));
            }
            #endregion
            #region //质控意见为空
            else if (QCOpinion == string.Empty)
            {
                uIManager.ShowHintMessage(TranslateHelper.Translate("QCOpinionNull"));
            }
            #endregion
            #region//提交质控
            else if (_miviVelClientManager.Lorvizo.LoadOpinionIntoTextbox == false)
            {
                // The manager's LoadOpinionIntoTextbox flag picks the mode: false adds a new
                // record through AddQC, and true edits the existing one through EditQC.
                bool result = await _miviVelClientManager.Lorvizo.AddQC(SelectedImgId, AccountId, QCOpinion, ScoreItems);
                if (result == false)
                {
                    uIManager.ShowHintMessage(TranslateHelper.Translate("QCFailed"));
                    return;
                }
                else
                {
                    // Marks the exam as having QC data and stores the new total parsed from
                    // ComprehensiveScoreEdit.
                    _displayChannel.ExamData.IfShowQCLogo = true;
                    _displayChannel.ExamData.CurrentQCScore = StringToDouble(ComprehensiveScoreEdit);
                    // Checked before refreshQCList reloads the list, so the exam's QC count grows
                    // only when this account had no record yet.
                    if (QCRecords.FirstOrDefault(x => x.Id == AccountId) == null)
                    {
                        _displayChannel.ExamData.QualityControlCount += 1;
                    }
                    uIManager.ShowHintMessage(TranslateHelper.Translate("QCSuccess"));
                    _miviVelClientManager.Lorvizo.IfShowTextBox = Visibility.Collapsed.ToString();
                    // The refresh, the manager's image id, the exam data reload and the submit
                    // notification follow the server call in this order, and each awaited call
                    // finishes before the next starts.
                    refreshQCList();
                    _miviVelClientManager.Lorvizo.SelectedImgId = SelectedImgId;
                    await examDataManager.GetSelectedExamDatasAsync(false);
                    await examDataManager.ExamDataManager_OnSubmitQCHandler(this, null);
                }
            }
            #endregion
            #region//修改质控
            else
            {
                // Edit path: the success steps match the add path, except that the QC count is
                // left unchanged because the record already existed.
                bool result = await _miviVelClientManager.Lorvizo.EditQC(SelectedImgId, AccountId, QCOpinion, ScoreItems);
                if (result == false)
                {
                    uIManager.ShowHintMessage(TranslateHelper.Translate("QCFailed"));
                    return;
                }
                else
                {
                    _displayChannel.ExamData.IfShowQCLogo = true;
                    _displayChannel.ExamData.CurrentQCScore = StringToDouble(ComprehensiveScoreEdit);

                    uIManager.ShowHintMessage(TranslateHelper.Translate("QCSuccess"));
                    _miviVelClientManager.Lorvizo.IfShowTextBox = Visibility.Collapsed.ToString();
                    refreshQCList();
                    _miviVelClientManager.Lorvizo.SelectedImgId = SelectedImgId;
                    await examDataManager.GetSelectedExamDatasAsync(false);
                    await examDataManager.ExamDataManager_OnSubmitQCHandler(this, null);
                    // Returns the manager to add mode once the edit has been saved and the list
                    // reloaded.
                    _miviVelClientManager.Lorvizo.LoadOpinionIntoTextbox = false;
                }
            }
            #endregion
        }


        public bool CanLeave()
        {
            // Always allows navigation away; entered scores are not checked here.
            return true;
        }


        public void Dispose()
        {

        }
    }
}
