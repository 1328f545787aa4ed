namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Data
{
    /// <summary>
    /// An AI diagnosis image kept in the exam record's local AIDiagnosisImages folder.
    /// </summary>
    public class AIDiagnosisImage
    {
        /// <summary>Keeps the image of the exam record.</summary>
        public AIDiagnosisImage(string name, byte[] data, string examRecordId, double pixelLength)
        {
            Name = name;
            Data = data;
            ExamRecordId = examRecordId;
            PixelLength = pixelLength;
        }

        /// <summary>The image's name ("examDataId-index").</summary>
        public string Name { get; }

        /// <summary>The image's bytes.</summary>
        public byte[] Data { get; }

        /// <summary>The exam record.</summary>
        public string ExamRecordId { get; }

        /// <summary>The length of a pixel.</summary>
        public double PixelLength { get; }
    }
}
