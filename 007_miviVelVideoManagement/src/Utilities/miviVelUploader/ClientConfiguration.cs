namespace miviVel.Video.Management.Utilities.miviVelUploader
{
    /// <summary>
    /// The client configuration.
    /// </summary>
    public class ClientConfiguration
    {
        /// <summary>
        /// The default connection timeout.
        /// </summary>
        public const int DEFAULT_CONNECTION_TIMEOUT = 10000;

        /// <summary>
        /// The parameterless constructor keeps this default.
        /// </summary>
        int connectionTimeout = DEFAULT_CONNECTION_TIMEOUT;

        /// <summary>
        /// Gets or sets the connection timeout in milliseconds.
        /// 连接超时时间。单位：毫秒。默认值为10000。
        /// </summary>
        public int ConnectionTimeout { get => connectionTimeout; set => connectionTimeout = value; }

        public ClientConfiguration() { }

        /// <summary>
        /// Overrides the 10000 ms default; the value is stored without any range check.
        /// </summary>
        public ClientConfiguration(int connectionTimeout) : this() { this.connectionTimeout = connectionTimeout; }
    }
}
