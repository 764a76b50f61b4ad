/*
 * Passes every item whose Source is not a FileInfo, so folders and drives stay browsable, and
 * files whose Name ends in .dwg, ignoring case.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemCadFilter : StorageItemFilter
    {
        public WindowFileSystemCadFilter() : base(null,null)
        {
            Type = "CAD数据";
            Info = "dwg文件";
        }

        public override bool Filter(StorageItem f)
        {
            if (f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            return (f.Source is System.IO.FileInfo && f.Name.EndsWith(".dwg", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
