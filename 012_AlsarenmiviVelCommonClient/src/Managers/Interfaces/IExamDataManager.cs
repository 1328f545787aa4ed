using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces
{
    /// <summary>
    /// The client's exam data: the exams listed and their refresh.
    /// </summary>
    public interface IExamDataManager
    {
        /// <summary>The exams listed.</summary>
        IEnumerable<ExamData> ExamDatas { get; }

        /// <summary>Reloads the selected exams' data.</summary>
        Task GetSelectedExamDatasAsync(bool showBusy);

        /// <summary>Tells the exam list that a quality-control score was submitted.</summary>
        Task ExamDataManager_OnSubmitQCHandler(object sender, EventArgs e);
    }
}
