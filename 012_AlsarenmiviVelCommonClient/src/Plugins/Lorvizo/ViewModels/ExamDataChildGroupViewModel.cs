/*
 * Holds a selectable group of exam data view models, with helpers that number the items by their
 * position and select them all.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels
{
    public class ExamDataChildGroupViewModel : ViewModel
    {
        bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }
        public ObservableCollection<ExamDataViewModel> ExamDatas { get; }
        public ICommand SelectExamDataGroupCommand { get; }
        public ExamDataChildGroupViewModel()
        {
            ExamDatas = new ObservableCollection<ExamDataViewModel>();
            // The command only ever sets IsSelected to true; clearing it is left to code that sets
            // the property directly.
            SelectExamDataGroupCommand = new RelayCommand(() => 
            {
                IsSelected = true;
            });
        }

        /// <summary>
        /// 重新修正影像序号
        /// </summary>
        public void ReOrderExamData()
        {
            // Numbers items from 1 in collection order; for example, three items get 1, 2 and 3.
            // Calling this after a reorder or removal keeps DedicatedIndex contiguous.
            int index = 0;
            foreach (var examData in ExamDatas)
            {
                index++;
                examData.DedicatedIndex = index;
            }
        }

        public void SelectedAllExamData() 
        {
            foreach (var item in ExamDatas)
            {
                item.SetSelected();
            }
        }
    }
}
