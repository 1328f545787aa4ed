using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// A channel showing one downloaded exam data.
    /// </summary>
    public class DisplayChannel : IDisplayChannel
    {
        /// <summary>
        /// Creates the channel on the exam data and its local file.
        /// </summary>
        public DisplayChannel(ExamData examData, string filePath)
        {
            ExamData = examData;
            FilePath = filePath;
        }

        /// <inheritdoc />
        public ExamData ExamData { get; }

        /// <summary>The exam data's local file that is shown.</summary>
        public string FilePath { get; }
    }
}
