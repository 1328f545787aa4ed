namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The property panel of the selected element.
    /// </summary>
    public interface IElementSettingViewModel
    {
    }
}
