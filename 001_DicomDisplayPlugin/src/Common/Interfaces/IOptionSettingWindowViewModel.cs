using Alsaren.IUS.Common.Client.Interfaces;

namespace DicomDisplayPlugin.Common.Interfaces
{
    /// <summary>
    /// The options page, shown in its registered window.
    /// </summary>
    public interface IOptionSettingWindowViewModel : IPageViewModel
    {
    }
}
