/*
 * Holds the appointment form's fields as bindable properties whose setters notify only on an
 * actual change. Setting PatientBirthDay recomputes Age. Setting SelectedHospital raises
 * HospitalChanged with the hospital's id as the sender, which the page view model uses to reload
 * experts. A second constructor fills the fields from an existing ConsultationRecord. CheckSubmit
 * validates in a fixed order, stops at the first missing value, and puts its translated hint in
 * HintText.
 */
using System;
using System.Text.RegularExpressions;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using ConsultationRecord = Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation.ConsultationRecord;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    public class AppointmentDataViewModel : ViewModel
    {
        /// <summary>
        /// Raised with the selected HospitalId (or null when cleared) as the sender and null event
        /// args.
        /// </summary>
        public event EventHandler HospitalChanged;
        private string _name;
        private string _gender;
        private string _age;
        private string _history;
        private string _primaryDiagnosis;

        private HospitalInfoViewModel _selectedHospital;
        private ExpertInfoViewModel _selectedExpert;
        private TerminalInfoViewModel _selectedTerminal;
        private string _inspectionItem;
        private DateTime _appointDate;

        /// <summary>
        /// Matches exactly eleven digits whose first digit is 1.
        /// </summary>
        private readonly Regex _phoneNumber = new Regex("^1[0-9]{10}$");
        private DateTime? _patientBirthDay;
        private string _contactInfo;
        private string _hintText;
        private string _scanDoctor;
        private string _primaryHosptialName;

        /// <summary>
        /// Empty for a new appointment; the page requires it to be non-empty when submitting an
        /// edit.
        /// </summary>
        public string Id { get; set; }
        public string Name
        {
            get => _name;
            set
            {
                if (_name != value)
                {
                    _name = value;
                    OnPropertyChanged(() => Name);
                }
            }
        }

        public string Gender
        {
            get => _gender;
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(() => Gender);
                }
            }
        }

        public string Age
        {
            get => _age;
            set
            {
                if (_age != value)
                {
                    _age = value;
                    OnPropertyChanged(() => Age);
                }
            }
        }

        public string PatientId { get; set; }

        /// <summary>
        /// Age is recomputed before this property's own change notification, so a bound age field
        /// updates in the same assignment. Clearing the birthday sets Age to "0".
        /// </summary>
        public DateTime? PatientBirthDay
        {
            get => _patientBirthDay;
            set
            {
                if (_patientBirthDay != value)
                {
                    _patientBirthDay = value;
                    CalcAge();
                    OnPropertyChanged(() => PatientBirthDay);
                }
            }
        }

        /// <summary>
        /// Plain auto-property with no change notification, like Id and PatientId.
        /// </summary>
        public string DeviceModel { get; set; }

        public string ContactInfo
        {
            get => _contactInfo;
            set
            {
                if (_contactInfo != value)
                {
                    _contactInfo = value;
                    OnPropertyChanged(() => ContactInfo);
                }
            }
        }

        public string History
        {
            get => _history;
            set
            {
                if (_history != value)
                {
                    _history = value;
                    OnPropertyChanged(() => History);
                }
            }
        }

        public string PrimaryDiagnosis
        {
            get => _primaryDiagnosis;
            set
            {
                if (_primaryDiagnosis != value)
                {
                    _primaryDiagnosis = value;
                    OnPropertyChanged(() => PrimaryDiagnosis);
                }
            }
        }

        public HospitalInfoViewModel SelectedHospital
        {
            get => _selectedHospital;
            set
            {
                if (_selectedHospital != value)
                {
                    _selectedHospital = value;
                    // The event fires before the property notification, and its handler in the
                    // page view model is async, so the experts arrive afterwards.
                    HospitalChanged?.Invoke(_selectedHospital?.HospitalId, null);
                    OnPropertyChanged(() => SelectedHospital);
                }
            }
        }

        public ExpertInfoViewModel SelectedExpert
        {
            get => _selectedExpert;
            set
            {
                if (_selectedExpert != value)
                {
                    _selectedExpert = value;
                    OnPropertyChanged(() => SelectedExpert);
                }
            }
        }

        public TerminalInfoViewModel SelectedTerminal
        {
            get => _selectedTerminal;
            set
            {
                if (_selectedTerminal != value)
                {
                    _selectedTerminal = value;
                    OnPropertyChanged(() => SelectedTerminal);
                }
            }
        }

        public DateTime AppointDate
        {
            get => _appointDate;
            set
            {
                if (_appointDate != value)
                {
                    _appointDate = value;
                    OnPropertyChanged(() => AppointDate);
                }
            }
        }

        public string InspectionItem
        {
            get => _inspectionItem;
            set
            {
                if (_inspectionItem != value)
                {
                    _inspectionItem = value;
                    OnPropertyChanged(() => InspectionItem);
                }
            }
        }

        public string ScanDoctor
        {
            get => _scanDoctor;
            set
            {
                if (_scanDoctor != value)
                {
                    _scanDoctor = value;
                    OnPropertyChanged(() => ScanDoctor);
                }
            }
        }

        /// <summary>
        /// Shown on the form only; the submit mapping does not copy it into the ConsultationRecord.
        /// </summary>
        public string PrimaryHosptialName
        {
            get => _primaryHosptialName;
            set
            {
                if (_primaryHosptialName != value)
                {
                    _primaryHosptialName = value;
                    OnPropertyChanged(() => PrimaryHosptialName);
                }
            }
        }

        /// <summary>
        /// Written by CheckSubmit with the first failing rule's message and cleared when all checks
        /// pass.
        /// </summary>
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

        /// <summary>
        /// Leaves every field at its default; the page sets AppointDate and the primary hospital
        /// name itself.
        /// </summary>
        public AppointmentDataViewModel()
        {

        }

        /// <summary>
        /// Copies fields through the setters; the hospital, expert and terminal are left for the
        /// page to match after their lists load. Gender comes from the enum name, so Male and
        /// Female line up with the page's gender strings.
        /// </summary>
        public AppointmentDataViewModel(ConsultationRecord data)
        {
            Id = data.Id;
            Name = data.PatientName;
            Age = data.PatientAge;
            Gender = data.PatientGenderType.ToString();
            History = data.PatientPastHistory;
            PatientId = data.PatientID;
            ContactInfo = data.PatientContactInfo;
            PrimaryDiagnosis = data.PatientDiagnosis;
            AppointDate = data.AppointmentTime;
            InspectionItem = data.CheckPoint;
            ScanDoctor = data.ScanDoctor;
            DeviceModel = data.DeviceModel;
            PrimaryHosptialName = data.PrimaryHosptial.DisplayName;
            // Year 1 is the default DateTime and is treated as no birthday, which keeps the stored
            // Age. Otherwise, setting the birthday overwrites that Age with a freshly computed
            // one.
            if (data.PatientBirthday.Year != 1)
            {
                PatientBirthDay = data.PatientBirthday;
            }
        }

        /// <summary>
        /// Checks run in order: name, gender, age, scan doctor, history, primary diagnosis,
        /// hospital, inspection item, terminal, and an expert with a non-null Id. Null and empty
        /// strings both fail. Only the first failure is reported, and each one returns false after
        /// setting HintText.
        /// </summary>
        public bool CheckSubmit()
        {
            if (string.IsNullOrEmpty(Name))
            {
                HintText = "NameEmptyHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(Gender))
            {
                HintText = "GenderEmptyHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(Age))
            {
                HintText = "AgeEmptyHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(ScanDoctor))
            {
                HintText = "ScanPhysicianFormatWrongHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(History))
            {
                HintText = "HistoryEmptyHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(PrimaryDiagnosis))
            {
                HintText = "PrimaryDiagnosisEmptyHint".Translate();
                return false;
            }
            if (SelectedHospital == null)
            {
                HintText = "AppointHospitalEmptyHint".Translate();
                return false;
            }
            if (string.IsNullOrEmpty(InspectionItem))
            {
                HintText = "InspectionItemEmptyHint".Translate();
                return false;
            }
            if (SelectedTerminal == null)
            {
                HintText = "DeviceModelEmptyHint".Translate();
                return false;
            }
            if (SelectedExpert == null || SelectedExpert.ExpertId == null)
            {
                HintText = "ExpertNullHint".Translate();
                return false;
            }

            HintText = string.Empty;
            return true;
        }

        /// <summary>
        /// Computes completed years. The year difference drops by one when this year's birthday has
        /// not yet been reached. For example, someone born on 15 June is 23 on 14 June of the year
        /// 24 years later and 24 the next day. A future birthday would give a negative count, so
        /// Age is clamped to "0".
        /// </summary>
        private void CalcAge()
        {
            if (PatientBirthDay == null)
            {
                Age = "0";
                return;
            }

            var now = DateTime.Now;
            var birthDay = PatientBirthDay.Value;
            var year = now.Year - birthDay.Year;
            if (now.Month < birthDay.Month || (now.Month == birthDay.Month && now.Day < birthDay.Day))
            {
                year--;
            }

            Age = year < 0 ? "0" : year.ToString();
        }
    }
}
