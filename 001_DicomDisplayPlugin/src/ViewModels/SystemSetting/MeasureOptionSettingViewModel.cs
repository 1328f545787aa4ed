/*
 * Builds the measurement options page from settings parameters. Each option view model wraps a
 * parameter fetched from the system setting manager by its ParameterConstant name and parameter
 * type. The options are arranged in three ordered groups, and each is created with AutoSave =
 * false. OptionSettingWindowViewModel persists them with SaveUserCommonSetting on Confirm.
 * Otherwise it calls RecoverDefaultValue, which calls ResetValue on every option in every group.
 */
using System.Collections.ObjectModel;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Setting.ConfigModel.Parameters;

namespace DicomDisplayPlugin.ViewModels.SystemSetting
{
    public class MeasureOptionSettingViewModel : ViewModel
    {
        private readonly ISystemSettingManager _systemManager;

        public ObservableCollection<SettingOptionGroupViewModel> GroupCollection { get; }

        public MeasureOptionSettingViewModel()
        {
            _systemManager = AppManager.Instance.GetManager<ISystemSettingManager>();
            GroupCollection = new ObservableCollection<SettingOptionGroupViewModel>();
            LoadParameters();
        }

        /// <summary>
        /// Visits each option of each group; the value restored is whatever each option's
        /// ResetValue gives.
        /// </summary>
        public void RecoverDefaultValue()
        {
            foreach (var group in GroupCollection)
            {
                foreach (var option in group.SettingOptions)
                {
                    option.ResetValue();
                }
            }
        }

        /// <summary>
        /// Groups and options appear in the order they are added here. The type argument of
        /// GetParameter must match the parameter stored under that name, for example
        /// EnumStringParameter for CursorType.
        /// </summary>
        private void LoadParameters()
        {
            //Group0
            var group0 = new SettingOptionGroupViewModel() { Description = ParameterConstant.GroupCursorType };
            // The cursor type uses the image variant of the enum option, while the other enum
            // settings use the plain one.
            group0.AddOption(new ImageEnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>(ParameterConstant.CursorType)) { AutoSave = false });
            group0.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>(ParameterConstant.ShapeCursorSize)) { AutoSave = false });
            GroupCollection.Add(group0);

            //Group1: Result Window
            var group1 = new SettingOptionGroupViewModel() { Description = ParameterConstant.GroupResultWindowSetting };
            // The result window group has a toggle for showing the window, plus its location and
            // font size.
            group1.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>(ParameterConstant.ShowResultWindow)) { AutoSave = false });
            group1.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>(ParameterConstant.ShowResultLocation)) { AutoSave = false });
            group1.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>(ParameterConstant.ShowResultFontSize)) { AutoSave = false });
            GroupCollection.Add(group1);

            //Group2
            var group2 = new SettingOptionGroupViewModel() { Description = ParameterConstant.GroupDisplay };
            // The display group has three toggles and the annotation font size, which
            // AnnotationTextItemViewModel reads through the measure settings.
            group2.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>(ParameterConstant.ShowCursorLine)) { AutoSave = false });
            group2.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>(ParameterConstant.ShowStandardLine)) { AutoSave = false });
            group2.AddOption(new BoolOptionViewModel(_systemManager.GetParameter<BoolParameter>(ParameterConstant.HoldMeasureLine)) { AutoSave = false });
            group2.AddOption(new EnumStringOptionViewModel(_systemManager.GetParameter<EnumStringParameter>(ParameterConstant.AnnotationFontSize)) { AutoSave = false });
            GroupCollection.Add(group2);
        }
    }
}
