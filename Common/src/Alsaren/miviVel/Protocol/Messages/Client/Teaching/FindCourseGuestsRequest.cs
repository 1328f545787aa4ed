namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// Lists the guests of a course.
    /// </summary>
    public class FindCourseGuestsRequest : ClientRequestMessage
    {
        /// <summary>Course id.</summary>
        public string CourseId { get; set; }
    }
}
