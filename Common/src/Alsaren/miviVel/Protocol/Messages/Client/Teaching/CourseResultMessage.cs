using Alsaren.IUS.Common.Network.Transfer;

namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// The outcome of a CourseRequest.
    /// </summary>
    public class CourseResultMessage : Message
    {
        /// <summary>Result.</summary>
        public Alsaren.miviVel.Protocol.Infrastructures.Training.CourseResult Result { get; set; }
    }
}
