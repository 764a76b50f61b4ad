/*
 * Builds the map-server branch of the storage tree. The constructor first loads the root and its
 * saved service entries from Configs\ServiceDataReader.xml, then the filter, then the commands.
 * CanRead accepts the root itself and any item whose SourceType starts with the Type of a
 * registered command. ReadStorageItems reloads the root's children when given the root. For a
 * service entry it parses the entry's "key value" text, asks MapServer to read the matching WMTS,
 * WMS, WCS, MapServer or ImageServer service, and returns the resulting layer as a single child.
 */
using WelleNo.Arcgis.Controls.Model.Command;
using WelleNo.Arcgis.Controls.Model.Filter;
using WelleNo.Arcgis.Core.DataServer;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// 地图服务数据读取器
    /// </summary>
    class ServiceDataReader : IStorageItemReader
    {
        /// <summary>
        /// CanRead depends on Commands, which is filled by the last hook, so running all three here
        /// sets them before any use. The hooks are virtual, so an override runs before the
        /// constructor body of a derived class.
        /// </summary>
        public ServiceDataReader()
        {
            this.OnRootStorageItemInit();
            this.OnFiltersInit();
            this.OnCommandsInit();
        }

        private const string RootItemName = "地图服务器";
        public StorageItem RootItem { get; private set; }
        public ObservableCollection<StorageItemFilter> Filters { get; private set; }
        public ObservableCollection<StorageItemCommand> Commands { get; private set; }
 
        #region IStorageItemReader 成员

        /// <summary>
        /// 是否能读取
        /// </summary>
        /// <param name="storageItem"></param>
        /// <returns></returns>
        public CanReadResult CanRead(StorageItem storageItem)
        {
            // Besides reference equality, an item counts as the root when its Source and Name
            // match the root's. The root's Source is never set, so this means a null Source and
            // the name "地图服务器". This keeps matching after ReadStorageItems swaps in a fresh root
            // object.
            if (storageItem == RootItem||
                ((storageItem.Source==RootItem.Source)&&( storageItem.Name==RootItem.Name)&&(RootItem.Icon==RootItem.Icon)))
            {
                return new CanReadResult(true, StorageItemReadPriority.High, this);
            }

            if (storageItem.SourceType!=null)
            {
                // A command's Type is used as a prefix of SourceType, so the commands registered
                // in OnCommandsInit decide which service entries this reader claims.
                if (this.Commands.Select(p=>p.Type).FirstOrDefault(p=>  storageItem.SourceType.StartsWith(p))!=null)
                {
                    return new CanReadResult(true, StorageItemReadPriority.High, this);
                }

            }
            return new CanReadResult(false, StorageItemReadPriority.Low, this);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="storageItem"></param>
        /// <returns></returns>
        public IReadOnlyList<StorageItem> ReadStorageItems(StorageItem storageItem)
        {
            if (storageItem == RootItem || ((storageItem.Source == RootItem.Source) && (storageItem.Name == RootItem.Name) && (RootItem.Icon == RootItem.Icon)))
            {
                // Rebuilding replaces RootItem with a new object, so edits to the config file show
                // up on every expansion of the root.
                this.OnRootStorageItemInit();
                return this.RootItem.Items;
            }

            var name = storageItem.Name;
            // Source must be a string here. It is split like the SDE connection text: one "key
            // value" pair per line, with the first token as key and the last as value. A missing
            // "layer" key throws KeyNotFoundException.
            var serverInfo=   ((string)storageItem.Source).Split('\n').ToDictionary(k => k.Split(' ').First(), v => v.Split(' ').LastOrDefault());
            List<StorageItem> childList = new List<StorageItem>();
            Core.Model.ILayerModel configInfo = null;
            switch (storageItem.SourceType)
            {
                case "WMTS":
                     configInfo = MapServer.ReadWmtsServer(name, serverInfo["layer"]);
                    break;
                case "WMS":
                    configInfo = MapServer.ReadWmsServer(name, serverInfo["layer"]);
                    break;
                case "WCS":
                    configInfo = MapServer.ReadWcsServer(name, serverInfo["layer"]);
                    break;
                case "MapServer":
                    // isLan counts as true only for the exact text "True"; "true" or "1" give
                    // false.
                    configInfo = MapServer.ReadMapServer(name, serverInfo["serviceName"], serverInfo["isLan"]=="True", serverInfo["layer"]);
                    break;
                case "ImageServer":
                    configInfo = MapServer.ReadImageServer(name, serverInfo["layer"]);
                    break;

            }
           // A service that yields no layer produces an empty list rather than a child.
           if(configInfo.Layer!=null) childList.Add(new StorageItem
                {

                    Icon = "\xE81E",
                    Name = configInfo.Layer.Name,
                    Source = configInfo.Layer,
                    SourceType = "图层"
                });
            return childList;
        }

        #endregion IStorageItemReader 成员

        protected virtual void OnCommandsInit()
        {
            ObservableCollection<StorageItemCommand> commands = new ObservableCollection<StorageItemCommand>();
            // Commands is assigned before it is filled, so the exposed collection is the same one
            // the adds below go into.
            this.Commands = commands;
            commands.Add(new ServiceConfigCommand("WMTS", "WMTS"));
            commands.Add(new ServiceConfigCommand("WMS", "WMS"));
            commands.Add(new ServiceConfigCommand("WCS", "WCS"));
            commands.Add(new MapServiceConfigCommand());
            commands.Add(new ServiceConfigCommand("ImageServer", "ImageServer"));
            commands.Add(new ServiceDeleteCommand());
        }

        protected virtual void OnFiltersInit()
        {
            ObservableCollection<StorageItemFilter> filters = new ObservableCollection<StorageItemFilter>();
            this.Filters = filters;
            filters.Add(new ServiceDataFilter());
        }

        protected virtual void OnRootStorageItemInit()
        {
            // The root gets a fresh Items collection on each call, so reloading never duplicates
            // entries.
            StorageItem root = new StorageItem { Name = ServiceDataReader.RootItemName, Icon = "\xEC27", Items = new ObservableCollection<StorageItem>() };
            RootItem = root;
            string filePath = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory,@"Configs\ServiceDataReader.xml");
            // Without the config file the root has no children.
            if (!File.Exists(filePath)) { return; }

            var list =ServiceConfigCommand.XmlDeSerialize<List<StorageItem>>(filePath);
            list?.ForEach(
                 p =>
                 {
                     // Each saved entry's icon is overwritten. Its Name, Source and SourceType are
                     // kept as deserialized, and these are what ReadStorageItems later parses.
                     p.Icon = "\xE12B";
                     root.Items.Add(p);

                 });
        }
    }
}
