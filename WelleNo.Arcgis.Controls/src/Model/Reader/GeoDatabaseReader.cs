/*
 * Root of the geodatabase connections tree, built on WindowFileSystemReader by overriding its init
 * hooks. The root gets its own name and icon. Its children are replaced with the connection items
 * saved in Configs\GeoDatabaseReader.xml under the application folder. Commands are limited to
 * creating and deleting SDE databases, and a single GeoDatabaseFilter is used.
 */
using WelleNo.Arcgis.Controls.Model.Command;
using WelleNo.Arcgis.Controls.Model.Filter;
using WelleNo.Plugin;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// ArcGIS 桌面的地理数据库读取器
    /// </summary>
    class GeoDatabaseReader : WindowFileSystemReader
    {
        protected override string RootItemName => "地理数据库";

        /// <summary>
        /// 初始化节点
        /// </summary>
        protected override void OnRootStorageItemInit()
        {
            // The base setup runs first; clearing Items afterwards drops whatever it put under the
            // root.
            base.OnRootStorageItemInit();
            RootItem.Items.Clear();
            RootItem.Icon = "\xEC26";

            string filePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"Configs\GeoDatabaseReader.xml");

            // With no config file the root stays empty.
            if (!File.Exists(filePath)) { return; }

            var list = ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(filePath);
            list?.ForEach(
                p =>
                {
                    // Saved icons are overwritten, so every entry shows the root's icon.
                    p.Icon = "\xEC26";
                    RootItem.Items.Add(p);

                });
        }

        /// <summary>
        /// 初始化命令
        /// </summary>
        protected override void OnCommandsInit()
        {
            Commands = new ObservableCollection<StorageItemCommand>
            {
                new SdeDatabaseCreateCommand(),
                new SdeDatabaseDeleteCommand()
            };
        }

        /// <summary>
        /// 初始化过滤器
        /// </summary>
        protected override void OnFiltersInit()
        {
            Filters = new ObservableCollection<StorageItemFilter>
            {
                new GeoDatabaseFilter()
            };
        }
    }
}
