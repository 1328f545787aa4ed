/*
 * Shows the upgrade window and installs, on a background task, the files staged in the UpdateTemp
 * folder beside the program. When that folder exists, client executables are killed and the staged
 * files are copied over the install folder while OnUpload advances the progress bar. Empty folders
 * and the temp folders are then removed, and the client is started before the upgrader shuts down.
 * Without the folder the bar jumps to 100% and the client restarts. Any exception on the task is
 * logged to UpgradeLog.txt, shown in a message box, and ends the application.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Newtonsoft.Json;
using System.Windows.Media;
using miviVel.Windows.Upgrade.Properties;
using System.Linq;
using Alsaren.miviVel.Protocol.Initializers;

namespace miviVel.Windows.Upgrade
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Pixels the progress image shrinks per percent. At 5.51, the whole range from 0 to 100
        /// shrinks it by 551 pixels.
        /// </summary>
        double _pie;
        /// <summary>
        /// Right margin of the progress image. It starts at 14 and drops by the same amount the
        /// width shrinks.
        /// </summary>
        double _leftMargin;

        /// <summary>
        /// Highest percentage drawn so far. A report that is lower or equal updates only the label
        /// text.
        /// </summary>
        double _currentProcess;

        private string _fileListPath = AppDomain.CurrentDomain.BaseDirectory + "\\FileList.json";
        private bool _isDownloadFinish = false;

        public MainWindow()
        {
            UpgradeTagsInitializer.Initialize();
            // Creates the named controls that InitProcess and OnUpload write to, so it has to run
            // before them.
            InitializeComponent();

            //初始化MainWindow窗口的背景和初始进度
            if (App.IsVelrilorService)
            {
                InitProcessVelrilor();
            }
            else
            {
                InitProcess();
            }
            try
            {
                // The work runs off the UI thread so the window can render, and UI updates from
                // the task go through Dispatcher.Invoke. The outer try only catches a failure to
                // start the task, not errors inside it.
                Task.Run(() =>
                {
                    try
                    {
                        var updateTemp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateTemp");
                        if (Directory.Exists(updateTemp))
                        {
                            KillMivivelClientProcess();
                            Thread.Sleep(1000);
                            KillMivivelClientProcess();//多杀一次，避免client有使用控件等的情况。
                            // Gives the killed processes time to exit before their files are
                            // overwritten.
                            Thread.Sleep(2000);
                            RunUpgrade(updateTemp, progress => OnUpload(progress));
                        }
                        else
                        {
                            // With no staged files there is nothing to install, so the bar is set
                            // to 100% and the client is started directly.
                            OnUpload(100);
                            RestartClient();
                        }
                    }
                    catch (NetWorkException ex)
                    {
                        // Caught before the general Exception handler, so network failures show
                        // the offline text instead of the generic error.
                        FileHelper.AppendWriteFile("UpgradeLog.txt", ex.Message+"|"+ex.StackTrace);
                        Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(this, App.GetOfflineShow ?? "");
                            Application.Current.Shutdown();
                        });
                    }
                    catch (Exception ex)
                    {
                        FileHelper.AppendWriteFile("UpgradeLog.txt", ex.Message + "|" + ex.StackTrace);
                        Dispatcher.Invoke(() =>
                        {
                            MessageBox.Show(this, App.UpgradeError ?? "");
                            Application.Current.Shutdown();
                        });
                    }
                });
            }
            catch(Exception ex)
            {
                FileHelper.AppendWriteFile("UpgradeLog.txt", ex.Message + "|" + ex.StackTrace);
                Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(this, App.UpgradeError ?? "");
                    Application.Current.Shutdown();
                });
            }
        }

        private void InitProcess()
        {
            var backImageBrush = new ImageBrush();
            Uri imageUrl = new Uri("pack://application:,,,/backImage.png");
            if (!App.IsChinese)
            {
                imageUrl = new Uri("pack://application:,,,/enBackImage.png");
            }
            backImageBrush.ImageSource = new BitmapImage(imageUrl);
            backImageBrush.Stretch = Stretch.Fill;
            this.Background = backImageBrush;
            this.InstallProcess.Content = "1%";
            _pie = 5.51;
            _leftMargin = 14;
        }
        private void InitProcessVelrilor()
        {
            var backImageBrush = new ImageBrush();
            Uri imageUrl = new Uri("pack://application:,,,/enBackImageVelrilor.png");
            backImageBrush.ImageSource = new BitmapImage(imageUrl);
            backImageBrush.Stretch = Stretch.Fill;
            this.Background = backImageBrush;
            this.InstallProcess.Content = "1%";
            _pie = 5.51;
            _leftMargin = 14;
        }

        /// <summary>
        /// 杀死相应的进程
        /// </summary>
        private void KillMivivelClientProcess()
        {
            // Searches every subfolder of the program folder. The process name is the file name
            // without ".exe", so "C:\App\miviVel.Windows.exe" gives "miviVel.Windows", and every
            // running process with that name is killed, wherever it was started from.
            var files = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.exe", SearchOption.AllDirectories);
            foreach (var file in files)
            {
                var allFileStr = file.Split('\\');
                if (allFileStr.Length > 0)
                {
                    var processName = allFileStr[allFileStr.Length - 1].Replace(".exe", "");                    
                    // Names containing "Upgrade" are skipped, so no miviVel.Windows.Upgrade or
                    // NewUpgrade process is killed.
                    if (!processName.Contains("Upgrade"))
                    {
                        var processList = Process.GetProcessesByName(processName);
                        foreach (var process in processList)
                        {
                            KillProcess(process);
                        }
                        // RtmpServer processes are killed again after each non-upgrade executable
                        // is handled, not once per scan.
                        Thread.Sleep(100);
                        //顺便杀死RtmpServer进程
                        foreach (var process in Process.GetProcessesByName("RtmpServer"))
                        {
                            KillProcess(process);
                        }
                    }
                }
            }
            
        }

        /// <summary>
        /// Kill throws if the process has already exited or access is denied; such a process is
        /// skipped and the error logged.
        /// </summary>
        private static void KillProcess(Process process)
        {
            try
            {
                process.Kill();
            }
            catch (Exception ex)
            {
                FileHelper.AppendWriteFile("UpgradeLog.txt", ex.Message + "|" + ex.StackTrace);
            }
        }

        private void RunUpgrade(string updateTemp, Action<int> progressCallback = null)
        {
            // 如果这个是升级程序自己，则需要特殊处理
            var downloadTemp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DownloadTemp");
            var sourceUpgradeFile = Path.Combine(updateTemp, "miviVel.Windows.Upgrade.exe");
            var newSourceUpgradeFile = Path.Combine(updateTemp, "miviVel.Windows.NewUpgrade.exe");
            // MoveFiles skips any file ending in miviVel.Windows.Upgrade.exe, so the staged copy
            // is renamed to miviVel.Windows.NewUpgrade.exe and copied under that name. An older
            // renamed copy is deleted first because File.Move throws when the target exists.
            if (File.Exists(newSourceUpgradeFile))
            {
                File.Delete(newSourceUpgradeFile);
            }
            if (File.Exists(sourceUpgradeFile))
            {
                File.Move(sourceUpgradeFile, newSourceUpgradeFile);
            }
            MoveFiles(updateTemp, AppDomain.CurrentDomain.BaseDirectory, progressCallback);
            DelEmptyFolder(AppDomain.CurrentDomain.BaseDirectory);//由于子文件夹也清空了 所以需要删除空文件夹            
            // MoveFiles has already reported 100, so this second report only refreshes the label.
            if (File.Exists(_fileListPath))
            {
                OnUpload(100);
            }
            // The staged folder is removed only after every copy succeeded; a failed copy stops
            // the upgrade before this point.
            if (Directory.Exists(updateTemp))
            {
                Directory.Delete(updateTemp, true);
            }
            if (Directory.Exists(downloadTemp))
            {
                Directory.Delete(downloadTemp, true);
            }
            RestartClient();
        }

        /// <summary>
        /// 运行client，退出升级程序
        /// </summary>
        private void RestartClient(bool moveTempFolder = true)
        {
            // Starts the client from the program folder, then shuts down through the Dispatcher
            // because this runs on the background task.
            Process.Start(AppDomain.CurrentDomain.BaseDirectory + "miviVel.Windows.exe");
            Thread.Sleep(100);
            this.Dispatcher.Invoke(() =>
            {
                Application.Current.Shutdown();
            });
        }

        /// <summary>
        /// 复制文件夹
        /// </summary>
        /// <param name="srcFolder"></param>
        /// <param name="targetFolder"></param>
        private void MoveFiles(string srcFolder, string targetFolder, Action<int> progressCallback = null)
        {
            //生成文件夹
            Directory.CreateDirectory(targetFolder);
            var index = 0;
            // 遍历srcfolder下的所有文件
            var scrFiles = Directory.GetFiles(srcFolder);
            foreach (var file in scrFiles)
            {
                if (!file.EndsWith("miviVel.Windows.Upgrade.exe"))
                {
                        try
                        {
                            FileHelper.AppendWriteFile("UpgradeLog.txt", DateTime.Now.ToString("yyyyMMdd-HHmmss fff ") + "" + file + " Start Copy "+"\n\r");
                            // Copies rather than moves, overwriting every target. The target path
                            // swaps the source folder prefix for the target folder.
                            File.Copy(file, file.Replace(srcFolder, targetFolder), true);//无论文件是否有变化均进行copy
                            index++;
                            // Scales progress to 0..99 so 100 is left for the end. With 4 files,
                            // the third copy reports (int)(0.75 * 99) = 74. Skipped upgrader files
                            // are not counted, so a folder holding one never reaches 99 here.
                            if (progressCallback != null) progressCallback((int)(((double)index / scrFiles.Length) * 99));
                            FileHelper.AppendWriteFile("UpgradeLog.txt", DateTime.Now.ToString("yyyyMMdd-HHmmss fff ") + "" + file + " End Copy "+"\n\r");
                        }
                        catch(Exception ex)
                        {
                            FileHelper.AppendWriteFile("UpgradeLog.txt", DateTime.Now.ToString("yyyyMMdd-HHmmss fff ") + "" + ex.Message + "|" + ex.StackTrace+ "\n\r");
                            // Rethrowing stops the whole upgrade and leaves UpdateTemp in place,
                            // and the constructor's task then shows the error message.
                            throw;
                        }
                    }

            }
            // 遍历srcfolder下的所有子文件夹
            var folders = Directory.GetDirectories(srcFolder);
            foreach (var folder in folders)
            {
                // Subfolders are copied without the callback, so only files directly in the top
                // folder move the bar.
                MoveFiles(folder, folder.Replace(srcFolder, targetFolder));
            }
            // Reports 100 when the top folder is finished.
            if (progressCallback != null) progressCallback(100);
        }

        private void OnUpload(int progress)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.InstallProcess.Content = progress.ToString() + "%";
                // Shrink in pixels for the new percentage. Going from 0 to 50 gives 50 * 5.51 =
                // 275.5, so the width drops by 275.5 (never below 0) and the right margin goes
                // from 14 to -261.5.
                var finishPro = (progress - _currentProcess) * _pie;
                if (finishPro > 0)
                {
                    this.ProcessImage.Width = this.ProcessImage.Width > finishPro ? this.ProcessImage.Width - finishPro : 0;
                    _leftMargin = _leftMargin - finishPro;
                    this.ProcessImage.Margin = new Thickness(14, 32, _leftMargin, 30);
                    this._currentProcess = progress;
                }
                if (progress == 100)
                {
                    this.InstallContent.Content = App.GetFinishShow;
                }
            });
            // Dispatcher.Invoke waits for the UI update to finish, and the 1 ms pause then yields
            // the background thread between reports.
            Thread.Sleep(1);
        }

        /// <summary>
        /// 删除文件夹
        /// </summary>
        /// <param name="folder"></param>
        /// <returns></returns>
        static bool DelEmptyFolder(string folder)
        {
            // Returns true when the folder was deleted. A folder with files is kept, but its
            // subfolders are still cleaned. A folder with neither files nor subfolders is deleted,
            // and one with only subfolders is deleted when each of them was. Example: A holding an
            // empty B and a C containing x.txt deletes B and keeps C and A.
            bool allChildrenEmpty = true;
            var files = Directory.GetFiles(folder);
            var dirs = Directory.GetDirectories(folder);
            if (files.Length > 0)
            {
                if (dirs.Length > 0)
                {
                    foreach (var dir in dirs)
                    {
                        if (!DelEmptyFolder(dir))
                        {
                            allChildrenEmpty = false;//判断子目录是否都是空文件夹
                        }
                    }
                }
                return false;//有文件
            }
            else
            {

                if (dirs.Length > 0)
                {
                    foreach (var dir in dirs)
                    {
                        if (!DelEmptyFolder(dir))
                        {
                            allChildrenEmpty = false;//判断子目录是否都是空文件夹
                        }
                    }
                }
                else//无目录则直接返回
                {
                    Directory.Delete(folder, true);
                    return true;
                }
            }
            if (allChildrenEmpty && Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
                return true;
            }
            return false;
        }

        private void Label_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // While _isDownloadFinish is false, a click ends the process at once with
            // Environment.Exit, bypassing Application.Shutdown.
            if (!_isDownloadFinish)
            {
                Environment.Exit(0);
            }
        }


    }
}
