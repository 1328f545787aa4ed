/*
 * Reads "/p:name=value" command-line arguments into the static CommonConfig and PushConfig
 * settings. For device arguments it also selects the matching device through DeviceHelper and
 * PushManager. Names are matched by case-insensitive prefix and values are taken after the first
 * '='. Arguments that fail to parse or name no known device are skipped without changing settings.
 * GetLogPath scans the same arguments separately for the log directory, and messages logged here
 * only reach a file once PushLogger has been initialized.
 */
using System;
using System.IO;
using System.Windows;
using PushApp.Managers;
using Alsaren.miviVel.Push.Configuration;

namespace PushApp.Helpers
{
    public class CmdParseHelper
    {
        /// <summary>
        /// pid=
        /// plp=
        /// pushurl=
        /// adp=adpIndex
        /// cid=xxx
        /// tid=xxx
        /// type=0
        /// mode=开启模式
        /// bp=背景图像地址
        /// </summary>
        /// <param name="commandLineArgs"></param>
        public static void ParseCommand(string[] commandLineArgs)
        {
            // Each argument is handled in its own try block, so an exception from one is logged
            // and the rest are still parsed. When a name is repeated, the last accepted value
            // wins.
            foreach (var arg in commandLineArgs)
            {
                try
                {
                    // Matching is by prefix only, so both "/p:pid=1234" and "/p:pidx=1234" yield
                    // 1234 here.
                    if (arg.StartsWith("/p:pid", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Int32.TryParse(GetArgValue(arg), out int pid))
                        {
                            CommonConfig.ReceivedPid = pid;
                            PushLogger.WriteLineInfo($"[CmdParseHelper] ReceivedPid:{pid}");
                        }
                    }
                    else if (arg.StartsWith("/p:pushurl", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string pushUrl = GetArgValue(arg);
                        // The value is stored as given. An argument without '=' stores an empty
                        // string.
                        CommonConfig.PushConfig.Url = pushUrl;
                        PushLogger.WriteLineInfo("[CmdParseHelper] PushUrl:" + pushUrl);
                    }
                    else if (arg.StartsWith("/p:adp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // SetSelectedAudioDevice re-enumerates audio inputs and only checks that
                        // the index is in range. The index is stored only when that check passes;
                        // otherwise PushConfig keeps its default of -1 or an earlier value. An
                        // enumeration failure throws and is logged by the catch below.
                        if (int.TryParse(GetArgValue(arg), out int audioIndex) && DeviceHelper.Instance.SetSelectedAudioDevice(audioIndex))
                        {
                            CommonConfig.PushConfig.AudioDeviceIndex = audioIndex;
                            PushLogger.WriteLineInfo($"[CmdParseHelper] AduioDeviceIndex:{audioIndex}");
                        }
                    }
                    else if (arg.StartsWith("/p:cid", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string cid = GetArgValue(arg);
                        // The id is looked up as a substring of each device's moniker. Null means
                        // no match or an empty id, and the settings are then left unchanged.
                        var camera = DeviceHelper.Instance.SetSelectedCamera(cid);
                        if (camera != null)
                        {
                            // The camera's chosen capability supplies the frame size. It is at
                            // most 1280x720 when the camera offers such a size, and is picked in
                            // DeviceHelper.
                            CommonConfig.CameraResolution = camera.VideoResolution.FrameSize;
                            CommonConfig.PushConfig.CameraDeviceId = camera.Source;
                            PushManager.Instance.SelectedCameraResolution = camera.VideoResolution;
                            PushLogger.WriteLineInfo("[CmdParseHelper] CameraId:" + camera.Source);
                        }
                    }
                    else if (arg.StartsWith("/p:tid", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string tid = GetArgValue(arg);
                        var terminal = DeviceHelper.Instance.SetSelectedTerminal(tid);
                        if (terminal != null)
                        {
                            // Uses the same capability choice as the camera branch, made in
                            // SetSelectedTerminal.
                            CommonConfig.TerminalResolution = terminal.VideoResolution.FrameSize;
                            CommonConfig.PushConfig.TerminalDeviceId = terminal.Source;
                            PushManager.Instance.SelectedTerminalResolution = terminal.VideoResolution;
                            PushLogger.WriteLineInfo("[CmdParseHelper] TerminalId:" + terminal.Source);
                        }
                    }
                    else if (arg.StartsWith("/p:type", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string terminalType = GetArgValue(arg);
                        // Only the exact value "0" marks the terminal as local. Any other value,
                        // including an empty one, sets false.
                        CommonConfig.PushConfig.IsLocalTerminal = terminalType == "0";
                        PushLogger.WriteLineInfo("[CmdParseHelper] LiveDataSourceType:" + terminalType);
                    }
                    else if (arg.StartsWith("/p:mode", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Enum.TryParse is case-sensitive here. It also accepts a numeric string,
                        // even one that matches no named member.
                        if (Enum.TryParse(GetArgValue(arg), out AudioMode mode))
                        {
                            CommonConfig.PushConfig.Mode = mode;
                            PushLogger.WriteLineInfo($"[CmdParseHelper] Audio Mode:{mode}");
                        }
                    }
                    else if (arg.StartsWith("/p:bp", StringComparison.InvariantCultureIgnoreCase))
                    {
                        string bp = GetArgValue(arg);
                        CommonConfig.PushConfig.BackgroundPath = bp;
                        PushLogger.WriteLineInfo("[CmdParseHelper] BackgroundPath:" + bp);
                    }
                    else if (arg.StartsWith("/p:region", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (Enum.TryParse(GetArgValue(arg), out CameraRegion region))
                        {
                            CommonConfig.PushConfig.Region = region;
                            PushLogger.WriteLineInfo($"[CmdParseHelper] CameraRegion:{region}");
                        }
                    }
                    else if (arg.StartsWith("/p:rate", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // double.TryParse uses the current culture, so the decimal separator
                        // depends on the machine's settings.
                        if (double.TryParse(GetArgValue(arg), out double rate))
                        {
                            CommonConfig.PushConfig.ImageRate = rate;
                            PushLogger.WriteLineInfo($"[CmdParseHelper] ImageRate:{rate}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    PushLogger.WriteLineError($"Parse Cmd Error:{arg},{ex}");
                }
            }
        }

        public static string GetLogPath(string[] commandLineArgs)
        {
            string logPath = string.Empty;
            foreach (var arg in commandLineArgs)
            {
                // Receive Shell Command log path
                if (arg.StartsWith("/p:plp", StringComparison.InvariantCultureIgnoreCase))
                {
                    logPath = GetArgValue(arg);
                    break;
                }
            }

            // Covers both a missing argument and "/p:plp=" with no value, so the result is never
            // empty.
            if (string.IsNullOrEmpty(logPath))
            {
                logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
            }
            return logPath;
        }

        private static string GetArgValue(string arg)
        {
            // Only the first '=' splits, so "/p:bp=C:\a=b.png" yields "C:\a=b.png".
            int index = arg.IndexOf('=');
            // An index of -1 means there is no '=', and 0 means the argument starts with '='; both
            // give an empty value.
            if (index <= 0)
                return string.Empty;
            return arg.Substring(index + 1, arg.Length - index - 1);
        }

    }
}
