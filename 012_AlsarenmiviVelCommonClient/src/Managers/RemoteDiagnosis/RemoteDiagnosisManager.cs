/*
 * Keeps a list of the account's consultations, read from the server a page at a time with the
 * current filter and grade, behind a lock. Refreshing replaces the whole list, and loading more
 * appends only records whose ids are not yet listed. Each change is sent through SendAsync, which
 * adds the account data to the request. Only after the server answers OK is the listed record
 * changed, through Update, which raises ConsultationRecordUpdated. ToMessage and ToRecord map
 * client records to protocol messages and back, and fetched evaluations are kept by consultation
 * id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.IUS.Common.Client;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client;
using Alsaren.miviVel.Protocol.Messages.Client.RemoteDiagnosis;

namespace Alsaren.miviVel.Common.Client.Managers.RemoteDiagnosis
{
    /// <summary>
    /// The account's remote consultations over the Leaf client: the filtered list a page at a time,
    /// appointments, arrangement, withdrawal and end, hospitals and experts, evaluations.
    /// </summary>
    internal class RemoteDiagnosisManager : ClientManager, IRemoteDiagnosisManager
    {
        /// <summary>
        /// Each fetch asks for this many records; for example, LoadMoreAppointmentsAsync(40) sends
        /// Skip 40 and Take 20.
        /// </summary>
        private const int PageSize = 20;
        private readonly IvCloudClientManager _miviVelClientManager;
        /// <summary>
        /// Guards the swap of the list reference in a refresh and every read or append of the list.
        /// </summary>
        private readonly object _recordsLock = new object();
        private List<ConsultationRecord> _records = new List<ConsultationRecord>();

        /// <summary>
        /// Creates the manager over the registered <see cref="IvCloudClientManager"/>.
        /// </summary>
        public RemoteDiagnosisManager()
        {
            _miviVelClientManager = AppManager.Instance.GetManager<IvCloudClientManager>();
        }

        /// <summary>
        /// Starts from DateTime.MinValue to DateTime.MaxValue, so nothing is filtered by time until
        /// a caller narrows this shared instance; FindAsync reads it on every fetch.
        /// </summary>
        public AppointmentFilter AppointmentFilter { get; } = new AppointmentFilter { StartDateTime = DateTime.MinValue, EndDateTime = DateTime.MaxValue };

        public EvaluateGrade EvaluateGrade { get; set; }

        public FollowUpVisitStatus FollowUpVisitStatus { get; set; }

        public ConsultationRecord SelectedConsultationRecord { get; set; }

        /// <summary>
        /// False when nothing is selected, since the null-conditional yields null, which is never
        /// equal to Consulting.
        /// </summary>
        public bool IsConsultating => SelectedConsultationRecord?.State == ConsultationState.Consulting;

        /// <summary>No consultation data is downloaded here: the server serves none.</summary>
        public IEnumerable<ConsultationRecord> DownloadingCousultationRecord => Enumerable.Empty<ConsultationRecord>();

        /// <summary>
        /// The Id null check stops a record without an expert id from matching an account whose id
        /// is also null; without an account the comparison is false.
        /// </summary>
        public bool IsExpert => SelectedConsultationRecord?.ExpertInfo?.Id != null && SelectedConsultationRecord.ExpertInfo.Id == _miviVelClientManager.Account?.AccountId;

        public event EventHandler<ConsultationRecord> ConsultationRecordUpdated;

        public event EventHandler<CollectionChangedArgs<ConsultationRecord>> ConsultationRecordsChanged;

        public event EventHandler<string> StartConsultation;

        public event EventHandler<CollectionChangedArgs<ConsultationRecordVideo>> ConsultationRecordVideosCollectionChanged;

        public event EventHandler<ConsulationDataUploadEventArgs> ConsulationDataUploadStateChanged;

        public event EventHandler OnSubmitReportQCHandler;

        public async Task RefreshAppointmentsAsync()
        {
            // Skip 0 fetches the first page only, so a refresh shrinks the list to at most
            // PageSize records.
            var found = await FindAsync(0);
            List<ConsultationRecord> removed;
            lock (_recordsLock)
            {
                // The whole old list is reported as removed and the new page as added, so
                // listeners can rebuild from the event alone.
                removed = _records;
                _records = found;
            }
            ConsultationRecordsChanged?.Invoke(this, new CollectionChangedArgs<ConsultationRecord>(found, removed));
        }

        public async Task LoadMoreAppointmentsAsync(int loadedCount)
        {
            var found = await FindAsync(loadedCount);
            lock (_recordsLock)
            {
                // Drops fetched records whose id is already listed, so a page overlapping the list
                // adds nothing twice; the event then reports only the records really appended.
                found = found.Where(f => _records.All(r => r.Id != f.Id)).ToList();
                _records.AddRange(found);
            }
            ConsultationRecordsChanged?.Invoke(this, new CollectionChangedArgs<ConsultationRecord>(found, null));
        }

        public ConsultationRecord GetConsultationRecord(string consultationRecordId)
        {
            lock (_recordsLock)
            {
                // Null when the id is not in the list, which makes Update skip the change and
                // raise no event.
                return _records.FirstOrDefault(r => r.Id == consultationRecordId);
            }
        }

        public async Task<bool> CreateAppointmentAsync(ConsultationRecord record)
        {
            var message = ToMessage(record);
            // The request carries no id for the new record; the list is not changed here, so the
            // record shows up only after a later fetch.
            message.Id = null;
            return ResultMessage.Convert(await SendAsync(new SaveConsultationRecordRequest { Record = message })) == CCR.OK;
        }

        public async Task<bool> UpdateAppointmentAsync(string consultationRecordId, ConsultationRecord record)
        {
            var message = ToMessage(record);
            message.Id = consultationRecordId;
            // On any answer other than OK the listed record is left as it was.
            if (ResultMessage.Convert(await SendAsync(new SaveConsultationRecordRequest { Record = message })) != CCR.OK)
            {
                return false;
            }
            // Copies every writable property of the given record onto the listed one by
            // reflection.
            Update(consultationRecordId, r =>
            {
                var state = r.State;
                foreach (var property in typeof(ConsultationRecord).GetProperties().Where(p => p.CanWrite))
                {
                    property.SetValue(r, property.GetValue(record));
                }
                // Id and State are put back after the copy, so an edit cannot move the record to
                // another id or change its state locally; only arranging and state changes do
                // that.
                r.Id = consultationRecordId;
                r.State = state;
            });
            return true;
        }

        public async Task<bool> ArrangeConsultationAsync(string consultationRecordId, DateTime appointmentTime, string expertId, string expertName)
        {
            var request = new ArrangeConsultationRequest
            {
                ConsultationRecordId = consultationRecordId,
                AppointmentTime = appointmentTime,
                Expert = new IdNameMessage { Id = expertId, Name = expertName },
            };
            if (ResultMessage.Convert(await SendAsync(request)) != CCR.OK)
            {
                return false;
            }
            Update(consultationRecordId, r =>
            {
                r.AppointmentTime = appointmentTime;
                // An empty expert id clears the listed expert instead of storing an empty one.
                r.ExpertInfo = string.IsNullOrEmpty(expertId) ? null : new DoctorInfo { Id = expertId, Name = expertName };
                r.State = ConsultationState.Arranged;
            });
            return true;
        }

        public async Task<bool> WithDrawConsultationAsync(string consultationRecordId)
        {
            return await ChangeStateAsync(consultationRecordId, ConsultationState.WithDrawn);
        }

        /// <summary>
        /// Ends the selected consultation on the server and marks it complete (the server refuses
        /// one that is not arranged or running).
        /// </summary>
        public void RaiseConsultationFinished()
        {
            // Taken once so that a change of the selection while the request runs does not change
            // which record is ended.
            var record = SelectedConsultationRecord;
            if (record != null)
            {
                // Runs the request on the thread pool and blocks the caller until it finishes; the
                // true or false result is discarded.
                Task.Run(() => ChangeStateAsync(record.Id, ConsultationState.Complete)).Wait();
            }
        }

        public async Task<List<OrganizationInfo>> GetHospitalsAsync()
        {
            var result = IdNameListResult.Convert(await SendAsync(new FindHospitalsRequest()));
            // A null result gives an empty list; the hospital name fills both OrganizationName and
            // DisplayName.
            return (result?.Items ?? new List<IdNameMessage>()).Select(h => new OrganizationInfo { Id = h.Id, OrganizationName = h.Name, DisplayName = h.Name }).ToList();
        }

        public async Task<List<UserInfo>> GetExpertsAsync(string hospitalId)
        {
            var result = IdNameListResult.Convert(await SendAsync(new FindExpertsRequest { HospitalId = hospitalId }));
            return (result?.Items ?? new List<IdNameMessage>()).Select(e => new UserInfo { Id = e.Id, UserName = e.Name }).ToList();
        }

        public async Task<bool> AddConsultationEvaluate(string consultationRecordId, EvaluateGrade grade, string feedback)
        {
            // The grade goes as its integer value, matching the cast back in GetEvaluations.
            var request = new AddConsultationEvaluateRequest { ConsultationRecordId = consultationRecordId, EvaluateGrade = (int)grade, Feedback = feedback };
            return ResultMessage.Convert(await SendAsync(request)) == CCR.OK;
        }

        /// <summary>
        /// Fetches the evaluations of the account's consultations; whether the server answered.
        /// </summary>
        public async Task<bool> GetEvaluations()
        {
            var result = FindConsultationEvaluationsResult.Convert(await SendAsync(new FindConsultationEvaluationsRequest()));
            if (result == null)
            {
                return false;
            }
            // Replaces all earlier evaluations; each consultation id must appear only once, since
            // ToDictionary throws on a repeated key.
            Evaluations = result.Evaluations.ToDictionary(e => e.ConsultationRecordId,
                e => new ConsultationEvaluateClientMessage { EvaluateGrade = (EvaluateGrade)e.EvaluateGrade, Feedback = e.Feedback });
            return true;
        }

        /// <summary>The evaluations last fetched, by consultation id.</summary>
        internal Dictionary<string, ConsultationEvaluateClientMessage> Evaluations { get; private set; } = new Dictionary<string, ConsultationEvaluateClientMessage>();

        /// <summary>
        /// Drops the consultation's fetched evaluation when it is no longer evaluated, and tells the
        /// list the consultation changed.
        /// </summary>
        public void ChangeEvaluationType(bool evaluated, string consultationRecordId)
        {
            if (!evaluated)
            {
                Evaluations.Remove(consultationRecordId);
            }
            // The empty change still raises ConsultationRecordUpdated for a listed record, so
            // views redraw its evaluation state.
            Update(consultationRecordId, r => { });
        }

        public void AgainDownloadConsulationDatas()
        {
            Logger.WriteLineInfo("RemoteDiagnosisManager: no consultation data to download");
        }

        public int GetScreenCount()
        {
            // Counts the screens attached now through Windows Forms, read afresh on each call.
            return System.Windows.Forms.Screen.AllScreens.Length;
        }

        private async Task<bool> ChangeStateAsync(string consultationRecordId, ConsultationState state)
        {
            var request = new ChangeConsultationStateRequest { ConsultationRecordId = consultationRecordId, State = (int)state };
            if (ResultMessage.Convert(await SendAsync(request)) != CCR.OK)
            {
                return false;
            }
            // The listed state changes only after OK; a record that is not listed is changed only
            // on the server.
            Update(consultationRecordId, r => r.State = state);
            return true;
        }

        private async Task<List<ConsultationRecord>> FindAsync(int skip)
        {
            var request = new FindConsultationRecordsRequest
            {
                Keyword = AppointmentFilter.Keyword,
                StartTime = AppointmentFilter.StartDateTime,
                EndTime = AppointmentFilter.EndDateTime,
                EvaluateGrade = (int)EvaluateGrade,
                Skip = skip,
                Take = PageSize,
            };
            var result = FindConsultationRecordsResult.Convert(await SendAsync(request));
            // A null result, as when not connected, gives an empty page, so a refresh then empties
            // the list and reports every old record as removed.
            return (result?.Records ?? new List<ConsultationRecordMessage>()).Select(ToRecord).ToList();
        }

        /// <summary>
        /// Changes the listed consultation and raises <see cref="ConsultationRecordUpdated"/>.
        /// </summary>
        private void Update(string consultationRecordId, Action<ConsultationRecord> change)
        {
            // The lookup takes the lock, but the change and the event run outside it.
            var record = GetConsultationRecord(consultationRecordId);
            if (record != null)
            {
                change(record);
                ConsultationRecordUpdated?.Invoke(this, record);
            }
        }

        private async Task<Message> SendAsync(ClientRequestMessage request)
        {
            var leaf = _miviVelClientManager.Leaf;
            // Nothing is sent without a Leaf client and a live connection; callers then get null
            // in place of a message.
            if (leaf == null || !_miviVelClientManager.IsConnected)
            {
                Logger.WriteLineError($"RemoteDiagnosisManager: not connected, {request.GetType().Name} not sent");
                return null;
            }
            // Every request carries the current account data, set here so callers need not set it.
            request.AccountData = _miviVelClientManager.AccountMessage();
            return await leaf.SendAsync(request);
        }

        /// <summary>
        /// An empty or null id yields null, so a hospital, expert or terminal without an id is sent
        /// as absent.
        /// </summary>
        private static IdNameMessage ToItem(string id, string name) => string.IsNullOrEmpty(id) ? null : new IdNameMessage { Id = id, Name = name };

        private static ConsultationRecordMessage ToMessage(ConsultationRecord r) => new ConsultationRecordMessage
        {
            Id = r.Id, PatientName = r.PatientName, PatientAge = r.PatientAge, PatientGenderType = r.PatientGenderType,
            PatientPastHistory = r.PatientPastHistory, PatientID = r.PatientID, PatientContactInfo = r.PatientContactInfo,
            PatientDiagnosis = r.PatientDiagnosis, PatientBirthday = r.PatientBirthday, AppointmentTime = r.AppointmentTime,
            CreateTime = r.CreateTime, CheckPoint = r.CheckPoint, ScanDoctor = r.ScanDoctor, DeviceModel = r.DeviceModel,
            PrimaryHospital = ToItem(r.PrimaryHosptial?.Id, r.PrimaryHosptial?.OrganizationName),
            CentralHospital = ToItem(r.CentralHospital?.Id, r.CentralHospital?.OrganizationName),
            Expert = ToItem(r.ExpertInfo?.Id, r.ExpertInfo?.Name), Terminal = ToItem(r.TerminalInfo?.Id, r.TerminalInfo?.Name), State = (int)r.State,
        };

        /// <summary>
        /// Hospitals always become OrganizationInfo objects, with null fields when the message has
        /// none, while a missing expert or terminal stays null.
        /// </summary>
        private static ConsultationRecord ToRecord(ConsultationRecordMessage m) => new ConsultationRecord
        {
            Id = m.Id, PatientName = m.PatientName, PatientAge = m.PatientAge, PatientGenderType = m.PatientGenderType,
            PatientPastHistory = m.PatientPastHistory, PatientID = m.PatientID, PatientContactInfo = m.PatientContactInfo,
            PatientDiagnosis = m.PatientDiagnosis, PatientBirthday = m.PatientBirthday, AppointmentTime = m.AppointmentTime,
            CreateTime = m.CreateTime, CheckPoint = m.CheckPoint, ScanDoctor = m.ScanDoctor, DeviceModel = m.DeviceModel,
            PrimaryHosptial = new OrganizationInfo { Id = m.PrimaryHospital?.Id, OrganizationName = m.PrimaryHospital?.Name },
            CentralHospital = new OrganizationInfo { Id = m.CentralHospital?.Id, OrganizationName = m.CentralHospital?.Name },
            ExpertInfo = m.Expert == null ? null : new DoctorInfo { Id = m.Expert.Id, Name = m.Expert.Name },
            TerminalInfo = m.Terminal == null ? null : new TerminalInfo { Id = m.Terminal.Id, Name = m.Terminal.Name },
            State = (ConsultationState)m.State,
        };
    }
}
