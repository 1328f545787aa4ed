using System.Net;
using System.Net.Sockets;

namespace miviVel.Tests
{
    /// <summary>
    /// Test helper: a loopback port nothing listens on, for the tests that start a server or try a
    /// closed port.
    /// </summary>
    internal static class TestPorts
    {
        /// <summary>A loopback port nothing listens on.</summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
