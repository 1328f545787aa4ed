using System.Configuration;

namespace miviVel.Video.Management.Utilities.miviVelUploader
{
    /// <summary>
    /// Represents AppKey and AppSecret.
    /// </summary>
    public class Credentials
    {
        string appKey;
        string appSecret;

        public string AppKey { get => appKey; set => appKey = value; }

        public string AppSecret { get => appSecret; set => appSecret = value; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// Tries to get the values from <see cref="ConfigurationManager"/>'s AppSettings using the [appKey] and [appSecret] keys, otherwise they stay null.
        /// </summary>
        public Credentials()
        {
            // AppSettings returns null for a missing key, so an absent setting leaves the field
            // null rather than empty.
            if (ConfigurationManager.AppSettings["appKey"] != null)
            {
                appKey = ConfigurationManager.AppSettings["appKey"];
            }
            if (ConfigurationManager.AppSettings["appSecret"] != null)
            {
                appSecret = ConfigurationManager.AppSettings["appSecret"];
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Credentials"/> class.
        /// </summary>
        public Credentials(string appKey, string appSecret)
        {
            // This constructor does not read the configuration file; values are taken as passed,
            // including null.
            this.appKey = appKey;
            this.appSecret = appSecret;
        }
    }
}
