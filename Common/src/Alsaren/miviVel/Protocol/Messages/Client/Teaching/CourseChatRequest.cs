namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// Signalling of a course's live chat between its teacher and a guest; the answer is a CourseChatResult.
    /// </summary>
    public class CourseChatRequest : ClientRequestMessage
    {
        /// <summary>Course id.</summary>
        public string CourseId { get; set; }

        /// <summary>The guest.</summary>
        public string MemberId { get; set; }

        /// <summary>Invite (Add), cancel or hang up (Delete), push again (Update).</summary>
        public LiveTalking.ClientMessageOperationType Operation { get; set; }
    }
}
