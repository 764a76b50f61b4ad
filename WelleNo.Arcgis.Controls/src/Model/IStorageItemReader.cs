using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace WelleNo.Arcgis.Controls.Model
{
    /// <summary>
    /// 存储列表读取器
    /// </summary>
    public interface IStorageItemReader
    {
        /// <summary>
        /// 存储列表根节点
        /// </summary>
        StorageItem RootItem { get; }

        /// <summary>
        /// 可用的筛选方式
        /// </summary>
        ObservableCollection<StorageItemFilter> Filters { get; }

        /// <summary>
        /// 可用的命令方式
        /// </summary>
        ObservableCollection<StorageItemCommand> Commands { get; }

        /// <summary>
        /// 检查该位置目录下是否可获取内容列表，常用于检查该目录是否需要用户验证或其他处理
        /// </summary>
        /// <param name="storageItem">自定义存储服务</param>
        /// <returns></returns>
        CanReadResult CanRead(StorageItem storageItem);

        /// <summary>
        /// 获取指定目录下集合列表
        /// </summary>
        /// <param name="storageItem">指定目录</param>
        /// <returns>指定目录集合列表</returns>
        IReadOnlyList<StorageItem> ReadStorageItems(StorageItem storageItem);
    }

    /// <summary>
    /// 坐标转换方式
    /// </summary>
    public enum PrjTransType
    {
        /// <summary>
        /// 无坐标转换
        /// </summary>
        None,
        /// <summary>
        /// 七参数坐标转换
        /// </summary>
        SevenPara,
        /// <summary>
        /// 四参数坐标转换
        /// </summary>
        FourPara
    }

    /// <summary>
    /// 存储命令参数来源
    /// </summary>
    public enum StorageItemCommandParameterSource
    {
        /// <summary>
        /// 选中源
        /// </summary>
        FromSelected,
        /// <summary>
        /// 父级
        /// </summary>
        FromParent,
        /// <summary>
        /// 无参数
        /// </summary>
        None
    }

    /// <summary>
    /// 存储列表元素的读取优先级
    /// </summary>
    public enum StorageItemReadPriority
    {
        /// <summary>
        /// 高优先级
        /// </summary>
        High = 2,
        /// <summary>
        /// 普通优先级
        /// </summary>
        Normal = 1,
        /// <summary>
        /// 低优先级
        /// </summary>
        Low = 0
    }
}
