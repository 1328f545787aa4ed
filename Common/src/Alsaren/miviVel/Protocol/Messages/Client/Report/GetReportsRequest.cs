namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// Asks for the reports of an exam.
    /// </summary>
    public class GetReportsRequest : ClientRequestMessage
    {
        /// <summary>The exam record's id.</summary>
        public string ExamRecordId { get; set; }
    }
}
