// Stand-in for the DotnetRtmpServer.Net library (not served by any registry): only the members
// RtmpServerNet calls, plus the port the stand-in listens on.
namespace DotnetRtmpServer.Net
{
    /// <summary>
    /// Static settings read when the server starts.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// Lower CPU use at the cost of latency (kept, not acted on by the stand-in).
        /// </summary>
        public static bool EnableLowPowerMode { get; set; }

        /// <summary>
        /// Proxy other RTMP servers (kept, not acted on by the stand-in).
        /// </summary>
        public static bool EnableProxyServer { get; set; }

        /// <summary>
        /// Serve HTTP-FLV beside RTMP (kept, not acted on by the stand-in).
        /// </summary>
        public static bool EnableHttpFlvExtension { get; set; }

        /// <summary>
        /// Serve HLS beside RTMP (kept, not acted on by the stand-in).
        /// </summary>
        public static bool EnableHlsExtension { get; set; }

        /// <summary>
        /// The RTMP port on loopback; 1935 unless the environment variable RTMP_PORT names another.
        /// </summary>
        public static int RtmpPort { get; set; } =
            int.TryParse(System.Environment.GetEnvironmentVariable("RTMP_PORT"), out var port) ? port : 1935;
    }
}
