using System;
using System.Linq;
using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Initializers
{
    /// <summary>
    /// Registers the messages of the client protocol, so the leaf reads them off the wire.
    /// </summary>
    public static class ClientTagsInitializer
    {
        /// <summary>
        /// Registers every message class of <c>Alsaren.miviVel.Protocol.Messages.Client*</c>,
        /// <c>Messages.Login</c> and <c>Messages.Storage</c>, and the common result and echo.
        /// </summary>
        public static void Initialize()
        {
            var register = typeof(MessageTags).GetMethod(nameof(MessageTags.Register));
            var types = typeof(ClientTagsInitializer).Assembly.GetTypes()
                .Where(t => t.IsSubclassOf(typeof(Message)) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null)
                .Where(t => t.Namespace != null && (t.Namespace.StartsWith("Alsaren.miviVel.Protocol.Messages.Client")
                    || t.Namespace == "Alsaren.miviVel.Protocol.Messages.Login" || t.Namespace == "Alsaren.miviVel.Protocol.Messages.Storage"
                    || t.Namespace == "Alsaren.miviVel.Protocol.Messages.RegisterAccount"))
                .Concat(new[] { typeof(ResultMessage), typeof(EchoMessage) });
            foreach (var type in types)
            {
                register.MakeGenericMethod(type).Invoke(null, null);
            }
        }
    }
}
