using Alsaren.IUS.Common.Client.Interfaces;

namespace miviVel.Windows.Displayers.AlsarenDisplayer.ViewModels
{
    /// <summary>
    /// The quality-control scoring page of an exam data.
    /// </summary>
    public interface IQCScrorePageViewModel : IPageViewModel
    {
    }
}
