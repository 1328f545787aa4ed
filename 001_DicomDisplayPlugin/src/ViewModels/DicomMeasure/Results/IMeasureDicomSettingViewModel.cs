using Alsaren.IUS.Common.Client.Interfaces;

namespace DicomDisplayPlugin.ViewModels.DicomMeasure.Results
{
    /// <summary>
    /// The measurement settings page, shown in its registered window.
    /// </summary>
    public interface IMeasureDicomSettingViewModel : IPageViewModel
    {
    }
}
