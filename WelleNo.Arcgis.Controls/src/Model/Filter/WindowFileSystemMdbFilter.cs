/*
 * Passes every item whose Source is not a FileInfo, keeping folders and drives browsable, and
 * files whose Name ends in .mdb, ignoring case.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemMdbFilter : StorageItemFilter
    {
        public WindowFileSystemMdbFilter() : base(null,null)
        {
            Type = "Mdb";
            Info = "Mdb数据";
        }
        public override bool Filter(StorageItem f)
        {
            if(f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            return (f.Source is System.IO.FileInfo && f.Name.EndsWith(".mdb", System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
