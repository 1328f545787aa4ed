namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// A Word document generated from a report.
    /// </summary>
    public interface IReportWordDocument
    {
        /// <summary>
        /// Writes the document to a file.
        /// </summary>
        void Save(string fileName);

        /// <summary>
        /// Writes the document to a stream.
        /// </summary>
        void Save(System.IO.Stream stream);
    }
}
