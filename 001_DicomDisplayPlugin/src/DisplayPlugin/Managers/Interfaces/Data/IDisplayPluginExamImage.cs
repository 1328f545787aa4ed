namespace DisplayPlugin.Managers.Interfaces.Data
{
    /// <summary>
    /// An image saved from an exam.
    /// </summary>
    public interface IDisplayPluginExamImage
    {
        /// <summary>The exam data's id.</summary>
        string Id { get; set; }

        /// <summary>The exam record's id.</summary>
        string ExamRecordId { get; }

        /// <summary>The encoded image.</summary>
        byte[] ImageBytes { get; set; }

        /// <summary>The image file's extension.</summary>
        string FileExtension { get; set; }
    }
}
