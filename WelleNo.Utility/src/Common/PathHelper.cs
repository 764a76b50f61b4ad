using System;
using System.IO;

namespace WelleNo.Utility.Common
{
    /// <summary>
    /// 路径助手
    /// </summary>
    public static class PathHelper
    {
        /// <summary>
        /// 获取程序根目录（以目录分隔符结尾，调用方直接拼接文件名）
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentRootPath()
        {
            var path = AppDomain.CurrentDomain.BaseDirectory;
            return path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar;
        }
    }
}
