// Stand-in for the raster workspace factory of ESRI.ArcGIS.DataSourcesRaster: a folder whose raster
// files are named by their datasets; a raster reads its TIFF through LibTiff.NET (Geodatabase/Datasets.cs).
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesRaster
{
    public class RasterWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriFileSystemWorkspace;
    }
    public class RasterWorkspaceFactoryClass : RasterWorkspaceFactory { }
}
