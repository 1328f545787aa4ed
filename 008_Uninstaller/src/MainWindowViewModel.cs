/*
 * Runs an uninstall wizard's work on a pool thread once the window is shown, reporting a 0–100
 * percentage through the bindable Progress property. OnUninstall kills running program processes,
 * counts every file and folder to remove, and calls DeleteDir to walk those trees. It then removes
 * shortcuts and uninstall information, and starts a hidden batch file that clears what is left.
 * Both success and failure end with an application shutdown marshalled to the window's dispatcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Uninstaller
{
    internal class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used only for its Dispatcher, so the pool thread can show messages and shut the
        /// application down on the UI thread.
        /// </summary>
        private readonly Window _window;
        /// <summary>
        /// Evaluated once, when the view model is created, from whether that dependency folder sits
        /// beside the running executable; it decides which extra processes are killed and which
        /// shortcut name is used.
        /// </summary>
        private readonly bool _isAllInOne = Directory.Exists(
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersonalFlyinsonoDependencies"));
        private int _progress;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 获取是否为颈动脉
        /// </summary>
        public bool IsCarotid => OEMHelper.IsCarotid;

        public string Title => Language.CurrentLanguage.AppName + " - " + Language.CurrentLanguage.UninstallWizard;

        public string Version
        {
            get
            {
                // Only non-carotid builds that are not all-in-one show the assembly version; every
                // other build shows the fixed string below.
                if (!IsCarotid && !_isAllInOne)
                {
                    return Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }

                return "1.0.0.0";
            }
        }

        public string UninstallHint => Language.CurrentLanguage.UninstallHint;

        public string CurrentLanguage => System.Globalization.CultureInfo.CurrentCulture.Name;

        /// <summary>
        /// 进度
        /// </summary>
        public int Progress
        {
            get => _progress;
            private set
            {
                // Progress is only raised when the value actually changes, so repeated equal
                // percentages from DeleteDir do not flood the binding.
                if (Math.Abs(_progress - value) > 0.0001)
                {
                    _progress = value;
                    OnPropertyChanged("Progress");
                }
            }
        }

        public MainWindowViewModel(Window window)
        {
            _window = window;
        }

        public void OnShow()
        {
            try
            {
                // The uninstall runs off the UI thread so the window stays responsive and can
                // redraw progress while files are deleted.
                ThreadPool.QueueUserWorkItem(OnUninstall);
            }
            catch (Exception)
            {
                MessageBox.Show(Language.CurrentLanguage.UninstallFailed, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                Application.Current.Shutdown(0);
            }
        }

        /// <summary>
        /// 递归删除文件夹
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="root"></param>
        private void DeleteDir(string dir, string root, ref int currentCount, int totalCount)
        {
            // Deletes files first, then recurses into subfolders, then removes this folder unless
            // it is root. That way each folder is empty of deleted content before Directory.Delete
            // is attempted. Progress is currentCount over totalCount, truncated: 3 of 8 gives
            // 37.5, shown as 37.
            var dirInfo = new DirectoryInfo(dir);
            var files = dirInfo.GetFiles();
            foreach (var f in files)
            {

                var fileName = f.Name;
                var parent = f.Directory;
                try
                {
                    // A file whose name contains "uninstaller" is kept only when its folder is
                    // named exactly miviVel. Anywhere else it is deleted like other files.
                    if (!fileName.ToLower().Contains("uninstaller"))
                    {
                        currentCount++;
                        File.Delete(f.FullName);
                    }
                    else
                    {
                        if (!parent.Name.Equals("miviVel"))
                        {
                            currentCount++;
                            File.Delete(f.FullName);
                        }
                        else
                        {
                            // totalCount is passed by value, so this reduction lasts only for this
                            // call and the subfolder calls it makes; the caller's total is
                            // unchanged.
                            totalCount--; //  对于Uninstaller.dll和Uninstaller.exe不记录进度
                        }
                    }
                }
                catch (Exception)
                {
                    // ignored
                }

                Progress = (int)((currentCount / (double)totalCount) * 100);
            }

            // 删除文件夹
            var dirs = dirInfo.GetDirectories();

            foreach (var d in dirs)
            {
                DeleteDir(d.FullName, root, ref currentCount, totalCount);
            }

            // The root passed in is never removed, so the uninstaller's own folder and the
            // patient-data folder themselves survive this walk.
            if (dirInfo.FullName != root)
            {
                // A non-recursive delete throws if anything is left inside, such as a kept file.
                // Nothing here catches it, so it reaches OnUninstall's handler and the failure
                // message is shown.
                Directory.Delete(dirInfo.FullName);
                currentCount++;
                Progress = (int)((currentCount / (double)totalCount) * 100);
            }
        }

        private void OnUninstall(object state)
        {
            try
            {
                // 强制关闭进程
                var miviVelProcess = Process.GetProcessesByName("miviVel.Windows");
                // Processes are killed before any deletion so their files are not locked when
                // DeleteDir reaches them.
                foreach (var process in miviVelProcess)
                {
                    process.Kill();
                }

                var tempalteDesignerProcess = Process.GetProcessesByName("ReportTemplateDesigner");
                foreach (var process in tempalteDesignerProcess)
                {
                    process.Kill();
                }

                var videoProcess = Process.GetProcessesByName("miviVel.Video.Management");
                foreach (var process in videoProcess)
                {
                    process.Kill();
                }

                var rtmpProcess = Process.GetProcessesByName("RtmpServer");
                foreach (var process in rtmpProcess)
                {
                    process.Kill();
                }

                // miviVel.Server.Core and mongod are stopped only for all-in-one installs.
                if (_isAllInOne)
                {
                    var monitorProcess = Process.GetProcessesByName("miviVel.Server.Core");
                    foreach (var process in monitorProcess)
                    {
                        process.Kill();
                    }

                    var mongodProcess = Process.GetProcessesByName("mongod");
                    foreach (var process in mongodProcess)
                    {
                        process.Kill();
                    }
                }

                // Together these sleeps give killed processes 1.5 seconds to exit and release file
                // handles.
                Thread.Sleep(500);
                // 等一下进程充分退出
                Thread.Sleep(1000);


                var rootDir = AppDomain.CurrentDomain.BaseDirectory; // 卸载器所在目录
                                                                     // 递归子文件夹，查找当前目录下文件总数
                var filesInCurrentDir = Directory.GetFiles(rootDir, "*.*", SearchOption.AllDirectories);
                var directoryInCurrentDir = Directory.GetDirectories(rootDir, "*.*", SearchOption.AllDirectories);
                // The total counts files and folders at every depth, but not the root itself,
                // which is never deleted. A root with 5 files and one subfolder holding 2 files
                // gives 8.
                var totalCountInCurrentDir = filesInCurrentDir.Length + directoryInCurrentDir.Length;
                var currentCountInCurrentDir = 0; // 删除进度
                // 对颈动脉存放患者文件进行处理
                string vCarotidPatientsRootDir = Path.Combine(Path.GetPathRoot(rootDir), "Alsaren.MiviVel"); // 患者资料目录
                // Patient data lives at the root of the install drive, so an install on D:
                // uses D:\Alsaren.MiviVel. An install without that folder has no patient data to
                // remove.
                if (IsCarotid && Directory.Exists(vCarotidPatientsRootDir))
                {
                    string[] vCarotidPatientFileInfos = Directory.GetFiles(vCarotidPatientsRootDir, "*.*", SearchOption.AllDirectories);
                    string[] directory = Directory.GetDirectories(vCarotidPatientsRootDir, "*.*", SearchOption.AllDirectories);
                    // Patient files are added to the same total and deleted first, so one progress
                    // bar spans both trees, running from 0 to 100 across them.
                    totalCountInCurrentDir += vCarotidPatientFileInfos.Length + directory.Length;

                    DeleteDir(vCarotidPatientsRootDir, vCarotidPatientsRootDir, ref currentCountInCurrentDir, totalCountInCurrentDir);
                }

                DeleteDir(rootDir, rootDir, ref currentCountInCurrentDir, totalCountInCurrentDir);

                // 删除桌面快捷方式
                string description = IsCarotid ? "vCarotid" : Language.CurrentLanguage.AppName;
                // Carotid builds use one fixed name, non-carotid all-in-one builds another, and
                // every other build uses the localized application name; the same name is then
                // used for both shortcut removals.
                description = (!IsCarotid && _isAllInOne) ? "FLYINSONO" : description;
                InstallHelper.DeleteDesktopShortcut(description);

                // 删除开始菜单快捷方式
                InstallHelper.DeleteProgramsShortcut(description, "ALSAREN");

                // 删除卸载注册表
                InstallHelper.DeleteUninstallInformation(); // 清理操作完成


                // The root folder still holds this running uninstaller, so a batch file is written
                // there to clear it afterwards.
                string batPath = Path.Combine(rootDir, "clean.bat");

                // The three-second wait lets this process shut down before the non-recursive
                // delete of the folder's files, the batch file included.
                var list = new List<string> { "TIMEOUT /T 3", "del *.* /Q" };

                File.WriteAllLines(batPath, list, new UTF8Encoding(false));
                Process.Start(new ProcessStartInfo
                {
                    FileName = batPath,
                    CreateNoWindow = true,
                    UseShellExecute = true,
                    WorkingDirectory = rootDir,
                    WindowStyle = ProcessWindowStyle.Hidden
                });

                // Shutdown is invoked on the UI thread because Application.Current belongs to it,
                // and this method runs on a pool thread.
                _window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    Application.Current.Shutdown(0);
                }));

            }
            catch (Exception)
            {
                // Any failure, including a folder that could not be removed, ends in the same
                // error message and shutdown; deletions already done are not undone.
                _window.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    MessageBox.Show(Language.CurrentLanguage.UninstallFailed, Title, MessageBoxButton.OK, MessageBoxImage.Error);
                    Application.Current.Shutdown(0);
                }));
            }
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
