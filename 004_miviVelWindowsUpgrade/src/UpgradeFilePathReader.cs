/*
 * Builds a manifest of every file under a folder. Each file is keyed by its path with the root
 * swapped for "RootPath\" and holds its write time, size, product version and MD5 hash. Manifests
 * can be saved as JSON, compared to find changed and removed files, and used to turn an extracted
 * package into one zip per file. Each scan clears and refills the shared _fileVersionDic and
 * _rootPath, so one instance must not run two scans at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;

namespace miviVel.Windows.Upgrade
{
    public class UpgradeFilePathReader
    {
        /// <summary>
        /// Filled by ReaderFiles and cleared at the start of each scan. StartReader returns a copy
        /// because the next scan reuses this dictionary.
        /// </summary>
        private Dictionary<string, UpgradeFileInfo> _fileVersionDic = new Dictionary<string, UpgradeFileInfo>();
        private string _rootPath;
        /// <summary>
        /// 获取指定路径下所有文件内容
        /// </summary>
        /// <param name="path">文件路径</param>
        private void ReaderFiles(string path)
        {
            var files = Directory.GetFiles(path);
            foreach (var file in files)
            {
                try
                {
                    var fileInfo = new FileInfo(file);
                    var filev = FileVersionInfo.GetVersionInfo(file);
                    var time = fileInfo.LastWriteTimeUtc;
                    var length = fileInfo.Length;
                    // FileVersion is the UTC write time as yyyyMMddHHmmss, then a dot and the byte
                    // length, so it changes when either of them changes.
                    string fileVersion = time.ToString("yyyyMMddHHmmss") + "." + length.ToString();
                    string productVersion = filev.FileVersion;
                    // With root "C:\pkg" or "C:\pkg\", the file "C:\pkg\bin\a.dll" gets the key
                    // "RootPath\bin\a.dll". TrimEnd makes both root forms give the same key.
                    var sFile = file.Replace(_rootPath.TrimEnd('\\') + "\\", "RootPath\\");
                    _fileVersionDic.Add(sFile, new UpgradeFileInfo()
                    {
                        FileVersion = fileVersion,
                        ProductVersion = productVersion,
                        Md5Code = GetMd5(file),
                        LastWriteTime = time.ToString("yyyy-MM-dd HH:mm:ss"),
                        Size = length
                    });
                }
                catch(Exception ex)
                {
                    // A file that cannot be read, or whose key is already present, is logged to
                    // InstallLog.txt and left out of the manifest.
                    FileHelper.AppendWriteFile("InstallLog.txt", ex.Message + "|" + ex.StackTrace);
                }
                
            }
            var dirs = Directory.GetDirectories(path);
            if (dirs != null && dirs.Length > 0)
            {
                foreach (var dir in dirs)
                {
                    ReaderFiles(dir);
                }
            }
        }

        private string GetMd5(string FilePath)
        {
            // Reads the whole file into memory and returns the MD5 hash as 32 upper-case hex
            // digits with the dashes removed.
            byte[] data = File.ReadAllBytes(FilePath);
            return BitConverter.ToString(MD5.Create().ComputeHash(data)).Replace("-", "");
        }

        private object Clone(object obj)
        {
            // A JSON round trip gives a deep copy whose entries are separate objects from those in
            // _fileVersionDic.
            var json = JsonConvert.SerializeObject(obj);
            return JsonConvert.DeserializeObject(json, obj.GetType());
        }

        /// <summary>
        /// 开始读取
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public Dictionary<string, UpgradeFileInfo> StartReader(string path)
        {
            _fileVersionDic.Clear();
            this._rootPath = path;
            this.ReaderFiles(path);
            // Without the copy, DiffReader's two calls would return the same dictionary, with the
            // second scan replacing the first.
            var list = Clone(_fileVersionDic) as Dictionary<string, UpgradeFileInfo>;
            return list;
        }

        /// <summary>
        /// 开始读取
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="outPath">保存到json文件路径</param>
        public string StartReaderJson(string path, string outPath)
        {
            _fileVersionDic.Clear();
            this._rootPath = path;
            this.ReaderFiles(path);
            var json = JsonConvert.SerializeObject(_fileVersionDic);
            // FileMode.Create overwrites an existing file, and the same JSON text is also returned
            // to the caller.
            using (var fs = new FileStream(outPath, FileMode.Create))
            using (var sw = new StreamWriter(fs, System.Text.Encoding.UTF8))
            {
                sw.Write(json);
                sw.Flush();
            }
            return json;
        }

        /// <summary>
        /// 获取差异文件
        /// </summary>
        /// <param name="path">新文件路径</param>
        /// <param name="diffPath">旧文件路径</param>
        /// <returns>差异结果：先基于新路径赛选出add操作，然后赛选出remove操作</returns>
        public Dictionary<string, UpgradeFileInfo> DiffReader(string path, string diffPath)
        {
            // Files in both trees with different hashes stay, marked Add. Identical files are
            // dropped. Files only in the old tree are added with Remove, and files only in the new
            // tree keep Type unset. Example: new {a, b} and old {b, c} with b unchanged give a
            // (unset) and c (Remove).
            var newFiles = StartReader(path);
            var diffFiles = StartReader(diffPath);
            foreach (var item in diffFiles)
            {
                if (newFiles.Keys.Contains(item.Key))
                {
                    var value = newFiles[item.Key];
                    // The Add mark is set on the new entry before the hash check, so a matching
                    // file is removed after being marked.
                    value.Type = UpgradeOperateType.Add;
                    if (value.Md5Code == item.Value.Md5Code)
                    {
                        newFiles.Remove(item.Key);
                    }
                }
                else
                {
                    item.Value.Type = UpgradeOperateType.Remove;
                    newFiles.Add(item.Key, item.Value);
                }
            }
            return newFiles;
        }

        /// <summary>
        /// 获取差异文件
        /// </summary>
        /// <param name="json">新json文件内容</param>
        /// <param name="diffJson">旧json文件内容</param>
        /// <returns>差异结果：先基于新路径赛选出add操作，然后赛选出remove操作</returns>
        public Dictionary<string, UpgradeFileInfo> DiffReaderJson(string json, string diffJson)
        {
            // Same comparison as DiffReader, run on two manifests parsed from JSON instead of
            // scanned from disk.
            var newFiles = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(json);
            var diffFiles = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(diffJson);            
            foreach (var item in diffFiles)
            {
                if (newFiles.Keys.Contains(item.Key))
                {
                    var value = newFiles[item.Key];
                    value.Type = UpgradeOperateType.Add;
                    if (value.Md5Code == item.Value.Md5Code)
                    {
                        newFiles.Remove(item.Key);
                    }
                }
                else
                {
                    item.Value.Type = UpgradeOperateType.Remove;
                    newFiles.Add(item.Key, item.Value);
                }
            }
            return newFiles;
        }

        /// <summary>
        /// 生成zip文件
        /// </summary>
        /// <param name="rootPath">需要生成zip的文件夹</param>
        /// <param name="tempFilePath">临时文件夹</param>
        public void CreateZipFile(string rootPath, string tempFilePath)
        {
            // The archive at rootPath is extracted with 7za into CurrentVersionClient beside this
            // program, and that folder is deleted once all zips are written.
            var tempClientPath = AppDomain.CurrentDomain.BaseDirectory + "CurrentVersionClient";
            this.DeZip(rootPath, tempClientPath);
            System.IO.Directory.CreateDirectory(tempFilePath);
            // The manifest of the extracted files is written to FileList.json in tempFilePath and
            // then parsed again to drive the loop.
            var fileJson = StartReaderJson(tempClientPath, tempFilePath + "\\FileList.json");
            var updateFileDic = JsonConvert.DeserializeObject<Dictionary<string, UpgradeFileInfo>>(fileJson);
            foreach (var item in updateFileDic)
            {
                try
                {
                    // Any key containing FileList.json is skipped, so the manifest itself stays
                    // unzipped.
                    if (item.Key.IndexOf("FileList.json") > -1) continue;
                    var currentFilePath = item.Key.Replace("RootPath\\", tempClientPath + "\\");
                    var tempFilePath2 = item.Key.Replace("RootPath\\", "");
                    var file = tempFilePath + "\\" + tempFilePath2;
                    var tempFileInfo = new FileInfo(currentFilePath);
                    // Creates the file's folder inside tempFilePath before copying, so
                    // "RootPath\bin\a.dll" lands at tempFilePath\bin\a.dll.
                    System.IO.Directory.CreateDirectory(file.Replace(tempFileInfo.Name, ""));
                    File.Copy(currentFilePath, file, true);

                    // Each file becomes file.zip with one entry named after the file. ZipHelper
                    // closes the stream after saving, so the plain copy can then be deleted.
                    ZipHelper.ZipFile(tempFileInfo.Name, new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.Read), file + ".zip");
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    // A failure on one file is logged, and the loop goes on with the next file.
                    FileHelper.AppendWriteFile("InstallLog.txt", ex.Message + "|" + ex.StackTrace);
                }
            }
            if (System.IO.Directory.Exists(tempClientPath))
            {
                System.IO.Directory.Delete(tempClientPath, true);
            }
        }

        /// <summary>
        /// 解压文件，基于命令行【7za.exe】
        /// </summary>
        /// <param name="filePath">压缩文件路径</param>
        /// <param name="outPath">解压文件存放目录</param>
        private void DeZip(string filePath, string outPath)
        {
            using (Process process = new Process())
            {
                process.StartInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "\\7z\\7za.exe";
                // "7za x" extracts with full paths into the folder given after -o, and -y answers
                // yes to any prompt such as overwriting.
                process.StartInfo.Arguments = $"x \"{filePath}\" -o\"{outPath}\" -y";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = false;
                process.StartInfo.RedirectStandardInput = false;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.Verb = "runas";
                process.Start();
                // Blocks until 7za exits, so CreateZipFile reads the extracted files only after
                // extraction has ended.
                process.WaitForExit();
            }
        }
    }
}
