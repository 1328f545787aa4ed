/*
 * Tests exam case creation, exam data listing and download, display channels, quality-control
 * scoring and patient details against the test server. The constructor logs in, attaches a
 * LorvizoClient, creates an ExamDataManager that stores downloads under a "datas" subfolder, and
 * registers the record and data managers on AppManager. CreateCase builds a case through
 * CreateNewCaseManager and blocks until its upload-completed event. The event's sender is the
 * created ExamRecord; tests make it SelectedExamRecord and then call GetSelectedExamDatasAsync,
 * which fills ExamDatas used by the download, display and QC checks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Common.Interfaces;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Protocol.Infrastructures;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    [Collection("AppManager")]
    public class ExamAndQualityControlTests : ServerTestBase
    {
        /// <summary>
        /// Tests set SelectedExamRecord on this manager before loading exam data or saving patient
        /// details.
        /// </summary>
        private readonly ExamRecordManager _records = new ExamRecordManager();
        private readonly ExamDataManager _examDatas;

        public ExamAndQualityControlTests() : base("doctor:secret")
        {
            Assert.Equal(LoginStatus.Success, _cloud.Login("doctor", "secret", LoginSource.PC, "7"));
            // The Lorvizo client is attached after login, and the QC test reads it back from the
            // cloud client.
            _cloud.Lorvizo = new LorvizoClient(_cloud);
            // Downloaded exam files land under the "datas" subfolder of the per-test folder.
            _examDatas = new ExamDataManager(_cloud, Path.Combine(_folder, "datas"));
            AppManager.Instance.RegisterManager<IExamRecordManager>(_records);
            AppManager.Instance.RegisterManager<IExamDataManager>(_examDatas);
        }

        /// <summary>
        /// Returns the upload-completed event's sender and success flag; a call that gets no event
        /// within 20 s fails the test.
        /// </summary>
        private (object Sender, bool Success) CreateCase(params SelfBuiltCaseInfo[] images)
        {
            // TrySetResult keeps only the first completion, so a repeated event cannot throw.
            var done = new TaskCompletionSource<(object, bool)>();
            var manager = new CreateNewCaseManager(_cloud);
            manager.OnUpLoadCompleted += (s, e) => done.TrySetResult((s, e));
            // Every call uses the same case number and patient name; only the images passed in
            // differ.
            manager.CreateCaseAndUploadImages("20260101001", "Ann", images.ToList());
            Assert.True(done.Task.Wait(20000));
            return done.Task.Result;
        }

        [Fact]
        public void CreatedCaseIsListedAndItsImageOpensInADisplayChannel()
        {
            // The image is 1500 KiB (1,536,000 bytes) of values cycling 0 to 255, large enough
            // that the download reports progress more than once.
            var image = Enumerable.Range(0, 1500 * 1024).Select(i => (byte)i).ToArray();
            var video = Path.Combine(_folder, "clip.mp4");
            File.WriteAllBytes(video, new byte[] { 1, 2, 3 });
            var created = CreateCase(new SelfBuiltCaseInfo { Id = "img", AiType = "Breast", ImageData = image },
                new SelfBuiltCaseInfo { Id = "clip", AiType = "Thyroid", ImageData = video, IsVideo = true });
            Assert.True(created.Success);
            _records.SelectedExamRecord = (ExamRecord)created.Sender;

            // The data come back in creation order, as Jpg then Mp4, and IfShowAverageScore stays
            // false with no QC score.
            _examDatas.GetSelectedExamDatasAsync(false).Wait();
            Assert.Equal(new[] { "img", "clip" }, _examDatas.ExamDatas.Select(d => d.Id));
            Assert.Equal(new[] { VidType.Jpg, VidType.Mp4 }, _examDatas.ExamDatas.Select(d => d.DataType).ToArray());
            Assert.False(_examDatas.IfShowAverageScore);

            var progress = new List<double>();
            var loading = new List<bool>();
            _examDatas.ExamDataDownloadInfoChanged += (s, e) => progress.Add(e.Progress);
            var channels = new DisplayChannelManager(_examDatas);
            channels.IsLoagingStateChanged += (s, e) => loading.Add(e);
            // Creating a channel for the image downloads it: the channel's file matches the
            // uploaded bytes and its state is Downloaded.
            channels.RequestCreateDisplayChannelAsync(_examDatas.ExamDatas.First()).Wait();
            var channel = Assert.IsType<DisplayChannel>(channels.CurrentDisplayChannel);
            Assert.Equal(image, File.ReadAllBytes(channel.FilePath));
            Assert.Equal(DownloadState.Downloaded, channel.ExamData.DownloadState);
            // 1,048,576 of 1,536,000 bytes is 1024/1500, about 0.683, for the first report; the
            // remaining reports are both 1.
            Assert.Equal(new[] { 1024.0 / 1500, 1, 1 }, progress);
            // The channel reports loading true while it works, then false.
            Assert.Equal(new[] { true, false }, loading);

            // A second case with the same image id "img" fails.
            Assert.False(CreateCase(new SelfBuiltCaseInfo { Id = "img", AiType = "Breast", ImageData = image }).Success);
        }

        [Fact]
        public void DownloadStatusShowsFailedWhenAnItemFailsBesideADownloadedRecord()
        {
            // PlatformManager is registered before DownloadStatusViewModel is created.
            AppManager.Instance.RegisterManager<IPlatformManager>(new PlatformManager());
            var created = CreateCase(new SelfBuiltCaseInfo { Id = "ok", AiType = "Breast", ImageData = new byte[] { 1, 2, 3 } });
            _records.SelectedExamRecord = (ExamRecord)created.Sender;
            _examDatas.GetSelectedExamDatasAsync(false).Wait();
            var status = new DownloadStatusViewModel();

            // Downloading the real item returns a result and the total status is Downloaded.
            Assert.NotNull(_examDatas.DownloadAsync(_examDatas.ExamDatas.Single()).Result);
            Assert.Equal(DownloadState.Downloaded, status.TotalStatus);
            // Downloading an item unknown to the server returns null and adds a second record
            // entry; one failed record makes the total DownloadFailed despite the downloaded one.
            Assert.Null(_examDatas.DownloadAsync(new ExamData { Id = "missing", ExamRecordId = "R2" }).Result);
            Assert.Equal(2, status.RecordInfoes.Count);
            Assert.Equal(DownloadState.DownloadFailed, status.TotalStatus);
        }

        [Fact]
        public void QualityControlScoreIsAddedEditedAndAveraged()
        {
            var created = CreateCase(new SelfBuiltCaseInfo { Id = "qc", AiType = "Breast", ImageData = new byte[] { 9 } });
            _records.SelectedExamRecord = (ExamRecord)created.Sender;
            var lorvizo = _cloud.Lorvizo;
            var accountId = _cloud.Account.AccountId;
            // Builds score items whose Sort is their position in the list.
            List<QualityControlScoreItemClientMessage> Items(params double[] scores) => scores.Select((s, i) => new QualityControlScoreItemClientMessage { Sort = i, Score = s }).ToList();

            // Editing before any add fails, a set containing 11 is refused where the same set with
            // 10 is accepted, and a second add by the same account fails.
            Assert.False(lorvizo.EditQC("qc", accountId, "sharp", Items(8, 9, 7.5, 10, 6)).Result);
            Assert.False(lorvizo.AddQC("qc", accountId, "sharp", Items(8, 9, 7.5, 11, 6)).Result);
            Assert.True(lorvizo.AddQC("qc", accountId, "sharp", Items(8, 9, 7.5, 10, 6)).Result);
            Assert.False(lorvizo.AddQC("qc", accountId, "again", Items(8, 9, 7.5, 10, 6)).Result);
            var score = Assert.Single(lorvizo.GetQualityControlDatasById("qc").QualityControlDatas);
            // The stored score is the sum of its items: 8 + 9 + 7.5 + 10 + 6 = 40.5.
            Assert.Equal(40.5, score.Score);
            Assert.Equal("doctor", score.ControlPersonName);
            Assert.Equal(7.5, score.ScoreItems[2].Score);

            // An edit replaces the opinion and the items, here 1 + 2 + 3 + 4 + 5 = 15.
            Assert.True(lorvizo.EditQC("qc", accountId, "blurred", Items(1, 2, 3, 4, 5)).Result);
            Assert.Equal("blurred", Assert.Single(lorvizo.GetQualityControlDatasById("qc").QualityControlDatas).Opinion);
            var submitted = false;
            _examDatas.OnSubmitQCHandler += (s, e) => submitted = true;
            _examDatas.GetSelectedExamDatasAsync(false).Wait();
            // The handler is called directly after loading the exam data; it raises
            // OnSubmitQCHandler, and the one score of 15 gives an average of 15.
            _examDatas.ExamDataManager_OnSubmitQCHandler(this, null).Wait();
            Assert.True(submitted);
            Assert.Equal(15, _examDatas.averageScore);
            Assert.True(_examDatas.IfShowAverageScore);
            // An unknown id has no QC data, and the record does not yet count as finished.
            Assert.Null(lorvizo.GetQualityControlDatasById("unknown"));
            Assert.False(lorvizo.CheckRecordFinishedOrNotAsync(_records.SelectedExamRecord.Id).Result);
        }

        [Fact]
        public void SavedPatientDetailsReachTheExamShown()
        {
            _records.SelectedExamRecord = new ExamRecord { Id = "R1", PatientId = "P1", PatientName = "Ann" };
            var manager = new CreateNewExamManager(_cloud);
            // Details whose Id and PatientId match the selected record update its name and age.
            manager.AddPatientInfoData(new PatientInfoStruct { Id = "R1", PatientId = "P1", PatientName = "Anna", PatientAge = "40" });
            Assert.Equal("Anna", _records.SelectedExamRecord.PatientName);
            Assert.Equal("40", _records.SelectedExamRecord.Age);
            // Details with an empty PatientId leave the selected record unchanged.
            manager.AddPatientInfoData(new PatientInfoStruct { Id = "R1", PatientId = "", PatientName = "Bob" });
            Assert.Equal("Anna", _records.SelectedExamRecord.PatientName);
        }
    }
}
