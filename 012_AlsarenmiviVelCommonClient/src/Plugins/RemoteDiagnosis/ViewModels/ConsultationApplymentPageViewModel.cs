/*
 * Backs a modal page that shows a consultation request and, depending on the signed-in account's
 * role, lets it reschedule and assign an expert or withdraw the request. The constructor reads the
 * current account, builds the hidden withdraw command, then decides which commands appear, so the
 * submit button stays hidden until Editable becomes true. Experts load asynchronously after
 * construction. The list shrinks to a single entry when the signed-in account is itself one of the
 * hospital's experts. Submit validates and sends the arrangement like the plain arrange page,
 * while withdraw asks for confirmation first and closes the page after any server answer.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Alsaren.IUS.Common.Client.Enums;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.Interfaces;
using Alsaren.miviVel.Protocol.Infrastructures;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
	public class ConsultationApplymentPageViewModel : ModalPageViewModel, IConsultationApplymentPageViewModel
	{
		private readonly IRemoteDiagnosisManager _remoteDiagnosisManager;
		private readonly IUIManager _uiManager;

		/// <summary>
		/// Account details captured once at construction; InitEditMode and InitExperts both compare
		/// against them.
		/// </summary>
		private AccountDetail _accountDetail;

		public ConsultationRecord Record { get; set; }

		public DateTime SelectStartDate { get; set; }

		public DateTime ConsultationDate { get; set; }

		public ButtonCommand WithDrawCommand { get; }

		public ConsultationApplymentPageViewModel(ConsultationRecord record)
		{
			// Hidden by default; only the Editable setter turns it back on.
			SubmitCommand.IsVisible = false;
			_remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
			_uiManager = AppManager.Instance.GetManager<IUIManager>();
			Experts = new ObservableCollection<ExpertInfoViewModel>();
			Record = record;
			var accountManager = AppManager.Instance.GetManager<IAccountManager>();
			_accountDetail = accountManager.CurrentAccountDetail;
			// Must exist before InitEditMode runs, since that method may make it visible.
			WithDrawCommand = new ButtonCommand(OnWithDrawConsultation, "WithDraw") { IsVisible = false };
			InitEditMode();
			InitExperts(record.CentralHospital?.Id, record.ExpertInfo?.Id);
			ConsultationDate = record.AppointmentTime.Date;
			SelectStartDate = DateTime.Now.Date;
			// Same time setup as the arrange page: hour 0 opens as 8, hours are listed 8 to 23
			// then 0 to 7, and minutes come in steps of 5.
			SelectedHour = record.AppointmentTime.Hour == 0 ? 8 : record.AppointmentTime.Hour;
			SelectedMinute = record.AppointmentTime.Minute;
			SubmitCommand.Description = "Confirm";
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
			for (int i = 0; i < 60; i += 5)
			{
				AvailableMinutes.Add(i);
			}
		}

		/// <summary>
		/// On Yes the withdrawal is sent and the page closes whether it succeeded or not. On No
		/// nothing happens and the page stays open. An exception skips the close and is only logged
		/// with the record id.
		/// </summary>
		private async void OnWithDrawConsultation(object obj)
		{
			try
			{
				var result = _uiManager.ShowMessageBox("Warning", "WithDrawConsultationHitMessage", MessageBoxButtonEnum.YesNo);
				if (result == MessageBoxResult.Yes)
				{
					var withDrawResult = await _remoteDiagnosisManager.WithDrawConsultationAsync(Record.Id);
					if (withDrawResult)
					{
						_uiManager.ShowHintMessage("Success");
					}
					else
					{
						_uiManager.ShowHintMessage("Fail");
					}
					base.OnClosedRequest();
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLineError($"WithDrawConsultation width id {Record.Id} error: {ex}");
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

		private bool _editable;
		/// <summary>
		/// Setting true shows the submit button; setting false later does not hide it again.
		/// </summary>
		public bool Editable
		{
			get => _editable;
			set
			{
				if (_editable != value)
				{
					_editable = value;
					if (_editable)
					{
						SubmitCommand.IsVisible = true;
					}
					OnPropertyChanged(() => Editable);
				}
			}
		}

		/// <summary>
		/// Central-hospital accounts may edit a queued record when their hospital is the record's
		/// central hospital or they hold the SuperUser feature. They may withdraw a queued record
		/// when their hospital is the record's primary hospital. Primary-hospital accounts may edit
		/// a queued record, or a missed one whose appointment date is today or later; a missed
		/// appointment from yesterday stays read-only. Other roles get neither command.
		/// </summary>
		private void InitEditMode()
		{
			switch (_accountDetail.ConsultationRoleType)
			{
				case ConsultationRoleType.CentralHospital:
					if ((_accountDetail.HospitalInfo.Id == Record.CentralHospital.Id) ||
						_accountDetail.Features.FirstOrDefault(x => x.Name == "SuperUser") != null)
					{
						if (Record.State == ConsultationState.Queue)
						{
							Editable = true;
						}
					}
					if (_accountDetail.HospitalInfo.Id == Record.PrimaryHosptial.Id)
					{
						if (Record.State == ConsultationState.Queue)
						{
							WithDrawCommand.IsVisible = true;
						}
					}
					break;
				case ConsultationRoleType.PrimaryHospital:
					if (Record.State == ConsultationState.Queue ||
						(Record.State == ConsultationState.Missed) && (Record.AppointmentTime.Date >= DateTime.Today))
					{
						Editable = true;
					}
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Unlike the arrange page there is no Unspecified entry, so when no expert id matches,
		/// SelectedExpert stays null and submit shows the hint. When the signed-in account appears
		/// among the experts, the list holds one entry: the record's expert if found, otherwise the
		/// account itself.
		/// </summary>
		private async void InitExperts(string hospitalId, string expertId)
		{
			var experts = await _remoteDiagnosisManager.GetExpertsAsync(hospitalId);
			Experts.Clear();
			var experterId = experts.FirstOrDefault(a => a.Id == _accountDetail.Id);
			if (experterId == null)
			{
				foreach (var expert in experts)
				{
					Experts.Add(new ExpertInfoViewModel(expert.Id, expert.UserName));
				}
				OnPropertyChanged(() => Experts);
				if (!string.IsNullOrEmpty(expertId))
				{
					var defaultExpert = Experts.FirstOrDefault(a => a.ExpertId == expertId);
					SelectedExpert = defaultExpert ?? null;
				}
				else
				{
					SelectedExpert = null;
				}
			}
			else
			{
				var expert1 = experts.FirstOrDefault(a => a.Id == expertId);
				if (expert1 != null)
				{
					var selectedExpert = new ExpertInfoViewModel(expert1.Id, expert1.UserName);
					Experts.Add(selectedExpert);
					SelectedExpert = selectedExpert;
				}
				else
				{
					var selectedExpert = new ExpertInfoViewModel(experterId.Id, experterId.UserName);
					Experts.Add(selectedExpert);
					SelectedExpert = selectedExpert;
				}
			}
		}

		protected override void OnExecuteSubmitCommand(object o)
		{
			if (Record == null)
			{
				return;
			}

			if ((SelectedExpert == null) || string.IsNullOrEmpty(SelectedExpert.ExpertId))
			{
				_uiManager.ShowHintMessage("ExpertNotspecified");
				return;
			}

			// Date part of ConsultationDate plus the picked hour and minute, seconds zero; an
			// early hour such as 3 stays on the chosen date rather than moving to the next day.
			var arrangeDt = new DateTime(ConsultationDate.Year, ConsultationDate.Month, ConsultationDate.Day, SelectedHour, SelectedMinute, 0);
			if (arrangeDt < DateTime.Now)
			{
				_uiManager.ShowHintMessage("AppointmentTimeEarly");
				return;
			}
			ArrangeConsultation(arrangeDt);
			// Starts without waiting for ArrangeConsultation, so the result hint arrives later.
			base.OnExecuteSubmitCommand(o);
		}

		private async void ArrangeConsultation(DateTime arrangeDt)
		{
			if (await _remoteDiagnosisManager.ArrangeConsultationAsync(Record.Id, arrangeDt, SelectedExpert?.ExpertId, SelectedExpert?.ExpertName))
			{
				_uiManager.ShowHintMessage("Success");
			}
			else {
				_uiManager.ShowHintMessage("ArrangeFailHint");
			}
		}
	}
}
