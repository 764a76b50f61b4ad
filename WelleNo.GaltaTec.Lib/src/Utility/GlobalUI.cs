/*
 * Static helpers that act on the host's map page and docked UI, found through
 * AppHost.Current.PluginProvider on every call. They switch the right-hand panel, check one query
 * button at a time, clear and refresh the map, and list its layers. Panels and buttons are matched
 * by the Id of the ControlItem stored in their Tag, with Right_ and Query_ as substrings that mark
 * the two groups.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Views;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WelleNo.GaltaTec.Lib.Utility
{
    public static class GlobalUI
    {
        /// <summary>
        /// Resolved again on each access rather than cached, so GetCurrentMap returns null whenever
        /// the provider yields no page.
        /// </summary>
        public static MapControlPage MapControlPage
        {
            get => AppHost.Current.PluginProvider.Get<MapControlPage>();
        }
        public static IMap GetCurrentMap()
        {
            return MapControlPage?.MapControl.Map;
        }

        /// <summary>
        /// 更换右侧面板。
        /// </summary>
        /// <param name="panelName"></param>
        public static void ChangeRightPanel(string panelName)
        {
            // Every open Right_ panel is closed first, so the requested one ends up as the only
            // one shown, and an unknown name leaves them all closed. The selection and graphics
            // are then cleared and the active map tool is dropped.
            CloseRightPanel();
            LayoutPanel panel = AppHost.Current.PluginProvider.Gets<LayoutPanel>().FirstOrDefault(p => (p.Tag as ControlItem).Id == panelName);
            if (panel != null)
            {
                panel.Closed = false;
            }
            ClearCurrentMap();
            MapControlPage.MapControl.CurrentTool = null;
        }

        /// <summary>
        /// 关闭右侧面板。
        /// </summary>
        public static void CloseRightPanel()
        {
            // Contains matches Right_ anywhere in the Id, and each panel's close command runs
            // before Closed is set.
            AppHost.Current.PluginProvider.Gets<LayoutPanel>().Where(p => (p.Tag as ControlItem).Id.Contains("Right_") && !p.Closed).ForEach(p =>
            {
                p.CloseCommand?.Execute(null);
                p.Closed = true;
            });
        }

        /// <summary>
        /// 刷新指定图层。
        /// </summary>
        /// <param name="data">刷新对象。</param>
        /// <param name="env">区域。</param>
        public static void Refresh(object data = null, IEnvelope env = null)
        {
            if (env == null)
            {
                env = MapControlPage.MapControl.ActiveView.Extent;
            }
            if (data == null)
            {
                data = AllLayersExceptBaseMap();
            }
            IViewRefresh iMv = (IViewRefresh)MapControlPage.MapControl.Map;
            iMv.ProgressiveDrawing = true;
            // With no data given, every layer except GoogleLayer ones is refreshed. A list is
            // recognised by its runtime type name, for example List`1 for List<ILayer>, and walked
            // through dynamic; anything else is refreshed as a single item.
            if (data.GetType().Name.Contains("List"))
            {
                foreach (object item in (dynamic)data)
                {
                    iMv.RefreshItem(item);
                }
            }
            else
            {
                iMv.RefreshItem(data);
            }
        }

        private static dynamic AllLayersExceptBaseMap()
        {
            List<ILayer> layers = new List<ILayer>();
            // A null UID asks for layers of every type, and true recurses into group layers, so
            // nested layers are included; GoogleLayer instances are left out.
            IEnumLayer en = MapControlPage.MapControl.Map.get_Layers(null, true);
            ILayer tempLayer = en.Next();
            while (tempLayer != null)
            {
                if (!(tempLayer is GoogleLayer))
                {
                    layers.Add(tempLayer);
                }
                tempLayer = en.Next();
            }
            return layers;
        }

        public static void ClearCurrentMap()
        {
            // Clears the selection and deletes all graphics, then redraws every draw phase over
            // the current extent.
            GetCurrentMap().ClearSelection();
            (GetCurrentMap() as IGraphicsContainer).DeleteAllElements();
            MapControlPage.MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, MapControlPage.MapControl.ActiveView.Extent);
        }

        /// <summary>
        /// 设置查询按钮的选中状态。
        /// </summary>
        /// <param name="btId"></param>
        public static void SetQueryButtonChecked(string btId)
        {
            // Works like a radio group: the named button is checked, then every other button whose
            // Id contains Query_ is unchecked.
            AppHost.Current.PluginProvider.Gets<BarCheckItem>().FirstOrDefault(p => (p.Tag as ControlItem).Id == btId).IsChecked = true;
            AppHost.Current.PluginProvider.Gets<BarCheckItem>().Where(p=>(p.Tag as ControlItem).Id.Contains("Query_")).ForEach(p =>
            {
                if ((p.Tag as ControlItem).Id != btId)
                {
                    p.IsChecked= false;
                }
            });
        }

        public static List<IFeatureLayer> GetAllLayers()
        {
            List<IFeatureLayer> layers = new List<IFeatureLayer>();
            // Recursive enumeration returns feature layers nested inside group layers as well as
            // top-level ones.
            IEnumLayer en = MapControlPage.MapControl.Map.get_Layers(null, true);
            ILayer tempLayer = en.Next();
            while (tempLayer != null)
            {
                if (tempLayer is IFeatureLayer iLayer)
                {
                    layers.Add(iLayer);
                }
                tempLayer = en.Next();
            }
            return layers;
        }

        private static void ReadLayer(ILayer layer, ref List<IFeatureLayer> result)
        {
            if (layer is IFeatureLayer)
            {
                if (!result.Contains(layer as IFeatureLayer))
                {
                    result.Add(layer as IFeatureLayer);
                }
            }
            else if (layer is IGroupLayer)
            {
                ICompositeLayer group = layer as ICompositeLayer;
                for (int i = 0; i < group.Count; i++)
                {
                    ReadLayer(group.get_Layer(i), ref result);
                }
            }
        }
    }
}
