/*
 * Pairs a layer reference with a message preset to default text.
 */
using ESRI.ArcGIS.Carto;

namespace WelleNo.Arcgis.Core.Model
{
    public class ILayerModel
    {
        public ILayer Layer;
        public string ExcuteMeassage = "读取成功";
    }
}
