using System;
using System.IO;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Xunit;

namespace miviVel.Tests.CommonClient
{
    /// <summary>
    /// Test helper: starts the server stand-in over a new temporary folder with the given accounts
    /// ("name:password"), connects a cloud client to it and registers it; disposes both and
    /// deletes the folder afterwards.
    /// </summary>
    public abstract class ServerTestBase : IDisposable
    {
        protected readonly string _folder = Path.Combine(Path.GetTempPath(), "012-" + Guid.NewGuid().ToString("N"));
        protected readonly Alsaren.IUS.Common.Network.Leaf.ServerLeaf _server;
        protected readonly CloudClientManager _cloud;

        protected ServerTestBase(params string[] accounts)
        {
            Directory.CreateDirectory(_folder);
            _server = miviVelServer.Program.Start(0, _folder, null, accounts);
            _cloud = new CloudClientManager("127.0.0.1:" + _server.Port);
            Assert.True(_cloud.Connect());
            AppManager.Instance.RegisterManager<IvCloudClientManager>(_cloud);
        }

        public void Dispose()
        {
            _cloud.Dispose();
            _server.Dispose();
            Directory.Delete(_folder, true);
        }
    }
}
