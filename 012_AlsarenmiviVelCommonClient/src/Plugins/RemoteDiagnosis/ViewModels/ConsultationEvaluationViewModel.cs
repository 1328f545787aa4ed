/*
 * Backs an evaluation form for a consultation, with three grades chosen by index plus free-text
 * feedback. One constructor prepares a new evaluation for a record and wires the submit button.
 * The other fills the form from an existing evaluation list and marks it as already evaluated.
 * Selecting an index sets the grade enum, its translated label and the unsatisfied flag together.
 * Submitting sends the grade and feedback, then refreshes stored evaluations and updates the
 * record's evaluated state.
 */
using System;
using System.Collections.Generic;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis;

namespace Alsaren.miviVel.Common.Client.Plugins.RemoteDiagnosis.ViewModels
{
	public class ConsultationEvaluationViewModel : ViewModel, IConsultationEvaluationViewModel
	{
		private IRemoteDiagnosisManager _remoteDiagnosisManager;

		public List<string> EvaluationType { get; }
		public bool IsEvaluationTypeUnsatisfied { get; set; }

		int _evaluationTypeSelectedIndex;
		public int EvaluationTypeSelectedIndex
		{
			get => _evaluationTypeSelectedIndex;
			// The mapping runs even when the value is unchanged, so assigning 0 in the
			// constructor, which equals the field's default, still sets the grade and label. Index
			// 0 maps to Satisfied, 1 to General, and any other value, such as 2 or -1, to
			// Unsatisfied. EvaluationType must be filled before this setter runs, since it indexes
			// that list.
			set
			{
				if (value != _evaluationTypeSelectedIndex)
				{
					_evaluationTypeSelectedIndex = value;
				}

				if (EvaluationTypeSelectedIndex == 0)
				{
					SelectedEvaluationType = EvaluateGrade.Satisfied;
					EvaluationTypeUI = EvaluationType[0];
					IsEvaluationTypeUnsatisfied = false;
					OnPropertyChanged(() => IsEvaluationTypeUnsatisfied);
				}
				else if (EvaluationTypeSelectedIndex == 1)
				{
					SelectedEvaluationType = EvaluateGrade.General;
					EvaluationTypeUI = EvaluationType[1];
					IsEvaluationTypeUnsatisfied = false;
					OnPropertyChanged(() => IsEvaluationTypeUnsatisfied);
				}
				else
				{
					SelectedEvaluationType = EvaluateGrade.Unsatisfied;
					EvaluationTypeUI = EvaluationType[2];
					IsEvaluationTypeUnsatisfied = true;
					OnPropertyChanged(() => IsEvaluationTypeUnsatisfied);
				}
			}
		}

		public EvaluateGrade SelectedEvaluationType { get; set; }

		public string EvaluationTypeUI { get; set; }

		public ButtonCommand SubmitBtn { get; }

		public string GeneralSituation { get; set; }

		private ConsultationRecord ConsultationRecord;

		public ConsultationEvaluationViewModel(ConsultationRecord consultationRecord)
		{
			_remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
			ConsultationRecord = consultationRecord;
			this.SubmitBtn = new ButtonCommand(OnSubmit, "Commit", null);
			// Order matters: the index setter on the next line reads this list.
			this.EvaluationType = new List<string>() { TranslateHelper.Translate("Satisfied"), TranslateHelper.Translate("General2"), TranslateHelper.Translate("Poor")};
            EvaluationTypeSelectedIndex = 0;
			IfHasEvaluationsAlready = false;
			IsEvaluationTypeUnsatisfied = false;
		}

        /// <summary>
        /// Reads only the first evaluation, so an empty list throws. The record and SubmitBtn are
        /// left unset here.
        /// </summary>
        public ConsultationEvaluationViewModel(List<ConsultationEvaluateClientMessage> consultationEvaluations)
        {
			_remoteDiagnosisManager = AppManager.Instance.GetManager<IRemoteDiagnosisManager>();
			this.EvaluationType = new List<string>() { TranslateHelper.Translate("Satisfied"), TranslateHelper.Translate("General2"), TranslateHelper.Translate("Poor") };
			if (consultationEvaluations[0].EvaluateGrade == EvaluateGrade.Satisfied)
			{
				EvaluationTypeSelectedIndex = 0;
			}
			else if (consultationEvaluations[0].EvaluateGrade == EvaluateGrade.General)
			{
				EvaluationTypeSelectedIndex = 1;
			}
			else
			{
				EvaluationTypeSelectedIndex = 2;
			}
			GeneralSituation = consultationEvaluations[0].Feedback;
			IfHasEvaluationsAlready = true;
		}

		/// <summary>
		/// Each later step runs only if the previous one returned true: add the evaluation, then
		/// reload evaluations, then mark the record as evaluated. Exceptions are logged; a false
		/// result shows nothing to the user.
		/// </summary>
		private async void OnSubmit(object obj)
		{
			try
			{
				if (await _remoteDiagnosisManager.AddConsultationEvaluate(ConsultationRecord.Id, SelectedEvaluationType, GeneralSituation))
				{
					IfHasEvaluationsAlready = true;
					if (await _remoteDiagnosisManager.GetEvaluations())
					{
						_remoteDiagnosisManager.ChangeEvaluationType(true, ConsultationRecord.Id);
					}
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLineError($"Submit evaluation failed:{ex}");
			}
		}

		public bool IfHasEvaluationsAlready { get; set; }

		/// <summary>
		/// Always allows leaving.
		/// </summary>
		public bool CanLeave()
		{
			return true;
		}

		public bool IsBusy { get; set; }

		public string Description { get; set; }

		public bool IsVisible { get; set; }

		public bool IsEnabled { get; set; }

		public event EventHandler ClosedRequest;

		public void Dispose()
		{

		}
	}
}
