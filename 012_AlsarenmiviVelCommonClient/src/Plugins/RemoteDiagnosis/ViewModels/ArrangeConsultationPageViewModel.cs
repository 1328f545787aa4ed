/*
 * Backs a modal page where a consultation record is given an expert and an appointment time. The
 * constructor copies the record's date and time into the date, hour and minute properties. It then
 * starts loading the experts of the record's central hospital without waiting, so Experts and
 * SelectedExpert fill in after the page is built. Submitting checks the record, the chosen expert,
 * and that the combined time is not in the past. It then sends the request and lets the base modal
 * submit run at once; the success or failure hint appears when the server call returns.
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
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
	public class ArrangeConsultationPageViewModel : ModalPageViewModel, IArrangeConsultationPageViewModel
    {
		private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
		private readonly IUIManager _uiManager;

		public ConsultationRecord Record { get; set; }
		public DateTime SelectStartDate { get; set; }
		public DateTime ConsultationDate { get; set; }

		public ArrangeConsultationPageViewModel(ConsultationRecord record)
		{
			_remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
			_uiManager = AppManager.Instance.GetManager<IUIManager>();
			Experts = new ObservableCollection<ExpertInfoViewModel>();

			Record = record;
			InitExperts(record.CentralHospital?.Id, record.ExpertInfo?.Id);
			ConsultationDate = record.AppointmentTime.Date;
			SelectStartDate = DateTime.Now.Date;
			// Hour 0 is shown as 8, the first entry of AvailableHours, so an appointment at 00:30
			// opens as 08:30.
			SelectedHour = record.AppointmentTime.Hour == 0 ? 8 : record.AppointmentTime.Hour;
			SelectedMinute = record.AppointmentTime.Minute;
            // Hours run 8 to 23, then 0 to 7, 16 entries in all, so the picker starts at 8 while
            // still offering every hour; the chosen value is still a plain hour of
            // ConsultationDate.
            AvailableHours = new List<int>();
            for (int i = 8; i < 24; i++)
            {
                AvailableHours.Add(i);
            }

            for (int i = 0; i < 8; i++)
            {
                AvailableHours.Add(i);
            }
            AvailableMinutes = new List<int>();
            // Minutes step by 5 from 0 to 55, twelve entries.
            for (int i = 0; i < 60; i += 5)
            {
                AvailableMinutes.Add(i);
            }
		}

		private int _selectedHour;
        public int SelectedHour
        {
            get => _selectedHour;
            set
            {
                if (value != _selectedHour)
                {
                    _selectedHour = value;
                    OnPropertyChanged(() => SelectedHour);
                }
            }
        }

		private int _selectedMinute;
		public int SelectedMinute
		{
			get => _selectedMinute;
			set
			{
				if (_selectedMinute != value)
				{
					_selectedMinute = value;
					OnPropertyChanged(() => SelectedMinute);
				}
			}
		}

		public List<int> AvailableHours { get; }

		public List<int> AvailableMinutes { get; }

		public ObservableCollection<ExpertInfoViewModel> Experts { get; set; }
		private ExpertInfoViewModel _selectedExpert;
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

		/// <summary>
		/// async void, so the constructor does not wait and exceptions from GetExpertsAsync are not
		/// caught here. The list always begins with an Unspecified entry whose id is empty, and
		/// selecting it blocks submission. A preset expert id that is not in the list also falls
		/// back to that entry.
		/// </summary>
		private async void InitExperts(string hospitalId, string expertId)
		{
			var experts = await _remoteDiagnosisManager.GetExpertsAsync(hospitalId);
			Experts.Clear();
			var none = new ExpertInfoViewModel(string.Empty, TranslateHelper.Translate("Unspecified"));
			Experts.Add(none);
			foreach (var expert in experts)
			{
				Experts.Add(new ExpertInfoViewModel(expert.Id, expert.UserName));
			}
			OnPropertyChanged(() => Experts);
			if (!string.IsNullOrEmpty(expertId))
			{
				var defaultExpert = Experts.FirstOrDefault(a => a.ExpertId == expertId);
				SelectedExpert = defaultExpert ?? none;
			}
			else {
				SelectedExpert = none;
			}
		}

		protected override void OnExecuteSubmitCommand(object o)
		{
            if (Record == null)
            {
                return;
            }

            if((SelectedExpert == null) || string.IsNullOrEmpty(SelectedExpert.ExpertId))
            {
                _uiManager.ShowHintMessage("ExpertNotspecified");
                return;
            }

            // Only the date part of ConsultationDate is used, and seconds are zero. Hours 0 to 7
            // stay on the chosen date, so picking today and hour 2 gives 02:00 today, which is
            // rejected once that time has passed.
            var arrangeDt = new DateTime(ConsultationDate.Year, ConsultationDate.Month, ConsultationDate.Day, SelectedHour, SelectedMinute, 0);
            if(arrangeDt < DateTime.Now)
            {
                _uiManager.ShowHintMessage("AppointmentTimeEarly");
                return;
            }
            ArrangeConsultation(arrangeDt);
			// Runs right after the arrange call starts, without waiting for its result.
			base.OnExecuteSubmitCommand(o);
        }

		private async void ArrangeConsultation(DateTime arrangeDt)
		{
			// ExpertId is non-empty here because the submit check ran first.
			if(await _remoteDiagnosisManager.ArrangeConsultationAsync(Record.Id, arrangeDt, SelectedExpert?.ExpertId, SelectedExpert?.ExpertName))
            {
                _uiManager.ShowHintMessage("Success");
            }
			else {
				_uiManager.ShowHintMessage("ArrangeFailHint");
			}
		}
	}
}
