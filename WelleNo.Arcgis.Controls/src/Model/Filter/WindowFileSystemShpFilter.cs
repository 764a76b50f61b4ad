/*
 * Passes items not backed by a FileInfo, such as folders and drives, and files whose Name ends in
 * .shp in any letter case.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemShpFilter : StorageItemFilter
    {
        public WindowFileSystemShpFilter() : base("shp文件", "shp文件")
        {
        }

        public override bool Filter(StorageItem f)
        {
            if (f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            return (f.Source is System.IO.FileInfo && f.Name.EndsWith(".shp", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
