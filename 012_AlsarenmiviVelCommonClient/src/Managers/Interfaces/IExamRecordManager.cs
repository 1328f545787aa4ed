using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Args;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.RemoteConsultation;
using Alsaren.miviVel.Protocol.Messages.Client.Lorvizo.TerminalDatas;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The exams of the account.
    /// </summary>
    public interface IExamRecordManager
    {
        /// <summary>Whether the exam shown came from remote diagnosis.</summary>
        bool IfFromRemoteDiagnosis { get; set; }

        /// <summary>Whether the exam shown came from a chat.</summary>
        bool IfFromChat { get; set; }

        /// <summary>The exam shown.</summary>
        ExamRecord SelectedExamRecord { get; set; }

        /// <summary>The exam opened from a chat.</summary>
        string ExamRecordIdOfChat { get; set; }

        /// <summary>Whether the quality control command shows its score text.</summary>
        bool OnChangeQCScoreCommandDiscription { get; set; }

        /// <summary>The same, for the DICOM display plug-in.</summary>
        bool ThirdDicomOnChangeQCScoreCommandDiscription { get; set; }

        /// <summary>Whether the multi-image display closes.</summary>
        bool IfCloseMultiDisplayPanelViewModel { get; set; }
    }
}
