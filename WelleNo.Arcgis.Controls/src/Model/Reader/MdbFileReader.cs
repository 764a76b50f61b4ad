/*
 * Lists the datasets inside a personal geodatabase (*.mdb Access file). CanRead accepts a FileInfo
 * with that extension, ignoring case. ReadStorageItems opens the file through the Access workspace
 * factory and enumerates datasets of every type into child items. Each child's Source is the
 * dataset itself. Filters and Commands start empty.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// *.mdb个人地理数据库读取器
    /// </summary>
    /// <remarks>workspace factory -> esriDatasetType_Workspace</remarks>
    class MdbFileReader : IStorageItemReader
    {
        public StorageItem RootItem { get; }

        #region IStorageItemReader 成员

        /// <summary>
        /// 是否能读取
        /// </summary>
        /// <param name="storageItem"></param>
        /// <returns></returns>
        public CanReadResult CanRead(StorageItem storageItem)
        {
            if (storageItem.Source is FileInfo info && info.Extension.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase))
            {
                return new CanReadResult(true, StorageItemReadPriority.High, this);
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
            IWorkspaceFactory workspaceFactory = new AccessWorkspaceFactory();
            // Unlike the CAD reader, the .mdb file itself is the workspace path. There is no catch
            // here, so a COMException from opening reaches the caller. A Source other than
            // FileInfo throws NullReferenceException.
            IWorkspace workspace = workspaceFactory.OpenFromFile((storageItem.Source as FileInfo).FullName, 0);
            return ReadFromWorkspace(workspace);
        }

        /// <summary>
        /// 从工作空间中读取数据
        /// </summary>
        /// <param name="workspace"></param>
        private IReadOnlyList<StorageItem> ReadFromWorkspace(IWorkspace workspace)
        {
            List<StorageItem> childList = new List<StorageItem>();
            // Only top-level datasets are returned. Children of a feature dataset are reached
            // later through DatasetReader, since each item's Source is an IDataset.
            IEnumDataset enumDataset = workspace.get_Datasets(esriDatasetType.esriDTAny);
            IDataset childDataset = enumDataset.Next();

            while (childDataset != null)
            {
                childList.Add(new StorageItem
                {
                    Icon = "\xEB05",
                    Name = childDataset.Name,
                    Source = childDataset,
                    SourceType = "数据集"
                });

                // Next yields null after the last dataset, ending the loop; an empty database
                // gives an empty list.
                childDataset = enumDataset.Next();
            }

            return childList;
        }

        public ObservableCollection<StorageItemFilter> Filters { get; } = new ObservableCollection<StorageItemFilter>();
        public ObservableCollection<StorageItemCommand> Commands { get; } = new ObservableCollection<StorageItemCommand>();

        #endregion IStorageItemReader 成员
    }
}
