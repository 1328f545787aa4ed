using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.miviVelClient;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.Interfaces;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    /// <summary>
    /// The exam data of the Lorvizo workpage, shown on a display page.
    /// </summary>
    public class ExamDatasViewModel : AbstractExamDatasViewModel
    {
        /// <summary>Creates the list for the display page opened from the source (a list or the report editor).</summary>
        public ExamDatasViewModel(ViewModel source)
        {
            Source = source;
        }

        /// <summary>The list the display page was opened from.</summary>
        public ViewModel Source { get; }

        /// <summary>The exam data shown.</summary>
        public ExamData SelectedExamData { get; private set; }

        /// <summary>Fills the list.</summary>
        public void InitializeDatas(List<ExamData> examDatas) => AddItems(examDatas);

        /// <summary>Selects the exam data shown.</summary>
        public void SetSelectedExamData(ExamData examData)
        {
            SelectedExamData = examData;
            OnPropertyChanged(() => SelectedExamData);
        }

        /// <summary>Follows the grouping setting.</summary>
        protected override void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs)
        {
            IsGrouping = IssGroupbyApplication?.Value ?? false;
        }
    }
}
