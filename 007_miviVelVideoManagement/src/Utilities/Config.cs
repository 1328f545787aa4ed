/*
 * Holds process-wide settings as static properties with no checks, so every caller reads and
 * writes the same values and the last assignment wins. Nothing here loads them; other code must
 * assign them before they are read.
 */
namespace miviVel.Video.Management.Utilities
{
    public class Config
    {
        private static string _uploadUrl;
        /// <summary>
        /// UploadDataSize starts at 1048576 until a caller overwrites it. The other fields start at
        /// their type defaults, so ConnectionTimeout reads 0 and the strings and VideoSettingInfo
        /// read null until assigned.
        /// </summary>
        private static long uploadDataSize = 1048576;

        public static long UploadDataSize
        {
            get
            {
                return uploadDataSize;
            }
            set
            {
                uploadDataSize = value;
            }
        }

       
        private static int connectionTimeout;
        private static string appKey;
        private static string appSecret;
        public static int ConnectionTimeout
        {
            get
            {
                return connectionTimeout;
            }
            set
            {
                connectionTimeout = value;
            }
        }

        public static string AppKey
        {
            get { return appKey; }
            set { appKey = value; }
        }
        public static string AppSecret
        {
            get { return appSecret; }
            set { appSecret = value; }
        }
        private static string _name;
        public static string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private static string _recorderFileDic;
        public static string RecorderFileDic
        {
            get { return _recorderFileDic; }
            set { _recorderFileDic=value; }
        }

        private static VideoSettingInfo _videoSettingInfo;
        public static VideoSettingInfo VideoSettingInfo
        {
            get { return _videoSettingInfo; }
            set { _videoSettingInfo = value; }
        }
    }
}
