/*
 * Tests a client leaf against a server leaf in the same process. The first test connects to a
 * started server that has no handlers, so a request with a 300 ms timeout fails as a SendException
 * wrapping a TimeoutException. Closing that leaf then reports it closed and offline. The second
 * test aims a leaf at a port nothing listens on; it is offline at once and refuses to send.
 */
using Alsaren.IUS.Common.Client.Exceptions;
using Alsaren.IUS.Common.Network.Leaf;
using Alsaren.IUS.Common.Network.Tcp;
using Alsaren.miviVel.Protocol.Initializers;
using Alsaren.miviVel.Protocol.Messages.Upgrade;
using Xunit;

namespace miviVel.Tests.Common
{
    public class LeafTests
    {
        [Fact]
        public void UnansweredRequestTimesOutAndClosedLeafGoesOffline()
        {
            UpgradeTagsInitializer.Initialize();
            // The server is given port 0, and the port it ends up on is read back from server.Port
            // to build the client's address.
            using (var server = new ServerLeaf(0))
            {
                server.Start();
                var leaf = new ClientLeaf(new LeafIdContext(), LeafMode.ClientC, new TcpCreator("127.0.0.1:" + server.Port));
                Assert.True(leaf.Online);

                // A request the server leaves unanswered times out as a send failure.
                var ex = Assert.Throws<SendException>(() => leaf.Send(leaf.ApplyToken(), new GetUpgradeUrlRequest(), 300));
                Assert.IsType<System.TimeoutException>(ex.InnerException);
                leaf.Close();
                Assert.True(leaf.IsClosed);
                Assert.False(leaf.Online);
            }
        }

        [Fact]
        public void LeafToClosedPortIsOfflineAndRefusesToSend()
        {
            // Nothing is started on this port in the test, so the leaf's connection finds no
            // listener.
            var port = TestPorts.FreePort();
            var leaf = new ClientLeaf(new LeafIdContext(), LeafMode.ClientC, new TcpCreator("127.0.0.1:" + port));
            Assert.False(leaf.Online);
            Assert.Throws<SendException>(() => leaf.Send(leaf.ApplyToken(), new GetUpgradeUrlRequest(), 1000));
        }
    }
}
