/*
 * Extends CheckModel with the name of the table being transferred and the paths of the source and
 * target databases. Each setter stores its value through SetProperty. On a change, the setter's
 * callback raises notification for that single property name through RaisePropertiesChanged.
 */
namespace WelleNo.GaltaTec.Lib.Models
{
    /// <summary>
    /// 质检数据传输模型
    /// </summary>
    public class DataTransmissionModel : CheckModel
    {
        /// <summary>
        /// 数据表名
        /// </summary>
        public string TableName
        {
            get => this.tableName;
            // RaisePropertiesChanged with a single name notifies only that property. The paths are
            // stored as given and are not checked or normalized.
            set => SetProperty(ref tableName, value, () => RaisePropertiesChanged(nameof(TableName)));
        }
        private string tableName;

        /// <summary>
        /// 源数据库路径
        /// </summary>
        public string SourcePath
        {
            get => this.sourcePath;
            set => SetProperty(ref sourcePath, value, () => RaisePropertiesChanged(nameof(SourcePath)));
        }
        private string sourcePath;

        /// <summary>
        /// 目标数据库路径
        /// </summary>
        public string TargetPath
        {
            get => this.targetPath;
            set => SetProperty(ref targetPath, value, () => RaisePropertiesChanged(nameof(TargetPath)));
        }
        private string targetPath;
    }
}
