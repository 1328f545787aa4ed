namespace Alsaren.miviVel.ReportTemplate.ViewModel.Interfaces
{
    /// <summary>
    /// The view model of an element the report fills with data (input text, selectors, dates,
    /// input images).
    /// </summary>
    public interface IInputElementViewModel : IElementViewModel
    {
        /// <summary>
        /// Whether the element is bound to data, as a template needs before it is saved.
        /// </summary>
        bool RequiredSettingFinished();
    }
}
