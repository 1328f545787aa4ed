using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.LiveTalking
{
    /// <summary>
    /// The state a ChatRequest left the talk in.
    /// </summary>
    public class LiveStateResult : Message
    {
        /// <summary>State.</summary>
        public LiveStates State { get; set; }
    }
}
