/*
 * Opens a file through Explorer's file associations, and reads a whole file into memory
 * asynchronously.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace WelleNo.GaltaTec.Lib.Utility
{
    static class FileUtility
    {
        /// <summary>
        /// 启动windows系统上关联打开指定文件。
        /// </summary>
        /// <param name="filePath">打开的文件路径。</param>
        /// <returns></returns>
        public static bool LaunchFile(string filePath)
        {
            try
            {
                using (var process = new Process())
                {
                    process.EnableRaisingEvents = false;
                    process.StartInfo.FileName = "explorer.exe";
                    // Quoting keeps a path with spaces as one argument. Any failure to start is
                    // returned as false instead of thrown, and disposing the Process object leaves
                    // the launched program running.
                    process.StartInfo.Arguments = " \"" + filePath + "\"";
                    return process.Start();
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async Task<MemoryStream> ReadAsync(string filePath)
        {
            FileInfo info = new FileInfo(filePath);
            // Capacity is preset to the file length so the writes do not regrow the buffer. The
            // stream is returned with Position at its end, so it must be rewound before it is
            // read.
            MemoryStream ms = new MemoryStream((int)info.Length);
            using(FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] buff = new byte[8196];
                int readed = 0;
                while((readed = await fs.ReadAsync(buff, 0, 8196)) != 0)
                {
                    ms.Write(buff, 0, readed);
                }
                return ms;
            }
        }
    }
}
