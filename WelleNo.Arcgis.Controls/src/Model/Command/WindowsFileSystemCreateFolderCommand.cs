/*
 * Creates a subfolder inside a directory or drive that comes from the tree's parent item, using a
 * name typed into a small modal dialog. Existing folders and files with that name are refused.
 * Creation errors are reported through MessageService instead of being thrown.
 */
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// 提供资源树新建文件夹
    /// </summary>
    internal class WindowsFileSystemCreateFolderCommand : StorageItemCommand
    {
        public WindowsFileSystemCreateFolderCommand() : base("新建文件夹","在当前目录创建新文件夹") { }

        /// <summary>
        /// The argument is the parent location, so the new folder goes inside the folder being
        /// browsed.
        /// </summary>
        public override StorageItemCommandParameterSource ParameterSource => StorageItemCommandParameterSource.FromParent;

        public override void Run(StorageItem storageItem)
        {
            // A missing item or Source ends silently, with no dialog shown.
            if (storageItem == null || storageItem.Source == null)
            {
                return;
            }
            // Only DirectoryInfo and DriveInfo sources can hold a new folder; any other Source
            // type does nothing.
            if (storageItem.Source is DirectoryInfo || storageItem.Source is DriveInfo)
            {
                var window = new Window()
                {
                    Title = "新建文件夹",
                    Width = 360,
                    Height = 140,
                    ResizeMode = ResizeMode.NoResize,
                    WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                var container = new StackPanel() { Margin = new Thickness(12, 6, 12, 6) };
                window.Content = container;
                container.Children.Add(new TextBlock() { Text = "请输入文件夹名称", Margin = new Thickness(12, 6, 12, 6), HorizontalAlignment = HorizontalAlignment.Left });
                var textBox = new TextBox() { HorizontalAlignment = HorizontalAlignment.Stretch, Margin = new Thickness(12, 0, 12, 0) };
                var okBtn = new Button()
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    Margin = new Thickness(12, 6, 12, 6),
                    Padding = new Thickness(24, 6, 24, 6),
                    Content = "确定"
                };
                okBtn.Click += (sender, args) =>
                {
                    window.DialogResult = true;
                    window.Close();
                };
                container.Children.Add(textBox);
                container.Children.Add(okBtn);
                // A cancel or a blank name returns without a message.
                if ((window.ShowDialog() ?? false) && !string.IsNullOrWhiteSpace(textBox.Text))
                {
                    // The directory's FullName is used first, with the drive's Name as a fallback.
                    // For example, drive "C:\" with the name "data" gives "C:\data".
                    var path = Path.Combine((storageItem.Source as DirectoryInfo)?.FullName ?? (storageItem.Source as DriveInfo).Name, textBox.Text);
                    // A name already used by either a folder or a file is rejected before
                    // creating. A name CreateDirectory refuses, or another IO error, is shown.
                    if (Directory.Exists(path))
                    {
                        MessageService.ShowError("文件夹已存在");
                        return;
                    }
                    if (File.Exists(path))
                    {
                        MessageService.ShowError("已存在同名文件");
                        return;
                    }
                    try
                    {
                        Directory.CreateDirectory(path);
                    }
                    catch (UnauthorizedAccessException)
                    {
                        // Denied access gets its own message, and the other listed IO, argument
                        // and format errors show the exception text. Any other exception type
                        // still propagates.
                        MessageService.ShowError("因权限不足，无法在该此处创建文件夹");
                    }
                    catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is NotSupportedException)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                }
            }
        }
    }
}
