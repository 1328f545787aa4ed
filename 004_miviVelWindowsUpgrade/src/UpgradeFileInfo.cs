using System;

namespace miviVel.Windows.Upgrade
{
    /// <summary>
    /// 升级文件信息
    /// </summary>
    [Serializable]
    public class UpgradeFileInfo
    {
        /// <summary>
        /// 修改时间
        /// </summary>
        public string LastWriteTime { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long Size { get; set; }

        /// <summary>
        /// 文件版本信息
        /// </summary>
        public string FileVersion { get; set; }

        /// <summary>
        /// 产品版本
        /// </summary>
        public string ProductVersion { get; set; }

        /// <summary>
        /// MD5码
        /// </summary>
        public string Md5Code { get; set; }

        /// <summary>
        /// 升级操作类型
        /// </summary>
        public UpgradeOperateType Type { get; set; }
    }
}
