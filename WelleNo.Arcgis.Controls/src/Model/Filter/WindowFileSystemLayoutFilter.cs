/*
 * Passes non-file items such as folders and drives, and files whose Name ends in .lyr, .lpk or
 * .pkinfo, ignoring case.
 */
using System;

namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemLayoutFilter: StorageItemFilter
    {
        public WindowFileSystemLayoutFilter() : base("图层文件", null)
        {
            Info = "图层文件(*.lyr)" + Environment.NewLine +
                "图层包文件（*.lpk）" + Environment.NewLine +
                "包信息文件(*.pkinfo)" + Environment.NewLine;
        }

        public override bool Filter(StorageItem f)
        {
            if (f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            // The test uses Name, not the FileInfo extension, so Roads.LYR passes while
            // Roads.lyr.bak does not.
            return (f.Source is System.IO.FileInfo && (f.Name.EndsWith(".lyr", System.StringComparison.OrdinalIgnoreCase) 
                || f.Name.EndsWith(".lpk", System.StringComparison.OrdinalIgnoreCase) 
                || f.Name.EndsWith(".pkinfo", System.StringComparison.OrdinalIgnoreCase)));
        }
    }
}
