/*
 * Opens a file geodatabase folder (*.gdb) and lists its top-level datasets. CanRead accepts a
 * DirectoryInfo whose name ends in ".gdb". ReadStorageItems opens it through the file geodatabase
 * workspace factory and enumerates datasets of every type. If a COMException is raised while
 * opening or enumerating, the folder is handed to a WindowFileSystemReader and listed as an
 * ordinary directory instead.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Geodatabase;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Runtime.InteropServices;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// 文件地理数据库读取器
    /// </summary>
    /// <remarks>workspace factory -> esriDatasetType_Workspace</remarks>
    class GdbReader : IStorageItemReader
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
            // The folder's Name is tested rather than an extension, with case ignored, so
            // "Roads.GDB" matches. A file named "x.gdb" does not match, because its Source is a
            // FileInfo.
            if (storageItem.Source is DirectoryInfo info && info.Name.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase))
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
            try
            {
                IWorkspaceFactory workspaceFactory = new FileGDBWorkspaceFactory() as IWorkspaceFactory;
                // The folder path itself is the workspace; unlike the CAD reader, no step up to
                // the parent directory is taken.
                IWorkspace workspace = workspaceFactory.OpenFromFile((storageItem.Source as DirectoryInfo).FullName, 0);
                return ReadFromWorkspace(workspace);

            }
            catch (COMException)
            {
                
               // Any partial list from ReadFromWorkspace is discarded here. The user still sees
               // the folder's files when the geodatabase cannot be read.
               return  new WindowFileSystemReader().ReadStorageItems(storageItem);
            }
        }

        /// <summary>
        /// 从工作空间中读取数据
        /// </summary>
        /// <param name="workspace"></param>
        private IReadOnlyList<StorageItem> ReadFromWorkspace(IWorkspace workspace)
        {
            List<StorageItem> childList = new List<StorageItem>();
            // esriDTAny returns datasets of every type at the workspace's top level. Feature
            // datasets listed here carry an IDataset Source, so DatasetReader can expand them
            // further when they have subsets.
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

                childDataset = enumDataset.Next();
            }

            return childList;
        }

        public ObservableCollection<StorageItemFilter> Filters { get; } = new ObservableCollection<StorageItemFilter>();
        public ObservableCollection<StorageItemCommand> Commands { get; } = new ObservableCollection<StorageItemCommand>();

        #endregion IStorageItemReader 成员
    }
}
