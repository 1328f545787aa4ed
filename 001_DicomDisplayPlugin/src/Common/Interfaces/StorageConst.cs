/*
 * Adds the file and folder names used for this plugin's settings to the inherited constants.
 * Setting.conf and UserCommonSetting.conf are file names, and DicomDisplayPlugin and Settings are
 * folder names; none of them contain separators. Because these are const, their values are
 * compiled into any code that reads them.
 */
using DisplayPlugin.Managers.Interfaces.Data;

namespace DicomDisplayPlugin.Common.Interfaces
{
    public class StorageConst : DisplayPluginStorageConst
    {
        /// <summary>
        /// 系统设定档文件名.conf
        /// </summary>
        public const string SettingName = "Setting.conf";
        /// <summary>
        /// UserCommonSetting.conf
        /// </summary>
        public const string UserCommonSettingName = "UserCommonSetting.conf";
        /// <summary>
        /// DicomDisplayPlugin
        /// </summary>
        public const string DicomDisplayPluginFolder = "DicomDisplayPlugin";
        /// <summary>
        /// Settings
        /// </summary>
        public const string SettingsFolder = "Settings";
    }
 }
