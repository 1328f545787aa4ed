/*
 * Sends a patient's exam details to the server as an add-exam request. Once the server answers OK,
 * it copies the same details into the exam selected in the exam record manager, but only when that
 * exam's Id matches. The request is sent synchronously, so the caller waits for the answer up to
 * the Timeout constant. A failed save only logs a warning and leaves the selected exam untouched.
 */
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// Adds a patient's exam on the server, or saves the changes to one.
    /// </summary>
    public class CreateNewExamManager : ICreateNewExamManager
    {
        private const int Timeout = 10000;
        private readonly IvCloudClientManager _cloud;

        /// <summary>
        /// Creates the manager on the client's server connection.
        /// </summary>
        public CreateNewExamManager(IvCloudClientManager cloud)
        {
            _cloud = cloud;
        }

        /// <inheritdoc />
        public void AddPatientInfoData(PatientInfoStruct patientInfo)
        {
            var request = new AddExamRecordRequest
            {
                Id = patientInfo.Id, PatientId = patientInfo.PatientId, PatientName = patientInfo.PatientName, Age = patientInfo.PatientAge,
                Gender = patientInfo.PatientGender, Mobile = patientInfo.PatientPhone, ExamDoctor = patientInfo.ExamPhysician,
                MedicalHistory = patientInfo.MedicalHistory, Birthday = patientInfo.PatientBirthday,
                IsAutomaticForwarding = patientInfo.IsAutomaticForwarding, CreateTime = patientInfo.CreateTime, AccountData = _cloud.AccountMessage(),
            };
            // When disconnected, the check short-circuits and no send is attempted. Any answer
            // that Convert does not map to CCR.OK counts as not saved.
            if (!_cloud.IsConnected || ResultMessage.Convert(_cloud.Leaf.Send(request, Timeout)) != CCR.OK)
            {
                Logger.WriteLineWarn($"AddPatientInfoData: exam {patientInfo.Id} was not saved");
                return;
            }
            // The exam shown takes the saved details (the case information page edits it).
            var shown = AppManager.Instance.GetManager<IExamRecordManager>()?.SelectedExamRecord;
            // Only a selected exam with the same Id is updated; a different selected exam, or none
            // at all, is left as is.
            if (shown != null && shown.Id == patientInfo.Id)
            {
                shown.PatientId = patientInfo.PatientId;
                shown.PatientName = patientInfo.PatientName;
                shown.Age = patientInfo.PatientAge;
                // Field names differ between the two types: gender goes into Male, and medical
                // history goes into PrelDiagnosis. CreateTime is sent in the request but is not
                // copied here.
                shown.Male = patientInfo.PatientGender;
                shown.Mobile = patientInfo.PatientPhone;
                shown.ExamDoctor = patientInfo.ExamPhysician;
                shown.PrelDiagnosis = patientInfo.MedicalHistory;
                shown.Birthday = patientInfo.PatientBirthday;
                shown.IsAutomaticForwarding = patientInfo.IsAutomaticForwarding;
            }
        }
    }
}
