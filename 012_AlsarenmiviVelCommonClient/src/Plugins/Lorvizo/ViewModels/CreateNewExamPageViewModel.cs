/*
 * Backs a modal form for registering a new patient exam. It prefills a PatientInfoStruct with a
 * generated id, the creation time and a suggested patient id, validates the fields on save, and
 * passes the struct to ICreateNewExamManager. The suggested id uses the same date-plus-sequence
 * scheme as the case page but keeps its own counter under the MaxPatientId setting. Validation
 * problems are reported through HintText rather than message boxes.
 */
using System;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Text.RegularExpressions;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;
using Alsaren.miviVel.Common.Client.Common.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    class CreateNewExamPageViewModel : ModalPageViewModel, ICreateNewExamPageViewModel
    {
        ICreateNewExamManager createNewExamManager;
        readonly ISystemManager _systemManager;
        public PatientInfoStruct PatientInfoStruct { get; set; }
        public ObservableCollection<string> GenderSource { get; set; }
        public DateTime SelectStartDate { get; set; }
        public ICommand SavePatientCommand { get; set; }
        /// <summary>
        /// Phone is optional, but when given it must be exactly eleven digits starting with 1,
        /// checked after trimming.
        /// </summary>
        readonly Regex _phoneNumber= new Regex("^1[0-9]{10}$");
        string _hintText;
        public string HintText
        {
            get => _hintText;
            set
            {
                if (_hintText != value)
                {
                    _hintText = value;
                    OnPropertyChanged(() => HintText);
                }
            }
        }
        public CreateNewExamPageViewModel()
        {
            SavePatientCommand = new ButtonCommand(SavePatientInfo);
            _systemManager = AppManager.Instance.GetManager<ISystemManager>();
            createNewExamManager = AppManager.Instance.GetManager<ICreateNewExamManager>();
            // Id is a new GUID with its hyphens stripped and upper-cased, giving 32 hex
            // characters. Automatic forwarding starts enabled.
            PatientInfoStruct = new PatientInfoStruct()
            {
                Id = Guid.NewGuid().ToString().Replace("-",string.Empty).ToUpper(),
                CreateTime=DateTime.Now,
                PatientId=GetPatientId(),
                IsAutomaticForwarding = true,
            };
            GenderSource = new ObservableCollection<string>();
            // Today's date at midnight.
            SelectStartDate = DateTime.Now.Date;
            InitGender();
        }

        /// <summary>
        /// Returns the first yyyyMMdd+NNN value above the stored MaxPatientId, or suffix 001 once
        /// suffix 999 is reached. For example, a stored prefix plus 012 yields the prefix plus 013.
        /// </summary>
        private string GetPatientId()
        {
            //读取设置中保存的数值
            string? maxPatientId=_systemManager.GetParameter<StringParameter>("MaxPatientId")?.Value;
            int index = 1;
            string newPatientId = SpliceString(index);
            //如果本地存储的PatientId不为空，将其转换为Long类型的数值，再将当前日期拼接而成的PatientId转换为Long类型的数值
            long localPatientId = Convert.ToInt64(string.IsNullOrEmpty(maxPatientId) ? "0" : maxPatientId);
            long newPatientIdNum= Convert.ToInt64(newPatientId);
            //大于或等于我们就将其在基础上加1（序号+1），再拼接成新的PatientId
            while (localPatientId >= newPatientIdNum)
            {
                //如果拼接的PatientId大于一天内的总和，那么将其序号重置为1
                if (newPatientIdNum >= Convert.ToInt64(SpliceString(999)))
                {
                    newPatientId = SpliceString(1);
                    break;
                }
                else
                {
                    index = index + 1;
                    newPatientId= SpliceString(index);
                    newPatientIdNum = Convert.ToInt64(newPatientId);
                }
            }
            return newPatientId;
        }

        private string SpliceString(int index)
        {
            string indexStr = string.Format("{0:D3}", index);
            return DateTime.Now.ToString("yyyyMMdd")+ indexStr;
        }

        void InitGender()
        {
            // Raw strings; they are not translated here.
            GenderSource.Add("Male");
            GenderSource.Add("Female");
        }

        /// <summary>
        /// Fields are checked in a fixed order (id, name, gender, phone format, age), and only the
        /// first problem is shown. Id, name and age must be non-blank after trimming, while gender
        /// is only checked for empty.
        /// </summary>
        void SavePatientInfo(object obj)
        {
            if (string.IsNullOrEmpty(PatientInfoStruct.PatientId?.Trim()))
            {
                HintText = TranslateHelper.Translate("IdEmptyHint");
                return;
            }
            if (string.IsNullOrEmpty(PatientInfoStruct.PatientName?.Trim()))
            {
                HintText= TranslateHelper.Translate("NameEmptyHint");
                return;
            }
            if (string.IsNullOrEmpty(PatientInfoStruct.PatientGender))
            {
                HintText = TranslateHelper.Translate("GenderEmptyHint");
                return;
            }
            if (!string.IsNullOrEmpty(PatientInfoStruct.PatientPhone?.Trim()))
            {
                if (!_phoneNumber.IsMatch(PatientInfoStruct.PatientPhone.Trim()))
                {
                    HintText= TranslateHelper.Translate("ContactInfoFormatWrongHint");
                    return;
                }
            }
            if (string.IsNullOrEmpty(PatientInfoStruct.PatientAge?.Trim()))
            {
                HintText = TranslateHelper.Translate("AgeEmptyHint");
                return;
            }
            // Clears any earlier hint once every check passes.
            HintText = string.Empty;
            //保存检查成功后，将当前这一个PatientId存入设置，方便后续读取
            var item = _systemManager.GetParameter<StringParameter>("MaxPatientId");
            // A missing MaxPatientId setting is not created here, so the counter only advances
            // once that setting exists. It also advances only when the id still equals the current
            // suggestion.
            if (item != null && PatientInfoStruct.PatientId?.Trim()==GetPatientId())
            {
                item.Value = PatientInfoStruct.PatientId;
            }
            // Settings are saved even when the counter is unchanged, and the data is handed over
            // before the base submit runs.
            _systemManager.SaveUserSetting();
            createNewExamManager.AddPatientInfoData(PatientInfoStruct);
            base.OnExecuteSubmitCommand(null);
        }
    }
}
