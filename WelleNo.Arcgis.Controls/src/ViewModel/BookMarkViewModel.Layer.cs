using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using WelleNo.Arcgis.Core.Tool;
using System.Linq;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    /// <summary>
    /// The layer list a bookmark keeps: the names of the visible layers, joined by commas.
    /// </summary>
    partial class BookMarkViewModel
    {
        /// <summary>
        /// 获取可见图层名称，没有可见图层时返回null
        /// </summary>
        string GetLayerNames(AxMapControl mapCtrl)
        {
            var names = mapCtrl.GetLayerNames();
            return names == null || names.Count == 0 ? null : string.Join(",", names);
        }

        /// <summary>
        /// 按书签的图层名称设置图层可见性
        /// </summary>
        void SetLayerSelected(AxMapControl mapCtrl, string layerNameList)
        {
            var names = (layerNameList ?? "").Split(',');
            for (int i = 0; i < mapCtrl.LayerCount; i++)
            {
                SetLayerVisible(mapCtrl.get_Layer(i), names);
            }
        }

        private static void SetLayerVisible(ILayer layer, string[] names)
        {
            if (layer is ICompositeLayer composite)
            {
                // A group stays visible when any layer inside it is shown.
                bool anyVisible = false;
                for (int i = 0; i < composite.Count; i++)
                {
                    SetLayerVisible(composite.get_Layer(i), names);
                    anyVisible |= composite.get_Layer(i).Visible;
                }
                layer.Visible = anyVisible || names.Contains(layer.Name);
                return;
            }
            layer.Visible = names.Contains(layer.Name);
        }
    }
}
