/*
 * Passes every item whose Source is not a FileInfo, keeping folders and drives browsable, and
 * files whose Name ends in .mxd, ignoring case.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemMxdFilter : StorageItemFilter
    {
        public WindowFileSystemMxdFilter() : base(null,null)
        {
            Type = "Mxd";
            Info = "mxd文件";
        }
        public override bool Filter(StorageItem f)
        {
            if (f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            return (f.Source is System.IO.FileInfo && f.Name.EndsWith(".mxd", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
