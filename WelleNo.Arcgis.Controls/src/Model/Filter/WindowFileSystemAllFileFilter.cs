/*
 * Sets only the label and description text; no matching rule is added here.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemAllFileFilter : StorageItemFilter
    {
        public WindowFileSystemAllFileFilter() : base("全部", "显示全部文件")
        {
        }
    }
}
