using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Log;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// Creates a case with the images the user picked and uploads them to the server.
    /// </summary>
    public class CreateNewCaseManager : ICreateNewCaseManager
    {
        private const int Timeout = 60000;
        private readonly IvCloudClientManager _cloud;

        /// <summary>
        /// Creates the manager on the client's server connection.
        /// </summary>
        public CreateNewCaseManager(IvCloudClientManager cloud)
        {
            _cloud = cloud;
        }

        /// <summary>
        /// Raised when an upload ended: on success with the created case's <see cref="ExamRecord"/>
        /// as sender and true, otherwise with false.
        /// </summary>
        public event EventHandler<bool> OnUpLoadCompleted;

        /// <summary>
        /// Uploads in the background; each image's data is its bytes or the path of its file.
        /// </summary>
        public void CreateCaseAndUploadImages(string patientId, string patientName, List<SelfBuiltCaseInfo> images)
        {
            Task.Run(async () =>
            {
                try
                {
                    var request = new CreateCaseRequest
                    {
                        PatientId = patientId, PatientName = patientName, AccountData = _cloud.AccountMessage(),
                        Images = images.Select(i => new CaseImageMessage { Id = i.Id, AiType = i.AiType, IsVideo = i.IsVideo, Data = i.ImageData as byte[] ?? File.ReadAllBytes((string)i.ImageData) }).ToList(),
                    };
                    var result = _cloud.IsConnected ? CreateCaseResult.Convert(await _cloud.Leaf.SendAsync(request, Timeout)) : null;
                    if (result != null)
                    {
                        OnUpLoadCompleted?.Invoke(new ExamRecord { Id = result.ExamRecordId, PatientId = patientId, PatientName = patientName }, true);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLineError($"CreateCaseAndUploadImages {ex.Message}");
                }
                OnUpLoadCompleted?.Invoke(this, false);
            });
        }
    }
}
