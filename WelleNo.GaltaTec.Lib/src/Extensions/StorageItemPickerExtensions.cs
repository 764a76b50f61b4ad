/*
 * Points a StorageItemPicker at one of its built-in readers: the file system reader, the SDE
 * geodatabase reader or the map service reader. Each method leaves CurrentReader alone if its
 * type's full name already contains the reader's name fragment. Otherwise it picks the first entry
 * in StorageItemReaders whose type name contains the fragment. All three return the picker so
 * calls can be chained.
 */
using System;
using System.Linq;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Controls.Model;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class StorageItemPickerExtensions
    {
        /// <summary>
        /// 配置使用系统默认文件读取器
        /// </summary>
        /// <param name="picker">选择器</param>
        /// <returns>选择器</returns>
        /// <exception cref="InvalidOperationException">未找到内部读取器</exception>
        public static StorageItemPicker UseDefaultFileReader(this StorageItemPicker picker)
        {
            // CurrentReader must be non-null here, because its type name is read without a null
            // check.
            if (!picker.CurrentReader!.GetType().FullName!.Contains("WindowFileSystemReader"))
            {
                // The match is by substring of the full type name, so any reader type whose name
                // contains "WindowFileSystemReader" qualifies, and the first in list order wins.
                picker.CurrentReader = picker.StorageItemReaders
                    .FirstOrDefault(p => p.GetType().FullName!.Contains("WindowFileSystemReader"));
                // CurrentReader is assigned before this check, so when no reader matches it is
                // left null as the exception is thrown.
                if (picker.CurrentReader == null)
                {
                    throw new InvalidOperationException("未找到默认的系统文件读取器，请检查StorageItemReaders属性中是否移除了该读取器");
                }
            }
            return picker;
        }

        /// <summary>
        /// 配置使用SDE数据库仓库读取器
        /// </summary>
        /// <param name="picker">选择器</param>
        /// <returns>选择器</returns>
        /// <exception cref="InvalidOperationException">未找到内部读取器</exception>
        public static StorageItemPicker UseDefaultSdeReader(this StorageItemPicker picker)
        {
            // Same selection rule as UseDefaultFileReader, matching on "GeoDatabaseReader".
            if (!picker.CurrentReader!.GetType().FullName!.Contains("GeoDatabaseReader"))
            {
                picker.CurrentReader = picker.StorageItemReaders
                    .FirstOrDefault(p => p.GetType().FullName!.Contains("GeoDatabaseReader"));
                if (picker.CurrentReader == null)
                {
                    throw new InvalidOperationException("未找到默认的SDE读取器，请检查StorageItemReaders属性中是否移除了该读取器");
                }
            }
            return picker;
        }


        /// <summary>
        /// 配置使用地图服务读取器
        /// </summary>
        /// <param name="picker">选择器</param>
        /// <returns>选择器</returns>
        /// <exception cref="InvalidOperationException">未找到内部读取器</exception>
        public static StorageItemPicker UseDefaultMapServerReader(this StorageItemPicker picker)
        {
            // Same selection rule as UseDefaultFileReader, matching on "ServiceDataReader".
            if (!picker.CurrentReader!.GetType().FullName!.Contains("ServiceDataReader"))
            {
                picker.CurrentReader = picker.StorageItemReaders
                    .FirstOrDefault(p => p.GetType().FullName!.Contains("ServiceDataReader"));
                if (picker.CurrentReader == null)
                {
                    throw new InvalidOperationException("未找到默认的地图服务读取器，请检查StorageItemReaders属性中是否移除了该读取器");
                }
            }
            return picker;
        }
    }
}
