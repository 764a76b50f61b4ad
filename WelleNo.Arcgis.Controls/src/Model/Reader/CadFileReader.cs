/*
 * Lists the layers inside a CAD drawing (.dwg) file. CanRead claims a storage item only when its
 * Source is a FileInfo with that extension. ReadStorageItems then opens the file's folder as a CAD
 * workspace and opens the drawing as a feature dataset. It wraps each feature class in a new
 * feature layer and returns one child item per layer. Filters and Commands start empty.
 */
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using WinIO = System.IO;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// cad文件
    /// </summary>
    class CadFileReader : IStorageItemReader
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
            // The extension test ignores case, so "plan.DWG" matches as well as "plan.dwg".
            // Anything that is not a FileInfo, such as a folder or a dataset, falls through to the
            // refusal.
            if (storageItem.Source is FileInfo info && info.Extension.EndsWith(".dwg", StringComparison.OrdinalIgnoreCase))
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
            List<StorageItem> childList = new List<StorageItem>();
            // Relies on CanRead having accepted the item. With any other Source, fileInfo is null
            // and the next line throws NullReferenceException.
            FileInfo fileInfo = storageItem.Source as FileInfo;
            IWorkspaceFactory workspaceFactory = new CadWorkspaceFactory();
            // The CAD workspace is the containing folder, and the drawing is a dataset in it named
            // by the file name with its extension. For "maps\plan.dwg" the folder "maps" is opened
            // and "plan.dwg" is the dataset.
            IFeatureWorkspace workspace = workspaceFactory.OpenFromFile(WinIO.Path.GetDirectoryName(fileInfo.FullName) , 0) as IFeatureWorkspace;
            IFeatureClassContainer featureClassContainer = workspace.OpenFeatureDataset(fileInfo.Name) as IFeatureClassContainer;
           
            // Every class in the drawing is listed, one item per class.
            for (int i = 0; i < featureClassContainer.ClassCount; i++)
            {
                var featureClass = featureClassContainer.get_Class(i);
                ESRI.ArcGIS.Carto.IFeatureLayer featureLayer = new ESRI.ArcGIS.Carto.FeatureLayer();
                // The child's Source is this layer, not the bare feature class, and its Name is
                // the layer's DataSourceType rather than the class name.
                featureLayer.FeatureClass = featureClass;

                childList.Add(new StorageItem
                {
                    Icon = "\xE81E",
                    Name = featureLayer.DataSourceType,
                    Source = featureLayer,
                    SourceType = "图层"
                });
            }
            return childList;
        }

        public ObservableCollection<StorageItemFilter> Filters { get; } = new ObservableCollection<StorageItemFilter>();
        public ObservableCollection<StorageItemCommand> Commands { get; } = new ObservableCollection<StorageItemCommand>();

        #endregion IStorageItemReader 成员
    }
}
