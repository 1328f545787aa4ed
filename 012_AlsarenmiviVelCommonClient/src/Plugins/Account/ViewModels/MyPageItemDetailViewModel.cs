/*
 * Maps each item key on the "my" page to its translated label and to the page opened when the item
 * is used.
 */
using Alsaren.IUS.Common.Client.ViewModels;
using Alsaren.IUS.Common.Utilities;
using Alsaren.miviVel.Common.Client.Common.ViewModels;
using Alsaren.miviVel.Common.Client.Managers;
using Alsaren.miviVel.Common.Client.Managers.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Account.Interfaces;
using Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels.AssignTerminal;

namespace Alsaren.miviVel.Common.Client.Plugins.Account.ViewModels
{
    /// <summary>
    /// Keys serve both as translation keys for DisplayContent and as the switch values in
    /// OnNavigateCommandExecute.
    /// </summary>
    internal class MyPageItemConstant
    {
        public const string SystemSetting = "SystemSetting";
        public const string SystemInfo = "SystemInfo";
        public const string MyQrCode = "MyQRCode";
        public const string UltrasonicMachine = "UltrasonicMachine";
    }

    public class MyPageItemDetailViewModel : ItemDetailBaseViewModel
    {
        /// <summary>
        /// Recomputed on every read, so the label follows the current translation of Key.
        /// </summary>
        public string DisplayContent => TranslateHelper.Translate(Key);

        public MyPageItemDetailViewModel(string key) : base(key)
        {

        }

        protected override void OnNavigateCommandExecute(object sender)
        {
            var uiManager = AppManager.Instance.GetManager<IUIManager>();
            // Keys with no case, such as MyQrCode, make the command do nothing here; each matched
            // case opens a newly built page view model with the same display options.
            switch (Key)
            {
                case MyPageItemConstant.SystemInfo:
                    uiManager.ShowPageAsync<ISystemInfoPageViewModel>(new SystemInfoPageViewModel(), false, true, null, false);
                    break;
                case MyPageItemConstant.SystemSetting:
                    uiManager.ShowPageAsync<ISystemSettingPageViewModel>(new SystemSettingPageViewModel(), false, true, null, false);
                    break;
                case MyPageItemConstant.UltrasonicMachine:
                    uiManager.ShowPageAsync<IMyTerminalPageViewModel>(new MyTerminalPageViewModel(), false, true, null, false);
                    break;
                default:
                    break;
            }
        }
    }
}
