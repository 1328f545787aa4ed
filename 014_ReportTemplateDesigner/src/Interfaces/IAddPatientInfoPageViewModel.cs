using Alsaren.IUS.Common.Client.Interfaces;

namespace ReportTemplateDesigner.Interfaces
{
    /// <summary>
    /// The dialog that adds the patient-info table; the UI manager maps it to its window.
    /// </summary>
    public interface IAddPatientInfoPageViewModel : IPageViewModel
    {
    }
}
