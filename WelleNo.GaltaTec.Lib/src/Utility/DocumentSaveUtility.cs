/*
 * Supplies save-time helpers for documents. AddSaveErrorHandler registers a global error callback
 * that routes a failed save to SaveErrorHandler. That handler asks the user on the UI thread
 * whether to close Excel or Word and retry, and its answer becomes the retry flag.
 * GetSaveFileNameIfExits picks a free "name(n)" path when the target already exists.
 */
using PWMIS.Common;
using WelleNo.Document;
using WelleNo.Document.Attributes.Excel;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 文档保存工具
    /// </summary>
    static class DocumentSaveUtility
    {
        /// <summary>
        /// 添加默认的文档处理方式（保存异常时处理）
        /// </summary>
        /// <param name="options"></param>
        /// <returns></returns>
        public static DocumentProcessorOptions AddSaveErrorHandler(this DocumentProcessorOptions options)
        {
            // The handler is registered for all documents processed with these options; the
            // options object is returned so calls can be chained.
            options.AddGlobalOptions(op =>
            {
                op.ErrorOccurred = (s, e) =>
                {
                    // The failed file path is taken from the event source; a non-string source
                    // gives null.
                    var saveErrorFile = e.Source as string;
                    e.ReTry = SaveErrorHandler(saveErrorFile);
                };
            });
            return options;
        }

        /// <summary>
        /// 副本输出时命名规则
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string GetSaveFileNameIfExits(string filePath)
        {
            // A path that does not exist is returned unchanged.
            if (File.Exists(filePath))
            {
                var dir = Path.GetDirectoryName(filePath);
                var fileName = Path.GetFileNameWithoutExtension(filePath);
                var ext = Path.GetExtension(filePath);
                // Counts same-extension files, ignoring case, whose name contains the base name,
                // the existing file included; the name match itself is case-sensitive.
                var count = Directory.GetFiles(dir)
                    .Where(p => Path.GetExtension(p).Equals(ext, StringComparison.OrdinalIgnoreCase))
                    .Where(p => Path.GetFileNameWithoutExtension(p).Contains(fileName)).Count();
                // E.g. with report.xlsx and report(1).xlsx present, count is 2, so report(2).xlsx
                // is tried first.
                var candidate = Path.Combine(dir, @$"{fileName}({count}){ext}");
                // Increments until the name is free, since the count can point at a name already
                // taken.
                while (File.Exists(candidate))
                {
                    candidate = Path.Combine(dir, @$"{fileName}({++count}){ext}");
                }
                return candidate;
            }
            return filePath;
        }

        /// <summary>
        /// 默认保存错误的重试处理
        /// </summary>
        /// <param name="saveErrorFile"></param>
        /// <returns>是否重试</returns>
        public static bool SaveErrorHandler(string saveErrorFile)
        {
            var result = false;
            // Dispatcher.Invoke runs the prompt synchronously on the UI thread, so this can be
            // called from a worker thread and still block until the user answers.
            Application.Current.Dispatcher.Invoke(() =>
            {
                result = MessageService.ShowQueryMessage($"{saveErrorFile}文件正在被其他进程使用中，是否自动关闭并重试？",null) == MessageBoxResult.Yes;
            });

            if (result)
            {
                // Any extension containing "xls", such as .xls or .xlsx, targets Excel; every
                // other extension targets Word.
                var processName = (Path.GetExtension(saveErrorFile) ?? string.Empty).Contains("xls") ? "excel" : "winword";
                // Every process with that name is targeted, not only the one holding the file.
                var process = Process.GetProcessesByName(processName);
                // Loops until no process of that name remains, or stops once a process cannot be
                // killed.
                var killFailed = false;
                do
                {
                    process.ForEach(p =>
                    {
                        try
                        {
                            p.Kill();
                        }
                        catch (Exception ex)
                        {
                            killFailed = true;
                        }
                    });
                    // The one-second wait gives killed processes time to exit before the list is
                    // read again.
                    System.Threading.Thread.Sleep(1000);
                    process = Process.GetProcessesByName(processName);
                } while (!killFailed && process.Length > 0);
            }
            // The return value is the user's choice, whether or not the processes were actually
            // closed.
            return result;
        }
    }
}
