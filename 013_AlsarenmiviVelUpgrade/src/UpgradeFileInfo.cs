/*
 * Defines the manifest entry kept for each file and builds manifests by walking a directory tree.
 * StartReader recursively records every readable file under a root, keyed by its path with the
 * root replaced by RootPath. It returns a JSON round-trip copy, so a later scan cannot alter it.
 * DiffReader and DiffReaderJson compare a new manifest against a current one by MD5 and give the
 * change set: new or changed files as Add, files found only in the current one as Remove. The
 * reader keeps its dictionary and root in fields that each scan clears and sets again.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace Alsaren.miviVel.Upgrade
{
    /// <summary>
    /// Add = 0 is also the default value, so entries built without setting Type, as in ReaderFiles,
    /// count as Add.
    /// </summary>
    public enum UpgradeOperateType
    {
        Add = 0,
        Remove = 1
    }

    [Serializable]
    public class UpgradeFileInfo
    {
        public string LastWriteTime { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Not an assembly version: ReaderFiles stores the UTC write time as fourteen digits
        /// (yyyyMMddHHmmss), then a dot and the byte length, so a 2048-byte file ends in ".2048".
        /// </summary>
        public string FileVersion { get; set; }
        /// <summary>
        /// Filled from FileVersionInfo.FileVersion, not from the product version.
        /// </summary>
        public string ProductVersion { get; set; }
        /// <summary>
        /// Uppercase hex MD5 of the whole file with the dashes removed; DiffReader compares only
        /// this field.
        /// </summary>
        public string Md5Code { get; set; }
        public UpgradeOperateType Type { get; set; }
    }

    public class UpgradeFilePathReader
    {
        private readonly Dictionary<string, UpgradeFileInfo> _fileVersionDic = new Dictionary<string, UpgradeFileInfo>();

        private string _rootPath;

        /// <summary>
        /// Walks the tree depth-first: the files of this folder first, then each subfolder
        /// recursively. A file that throws while being read, hashed or added, for instance as a
        /// duplicate key, is skipped silently and is missing from the manifest. Errors while
        /// listing a folder are not caught, and they end the scan.
        /// </summary>
        private void ReaderFiles(string path)
        {
            var files = Directory.GetFiles(path);
            foreach (var file in files)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(file);
                    FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(file);

                    DateTime lastWriteTime = fileInfo.LastWriteTimeUtc;
                    long length = fileInfo.Length;
                    string fileVersion = lastWriteTime.ToString("yyyyMMddHHmmss") + "." + length;
                    string productVersion = fvi.FileVersion;


                    // Turns separators into backslashes and replaces the root prefix with
                    // RootPath\. With root C:\App and file C:\App\Lib\a.dll, the key is
                    // RootPath\Lib\a.dll. TrimEnd makes roots with and without a trailing
                    // separator give the same key.
                    string name = file.Replace(Path.DirectorySeparatorChar, '\\').Replace(_rootPath.Replace(Path.DirectorySeparatorChar, '\\').TrimEnd('\\') + "\\", "RootPath\\");
                    _fileVersionDic.Add(name,
                        new UpgradeFileInfo()
                        {
                            FileVersion = fileVersion,
                            ProductVersion = productVersion,
                            Md5Code = GetMd5(file),
                            LastWriteTime = lastWriteTime.ToString("yyyy-MM-dd HH:mm:ss"),
                            Size = length
                        });
                }
                catch (Exception)
                {
                }
            }

            var directories = Directory.GetDirectories(path);
            if (directories != null && directories.Length != 0)
            {
                foreach (var directory in directories)
                {
                    ReaderFiles(directory);
                }
            }
        }

        private string GetMd5(string FilePath)
        {
            //打开文件
            byte[] fileByte = File.ReadAllBytes(FilePath);
            //获取文件的内容，并计算内容的MD5值，作为文件的版本号码
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(fileByte)).Replace("-", "");
            return md5;
        }

        /// <summary>
        /// Deep copy by JSON round trip into the runtime type of obj, so the as-cast in StartReader
        /// yields a dictionary.
        /// </summary>
        private object Clone(object obj)
        {
            string json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject(json, obj.GetType());
        }

        /// <summary>
        /// Copies the stream, from its current position to the end, into a new file in 8 KB chunks,
        /// then rewinds the source. The last Read returns 0, writes nothing and ends the loop.
        /// </summary>
        private void CreateZipFile(System.IO.Stream memoryStream, string zipFileName)
        {
            using (FileStream fileStream = new FileStream(zipFileName, FileMode.Create))
            {
                int i = 0;
                do
                {
                    byte[] buffer = new byte[1024 * 8];
                    i = memoryStream.Read(buffer, 0, buffer.Length);
                    fileStream.Write(buffer, 0, i);
                } while (i > 0);

                memoryStream.Seek(0, SeekOrigin.Begin);
            }
        }

        public Dictionary<string, UpgradeFileInfo> StartReader(string path)
        {
            _fileVersionDic.Clear();
            _rootPath = path;
            ReaderFiles(path);
            // The copy is independent of _fileVersionDic, which the next scan clears.
            return Clone(_fileVersionDic) as Dictionary<string, UpgradeFileInfo>;
        }

        /// <summary>
        /// Runs the same scan, then writes the manifest JSON to outPath, overwriting any existing
        /// file, and returns the same text. Encoding.UTF8 writes a byte order mark first.
        /// </summary>
        public string StartReaderJson(string path, string outPath)
        {
            _fileVersionDic.Clear();
            _rootPath = path;
            ReaderFiles(path);
            string json = JsonConvert.SerializeObject(_fileVersionDic);
            using (FileStream o = new FileStream(outPath, FileMode.Create))
            {
                using (StreamWriter write = new StreamWriter(o, Encoding.UTF8))
                {
                    write.Write(json);
                    write.Flush();
                }
            }

            return json;
        }


        /// <summary>
        /// 获取文件集合
        /// </summary>
        /// <param name="path">程序新目录</param>
        /// <param name="diffPath">程序本地目录</param>
        /// <returns></returns>
        public Dictionary<string, UpgradeFileInfo> DiffReader(string path, string diffPath)
        {
            var newUpgradeFileInfos = StartReader(path);
            // Both scans reuse the same fields; the copy returned by the first scan is unaffected
            // by the second.
            var currUpgradeFileInfos = StartReader(diffPath);
            // For each current file: same MD5 in the new manifest means it is dropped; a different
            // MD5 keeps it as Add; absent from the new manifest means it is added as Remove with
            // the current entry's data. Example: current {a, b} and new {a changed, c} give a Add,
            // c Add by default, b Remove.
            foreach (var upgradeFileInfo in currUpgradeFileInfos)
            {
                if (newUpgradeFileInfos.Keys.Contains(upgradeFileInfo.Key))
                {
                    var info = newUpgradeFileInfos[upgradeFileInfo.Key];
                    info.Type = UpgradeOperateType.Add;
                    if (info.Md5Code == upgradeFileInfo.Value.Md5Code)
                    {
                        newUpgradeFileInfos.Remove(upgradeFileInfo.Key);
                    }
                }
                else
                {
                    upgradeFileInfo.Value.Type = UpgradeOperateType.Remove;
                    newUpgradeFileInfos.Add(upgradeFileInfo.Key, upgradeFileInfo.Value);
                }
            }

            return newUpgradeFileInfos;
        }

        /// <summary>
        /// Same comparison as DiffReader, on two manifests passed as JSON text, such as the output
        /// of StartReaderJson.
        /// </summary>
        public Dictionary<string, UpgradeFileInfo> DiffReaderJson(string json, string diffJson)
        {
            var newUpgradeFileInfos = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
            var currUpgradeFileInfos = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(diffJson);
            foreach (var upgradeFileInfo in currUpgradeFileInfos)
            {
                if (newUpgradeFileInfos.Keys.Contains(upgradeFileInfo.Key))
                {
                    var info = newUpgradeFileInfos[upgradeFileInfo.Key];
                    info.Type = UpgradeOperateType.Add;
                    if (info.Md5Code == upgradeFileInfo.Value.Md5Code)
                    {
                        newUpgradeFileInfos.Remove(upgradeFileInfo.Key);
                    }
                }
                else
                {
                    upgradeFileInfo.Value.Type = UpgradeOperateType.Remove;
                    newUpgradeFileInfos.Add(upgradeFileInfo.Key, upgradeFileInfo.Value);
                }
            }

            return newUpgradeFileInfos;
        }

        /// <summary>
        /// Runs 7za.exe from the 7z folder under BaseDirectory to extract filePath into outPath,
        /// answering yes to all prompts. It waits at most 10000 ms; a process still running after
        /// that is left running.
        /// </summary>
        private void DeZip(string filePath, string outPath)
        {
            using (System.Diagnostics.Process p = new System.Diagnostics.Process())
            {
                p.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\7z\\7za.exe";
                p.StartInfo.Arguments = "x \"" + filePath + "\" -o\"" + outPath + "\" -y";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardOutput = false;
                p.StartInfo.RedirectStandardInput = false;
                p.StartInfo.CreateNoWindow = true;
                p.StartInfo.Verb = "runas";
                p.Start();
                p.WaitForExit(10000);
            }
        }
    }
}
