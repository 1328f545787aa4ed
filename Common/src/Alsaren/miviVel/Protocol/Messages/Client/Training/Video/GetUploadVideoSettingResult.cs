using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Training.Video
{
    /// <summary>
    /// Which video storage the uploads go to.
    /// </summary>
    public class GetUploadVideoSettingResult : Message
    {
        /// <summary>JSON of StorageProvider, Url, AppKey, AppSecret.</summary>
        public string SettingInfo { get; set; }

        /// <summary>
        /// The message as a GetUploadVideoSettingResult, or null when it is another message.
        /// </summary>
        public static GetUploadVideoSettingResult Convert(Message message)
        {
            return message as GetUploadVideoSettingResult;
        }
    }
}
