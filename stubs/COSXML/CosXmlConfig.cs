// Stand-in for the COS XML SDK (not served here): only the members the video uploader calls.
namespace COSXML
{
    /// <summary>
    /// The client's settings.
    /// </summary>
    public class CosXmlConfig
    {
        /// <summary>
        /// Builds a <see cref="CosXmlConfig"/>.
        /// </summary>
        public class Builder
        {
            private readonly CosXmlConfig _config = new CosXmlConfig();

            /// <summary>The app id (not acted on by the stand-in).</summary>
            public Builder SetAppid(string appid)
            {
                return this;
            }

            /// <summary>The region (not acted on by the stand-in).</summary>
            public Builder SetRegion(string region)
            {
                return this;
            }

            /// <summary>Debug logging (kept, not acted on by the stand-in).</summary>
            public Builder SetDebugLog(bool debugLog)
            {
                return this;
            }

            /// <summary>Connection limit (kept, not acted on by the stand-in).</summary>
            public Builder SetConnectionLimit(int connectionLimit)
            {
                return this;
            }

            /// <summary>The settings.</summary>
            public CosXmlConfig Build()
            {
                return _config;
            }
        }
    }
}
