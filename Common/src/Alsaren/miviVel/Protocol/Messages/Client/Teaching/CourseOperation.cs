namespace Alsaren.miviVel.Protocol.Messages.Client.Teaching
{
    /// <summary>
    /// What a CourseRequest does.
    /// </summary>
    public enum CourseOperation
    {
        /// <summary>Start the course.</summary>
        Start,

        /// <summary>Finish the course.</summary>
        Finish,

        /// <summary>Leave the course (it keeps running).</summary>
        Leave,
    }
}
