/*
 * Supplies the uninstaller's UI strings in Chinese or English. CurrentLanguage builds one instance
 * on first access, choosing by whether the current culture is "zh-CN", and caches it, so a later
 * culture change does not change the strings.
 */
using System.Globalization;
using System.IO;

namespace Uninstaller
{
    class Language
    {
        /// <summary>
        /// Checked once, when the class is first used; it picks which AppName the Chinese strings
        /// carry.
        /// </summary>
        private static bool _isAllInOne = Directory.Exists(
            Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "PersonalFlyinsonoDependencies"));

        private static Language _currentLanguage;

        public string UninstallFailed { get; private set; }

        public string UninstallHint { get; private set; }

        public string AppName { get; private set; }

        public string UninstallWizard { get; private set; }

        /// <summary>
        /// Reads the culture on every call, unlike CurrentLanguage, which keeps its first choice.
        /// </summary>
        public static bool IsChinese { get { return CultureInfo.CurrentCulture.Name == "zh-CN"; } }

        public static Language CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null)
                {
                     if (CultureInfo.CurrentCulture.Name == "zh-CN")
                     {
                         _currentLanguage = new Language
                         {
                             UninstallFailed = "卸载失败，请重新安装后再次尝试。",
                             UninstallHint = "正在卸载...",
                             AppName = _isAllInOne ? "FLYINSONO" : "杏聆荟",
                             UninstallWizard = "卸载向导"
                         };
                     }
                     else
                     {
                         _currentLanguage = new Language
                         {
                             UninstallFailed = "Uninstall failed，please re-install and try again.",
                             UninstallHint = "Uninstalling...",
                             AppName = "FLYINSONO",
                             UninstallWizard = "Uninstall Wizard"
                         };
                     }
                }
                // Every later call returns this cached instance.
                return _currentLanguage;
            }
        }
    }
}
