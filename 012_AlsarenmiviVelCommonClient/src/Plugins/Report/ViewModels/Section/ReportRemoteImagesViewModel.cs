using System;
using System.Linq;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Data.Report;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;
using Alsaren.miviVel.Report.Models;

namespace Alsaren.miviVel.Common.Client.Plugins.Report.ViewModels.Section
{
    /// <summary>
    /// The exam's images on the server, in groups, that the report can show.
    /// </summary>
    public class ReportRemoteImagesViewModel : AbstractExamDatasViewModel
    {
        /// <summary>Lists the exam data of the report's exam.</summary>
        public ReportRemoteImagesViewModel(ReportData reportData)
        {
            var recordId = reportData?.ExamRecord?.Id;
            AddItems((ExamDataManager?.ExamDatas ?? Enumerable.Empty<Managers.Interfaces.Data.ExamData>()).Where(d => d.ExamRecordId == recordId).ToList());
        }

        /// <summary>The report's value the images are chosen for; null when none.</summary>
        public IElementValue ElementValue { get; private set; }

        /// <summary>Marks the images of the value as selected.</summary>
        public void SetReportElementValue(IElementValue elementValue)
        {
            ElementValue = elementValue;
            OnPropertyChanged(() => ElementValue);
        }

        /// <summary>Follows the grouping setting.</summary>
        protected override void OnIsGroupbyApplicationValueChanged(object sender, EventArgs eventArgs)
        {
            IsGrouping = IssGroupbyApplication?.Value ?? false;
        }
    }
}
