/*
 * Starts the push process on behalf of a parent application. It quits early if another PushApp
 * process is running, then sets up logging and crash handlers and runs the heavy initialization on
 * a background task. Every shutdown path goes through KillApp, which releases the pipe server,
 * push manager and stream pusher before killing the process. A watcher started after
 * initialization polls the parent process id every 5 seconds and ends this process once the parent
 * is gone or no id was given.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using miviVel.Windows.Player;
using PushApp.Helpers;
using PushApp.Managers;

namespace TrainingPushApp {
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application {
        protected override void OnStartup(StartupEventArgs e) {
            try {
                // More than one process named "PushApp" counts as a duplicate, and this instance
                // shuts down before logging is set up.
                if (CheckAppExist()) {
                    KillApp();
                    return;
                }

                var logpath = CmdParseHelper.GetLogPath(e.Args);                                            //The path where the log is located
                if (!Directory.Exists(logpath)) {
                    Directory.CreateDirectory(logpath);
                }

                var process = Process.GetCurrentProcess();
                PushLogger.Initialize(logpath, process.Id);

                AppDomain.CurrentDomain.UnhandledException += OnDomainOnUnhandledException;                 //Thread exception capture
                Current.DispatcherUnhandledException += OnDispatcherUnhandledException;                     //Exception capture in UI thread

                // Only dynamic priority boosting is turned on; the priority class itself stays
                // Normal.
                process.PriorityBoostEnabled = true;                                                        //Process high priority
                process.PriorityClass = ProcessPriorityClass.Normal;

                Init(e.Args, logpath);

                base.OnStartup(e);
            }
            catch (Exception exception) {
                PushLogger.WriteLineError(string.Format("Start Training Push App Error:{0}", exception));
                KillApp();
            }
        }

        protected override void OnExit(ExitEventArgs e) {
            base.OnExit(e);
            KillApp();
        }

        private void Init(string[] args, string logPath) {
            // Runs off the UI thread so OnStartup returns quickly; order matters, since the player
            // log path is set before player init and the command line is parsed before
            // CommonConfig.ReceivedPid is checked.
            System.Threading.Tasks.Task.Run(() => {
                try {
                    SuperMixStreamPusher.InitSetSmartPlayerLogPath(logPath);                                //Set Player Log Path
                    SuperMixStreamPusher.Init();                                                            //Player Initialization

                    DeviceHelper.Instance.InitVideoDevices();                                               //Initialize the list of camera devices
                    DeviceHelper.Instance.InitAudioDevices();                                               //Initialize the list of  audio devices

                    CmdParseHelper.ParseCommand(args);                                                      //Command line parameter resolution
                    PushManager.Instance.Init();                                                            //Startup push service

                    if (CommonConfig.ReceivedPid > 0) {                                                     //PipeClient-PushApp->Flyinsono
                        PipeServerManager.Instance.SetDataPipeName(CommonConfig.ReceivedPid);
                        PipeServerManager.Instance.Start();
                    }
                }
                catch (Exception exception) {
                    PushLogger.WriteLineError(string.Format("Init Error:{0}", exception));
                }
                finally {
                    // The parent watcher starts even if initialization threw, so a failed start
                    // still ends when the parent does or when no PID was parsed.
                    StartCheckParentThread();
                }
            });
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e) {
            // Marking the exception handled stops WPF's default crash handling; the process is
            // then killed anyway.
            e.Handled = true;
            PushLogger.WriteLineError(e.Exception.ToString());
            KillApp();
        }

        private void OnDomainOnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
            PushLogger.WriteLineError(e.ExceptionObject.ToString());
            KillApp();
        }

        private void OnExit(object sender, ExitEventArgs e) {
            KillApp();
        }

        /// <summary>
        /// Process.Kill ends the process at once, so every cleanup step has to come before it.
        /// </summary>
        private void KillApp() {
            PipeServerManager.Instance.Dispose();

            PushManager.Instance.Dispose();
            SuperMixStreamPusher.UnInit();

            PushLogger.WriteLineInfo("Exit PushApp");
            Process.GetCurrentProcess().Kill();
        }

        //Check PushApp Is Exist
        private bool CheckAppExist() {
            var processes = Process.GetProcessesByName("PushApp");
            bool isRunning = processes.Count() > 1;

            return isRunning;
        }

        //Detect process status
        private void StartCheckParentThread() {
            System.Threading.Tasks.Task.Run(() => {
                PushLogger.WriteLineInfo("Start Check Thread");
                while (true) {
                    try {
                        //Internal use, exit PushApp when the PID field is not read.
                        if (CommonConfig.ReceivedPid == 0) {
                            KillApp();
                            break;
                        }

                        // GetProcessById throws once the parent PID no longer exists, so the catch
                        // branch is what ends this process after the parent exits.
                        var process = Process.GetProcessById(CommonConfig.ReceivedPid);
                        if (process == null) {
                            PushLogger.WriteLineInfo("Flyinsono is not exist,kill myself!");
                            KillApp();
                            break;
                        }
                    }
                    catch (Exception exception) {
                        PushLogger.WriteLineInfo(string.Format("Check Parent Error:{0}", exception));
                        KillApp();
                    }
                    finally {
                        // The 5 second pause also applies after a failed check.
                        Thread.Sleep(5000);
                    }
                }
            });
        }
    }
}
