/*
 * Removes the selected service from Configs\ServiceDataReader.xml by rewriting the file without
 * the matching entry. It asks for confirmation first and does nothing when the file is missing.
 */
using WelleNo.Plugin;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace WelleNo.Arcgis.Controls.Model.Command
{
    /// <summary>
    /// 服务删除
    /// </summary>
    internal class ServiceDeleteCommand : StorageItemCommand
    {
        public ServiceDeleteCommand() : base("删除", "删除所选服务") { }

        /// <summary>
        /// The argument is the currently selected item, and a null one is reported to the user.
        /// </summary>
        public override StorageItemCommandParameterSource ParameterSource => StorageItemCommandParameterSource.FromSelected;

        public override void Run(StorageItem storageItem)
        {
            if (storageItem == null)
            {
                MessageService.ShowError("请先选择需要删除的服务");
                return;
            }
            var path = System.IO.Path.Combine(
                System.AppDomain.CurrentDomain.BaseDirectory,
                "Configs\\ServiceDataReader.xml");

            if (System.IO.File.Exists(path))
            {
                // The prompt comes before the file is read; declining returns without touching it.
                // SourceType is dereferenced here, and " Config" is removed from it for display.
                if (MessageService.ShowQueryMessage("是否确认删除此 " + storageItem.SourceType.Replace(" Config", "") + " 服务？") !=
                    MessageBoxResult.Yes)
                {
                    return;
                }



                var items = ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(path);
                // Matches on the same four fields as the database delete, using null-conditional
                // string forms of Source. Only the first match is removed. When nothing matches,
                // the file is left as it was.
                var item = items.FirstOrDefault(p =>
                p.ModifyDate == storageItem.ModifyDate &&
                p.Name == storageItem.Name &&
                p.SourceType == storageItem.SourceType &&
                p.Source?.ToString() == storageItem.Source?.ToString());

                if (item != null)
                {
                    items.Remove(item);
                    System.IO.File.Delete(path);
                    ServiceConfigCommand.SerializeToXml(path, items);
                }
            }
        }
    }
}
