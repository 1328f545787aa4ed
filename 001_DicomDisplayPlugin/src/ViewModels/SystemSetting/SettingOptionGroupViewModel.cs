/*
 * A group of setting options with a description, shown together on the options page. AddOption
 * appends to SettingOptions, so the order of calls is the display order, and the collection can be
 * replaced through its public setter.
 */
using System.Collections.ObjectModel;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Interface;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels.SystemSetting
{
    public class SettingOptionGroupViewModel : ViewModel
    {
        public ObservableCollection<ISettingOptionViewModel> SettingOptions { get; set; }

        public SettingOptionGroupViewModel()
        {
            SettingOptions = new ObservableCollection<ISettingOptionViewModel>();
        }

        public void AddOption(ISettingOptionViewModel optioin)
        {
            SettingOptions.Add(optioin);
        }
    }
}
