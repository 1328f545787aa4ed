using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// A class.
    /// </summary>
    public class ClassMessage : Message
    {
        /// <summary>The class's id.</summary>
        public string Id { get; set; }

        /// <summary>The class's name.</summary>
        public string Name { get; set; }
    }
}
