/*
 * Plain data node for a browsable storage tree. It holds display data (icon, name, size,
 * modification time, type text) and the underlying source object. Child nodes sit in an
 * ObservableCollection so that bound views see children added or removed, and Items stays null
 * until assigned.
 */
using System;
using System.Collections.ObjectModel;

namespace WelleNo.Arcgis.Controls.Model
{
    public class StorageItem
    {
        //
        // Summary:
        //     获取或设置存储项目的图标。
        public object Icon { get; set; }
        //
        // Summary:
        //     获取或设置当前文件项目的名称。
        public string Name { get; set; }
        //
        // Summary:
        //     获取或设置当前文件项目的大小。
        public long Size { get; set; }
        //
        // Summary:
        //     获取或设置当前文件项目最后一次变动时间。
        public DateTime ModifyDate { get; set; }

        //
        // Summary:
        //     获取或设置文件项目类型。
        public string SourceType { get; set; }

        //
        // Summary:
        //     获取或设置文件项目的真实类型。
        public object Source { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public ObservableCollection<StorageItem> Items { get; set; }
    }
   
}
