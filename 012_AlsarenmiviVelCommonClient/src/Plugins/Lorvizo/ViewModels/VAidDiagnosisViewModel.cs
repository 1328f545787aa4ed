/*
 * Holds one shared AI diagnosis panel: a static instance, created hidden and returned by
 * GetInstance. UpdateDescription turns a dictionary of detected objects into two observable lists
 * on the UI dispatcher. One list holds full text descriptions and the other holds left-side tips
 * with only a translated label, and IsVisible follows the first list. Each description joins a
 * level, lesion size with aspect ratio in centimetres, and edge and degree wording built by the
 * helpers below. OnPutAwayCommand toggles the panel between a collapsed and an expanded size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alsaren.miviVel.Protocol.Infrastructures.AIDiagnosis;
using System.Collections.ObjectModel;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.IUS.Common.Log;
using Newtonsoft.Json;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class VAidDiagnosisViewModel : ViewModel
    {
        /// <summary>
        /// Built on first use of the type. The private constructor reads managers from AppManager,
        /// so those managers must be registered before anything touches this class.
        /// </summary>
        private static VAidDiagnosisViewModel _vAidDiagnosisViewModel = new VAidDiagnosisViewModel { IsVisible = false };
        private VAidDiagnosisViewModel()
        {
            var accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _platformManager = AppManager.Instance.GetManager<IPlatformManager>();
            var systemManager = AppManager.Instance.GetManager<ISystemManager>();
            _reportManager = AppManager.Instance.GetManager<INewReportManager>();
            AIDiagnosises = new ObservableCollection<AIDiagnosisDescriptionViewModel>();
            AIDiagnosisesLeftTip = new ObservableCollection<AIDiagnosisDescriptionViewModel>();
            // The button description doubles as the panel state: "<<" means expanded, and
            // OnPutAwayCommand reads it to choose the next state.
            PutAwayCommand = new ButtonCommand(OnPutAwayCommand, "<<");
            var showAIDiagnosis = systemManager.GetValue<bool>("AIDiagnosis", false);
            _showAIDiagnosis = accountManager.HasAIDiagnosis & showAIDiagnosis;
        }
        private readonly INewReportManager _reportManager;
        private readonly IPlatformManager _platformManager;
        private bool _showAIDiagnosis;

        public static VAidDiagnosisViewModel GetInstance()
        {
            return _vAidDiagnosisViewModel;
        }

        private string _vAidDiagWidth;
        private string _vAidDiagHeight;
        private int _imageIndex;

        public ButtonCommand PutAwayCommand
        {
            get; set;
        }

        public string VAidDiagWidth
        {
            get
            {
                return this._vAidDiagWidth;
            }
            set
            {
                this._vAidDiagWidth = value;
                this.OnPropertyChanged(() => this.VAidDiagWidth);
            }
        }

        public string VAidDiagHeight
        {
            get
            {
                return this._vAidDiagHeight;
            }
            set
            {
                this._vAidDiagHeight = value;
                this.OnPropertyChanged(() => this.VAidDiagHeight);
            }
        }
        public ObservableCollection<AIDiagnosisDescriptionViewModel> AIDiagnosises { get; private set; }
        public ObservableCollection<AIDiagnosisDescriptionViewModel> AIDiagnosisesLeftTip { get; private set; }

        /// <summary>
        /// Compares the current description with "&lt;&lt;" to decide the new state. Collapsing
        /// sets width "25" and height "0"; expanding sets width "220" and height "Auto".
        /// </summary>
        public void OnPutAwayCommand(object obj)
        {
            try
            {
                bool flag = PutAwayCommand.Description.Equals("<<");
                PutAwayCommand.Description = flag ? ">>" : "<<";
                if (flag)
                {
                    this.VAidDiagWidth = "25";
                    this.VAidDiagHeight = "0";
                }
                else
                {
                    this.VAidDiagWidth = "220";
                    this.VAidDiagHeight = "Auto";
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"HideAIMarkers error:{ex}");
            }
        }

        /// <summary>
        /// 根据目标标签记录更新描述信息
        /// </summary>
        public void UpdateDescription(Dictionary<int, DetectedObjectInfo> dicDescription, double lenghPerPixel)
        {
            // Both lists are emptied synchronously first, so entries from an earlier call never
            // mix with new ones, and a null or empty input leaves them empty.
            _platformManager.MainDispatcher.Invoke(new Action(() =>
            {
                AIDiagnosisesLeftTip.Clear();
                OnPropertyChanged(() => AIDiagnosisesLeftTip);
                AIDiagnosises.Clear();
            }));

            if (dicDescription != null && dicDescription.Count > 0)
            {
                // Set to true before the loop, then replaced by isShow. The panel ends visible
                // only if at least one object reached the main list; tips alone leave it hidden.
                IsVisible = true;

                bool isShow = false;
                foreach (var record in dicDescription)
                {
                    var detectedObject = record.Value;
                    // Labels ordered at or after Noduleadea in the enum go to the left-tip list
                    // with only their translated name. Earlier labels get the full multi-line
                    // description.
                    var isPermeationObjected = detectedObject.Label >= AILabelEnum.Noduleadea;
                    var description = string.Empty;
                    description = GetLevel(detectedObject.Label);

                    // Only the first entry of each description kind is used. The lesion entry
                    // holds AILesionSizeInfo JSON, and when its size text is empty (a side rounds
                    // to 0 cm) no size lines are added.
                    var lesionDr = detectedObject.Descriptions.FirstOrDefault(d => d.DescriptionType == EnumDescriptionType.LesionDesc);
                    if (lesionDr != null && !string.IsNullOrEmpty(lesionDr.Description))
                    {
                        var lesionInfo = JsonConvert.DeserializeObject<AILesionSizeInfo>(lesionDr.Description);
                        if (lesionInfo != null)
                        {
                            var lesionSizeDescription = GetLesionSizeDescription(lesionInfo, lenghPerPixel);
                            if (!string.IsNullOrEmpty(lesionSizeDescription))
                            {
                                description = description + "\r\n" + lesionSizeDescription;
                            }
                        }
                    }
                    var edgeDr = detectedObject.Descriptions.FirstOrDefault(d => d.DescriptionType == EnumDescriptionType.EdgeDesc);
                    if (edgeDr != null)
                    {
                        // Edge text is translated and capitalized, while degree text is only
                        // translated.
                        description = description + "\r\n" + GetDescriptionFirstLetterUpper(edgeDr.Description);
                    }
                    var degreeDr = detectedObject.Descriptions.FirstOrDefault(d => d.DescriptionType == EnumDescriptionType.DegreeDesc);
                    if (degreeDr != null)
                    {
                        description = description + "\r\n" + TranslateHelper.Translate(degreeDr.Description);
                    }
                    // Invoke blocks until the delegate runs, so isShow is up to date when
                    // IsVisible reads it after the loop.
                    _platformManager.MainDispatcher.Invoke(new Action(() =>
                    {
                        if (isPermeationObjected)
                        {
                            AIDiagnosisesLeftTip.Add(new AIDiagnosisDescriptionViewModel(record.Key, TranslateHelper.Translate(detectedObject.Label.ToString()), isPermeationObjected));
                            OnPropertyChanged(() => AIDiagnosisesLeftTip);
                        }
                        else
                        {
                            isShow = true;
                            AIDiagnosises.Add(new AIDiagnosisDescriptionViewModel(record.Key, description, isPermeationObjected));
                        }
                    }));
                }

                IsVisible = isShow;
            }
            else
            {
                IsVisible = false;
            }
        }

        /// <summary>
        /// Translates the key and upper-cases its first character, except when the current language
        /// is Chinese, where the translation is returned as is. Example: a translation "smooth
        /// margin" becomes "Smooth margin". A null or empty key returns an empty string without
        /// translating.
        /// </summary>
        private string GetDescriptionFirstLetterUpper(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return string.Empty;
            }
            var result = TranslateHelper.Translate(key);
            if (TranslateHelper.CurrentLanguage == "Chinese")
            {
                return result;
            }
            return result.Substring(0, 1).ToUpper() + result.Substring(1);
        }

        /// <summary>
        /// Example: 120 px by 80 px at 0.01 cm per pixel gives 1.2 and 0.8. Height is smaller, so
        /// the ratio text is "&lt;1", and the result is the LesionSize line "1.2cm x 0.8cm" plus an
        /// AspectRatio line. If either side rounds to 0, the whole text is empty.
        /// </summary>
        private string GetLesionSizeDescription(AILesionSizeInfo lesionInfo, double lenghPerPixel)
        {
            var length = ConvertPxTocm(lesionInfo.HorizontalLengthInPixel, lenghPerPixel);
            var height = ConvertPxTocm(lesionInfo.VerticalLengthInPixel, lenghPerPixel);
            if (length == 0 || height == 0)
            {
                return string.Empty;
            }
            var whRatioStr = "=1";
            if (height > length)
            {
                whRatioStr = ">1";
            }
            else if (height < length)
            {
                whRatioStr = "<1";
            }
            return $"{TranslateHelper.Translate("LesionSize")} {length}cm x {height}cm" + "\r\n" + $"{TranslateHelper.Translate("AspectRatio")} {whRatioStr}";
        }

        /// <summary>
        /// 将像素值(px)转化为厘米(cm)
        /// </summary>
        /// <param name="pxValue">像素值(px)</param>
        /// <param name="lenghPerPixel">像素长度(单位:cm)</param>
        private double ConvertPxTocm(double pxValue, double lenghPerPixel)
        {
            // Rounds to two decimals, so 123.456 px at 0.01 gives 1.23, and products under 0.005
            // become 0.
            return Math.Round(pxValue * lenghPerPixel, 2);
        }
        /// <summary>
        /// 根据AILable得出diagnosis 级别描述
        /// </summary>
        private string GetLevel(AILabelEnum aILabel)
        {
            string left; string right;
            switch (aILabel)
            {
                case AILabelEnum.BIRADS1:
                    {
                        left = "BI-RADS ";
                        right = "1";
                    }
                    break;
                case AILabelEnum.BIRADS11:
                    {
                        left = "Lipomyoma ";
                        right = string.Empty;
                    }
                    break;
                case AILabelEnum.BIRADS2:
                    {
                        left = "BI-RADS ";
                        right = "2";
                    }
                    break;
                case AILabelEnum.BIRADS3:
                    {
                        left = "BI-RADS ";
                        right = "3";
                    }
                    break;
                case AILabelEnum.BIRADS41:
                    {
                        left = "BI-RADS ";
                        right = "4a";
                    }
                    break;
                case AILabelEnum.BIRADS42:
                    {
                        left = "BI-RADS ";
                        right = "4b";
                    }
                    break;
                case AILabelEnum.BIRADS43:
                    {
                        left = "BI-RADS ";
                        right = "4c";
                    }
                    break;
                case AILabelEnum.BIRADS5:
                    {
                        left = "BI-RADS ";
                        right = "5";
                    }
                    break;
                default:
                    {
                        left = aILabel.ToString();
                        right = string.Empty;
                    }
                    break;
            }
            // Labels ordered after BIRADS5 return only the translated left part. The rest append
            // the translated Level format filled with the grade, so BIRADS41 gives "BI-RADS "
            // followed by Level formatted with "4a".
            if (aILabel > AILabelEnum.BIRADS5)
            {
                return TranslateHelper.Translate(left);
            }
            return left + string.Format(TranslateHelper.Translate("Level"), right);
        }
    }
}
