/*
 * Removes the shortcuts and the Windows uninstall registry entries left by the installer. Each
 * method is best effort: all exceptions are swallowed, so a missing item or denied access never
 * stops the rest of the uninstall, which calls these methods after its files are deleted.
 */
using System;
using System.IO;
using Microsoft.Win32;

namespace Uninstaller
{
    internal class InstallHelper
    {
        /// <summary>
        /// 删除桌面快捷方式
        /// </summary>
        /// <param name="description"></param>
        public static void DeleteDesktopShortcut(string description)
        {
            try
            {
                string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                string linkPath = Path.Combine(desktopPath, description + ".lnk");
                // Only one desktop shortcut is removed: the fixed-name link is looked for only
                // when the link named after description is absent.
                if (File.Exists(linkPath))
                {
                    File.Delete(linkPath);
                }
                else
                {//新安装时会统一快捷方式的名称問FLYINSONO，这里增加处理逻辑
                    linkPath = Path.Combine(desktopPath, "FLYINSONO.lnk");
                    if (File.Exists(linkPath))
                    {
                        File.Delete(linkPath);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 删除开始菜单快捷方式
        /// </summary>
        /// <param name="description"></param>
        /// <param name="menuName"></param>
        public static void DeleteProgramsShortcut(string description, string menuName)
        {
            try
            {
                string rootPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), menuName);
                string linkPath = Path.Combine(rootPath, description + ".lnk");
                // File.Delete does nothing for a missing file, but Directory.Delete is not
                // recursive, so the menu folder goes only once it is empty; otherwise the
                // exception is swallowed.
                File.Delete(linkPath);
                Directory.Delete(rootPath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 删除卸载注册表
        /// </summary>
        public static void DeleteUninstallInformation()
        {
            try
            {
                var localMachine = Registry.LocalMachine;
                // Opening for write needs administrator rights; without them the exception lands
                // in the outer catch and no entry is removed. A missing key gives null, which the
                // ?. calls skip.
                var uninstall = localMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Uninstall", true);
                // Each DeleteSubKey has its own try because it throws when the subkey is absent,
                // and one missing entry must not keep the other from being deleted.
                try
                {
                    uninstall?.DeleteSubKey(@"{FF1C7F24-CD3C-4BB3-A2BB-D7033142E40B}");
                }
                catch
                {
                }

                try
                {
                    uninstall?.DeleteSubKey(@"FLYINSONO");//新安装时会统一为FLYINSONO，这里增加处理逻辑。
                }
                catch
                {
                }

                uninstall?.Dispose();

                // The same two entries are removed again under WOW6432Node, the view where 32-bit
                // programs register on 64-bit Windows.
                var uninstallX64 = localMachine.OpenSubKey(@"Software\WOW6432Node\Microsoft\Windows\CurrentVersion\Uninstall", true);

                try
                {
                    uninstallX64?.DeleteSubKey(@"{FF1C7F24-CD3C-4BB3-A2BB-D7033142E40B}");
                }
                catch
                {
                }

                try
                {
                    uninstallX64?.DeleteSubKey(@"FLYINSONO"); //新安装时会统一为FLYINSONO，这里增加处理逻辑。
                }
                catch
                {
                }
                uninstallX64?.Dispose();
            }
            catch
            {
            }
        }
    }
}
