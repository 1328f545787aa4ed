/*
 * Appends text to a log file without adding a line break, and creates the file when it does not
 * exist.
 */
using System;
using System.IO;
using System.Text;

namespace miviVel.Windows.Upgrade
{
    public static class FileHelper
    {
        /// <summary>
        /// 追加文本内容，不换行
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <param name="contexts">文本内容</param>
        /// <param name="encodingStr">文本编码</param>
        public static void AppendWriteFile(string fileName, string contexts, string encodingStr = "UTF-8")
        {
            // Any failure, such as an unknown encoding name or a locked file, is swallowed so that
            // logging never interrupts the caller. A null or empty name writes nothing, and a
            // relative name resolves against the current working directory.
            try
            {
                if (!string.IsNullOrEmpty(fileName))
                {
                    //处理文件以追加方式（文件或路径不存在则创建）
                    using (FileStream fsOut = new FileStream(fileName, FileMode.Append, FileAccess.Write, FileShare.ReadWrite))
                    {
                        //文本编码
                        Encoding encoding = Encoding.GetEncoding(encodingStr.ToUpper());
                        // FileShare.ReadWrite lets other writers keep the file open while this one
                        // appends.
                        using (StreamWriter sw = new StreamWriter(fsOut,
                            encoding))
                        {
                            //直接写入
                            sw.Write(contexts);
                        }
                    }
                }
            }
            catch
            {
            }
        }        
    }
}
