/*
 * Connects to an enterprise (SDE) database from a stored connection item and lists its datasets.
 * An item qualifies when its SourceType names one of the first three SdeType members and its
 * Source is a string of "key value" lines. ReadStorageItems parses those lines into connection
 * settings and opens a workspace through SdeUtility.FromSde. It returns one child per dataset, or
 * an empty list after reporting a failed connection.
 */
using ESRI.ArcGIS.Geodatabase;
using WelleNo.Arcgis.Core;
using WelleNo.Arcgis.Core.Utility;
using WelleNo.Plugin;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    /// <summary>
    /// sde连接配置文件读取器
    /// </summary>
    /// <remarks>工作空间</remarks>
    class SdeReader : IStorageItemReader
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
            // Contains compares exactly and with case, so SourceType must match an enum name
            // letter for letter.
            if (sdeDatabase.Contains(storageItem.SourceType) && storageItem.Source is string)
            {
                return new CanReadResult(true, StorageItemReadPriority.High, this);
            }

            return new CanReadResult(false, StorageItemReadPriority.Low, this);
        }

        /// <summary>
        /// Built once per reader from the enum's declaration order; names after the third are never
        /// accepted.
        /// </summary>
        private readonly string[] sdeDatabase = Enum.GetNames(typeof(Core.DataServer.SdeType)).Take(3).ToArray();

        /// <summary>
        /// 读取数据
        /// </summary>
        /// <param name="storageItem"></param>
        /// <returns></returns>
        public IReadOnlyList<StorageItem> ReadStorageItems(StorageItem storageItem)
        {
             

            if (sdeDatabase.Contains(storageItem.SourceType))  
            {
                var sources = storageItem.Source as string;
                if (sources != null)
                {
                    List<StorageItem> childList = new List<StorageItem>();
                    // Each line is split on spaces, with the first token as key and the last as
                    // value. "port 5151" gives port → 5151, while "password a b" keeps only "b". A
                    // repeated key makes ToDictionary throw ArgumentException. A missing key among
                    // the seven read below throws KeyNotFoundException.
                    var keyValue = sources.Split('\n').ToDictionary(k => k.Split(' ').First(), v => v.Split(' ').LastOrDefault());
                    // Enum.Parse cannot fail here, because SourceType was just found among the
                    // enum's own names.
                    var workspace = SdeUtility.FromSde((Core.DataServer.SdeType)Enum.Parse(typeof(Core.DataServer.SdeType), storageItem.SourceType),
                        keyValue["ip"], keyValue["port"], keyValue["ins"], keyValue["user"], keyValue["password"], keyValue["database"], keyValue["version"]);
                    // On failure the error text from FromSde is shown, and control falls through
                    // to the empty list.
                    if (workspace.Workspace == null)
                    {
                        MessageService.ShowError(workspace.ExcuteMeassage);
                    }
                    else
                    {
                        var enumDataset= workspace.Workspace.get_Datasets(esriDatasetType.esriDTAny);
                        // Reset puts the enumerator at its start before the first Next.
                        enumDataset.Reset();
                        var childDataset = enumDataset.Next();
                        while (childDataset != null)
                        {
                            childList.Add(new StorageItem
                            {
                                Icon = "\xE2AC",
                                Name = childDataset.Name,
                                Source = childDataset,
                                SourceType = "表"
                            });
                            childDataset = enumDataset.Next();
                        }
                        return childList;
                    }
                }
            }
        
            return new List<StorageItem>(0);
        }

        public ObservableCollection<StorageItemFilter> Filters { get; } = new ObservableCollection<StorageItemFilter>();
        public ObservableCollection<StorageItemCommand> Commands { get; } = new ObservableCollection<StorageItemCommand>();

        #endregion IStorageItemReader 成员
    }
}
