/*
 * Pairs a workspace reference with a message preset to default text.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace WelleNo.Arcgis.Core.Model
{
    public class IWorkspaceModel
    {
        public IWorkspace Workspace;
        public string ExcuteMeassage = "读取成功";
    }
}
