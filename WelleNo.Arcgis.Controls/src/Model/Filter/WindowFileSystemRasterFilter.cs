/*
 * Passes non-file items so that folders and drives remain browsable. It also passes files whose
 * Name ends in one of the raster extensions listed in Info, ignoring case.
 */
using System;

namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class WindowFileSystemRasterFilter : StorageItemFilter
    {
        public WindowFileSystemRasterFilter() : base(null,null)
        {
            Type = "栅格";
            Info = "grd" + Environment.NewLine +
                "jpg" + Environment.NewLine +
                "png" + Environment.NewLine +
                "tif" + Environment.NewLine +
                "tiff" + Environment.NewLine;
        }
        public override bool Filter(StorageItem f)
        {
            if (f.Source is not System.IO.FileInfo)
            {
                return true;
            }
            // Both .tif and .tiff are tested because EndsWith is a suffix match: scene.tiff does
            // not end with .tif, so without the last check it would be hidden.
            return (f.Source is System.IO.FileInfo && (f.Name.EndsWith(".grd", System.StringComparison.OrdinalIgnoreCase) ||
                f.Name.EndsWith(".jpg", System.StringComparison.OrdinalIgnoreCase) ||
                f.Name.EndsWith(".png", System.StringComparison.OrdinalIgnoreCase) ||
                f.Name.EndsWith(".tif", System.StringComparison.OrdinalIgnoreCase) ||
                f.Name.EndsWith(".tiff", System.StringComparison.OrdinalIgnoreCase))
                );
        }
    }
}
