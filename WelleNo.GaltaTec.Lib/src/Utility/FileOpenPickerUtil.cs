/*
 * Wraps the WinForms open-file dialog, with PickFile and PickFiles both going through
 * InternalPickFile. That method returns the selected paths, or an empty array when the user
 * cancels, so PickFile yields the first path or null.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 文件选择管理对话框。
    /// </summary>
    static class FileOpenPickerUtil
    {
        /// <summary>
        /// 打开文件选择管理对话框、并返回用户选择的文件。
        /// </summary>
        /// <param name="filter">过滤文件后缀名。</param>
        /// <param name="startupFolder">默认路径。</param>
        /// <returns></returns>
        public static string PickFile(string filter = null, string startupFolder = null)
        {
            return InternalPickFile(false, filter, startupFolder).FirstOrDefault();
        }

        /// <summary>
        /// 打开文件选择管理对话框、并返回用户选择的多个文件。
        /// </summary>
        /// <param name="filter">过滤文件后缀名。</param>
        /// <param name="startupFolder">默认路径。</param>
        /// <returns></returns>
        public static string[] PickFiles(string filter = null, string startupFolder = null)
        {
            return InternalPickFile(true, filter, startupFolder);
        }

        private static string[] InternalPickFile(bool multiselect, string filter = null, string startupFolder = null)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Multiselect = multiselect;
                if (!string.IsNullOrEmpty(startupFolder))
                {
                    dialog.InitialDirectory = startupFolder;
                }

                // A whitespace-only filter is ignored, while the startup folder is applied unless
                // it is null or empty. Filters use the dialog's Description|*.ext pattern syntax.
                if (!string.IsNullOrWhiteSpace(filter))
                {
                    dialog.Filter = filter;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    // In single-select mode FileName is wrapped in a one-element array, so both
                    // public callers get the same shape of result.
                    if (!multiselect)
                    {
                        return new string[] { dialog.FileName };
                    }
                    return dialog.FileNames;
                }
            }
            return Array.Empty<string>();
        }
    }
}
