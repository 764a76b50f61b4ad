/*
 * Holds one row of a database data check. The row pairs an upload-table entry with a database
 * table and stores the check result, the forecast of the storage result and a sample count. The
 * class derives from BindableBase, so a grid can bind to it and the user can tick rows. Each
 * exported column carries a key for ExcelOutputHeaderConverter, which turns the key into the
 * column's header text. Every setter uses SetProperty, which stores the value and notifies only
 * when the new value differs from the old one.
 */
using DevExpress.Mvvm;
using WelleNo.Document.Attributes.Common;
using WelleNo.Document.Attributes.Excel;
using WelleNo.GaltaTec.Lib.Converters;

namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 数据库数据核查模型
    /// </summary>
    public class DataCheckModel : BindableBase
    {
        /// <summary>
        /// IsChecked is the only property without a dynamic header key. It carries IgnoreAttribute
        /// instead.
        /// </summary>
        [IgnoreAttribute]
        public bool IsChecked
        {
            get => isChecked;
            // When the value changes, SetProperty raises PropertyChanged and then runs the
            // callback, which raises it again by name. An equal value does neither.
            set => SetProperty(ref isChecked, value, () => RaisePropertyChanged(nameof(IsChecked)));
        }
        bool isChecked;

        /// <summary>
        /// 序号，对应上传库的信号
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "IdString")]
        public int XhId
        {
            get => xhId;
            set => SetProperty(ref xhId, value, () => RaisePropertyChanged(nameof(XhId)));
        }
        int xhId;

        /// <summary>
        /// 上传数据库表名
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "UploadTableNameString")]
        public string UploadTabName
        {
            get => upLoadTabName;
            set => SetProperty(ref upLoadTabName, value, () => RaisePropertyChanged(nameof(UploadTabName)));
        }
        string upLoadTabName;

        /// <summary>
        /// 数据库表名
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "DatabaseTableNameString")]
        public string DbTabName
        {
            // UploadTabName and DbTabName are separate strings. Nothing here links them or checks
            // that either one is set.
            get => dbTabName;
            set => SetProperty(ref dbTabName, value, () => RaisePropertyChanged(nameof(DbTabName)));
        }
        string dbTabName;

        /// <summary>
        /// 核查结果
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "CheckResultString")]
        public string CheckResult
        {
            get => checkResult;
            set => SetProperty(ref checkResult, value, () => RaisePropertyChanged(nameof(CheckResult)));
        }
        string checkResult;

        /// <summary>
        /// 入库结果预判
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "StorageResultForecastString")]
        public string StorageResult
        {
            get => storageResult;
            set => SetProperty(ref storageResult, value, () => RaisePropertyChanged(nameof(StorageResult)));
        }
        string storageResult;

        /// <summary>
        /// 样品数量
        /// </summary>
        [ExcelDynamicHeader(typeof(ExcelOutputHeaderConverter), "SampleQuantityString")]
        public long StorageNum
        {
            get => storageNum;
            set => SetProperty(ref storageNum, value, () => RaisePropertyChanged(nameof(StorageNum)));
        }
        long storageNum;
    }
}
