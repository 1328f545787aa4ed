/*
 * Backs the modal page that creates a remote-consultation appointment, or edits one when an
 * existing ConsultationRecord is passed in. The constructor fetches its managers from AppManager
 * and fills the gender and inspection-item lists. It then builds Record, either blank or copied
 * from the passed record, and subscribes to Record.HospitalChanged. Only after that does it start
 * loading hospitals and terminals. Choosing a hospital raises HospitalChanged, which reloads the
 * experts for that hospital. On submit, the view model validates the form and maps Record into a
 * new ConsultationRecord for either an update or a create call. The two audio commands open a
 * dialog and write the recognized text back into Record on the main dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Plugins.AudioInput;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;
using ConsultationRecord = Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation.ConsultationRecord;
using OrganizationInfo = Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.OrganizationInfo;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
    public class AddAppointmentPageViewModel : ModalPageViewModel, IAddAppointmentPageViewModel
    {
        private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
        private readonly IUIManager _uiManager;
        /// <summary>
        /// Invoked with this view model only after a successful create; the update path never calls
        /// it.
        /// </summary>
        private readonly Action<object> _callback;
        private readonly IAccountManager _accountManager;
        private readonly Common.Interfaces.IPlatformManager _platformManager;
        /// <summary>
        /// Non-null only when editing an existing record. It decides update versus create on
        /// submit, and drives the preselection of hospital, terminal and expert once their lists
        /// load.
        /// </summary>
        private ConsultationRecord _consultationRecord;

        public ObservableCollection<HospitalInfoViewModel> Hospitals { get; set; }
        public ObservableCollection<ExpertInfoViewModel> Experts { get; set; }
        public AppointmentDataViewModel Record { get; set; }

        public ObservableCollection<string> InspectionItemSource { get; set; }
        public ObservableCollection<string> GenderSource { get; set; }

        public ButtonCommand HistoryAudioInputCommand { get; }
        public ButtonCommand PrimaryDiagnosisAudioInputCommand { get; }

        private List<TerminalInfoViewModel> _terminals;
        /// <summary>
        /// Replaced as a whole list rather than edited in place; change notification fires only
        /// when the reference differs.
        /// </summary>
        public List<TerminalInfoViewModel> Terminals
        {
            get => _terminals;
            set
            {
                if (_terminals != value)
                {
                    _terminals = value;
                    OnPropertyChanged(() => Terminals);
                }
            }
        }

        /// <summary>
        /// Fixed at today's date at midnight when the page is constructed.
        /// </summary>
        public DateTime SelectStartDate { get; set; }

        public AddAppointmentPageViewModel(ConsultationRecord data = null, Action<object> onRefresh = null)
        {
            _remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
            _uiManager = AppManager.Instance.GetManager<IUIManager>();
            _callback = onRefresh;
            _accountManager = AppManager.Instance.GetManager<IAccountManager>();
            _platformManager = AppManager.Instance.GetManager<Common.Interfaces.IPlatformManager>();

            HistoryAudioInputCommand = new ButtonCommand(OnHistoryAudioInputCommad);
            PrimaryDiagnosisAudioInputCommand = new ButtonCommand(OnPrimaryAudioInputCommand);

            Hospitals = new ObservableCollection<HospitalInfoViewModel>();
            Experts = new ObservableCollection<ExpertInfoViewModel>();

            InspectionItemSource = new ObservableCollection<string>();
            GenderSource = new ObservableCollection<string>();

            SelectStartDate = DateTime.Now.Date;
            // These exact strings matter: submit maps "Male" to GenderType.Male and any other
            // value to Female.
            InitGender();
            // A new appointment defaults to tomorrow at midnight, so a page opened on the 10th
            // starts at the 11th. The primary hospital name comes from the current account.
            if (data == null)
            {
                Record = new AppointmentDataViewModel
                {
                    AppointDate = DateTime.Now.Date.AddDays(1),
                    PrimaryHosptialName = _accountManager.CurrentAccountDetail.Hospital
                };
            }
            else
            {
                // Stored before Record is built because InitTerminals, InitHospital and
                // OnHospitalChanged all read it to preselect the original choices.
                _consultationRecord = data;
                Record = new AppointmentDataViewModel(data);
            }

            // Subscribed before InitHospital runs, so that when InitHospital sets SelectedHospital
            // during preselection, the expert list loads too.
            Record.HospitalChanged += OnHospitalChanged;
            InitInspectionItems();
            // InitHospital is async void, so the constructor returns before the hospitals arrive;
            // its failures are only logged.
            InitHospital();
            // Virtual devices are filtered out before the terminal list is built.
            InitTerminals(_accountManager.Terminals.Where(t => !t.IsVirtualDevice)?.ToList());
        }

        /// <summary>
        /// Recognized text replaces PrimaryDiagnosis through the main dispatcher before it reaches
        /// the bound property. A null diagnosis is passed to the dialog as an empty string.
        /// </summary>
        private async void OnPrimaryAudioInputCommand(object obj)
        {
            var dialog = new AudioInputDialogViewModel("PrimaryDiagnosis", Record.PrimaryDiagnosis ?? string.Empty,
                Common.Interfaces.AudioToTextMode.Raw, s =>
                {
                    _platformManager.MainDispatcher.Invoke(() =>
                    {
                        Record.PrimaryDiagnosis = s;
                    });
                });
            await _uiManager.ShowPageAsync<IAudioInputDialogViewModel>(dialog, false, false, typeof(IAddAppointmentPageViewModel));
        }

        /// <summary>
        /// Same flow as the primary-diagnosis input, but the text goes to History and the page is
        /// shown with default options.
        /// </summary>
        private async void OnHistoryAudioInputCommad(object obj)
        {
            var dialog = new AudioInputDialogViewModel("PastHistory", Record.History??string.Empty, Common.Interfaces.AudioToTextMode.Raw, s =>
            {
                _platformManager.MainDispatcher.Invoke(() =>
                {
                    Record.History = s;
                });
            });
            await _uiManager.ShowPageAsync<IAudioInputDialogViewModel>(dialog);
        }

        private void InitGender()
        {
            GenderSource.Add("Male");
            GenderSource.Add("Female");
        }

        private void InitInspectionItems()
        {
            // One entry per InspectionItemType name, in declaration order, each passed through
            // Translate; submit translates the selected string again into CheckPoint.
            foreach (var name in Enum.GetNames(typeof(InspectionItemType)))
            {
                InspectionItemSource.Add(name.Translate());
            }
        }

        /// <summary>
        /// Builds the terminal list newest first by CreateTime. When editing, it preselects the
        /// terminal whose Id matches the record's terminal; with no match, SelectedTerminal stays
        /// unset and CheckSubmit will reject the form.
        /// </summary>
        private void InitTerminals(List<TerminalInfo> terminalInfos)
        {
            var terminalInfoVMs = new List<TerminalInfoViewModel>();
            foreach (var info in terminalInfos.OrderByDescending(x => x.CreateTime))
            {
                var terminalInfoViewModel = new TerminalInfoViewModel(info.Id, info.Description, info.Model);
                terminalInfoVMs.Add(terminalInfoViewModel);
            }
            Terminals = terminalInfoVMs;

            if (_consultationRecord != null)
            {
                var t = Terminals.FirstOrDefault(a => a.Id == _consultationRecord.TerminalInfo?.Id);
                if (t != null)
                {
                    Record.SelectedTerminal = t;
                }
            }
        }

        /// <summary>
        /// Loads the hospitals from the server and appends them one at a time. When editing, it
        /// selects the one whose name equals the record's central hospital; that assignment raises
        /// HospitalChanged and loads the experts. An exception is logged and leaves whatever was
        /// added so far.
        /// </summary>
        private async void InitHospital()
        {
            try
            {
                var hosptialInfoList = await _remoteDiagnosisManager.GetHospitalsAsync();
                foreach (var info in hosptialInfoList)
                {
                    Hospitals.Add(new HospitalInfoViewModel(info.Id, info.OrganizationName));
                }

                if (_consultationRecord != null)
                {
                    // Matched by organization name, not by Id.
                    var hospital = Hospitals.FirstOrDefault((a) => a.HopspitalName == _consultationRecord.CentralHospital.OrganizationName);
                    if (hospital != null)
                    {
                        Record.SelectedHospital = hospital;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"GetHospitals failed, ex:{e}");
            }
        }

        /// <summary>
        /// The sender is the HospitalId passed by the SelectedHospital setter, so a cleared
        /// selection (null sender) leaves the expert list untouched. Experts are cleared only after
        /// the fetch returns, so a failed fetch keeps the previous list.
        /// </summary>
        private async void OnHospitalChanged(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    var s = sender.ToString();
                    var userInfo = await _remoteDiagnosisManager.GetExpertsAsync(s);
                    Experts.Clear();
                    foreach (var info in userInfo)
                    {
                        Experts.Add(new ExpertInfoViewModel(info.Id, info.UserName));
                    }

                    OnPropertyChanged(() => Experts);
                    // When editing, the original expert is preferred by Id; otherwise, or if that
                    // expert is gone, the first expert is chosen. An empty list yields null, which
                    // CheckSubmit rejects.
                    if (_consultationRecord != null)
                    {
                        var expertInfoVieModel = Experts.FirstOrDefault((a) => a.ExpertId == _consultationRecord.ExpertInfo.Id);
                        if (expertInfoVieModel != null)
                        {
                            Record.SelectedExpert = expertInfoVieModel;
                        }
                        else
                        {
                            Record.SelectedExpert = Experts.FirstOrDefault();
                        }
                    }
                    else
                    {
                        Record.SelectedExpert = Experts.FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"GetExperts failed, ex:{ex}");
            }
        }

        /// <summary>
        /// Checks run in order: Record present, date not in the past, CheckSubmit (which sets
        /// Record.HintText), and a non-empty Id when editing. Any failure returns before the base
        /// call. Update and create are async void, so the base call runs without waiting for the
        /// server result.
        /// </summary>
        protected override void OnExecuteSubmitCommand(object o)
        {
            if (Record == null)
                return;

            // Only dates are compared, so an appointment for today passes and one for yesterday
            // shows the hint.
            if (Record.AppointDate.Date < DateTime.Today)
            {
                _uiManager.ShowHintMessage("AppointmentTimeEarly");
                return;
            }

            if (!Record.CheckSubmit())
                return;

            if (_consultationRecord != null)
            {
                if (string.IsNullOrEmpty(Record.Id))
                    return;

                UpdateAppointment();
            }
            else
            {
                CreateAppointment();
            }
            base.OnExecuteSubmitCommand(o);
        }

        /// <summary>
        /// Stops any audio recording started from the input dialogs when the page closes.
        /// </summary>
        protected override void OnClosedRequest()
        {
            _platformManager.InteligentAudioManager.StopRecord();
            base.OnClosedRequest();
        }

        /// <summary>
        /// Disposal goes through OnClosedRequest so recording is stopped on that path as well.
        /// </summary>
        protected override void DoDispose()
        {
            OnClosedRequest();
            base.DoDispose();
        }

        /// <summary>
        /// Maps Record into a fresh ConsultationRecord and sends it under Record.Id. CreateTime is
        /// reset to now, and CheckPoint receives the translated inspection item. On a true result
        /// it shows a success hint; a false result shows nothing, and exceptions are only logged.
        /// </summary>
        private async void UpdateAppointment()
        {
            var record = new ConsultationRecord()
            {
                PatientName = Record.Name,
                PatientGenderType = Record.Gender.Equals("Male") ? GenderType.Male : GenderType.Female,
                PatientAge = Record.Age,
                PatientID = Record.PatientId,
                PatientContactInfo = Record.ContactInfo,
                PatientPastHistory = Record.History,
                PatientDiagnosis = Record.PrimaryDiagnosis,
                CentralHospital = new OrganizationInfo()
                {
                    Id = Record.SelectedHospital.HospitalId,
                    OrganizationName = Record.SelectedHospital.HopspitalName
                },
                AppointmentTime = Record.AppointDate,
                CreateTime = DateTime.Now,
                TerminalInfo = new TerminalInfo()
                {
                    Id = Record.SelectedTerminal.Id,
                    Model = Record.SelectedTerminal.TerminalModel,
                    Name = Record.SelectedTerminal.TerminalName
                },
                ScanDoctor = Record.ScanDoctor,
                DeviceModel = Record.DeviceModel,
                CheckPoint = Record.InspectionItem.Translate()
            };
            // Only the date part is sent; when no birthday was chosen, the field is left as the
            // record's default.
            if (Record.PatientBirthDay != null)
            {
                record.PatientBirthday = Record.PatientBirthDay.Value.Date;
            }
            // Expert info is attached only when one is selected, though CheckSubmit has already
            // required it.
            if (Record.SelectedExpert != null)
            {
                Logger.WriteLineInfo("Creating appointment with expert:-" + Record.SelectedExpert.ExpertId + "," + Record.SelectedExpert.ExpertName + "  updating");
                record.ExpertInfo = new DoctorInfo()
                {
                    Id = Record.SelectedExpert.ExpertId,
                    Name = Record.SelectedExpert.ExpertName
                };
            }
            try
            {
                if (await _remoteDiagnosisManager.UpdateAppointmentAsync(Record.Id, record))
                {
                    _uiManager.ShowHintMessage("Success");
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"UpdateAppointment failed, ex:{e}");
            }
        }

        /// <summary>
        /// Same mapping as UpdateAppointment, but the record is created rather than updated, and
        /// _callback is invoked after success so the opener can refresh.
        /// </summary>
        private async void CreateAppointment()
        {
            var record = new ConsultationRecord()
            {
                PatientName = Record.Name,
                PatientGenderType = Record.Gender.Equals("Male") ? GenderType.Male : GenderType.Female,
                PatientAge = Record.Age,
                PatientID = Record.PatientId,
                PatientContactInfo = Record.ContactInfo,
                PatientPastHistory = Record.History,
                PatientDiagnosis = Record.PrimaryDiagnosis,
                CentralHospital = new OrganizationInfo()
                {
                    Id = Record.SelectedHospital.HospitalId,
                    OrganizationName = Record.SelectedHospital.HopspitalName
                },
                AppointmentTime = Record.AppointDate,
                CreateTime = DateTime.Now,
                TerminalInfo = new TerminalInfo()
                {
                    Id = Record.SelectedTerminal.Id,
                    Model = Record.SelectedTerminal.TerminalModel,
                    Name = Record.SelectedTerminal.TerminalName
                },
                ScanDoctor = Record.ScanDoctor,
                DeviceModel = Record.DeviceModel,
                CheckPoint = Record.InspectionItem.Translate()
            };
            if (Record.PatientBirthDay != null)
            {
                record.PatientBirthday = Record.PatientBirthDay.Value.Date;
            }
            if (Record.SelectedExpert != null)
            {
                Logger.WriteLineInfo("Creating appointment with expert:-" + Record.SelectedExpert.ExpertId + "," + Record.SelectedExpert.ExpertName);
                record.ExpertInfo = new DoctorInfo()
                {
                    Id = Record.SelectedExpert.ExpertId,
                    Name = Record.SelectedExpert.ExpertName
                };
            }
            try
            {
                if (await _remoteDiagnosisManager.CreateAppointmentAsync(record))
                {
                    _uiManager.ShowHintMessage("CreateSuccess");
                    _callback?.Invoke(this);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLineError($"CreateAppointment failed, ex:{e}");
            }
        }
    }
}
