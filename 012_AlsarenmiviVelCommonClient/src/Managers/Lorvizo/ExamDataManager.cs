/*
 * Keeps the data items (images and cines) of the exam selected in the exam record manager, fetched
 * from the server together with their quality-control average. It downloads each item's file into
 * a local folder in 1 MiB parts. A local file is named by the item's Id, and the file's presence
 * marks the item as downloaded, both when the list is fetched and when a download starts.
 * Downloads report progress through ExamDataDownloadInfoChanged. A fetch without a selected exam,
 * without a connection, or without an answer clears the list and the score.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// The data (images and cines) of the selected exam over the server connection, their
    /// quality-control average, and their downloads into a local folder.
    /// </summary>
    public class ExamDataManager : IExamDataManager
    {
        private const int Timeout = 10000;
        /// <summary>
        /// The number of bytes asked for in each download request.
        /// </summary>
        private const int PartLength = 1024 * 1024;
        private readonly IvCloudClientManager _cloud;
        private readonly string _folder;
        /// <summary>
        /// The list is replaced wholesale and never edited in place, so a reader enumerating
        /// ExamDatas keeps the list it started with.
        /// </summary>
        private List<ExamData> _examDatas = new List<ExamData>();

        /// <summary>
        /// Creates the manager on the client's server connection, downloading into <paramref name="folder"/>.
        /// </summary>
        public ExamDataManager(IvCloudClientManager cloud, string folder)
        {
            _cloud = cloud;
            _folder = folder;
        }

        /// <inheritdoc />
        public event EventHandler<ExamDataDownloadArgs> ExamDataDownloadInfoChanged;

        /// <inheritdoc />
        public event EventHandler OnSubmitQCHandler;

        /// <inheritdoc />
        public IEnumerable<ExamData> ExamDatas => _examDatas;

        /// <inheritdoc />
        public double averageScore { get; private set; }

        /// <inheritdoc />
        public bool IfShowAverageScore { get; private set; }

        /// <inheritdoc />
        public async Task GetSelectedExamDatasAsync(bool showBusy)
        {
            var record = AppManager.Instance.GetManager<IExamRecordManager>()?.SelectedExamRecord;
            // Without a selected exam or a connection, the previous exam's data must not linger,
            // so the list and the score are cleared.
            if (record == null || !_cloud.IsConnected)
            {
                Clear_examDatas();
                return;
            }
            var request = new FindExamDatasRequest { ExamRecordId = record.Id, AccountData = _cloud.AccountMessage() };
            var result = FindExamDatasResult.Convert(await _cloud.Leaf.SendAsync(request, Timeout));
            if (result == null)
            {
                Logger.WriteLineWarn($"GetSelectedExamDatasAsync: no data for exam {record.Id}");
                Clear_examDatas();
                return;
            }
            // A null list in the answer becomes an empty one. Each item's state comes from whether
            // its file already exists in the folder, not from the server.
            _examDatas = (result.ExamDatas ?? new List<ExamDataMessage>()).Select(d => new ExamData
            {
                Id = d.Id, ExamRecordId = d.ExamRecordId, Index = d.Index, IsMovie = d.IsMovie, Application = d.Application, DataType = (VidType)d.DataType,
                DownloadState = File.Exists(GetFilePath(d.Id)) ? DownloadState.Downloaded : DownloadState.NotDownloaded,
            }).ToList();
            averageScore = result.AverageScore;
            // The average is shown only when at least one item has been scored, so an average of 0
            // with a ScoredCount of 0 stays hidden.
            IfShowAverageScore = result.ScoredCount > 0;
        }

        /// <inheritdoc />
        public Task ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e)
        {
            OnSubmitQCHandler?.Invoke(sender, e);
            return Task.FromResult(0);
        }

        /// <inheritdoc />
        public void Clear_examDatas()
        {
            _examDatas = new List<ExamData>();
            averageScore = 0;
            IfShowAverageScore = false;
        }

        /// <summary>
        /// Downloads the exam data's file part by part (once; later calls find it in the folder),
        /// reporting the progress; its path, or null when the download failed.
        /// </summary>
        public async Task<string> DownloadAsync(ExamData examData)
        {
            // An existing file counts as complete because a download reaches this name only after
            // all its parts were written to the .part file and moved.
            var path = GetFilePath(examData.Id);
            if (File.Exists(path))
            {
                examData.DownloadState = DownloadState.Downloaded;
                return path;
            }
            var patientName = AppManager.Instance.GetManager<IExamRecordManager>()?.SelectedExamRecord?.PatientName;
            Directory.CreateDirectory(_folder);
            // Parts go into a separate .part file, so an interrupted download never leaves a
            // partial file under the final name. File.Create truncates any leftover .part file.
            var partPath = path + ".part";
            try
            {
                using (var file = File.Create(partPath))
                {
                    long total;
                    do
                    {
                        examData.DownloadState = DownloadState.Downloading;
                        // The offset is the number of bytes written so far, so each request
                        // continues where the last one ended. Example: a total of 2,621,440 bytes
                        // gives offsets 0, 1,048,576 and 2,097,152, with progress of 0.4, 0.8 and
                        // 1.0.
                        var request = new DownloadExamDataRequest { ExamDataId = examData.Id, Offset = file.Length, Length = PartLength };
                        var part = _cloud.IsConnected ? DownloadExamDataResult.Convert(await _cloud.Leaf.SendAsync(request, Timeout)) : null;
                        // An empty part while bytes are still missing would loop forever, so it
                        // fails the download instead. An empty part for a zero-length item is
                        // accepted.
                        if (part?.Data == null || (part.Data.Length == 0 && file.Length < part.TotalLength))
                        {
                            throw new IOException($"exam data {examData.Id} could not be downloaded");
                        }
                        file.Write(part.Data, 0, part.Data.Length);
                        total = part.TotalLength;
                        // A zero total reports progress of 1, which avoids dividing by zero. In
                        // that case the loop ends after the first pass and an empty file is kept.
                        ExamDataDownloadInfoChanged?.Invoke(this, new ExamDataDownloadArgs(examData, total == 0 ? 1 : (double)file.Length / total, patientName));
                    }
                    while (file.Length < total);
                }
                File.Move(partPath, path);
                examData.DownloadState = DownloadState.Downloaded;
                ExamDataDownloadInfoChanged?.Invoke(this, new ExamDataDownloadArgs(examData, 1, patientName));
                return path;
            }
            catch (Exception ex)
            {
                Logger.WriteLineError($"DownloadAsync {ex.Message}");
                // The using block has already closed the .part file, so it can be deleted here.
                // The item is then marked failed and progress 0 is reported.
                File.Delete(partPath);
                examData.DownloadState = DownloadState.DownloadFailed;
                ExamDataDownloadInfoChanged?.Invoke(this, new ExamDataDownloadArgs(examData, 0, patientName));
                return null;
            }
        }

        private string GetFilePath(string examDataId)
        {
            return Path.Combine(_folder, examDataId);
        }
    }
}
