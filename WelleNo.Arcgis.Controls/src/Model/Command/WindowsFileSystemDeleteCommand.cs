/*
 * Deletes the selected directory or file after a yes/no prompt and refuses to delete drives.
 * Directories are removed recursively. Denied access is reported, and an item that is already gone
 * is ignored.
 */
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// 资源树文件删除
    /// </summary>
    internal class WindowsFileSystemDeleteCommand : StorageItemCommand
    {
        public WindowsFileSystemDeleteCommand() : base("删除", "删除列表中的所选项") { }

        public override StorageItemCommandParameterSource ParameterSource => StorageItemCommandParameterSource.FromSelected;

        public override void Run(StorageItem storageItem)
        {
            // A missing selection or Source returns without a message.
            if (storageItem == null || storageItem.Source == null)
            {
                return;
            }
            if (storageItem.Source is DriveInfo)
            {
                MessageService.ShowMessage("无法删除磁盘");
                return;
            }
            // Only Yes continues; the item's Name is shown in the prompt.
            var result =
            MessageService.ShowQueryMessage("确定删除 " + storageItem.Name + " 吗？");
            if (result == MessageBoxResult.Yes)
            {
                // The Source is tried first as a DirectoryInfo and then as a FileInfo. Any other
                // Source type gets the prompt but nothing is deleted.
                var directoryInfo = storageItem.Source as DirectoryInfo;
                if (directoryInfo != null)
                {
                    try
                    {
                        // Passing true removes all contents. When the directory is already
                        // missing, DirectoryNotFoundException is caught and nothing is shown.
                        directoryInfo.Delete(true);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageService.ShowError("因权限不足，无法删除");
                    }
                    catch (DirectoryNotFoundException)
                    {

                    }
                }
                else
                {
                    var file = storageItem.Source as FileInfo;
                    if (file != null)
                    {
                        try
                        {
                            // A FileNotFoundException is caught and ignored, the same way a
                            // missing directory is handled.
                            file.Delete();
                        }
                        catch (UnauthorizedAccessException)
                        {
                            MessageService.ShowError("因权限不足，无法删除");
                        }
                        catch (FileNotFoundException)
                        {

                        }
                    }
                }
            }
        }
    }
}
