namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// Starts, finishes or leaves a live course as its teacher; the answer is a CourseResultMessage.
    /// </summary>
    public class CourseRequest : ClientRequestMessage
    {
        /// <summary>Course id.</summary>
        public string CourseId { get; set; }

        /// <summary>What to do.</summary>
        public CourseOperation Operation { get; set; }
    }
}
