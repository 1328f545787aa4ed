namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// One exam data (image or cine) of an exam record.
    /// </summary>
    public class ExamData
    {
        /// <summary>The exam record it belongs to.</summary>
        public string ExamRecordId { get; set; }
    }
}
