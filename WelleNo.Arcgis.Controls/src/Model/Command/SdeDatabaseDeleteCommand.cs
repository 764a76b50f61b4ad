/*
 * Removes a stored connection whose SourceType is an SdeType name, and hands any other item to the
 * file-system delete in the base class. A connection is removed by reading the XML list, finding a
 * field-for-field match, and rewriting the file without it.
 */
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// SDE删除命令
    /// </summary>
    internal class SdeDatabaseDeleteCommand : WindowsFileSystemDeleteCommand
    {
        public override void Run(StorageItem storageItem)
        {
            if (storageItem == null)
            {
                MessageService.ShowError("请先选择需要删除的项目");
                return;
            }
            // Routing depends only on the SourceType string. A null SourceType, or one that is not
            // an enum name, goes to the base delete.
            if (storageItem.SourceType != null && sdeDatabase.Contains(storageItem.SourceType))
            {
                var path = System.IO.Path.Combine(
            System.AppDomain.CurrentDomain.BaseDirectory,
            "Configs\\GeoDatabaseReader.xml");

                if (System.IO.File.Exists(path))
                {
                    var items = ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(path);
                    if (items != null)
                    {
                        // The user is asked only after the file exists and deserializes to a
                        // non-null list; otherwise the call ends silently. " Config" is removed
                        // from the type name shown in the prompt.
                        if (MessageService.ShowQueryMessage("是否确认删除此 " + storageItem.SourceType.Replace(" Config", "") + " 数据库连接配置？") !=
                            MessageBoxResult.Yes)
                        {
                            return;
                        }
                        // An entry matches only when ModifyDate, Name, SourceType and the string
                        // form of Source are all equal. When there are duplicates, only the first
                        // one is removed.
                        var item = items.FirstOrDefault(p =>
                        p.ModifyDate == storageItem.ModifyDate &&
                        p.Name == storageItem.Name &&
                        p.SourceType == storageItem.SourceType &&
                        ((p.Source == null ? null : p.Source.ToString()) == (storageItem.Source==null?null:storageItem.Source.ToString()))
                        );

                        if (item != null)
                        {
                            items.Remove(item);
                            System.IO.File.Delete(path);
                            ServiceConfigCommand.SerializeToXml(path, items);
                        }
                    }
                }
            }
            else
            {
                // Non-database items fall through to the file-system delete: drives are refused,
                // and directories and files are deleted after a prompt.
                base.Run(storageItem);
            }
        }


        /// <summary>
        /// Uses every SdeType name, not only the first three offered by the create command.
        /// </summary>
        private readonly string[] sdeDatabase = Enum.GetNames(typeof(SdeType)).ToArray();
    }
}
