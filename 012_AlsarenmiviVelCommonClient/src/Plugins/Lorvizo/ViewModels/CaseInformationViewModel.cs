/*
 * Modal page showing an exam record's patient details. The constructor maps record fields into
 * PatientInfoStruct, and the update command closes this page and opens the create-new-exam page
 * with that same PatientInfoStruct so the case can be edited.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;


namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class CaseInformationViewModel : ModalPageViewModel, ICaseInformationViewModel
    {
        public ButtonCommand UpdatePatientCommand { get; }
        public PatientInfoStruct PatientInfoStruct { get; }

        /// <summary>
        /// Not set by the constructor, so it stays false unless a caller assigns it.
        /// </summary>
        public bool IsLocalRecord { get; set; }
        /// <summary>
        /// Record fields are renamed on the way in: Male becomes PatientGender, Mobile becomes
        /// PatientPhone, PrelDiagnosis becomes MedicalHistory and ExamDoctor becomes ExamPhysician.
        /// </summary>
        public CaseInformationViewModel(ExamRecord examRecord)
        {
            Description = TranslateHelper.Translate("CaseInfo");
            var createExamManager = AppManager.Instance.GetManager<ICreateNewExamManager>();
            PatientInfoStruct = new PatientInfoStruct()
            {
                Id = examRecord.Id,
                PatientId = examRecord.PatientId,
                PatientName = examRecord.PatientName,
                PatientAge = examRecord.Age,
                PatientGender = examRecord.Male,
                PatientPhone = examRecord.Mobile,
                ExamPhysician = examRecord.ExamDoctor,
                MedicalHistory = examRecord.PrelDiagnosis,
                PatientBirthday = examRecord.Birthday,
                IsAutomaticForwarding = examRecord.IsAutomaticForwarding,
            };
            UpdatePatientCommand = new ButtonCommand(OnUpdatePatient);
        }

        /// <summary>
        /// Closes this modal before showing the edit page titled with the translated "EditCase", so
        /// the two pages are not open together.
        /// </summary>
        private void OnUpdatePatient(object obj)
        {
            this.CloseCommand.Execute(null);
            var viewModel = new CreateNewExamPageViewModel { PatientInfoStruct=this.PatientInfoStruct, Description= TranslateHelper.Translate("EditCase") };
            AppManager.Instance.GetManager<IUIManager>().ShowPage<ICreateNewExamPageViewModel>(viewModel);
        }

    }
}
