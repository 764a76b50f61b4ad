/*
 * Expands an ArcGIS dataset that contains other datasets, such as a feature dataset inside a
 * geodatabase. CanRead accepts only items whose Source is an IDataset with at least one subset.
 * ReadStorageItems walks that dataset's Subsets enumeration and turns each child into an item.
 * Each item keeps the child dataset as its Source, so it can be offered for expansion again.
 */
using ESRI.ArcGIS.Geodatabase;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// 数据集读取器
    /// </summary>
    /// <remarks>featureClass -> featureDataset -> workspace</remarks>
    class DatasetReader : IStorageItemReader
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
            // Subsets may be null, and then the null-conditional stops before Next and the item is
            // refused. A dataset whose first Next returns null is also refused, so datasets
            // without children stay leaves.
            if (storageItem.Source is IDataset dataset && dataset.Subsets?.Next() != null)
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
            // Assumes CanRead accepted the item. A Source that is not an IDataset becomes null,
            // and ReadFromIDataset then throws on dataset.Subsets.
            return ReadFromIDataset(storageItem.Source as IDataset);
        }

        /// <summary>
        /// 读取数据集
        /// </summary>
        /// <param name="dataset"></param>
        /// <returns></returns>
        private IReadOnlyList<StorageItem> ReadFromIDataset(IDataset dataset)
        {
            List<StorageItem> childList = new List<StorageItem>();
            // Next returns null once the enumeration is exhausted, which ends the loop. With no
            // subsets the list comes back empty.
            IEnumDataset enumDataset = dataset.Subsets;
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
