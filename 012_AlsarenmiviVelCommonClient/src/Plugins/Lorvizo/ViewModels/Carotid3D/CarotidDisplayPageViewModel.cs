using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.miviVel.Common.Client.Managers.Interfaces.Page;

namespace Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels.Carotid3D
{
    /// <summary>
    /// The page showing carotid 3D exam data.
    /// </summary>
    public class CarotidDisplayPageViewModel : ModalPageViewModel, ICarotidDisplayPageViewModel
    {
        /// <summary>Shows the exam data.</summary>
        public CarotidDisplayPageViewModel(ExamDatasViewModel examDatasViewModel)
        {
            ExamDatasViewModel = examDatasViewModel;
        }

        /// <summary>The exam data shown.</summary>
        public ExamDatasViewModel ExamDatasViewModel { get; private set; }

        /// <inheritdoc />
        public void ChangeExamDatasViewModel(ExamDatasViewModel examDatasViewModel)
        {
            ExamDatasViewModel = examDatasViewModel;
            OnPropertyChanged(() => ExamDatasViewModel);
        }
    }
}
