using System;

namespace WelleNo.Business.Model
{
    /// <summary>
    /// FTP更新事件
    /// </summary>
    public class FtpUpdataCancelEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// 发现新版本时的构造函数
        /// </summary>
        /// <param name="version"></param>
        /// <param name="source"></param>
        internal FtpUpdataCancelEventArgs(string version, string source)
        {
            // Version is the number taken from the installer file name, with any leading v removed
            // by UpdataRule.
            Version = version;
            // Setting Cancel to true from a handler stops the update for this version.
            Source = source;
        }
        /// <summary>
        /// 匹配到的新版本
        /// </summary>
        public string Version { get; }
        /// <summary>
        /// 安装文件所在目录
        /// </summary>
        public string Source { get; }
    }
}
