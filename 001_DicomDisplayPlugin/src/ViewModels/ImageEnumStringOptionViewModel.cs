using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels
{
    /// <summary>
    /// Same behaviour as its base; a separate type only.
    /// </summary>
    public class ImageEnumStringOptionViewModel : EnumStringOptionViewModel
    {
        public ImageEnumStringOptionViewModel(EnumStringParameter parameter)
            : base(parameter)
        {
        }
    }
}
