/*
 * Keeps items whose Source is not a FileInfo, such as folders and drives, plus files whose
 * extension is .mdb in any letter case, so Data.MDB passes. Info lists the dataset kinds shown for
 * this filter, one per line.
 */
using System;
using System.IO;

namespace WelleNo.Arcgis.Controls.Model.Filter
{
    class GeoDatabaseFilter : StorageItemFilter
    {
        public GeoDatabaseFilter() : base("地理数据库", null)
        {
            Info = "Feature Classes" + Environment.NewLine +
                "Raster Datasets" + Environment.NewLine +
                "Geometric Networks" + Environment.NewLine +
                "Topologies" + Environment.NewLine +
                "Network Datasets" + Environment.NewLine +
                "Cadastral Fabrics" + Environment.NewLine +
                "Raster Catalogs";
        }

        public override bool Filter(StorageItem storageItem)
        {
            FileInfo fileInfo = storageItem.Source as FileInfo;
            return fileInfo == null || fileInfo.Extension.EndsWith(".mdb", StringComparison.OrdinalIgnoreCase);
        }
    }
}
