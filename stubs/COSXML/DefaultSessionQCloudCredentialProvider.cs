// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML.Auth
{
    /// <summary>
    /// A temporary key with its session token (not checked by the stand-in's local storage).
    /// </summary>
    public class DefaultSessionQCloudCredentialProvider
    {
        /// <summary>
        /// Takes the key.
        /// </summary>
        public DefaultSessionQCloudCredentialProvider(string secretId, string secretKey, long keyTime, string token)
        {
        }
    }
}
