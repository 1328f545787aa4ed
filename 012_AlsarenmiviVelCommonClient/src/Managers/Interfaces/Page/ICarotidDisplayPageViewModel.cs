using Alsaren.IUS.Common.Client.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Lorvizo.ViewModels;

namespace Alsaren.miviVel.Common.Client.Managers.Interfaces.Page
{
    /// <summary>
    /// The page showing carotid 3D exam data.
    /// </summary>
    public interface ICarotidDisplayPageViewModel : IPageViewModel
    {
        /// <summary>Shows other exam data on the open page.</summary>
        void ChangeExamDatasViewModel(ExamDatasViewModel examDatasViewModel);
    }
}
