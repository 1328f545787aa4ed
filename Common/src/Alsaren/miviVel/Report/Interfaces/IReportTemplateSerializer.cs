namespace Alsaren.miviVel.Report.Interfaces
{
    /// <summary>
    /// Writes a template to a file and reads it back.
    /// </summary>
    public interface IReportTemplateSerializer
    {
        /// <summary>
        /// Writes the document to the file.
        /// </summary>
        void Serialize(string filePath, IReportTemplateDocument document);

        /// <summary>
        /// Reads the document from the file; null when it is missing or cannot be read.
        /// </summary>
        IReportTemplateDocument DeSerialize(string filePath);
    }
}
