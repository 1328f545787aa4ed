using Alsaren.Modules.ExamInfoModule;

namespace Alsaren.Modules.ClipboardModule
{
    /// <summary>
    /// A saved image of an exam.
    /// </summary>
    public class ClipImage
    {
        /// <summary>Makes the image saved in <paramref name="filePath"/> during <paramref name="scan"/>.</summary>
        public ClipImage(string filePath, ScanInfo scan)
        {
            FilePath = filePath;
            Scan = scan;
        }

        /// <summary>The image file.</summary>
        public string FilePath { get; private set; }

        /// <summary>The scan it was saved in.</summary>
        public ScanInfo Scan { get; private set; }
    }
}
