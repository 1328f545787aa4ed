using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Managers.Lorvizo.Measure;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// Exam data (images and cines) and their downloads.
    /// </summary>
    public interface IExamDataManager
    {
        /// <summary>Raised as an exam data's download progresses.</summary>
        event EventHandler<ExamDataDownloadArgs> ExamDataDownloadInfoChanged;

        /// <summary>The exams listed.</summary>
        IEnumerable<ExamData> ExamDatas { get; }

        /// <summary>Reloads the selected exams' data.</summary>
        Task GetSelectedExamDatasAsync(bool showBusy);

        /// <summary>Tells the exam list that a quality-control score was submitted.</summary>
        Task ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e);

        /// <summary>Raised when quality control scores were submitted.</summary>
        event EventHandler OnSubmitQCHandler;

        /// <summary>The average quality control score of the exam.</summary>
        double averageScore { get; }

        /// <summary>Whether the average score shows.</summary>
        bool IfShowAverageScore { get; }

        /// <summary>Forgets the exam data loaded.</summary>
        void Clear_examDatas();
    }
}
