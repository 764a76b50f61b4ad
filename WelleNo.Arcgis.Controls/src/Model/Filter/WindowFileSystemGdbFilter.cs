/*
 * Passes only items backed by a DirectoryInfo, so every folder shows while all files and drive
 * items are hidden.
 */
namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemGdbFilter : StorageItemFilter
    {
        public WindowFileSystemGdbFilter() : base(null,null)
        {
            Type = "Gdb";
            Info = "gdb数据";
        }
        public override bool Filter(StorageItem f)
        {
            return f.Source is System.IO.DirectoryInfo;
        }
    }
}
