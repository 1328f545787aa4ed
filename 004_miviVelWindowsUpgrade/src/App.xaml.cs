/*
 * Reads the command-line flags into static state at startup and serves the texts the upgrade
 * window shows: Chinese when -zh was passed, English otherwise. A named mutex lets only one copy
 * run, and a second copy exits before any flag is read. The window code then reads the parsed
 * version, the language flag and the custom-service flag through the static members.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using Alsaren.IUS.Common.Network;

namespace miviVel.Windows.Upgrade
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 是否强制升级
        /// </summary>
        static bool IsForce { get; set; } = false;

        /// <summary>
        /// 升级版本
        /// </summary>
        static string UpgradeVersion { get; set; } = "New Version";     
        
        /// <summary>
        /// 是否中文环境
        /// </summary>
        public static bool IsChinese { get; set; } = false;

        /// <summary>
        /// 是否定制服务
        /// </summary>
        public static bool IsVelrilorService { get; set; } = false;

        /// <summary>
        /// Kept in a field so the named mutex this process owns stays open for as long as the
        /// application runs.
        /// </summary>
        private Mutex mutex;

        protected override void OnStartup(StartupEventArgs e)
        {
            System.Threading.Thread.Sleep(1000);
            // createNew is false when another process already holds a mutex of this name, and that
            // second instance quits with exit code 0.
            mutex = new Mutex(true, "miviVel.Windows.Upgrade", out var createNew);
            if (!createNew)
            {
                Environment.Exit(0);
                return;
            }

            // Contains on the argument array matches whole arguments only, so "-zh" and "-force"
            // must each be passed as a separate argument.
            IsChinese = e.Args.Contains("-zh");
            IsForce = e.Args.Contains("-force");
            foreach (var arg in e.Args)
            {
                IsVelrilorService = e.Args[0].Contains("-True");
                // Takes everything after "-v" up to a space. For "-v2.1.0" the version becomes
                // "2.1.0", a bare "-v" gives an empty version, and the last matching argument
                // wins.
                var match = Regex.Match(arg, @"-v([^ ]*)");
                if (match.Success && match.Groups.Count > 1)
                {
                    UpgradeVersion = match.Groups[1].Value;
                }
            }

            // Uses a folder named Alsaren.MiviVel at the root of the drive holding this program.
            CommonInitializer.Initialize(Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory) + "\\Alsaren.MiviVel");
        }

        public static string GetVersion => UpgradeVersion;

        public static string GetTitle
        {
            get
            {
                if (IsChinese)
                    return "正在更新...";
                return "Updating...";
            }
        }

        public static string GetFinishShow
        {
            get
            {
                if (IsChinese)
                    return "更新完成";
                return "Update completed";
            }
        }

        public static string GetOfflineShow
        {
            get
            {
                if (IsChinese)
                    return "网络连接异常，请重试!";
                return "Network connection is abnormal, please try again!";
            }
        }

        public static string UpgradeError
        {
            get
            {
                if (IsChinese)
                    return "很抱歉更新失败了，请稍后重试!";
                return "Sorry for the update failure, please try again later!";
            }
        }

        public static string PartFilesFail
        {
            get
            {
                if (IsChinese)
                    return "部分文件更新失败，请尝试手动更新!";
                return "Some files failed to update, please try to update manually!";
            }
        }
    }
}
