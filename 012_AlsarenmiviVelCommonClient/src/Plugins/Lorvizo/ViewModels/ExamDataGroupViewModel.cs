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
    /// A group of exam data (one application) in the review list.
    /// </summary>
    public class ExamDataGroupViewModel : ViewModel
    {
        /// <summary>Creates the group; the action opens an exam data's display page.</summary>
        public ExamDataGroupViewModel(bool isImageDisplay, Action<ExamData> showDisplayPage)
        {
            IsImageDisplay = isImageDisplay;
            _showDisplayPage = showDisplayPage;
        }

        private readonly Action<ExamData> _showDisplayPage;

        /// <summary>Is image display.</summary>
        public bool IsImageDisplay { get; }

        /// <summary>The group's exam data.</summary>
        public ObservableCollection<ExamDataViewModel> ExamDatas { get; } = new ObservableCollection<ExamDataViewModel>();

        /// <summary>The group's sub-groups.</summary>
        public ObservableCollection<ExamDataChildGroupViewModel> ChildGroups { get; } = new ObservableCollection<ExamDataChildGroupViewModel>();

        /// <summary>Adds an exam data not in the group yet.</summary>
        public void AddExamData(ExamDataViewModel examData)
        {
            if (ExamDatas.All(x => x.Id != examData.Id))
            {
                ExamDatas.Add(examData);
            }
        }

        /// <summary>Opens the exam data's display page.</summary>
        public void Show(ExamData examData) => _showDisplayPage?.Invoke(examData);
    }
}
