/*
 * Dialog view model around the measure options page. Confirm saves the user common settings, marks
 * the dialog as saved and requests close. Cancel only requests close. Every close request passes
 * through the override, which resets all options unless a save has happened.
 */
using System.Linq.Expressions;
using DicomDisplayPlugin.Common.Interfaces;
using DicomDisplayPlugin.Manager;
using DicomDisplayPlugin.Managers;
using Alsaren.IUS.Common.Client.ViewModels;

namespace DicomDisplayPlugin.ViewModels.SystemSetting
{
    public class OptionSettingWindowViewModel : BasePageViewModel, IOptionSettingWindowViewModel
    {
        private bool _isSave;
        private readonly ISystemSettingManager _systemSettingManager;
        public ButtonCommand SaveCommand { get; }
        public ButtonCommand CancelCommand { get; }
        public MeasureOptionSettingViewModel MeasureOptionSettingViewModel { get; set; }

        public OptionSettingWindowViewModel()
        {
            _systemSettingManager = AppManager.Instance.GetManager<ISystemSettingManager>();
            SaveCommand = new ButtonCommand(OnSaveExecute,"Confirm");
            CancelCommand = new ButtonCommand(OnCloseExecute,"Cancel");
            MeasureOptionSettingViewModel = new MeasureOptionSettingViewModel();
        }

        private void OnSaveExecute(object obj)
        {
            _systemSettingManager.SaveUserCommonSetting();
            // Set before the close request so the override skips the reset.
            _isSave = true;
            OnClosedRequest();
        }

        private void OnCloseExecute(object obj)
        {
            OnClosedRequest();
        }

        protected override void OnClosedRequest()
        {
            // _isSave is never cleared, so after one save every later close on this instance also
            // skips the reset.
            if (!_isSave)
            {
                MeasureOptionSettingViewModel.RecoverDefaultValue();
            }
            base.OnClosedRequest();
        }
    }
}
