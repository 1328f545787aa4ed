/*
 * Sets static server config flags, then starts an RTMP server and waits for console input.
 */
using System;

namespace RtmpServerNet {
    class Program {
        static void Main(string[] args) {
            DotnetRtmpServer.Net.Config.EnableLowPowerMode = true;
            DotnetRtmpServer.Net.Config.EnableProxyServer = false;
            DotnetRtmpServer.Net.Config.EnableHttpFlvExtension = false;
            DotnetRtmpServer.Net.Config.EnableHlsExtension = false;
            new DotnetRtmpServer.Net.RtmpServer().Start();
            // Blocks Main until console input arrives, so the process doesn't exit as soon as
            // Start returns.
            Console.Read();
        }
    }
}
