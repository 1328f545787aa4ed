namespace Alsaren.miviVel.Protocol.Messages.Client.Report
{
    /// <summary>
    /// Stores a report of an exam on the server (a report of the same id is replaced).
    /// </summary>
    public class UploadReportRequest : ClientRequestMessage
    {
        /// <summary>The exam record's id.</summary>
        public string ExamRecordId { get; set; }

        /// <summary>The report.</summary>
        public ReportMessage Report { get; set; }
    }
}
