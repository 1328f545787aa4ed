using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Lorvizo
{
    /// <summary>
    /// The exam shown and where it was opened from, shared by the pages that show it.
    /// </summary>
    public class ExamRecordManager : IExamRecordManager
    {
        /// <inheritdoc />
        public bool IfFromRemoteDiagnosis { get; set; }

        /// <inheritdoc />
        public bool IfFromChat { get; set; }

        /// <inheritdoc />
        public ExamRecord SelectedExamRecord { get; set; }

        /// <inheritdoc />
        public string ExamRecordIdOfChat { get; set; }

        /// <inheritdoc />
        public bool OnChangeQCScoreCommandDiscription { get; set; }

        /// <inheritdoc />
        public bool ThirdDicomOnChangeQCScoreCommandDiscription { get; set; }

        /// <inheritdoc />
        public bool IfCloseMultiDisplayPanelViewModel { get; set; }
    }
}
