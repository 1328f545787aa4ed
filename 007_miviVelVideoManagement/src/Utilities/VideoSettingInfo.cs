/*
 * Groups a storage provider, URL, AppKey and AppSecret into one object. Only the constructor sets
 * these values. Config.VideoSettingInfo holds one shared instance.
 */
namespace miviVel.Video.Management.Utilities
{
    public class VideoSettingInfo
    {
        public string StorageProvider { get; private set; }
        public string Url { get; private set; }
        public string AppKey { get; private set; }
        public string AppSecret { get; private set; }
        public VideoSettingInfo(string storageProvider, string url, string appKey, string appSecret)
        {
            this.StorageProvider = storageProvider;
            this.Url = url;
            this.AppKey = appKey;
            this.AppSecret = appSecret;
        }
    }
}
