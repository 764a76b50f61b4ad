/*
 * Shows a save-file dialog and returns the chosen path, or null when the user cancels.
 */
using System.Windows.Forms;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// 属性保存管理对话框。
    /// </summary>
    static class FileSavePickerUtil
    {
        /// <summary>
        /// 打开属性保存管理对话框、并返回用户选择的文件。
        /// </summary>
        /// <param name="filter">过滤文件后缀名。</param>
        /// <param name="title">文件对话框标题。</param>
        /// <param name="defaultName">默认名称。</param>
        /// <returns></returns>
        public static string PickFile(string filter = null, string title = "另存为", string defaultName = "")
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                // AddExtension is turned on only together with a filter, so the selected filter's
                // extension is appended to a name typed without one.
                if (!string.IsNullOrEmpty(filter))
                {
                    dialog.Filter = filter;
                    dialog.AddExtension = true;
                }
                // RestoreDirectory puts the process's current directory back after the dialog
                // closes.
                dialog.RestoreDirectory = true;
                dialog.Title = title;
                dialog.FileName = defaultName;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    return dialog.FileName;
                }
            }
            return null;
        }
    }
}
