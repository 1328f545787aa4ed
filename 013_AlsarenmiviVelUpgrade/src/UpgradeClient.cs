/*
 * Keeps the application's files in step with an upgrade server by keeping a local JSON list of
 * files and pulling changed files as zip archives. CheckVersion builds or loads that list, drops
 * entries whose files are gone, saves it, asks the given address for the upgrade server URL, and
 * sends the list for comparison. It returns the differing entries, minus removals and a fixed set
 * of excluded paths. RunUpgrade reads the server URL stored by CheckVersion, so it must run after
 * it; it unpacks each added file under an UpdateTemp folder. RestoreFileList then merges the
 * applied changes back into the saved list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Alsaren.IUS.Common.Network.Transfer;
using Alsaren.miviVel.Protocol.Messages.Upgrade;
using Message = Alsaren.IUS.Common.Network.Transfer.Message;

namespace Alsaren.miviVel.Upgrade
{
    public enum UpgradeClientType
    {
        miviVel
    }

    public class UpgradeClient
    {
        /// <summary>
        /// Carries every request in this class: the URL lookup, the version comparison and each
        /// archive download.
        /// </summary>
        private readonly LeafAgency _leafAgency = new LeafAgency();
        private readonly UpgradeFilePathReader _filePathReader = new UpgradeFilePathReader();
        /// <summary>
        /// Keys stored in this list start with RootPath, which stands for the base directory here
        /// and for the server URL in download paths.
        /// </summary>
        private readonly string _fileListPath = AppDomain.CurrentDomain.BaseDirectory + "\\FileList.json";
        private static UpgradeClient _instance;
        /// <summary>
        /// Set only by a successful CheckVersion; until then RunUpgrade builds download paths and
        /// sends requests with a null server URL.
        /// </summary>
        private string _upgradeServerUrl = null;

        public UpgradeClientType ClientType { get; set; }

        /// <summary>
        /// Overwrites or inserts each Add entry into the saved list and deletes the key for every
        /// other type. If FileList.json does not exist, nothing is written, so the list only ever
        /// comes from CheckVersion.
        /// </summary>
        public void RestoreFileList(Dictionary<string, UpgradeFileInfo> upgradeFileInfos)
        {
            _leafAgency.ClearLeafs();
            if (File.Exists(_fileListPath))
            {
                var json = File.ReadAllText(_fileListPath);
                var oldUpgradeFileInfos = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
                foreach (var versionInfo in upgradeFileInfos)
                {
                    if (versionInfo.Value.Type == UpgradeOperateType.Add)
                    {
                        if (!oldUpgradeFileInfos.Keys.Contains(versionInfo.Key))
                        {
                            oldUpgradeFileInfos.Add(versionInfo.Key, versionInfo.Value);
                        }
                        else
                        {
                            oldUpgradeFileInfos[versionInfo.Key] = versionInfo.Value;
                        }
                    }
                    else
                    {
                        if (oldUpgradeFileInfos.Keys.Contains(versionInfo.Key))
                            oldUpgradeFileInfos.Remove(versionInfo.Key);
                    }
                }

                var content = JsonConvert.SerializeObject(oldUpgradeFileInfos);
                File.WriteAllText(_fileListPath, content);
            }
        }

        /// <summary>
        /// Progress reports carry the percentage twice, then the count done and the total. With 4
        /// entries each step is 25, so after the third file the callback gets (75, 75, 3, 4).
        /// Entries that are not Add are passed over without advancing the count.
        /// </summary>
        public void RunUpgrade(Dictionary<string, UpgradeFileInfo> upgradeFileInfoDic,
            Action<int, int, int, int> progressCallback = null, Action<string> logCallback = null)
        {
            if (upgradeFileInfoDic == null || upgradeFileInfoDic.Count <= 0)
                return;
            int i = 0;
            float totalProgress = 0f;
            if (progressCallback != null)
            {
                totalProgress = (100f / upgradeFileInfoDic.Count);
            }

            foreach (var upgradeFileInfo in upgradeFileInfoDic)
            {
                try
                {
                    if (upgradeFileInfo.Value.Type == UpgradeOperateType.Add)
                    {
                        // A key of RootPath\bin\a.dll becomes the request path <server
                        // URL>/bin/a.dll.zip.
                        var tempFilePath = ((upgradeFileInfo.Key.Replace("\\", "/") + ".zip").Replace("RootPath/",
                            _upgradeServerUrl + "/"));
                        // The same key maps to <base directory>UpdateTemp\bin\a.dll, the place
                        // where the unpacked file lands.
                        var tempPath = upgradeFileInfo.Key.Replace("RootPath",
                            AppDomain.CurrentDomain.BaseDirectory + "UpdateTemp");
                        // Keys that resolve outside UpdateTemp, for example through "..", are
                        // refused; the exception is caught below and logged, and the loop moves
                        // on.
                        if (!IsUnderDirectory(tempPath, AppDomain.CurrentDomain.BaseDirectory + "UpdateTemp"))
                        {
                            throw new InvalidDataException("Invalid upgrade file path: " + upgradeFileInfo.Key);
                        }
                        // Cuts the tail from the last backslash, so ...UpdateTemp\bin\a.dll gives
                        // ...UpdateTemp\bin as the folder to unpack into. A path with no backslash
                        // makes Substring throw, and the outer catch logs it.
                        var currDirectory = tempPath.Replace(
                            tempPath.Substring(tempPath.LastIndexOf("\\", StringComparison.Ordinal)), "");
                        // A file already unpacked by an earlier run counts as done without a new
                        // download, so a rerun picks up where the last one stopped.
                        if (File.Exists(tempPath))
                        {
                            i++;
                            if (progressCallback != null)
                            {
                                progressCallback(((int) (i * totalProgress)), ((int) (i * totalProgress)), i,
                                    upgradeFileInfoDic.Count);
                            }

                            continue;
                        }

                        try
                        {
                            //下载压缩文件存放到临时文件夹RootPath/UpdateTemp
                            Message getCompareFile = CreateGetCompareFileRequest(tempFilePath);
                            // Downloads the zipped file into the temporary folder under
                            // RootPath/UpdateTemp.
                            Message tmpResult = _leafAgency.AgencySend(_upgradeServerUrl, getCompareFile);
                            if (tmpResult != null)
                            {
                                var compareResult = GetCompressedFileResult.Convert(tmpResult);
                                Directory.CreateDirectory(currDirectory);
                                // The archive comes either as one buffer or as a composite of
                                // parts; the parts are joined in order into a single stream before
                                // unpacking.
                                var byteBuffer =
                                    compareResult.CompressedFileData as IUS.Common.IO.ByteBuffer;
                                if (byteBuffer != null)
                                {
                                    var byteArray = byteBuffer.GetBytes();
                                    using (var ms = new MemoryStream())
                                    {
                                        ms.Write(byteArray, 0, byteArray.Length);
                                        ZipHelper.DecompressionMS(ms, (currDirectory));
                                    }
                                }
                                else
                                {
                                    var parts = (compareResult.CompressedFileData as IUS.Common.IO.CompositBuffer)
                                        .Buffers;
                                    using (var ms = new MemoryStream())
                                    {
                                        foreach (var part in parts)
                                        {
                                            var byteArray = part.GetBytes();
                                            ms.Write(byteArray, 0, byteArray.Length);
                                        }

                                        ZipHelper.DecompressionMS(ms, (currDirectory));
                                    }
                                }

                                //进度
                                i++;
                                if (progressCallback != null)
                                {
                                    progressCallback(((int) (i * totalProgress)), ((int) (i * totalProgress)), i,
                                        upgradeFileInfoDic.Count);
                                }
                            }
                            else
                            {
                                // Thrown into the catch just below, so a failed download only
                                // reaches the log callback and the remaining files still run.
                                throw new NetWorkException("Download upgrade file failed: " + tempFilePath);
                            }
                        }
                        catch (Exception e)
                        {
                            if (logCallback != null)
                            {
                                logCallback(e.Message + "|" + e.StackTrace);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logCallback != null)
                    {
                        logCallback(e.Message + "|" + e.StackTrace);
                    }
                }
            }
        }

        /// <summary>
        /// Returns an empty dictionary whenever the URL lookup or the comparison yields nothing, so
        /// callers need not check for null.
        /// </summary>
        public Dictionary<string, UpgradeFileInfo> CheckVersion(string serverAddressurl)
        {
            //读取本地版本文件信息
            string content = string.Empty;
            Dictionary<string, UpgradeFileInfo> upgradeFileInfoDic;
            if (!File.Exists(_fileListPath))
            {
                // With no saved list, the list is built by scanning the base directory.
                upgradeFileInfoDic = _filePathReader.StartReader(AppDomain.CurrentDomain.BaseDirectory);
            }
            else
            {
                content = File.ReadAllText(_fileListPath);
                upgradeFileInfoDic = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(content);
            }

            if (upgradeFileInfoDic != null && upgradeFileInfoDic.Count > 0)
            {
                // Takes a snapshot, because removing keys from a dictionary while enumerating it
                // throws.
                var keyValuePairs = upgradeFileInfoDic.ToArray();
                foreach (var upgradeFileInfo in keyValuePairs)
                {
                    if (!File.Exists(upgradeFileInfo.Key.Replace("RootPath",
                        AppDomain.CurrentDomain.BaseDirectory ?? "")))
                    {
                        upgradeFileInfoDic.Remove(upgradeFileInfo.Key);
                    }
                }

                // This JSON is also what the server compares against. If the list is empty,
                // content keeps the raw file text, or stays empty when no file was read.
                content = JsonConvert.SerializeObject(upgradeFileInfoDic);
                File.WriteAllText(_fileListPath, content);
            }

            GetUpgradeUrlRequest getUpgradeUrlRequest = new GetUpgradeUrlRequest();
            Message urlResult = _leafAgency.AgencySend(serverAddressurl, getUpgradeUrlRequest);
            if (urlResult != null)
            {
                GetUpgradeUrlResult getUpgradeUrlResult = GetUpgradeUrlResult.Convert(urlResult);
                if (getUpgradeUrlResult != null)
                {
                    // Stored for RunUpgrade, which builds every download path and request from
                    // this URL.
                    _upgradeServerUrl = getUpgradeUrlResult.UpgradeUrl;

                    Message compareFile = CreateCompareFileVersionsRequest(content);
                    Message result = _leafAgency.AgencySend(_upgradeServerUrl, compareFile);
                    if (result != null)
                    {
                        var compareResult = CompareFileVersionsResult.Convert(result);
                        if (compareResult != null)
                        {
                            var dic = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(
                                compareResult.CompareResultData);
                            FilterWhiteList(dic);
                            return dic;
                        }
                    }
                }
            }

            return new Dictionary<string, UpgradeFileInfo>();
        }

        /// <summary>
        /// Appending a separator keeps a sibling such as UpdateTemp2 from passing as inside
        /// UpdateTemp; the match ignores case.
        /// </summary>
        private static bool IsUnderDirectory(string path, string directory)
        {
            var root = Path.GetFullPath(directory).TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private Message CreateCompareFileVersionsRequest(string content)
        {
            return new CompareFileVersionsRequest()
            {
                CompareRequestData = content
            };
        }

        private Message CreateGetCompareFileRequest(string reqUrl)
        {
            return new GetCompressedFileRequest()
            {
                CompressedFilePath = reqUrl
            };
        }

        /// <summary>
        /// Removal entries are dropped first, so CheckVersion never returns a Remove entry. Keys
        /// matched by WhiteList are then taken out as well.
        /// </summary>
        private static void FilterWhiteList(IDictionary<string, UpgradeFileInfo> dic)
        {
            var changeDic = dic.Where(f => f.Value.Type == UpgradeOperateType.Remove).ToArray();
            foreach (var change in changeDic)
            {
                dic.Remove(change.Key);
            }

            var arr = dic.ToArray();
            foreach (var upgradeFileInfo in arr)
            {
                if (WhiteList(upgradeFileInfo.Key))
                {
                    dic.Remove(upgradeFileInfo.Key);
                }
            }
        }

        /// <summary>
        /// Returns true for paths the upgrade must leave alone: the file list, the temp folder, the
        /// user settings file, the upgrade tool, CefSharp and Emgu platform folders,
        /// Newtonsoft.Json, SharpCompress, and three log files. The patterns are not anchored, so
        /// they match anywhere in the key.
        /// </summary>
        private static bool WhiteList(string key)
        {
            if (Regex.IsMatch(key, @"RootPath[\\]FileList.json"))
            {
                return true;
            }

            if (Regex.IsMatch(key, @"RootPath[\\]UpdateTemp[\\/].*"))
            {
                return true;
            }

            if (Regex.IsMatch(key, ".*UserCommonSetting.conf.*"))
            {
                return true;
            }

            if (Regex.IsMatch(key, ".*miviVel.Windows.Upgrade.*"))
            {
                return true;
            }

            if (Regex.IsMatch(key, @".*Commons[\\/]CefSharp[\\/](x86|x64).*"))
            {
                return true;
            }

            if (Regex.IsMatch(key, @".*Commons[\\/]Emgu[\\/](x86|x64).*"))
            {
                return true;
            }

            if (Regex.IsMatch(key, @"RootPath[\\]Newtonsoft.Json.*") ||
                Regex.IsMatch(key, @"RootPath[\\]SharpCompress.dll"))
            {
                return true;
            }

            if (Regex.IsMatch(key, @"RootPath[\\]debug.log") ||
                Regex.IsMatch(key, @"RootPath[\\]InstallLog.txt") || Regex.IsMatch(key, @"RootPath[\\]UpgradeLog.txt"))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Created on first access and reused on every later call.
        /// </summary>
        public static UpgradeClient Instance => _instance ?? (_instance = new UpgradeClient());
    }
}
