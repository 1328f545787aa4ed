// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Auth
{
    /// <summary>
    /// A temporary key with its session token.
    /// </summary>
    public class DefaultSessionQCloudCredentialProvider
    {
        /// <summary>The key id.</summary>
        public string SecretId { get; }

        /// <summary>When the key expires, in Unix seconds.</summary>
        public long KeyTime { get; }

        /// <summary>
        /// Holds the key.
        /// </summary>
        public DefaultSessionQCloudCredentialProvider(string secretId, string secretKey, long keyTime, string token)
        {
            SecretId = secretId;
            KeyTime = keyTime;
        }
    }
}
