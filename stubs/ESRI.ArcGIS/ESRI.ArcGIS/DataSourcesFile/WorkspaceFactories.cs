// Stand-in for the file workspace factories of ESRI.ArcGIS.DataSourcesFile: a shapefile workspace is a
// folder whose feature classes are kept in memory (no shapefile reader or writer: a folder holding
// shapefiles is refused); CAD drawings cannot be read.
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesFile
{
    public class ShapefileWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriFileSystemWorkspace;
        protected override string UnreadableFiles => "*.shp";
    }
    public class ShapefileWorkspaceFactoryClass : ShapefileWorkspaceFactory { }

    public class CadWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriFileSystemWorkspace;
    }
    public class CadWorkspaceFactoryClass : CadWorkspaceFactory { }
}
