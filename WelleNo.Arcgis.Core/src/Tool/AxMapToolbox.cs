/*
 * Finds map-control tools by reflection and wraps the AxMapControlExtension helpers as instance
 * methods. Each wrapper passes its arguments unchanged to the matching extension, so callers get
 * the same results, nulls and side effects. Only Tools holds state, filled once in the
 * constructor.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Collections.ObjectModel;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelleNo.Arcgis.Core.Tool
{
    public class AxMapToolbox
    {
        /// <summary>
        /// Scans the assembly that defines AxLayoutToolbox for exported types assignable to
        /// GisTool&lt;AxMapControl&gt;, creates each with its public parameterless constructor and
        /// adds it as IGisTool.
        /// </summary>
        public AxMapToolbox()
        {
            Tools = new ObservableCollection<IGisTool>();

            Assembly.GetAssembly(typeof(AxLayoutToolbox)).GetExportedTypes()
               .Where(p => typeof(GisTool<AxMapControl>).IsAssignableFrom(p))
               .Select(p => Activator.CreateInstance(p))
               .ToList()
               .ForEach(p => Tools.Add(p as IGisTool));
        }

        public IList<IGisTool> Tools { get; }

        /// <summary>
        /// The map control is left showing the last envelope's extent after the copies are made.
        /// </summary>
        public IReadOnlyList<AxPageLayoutControl> CloneMultiMap(AxMapControl control,IEnumerable<IEnvelope> envelopes)
        {
            return control.CloneMultiMap(envelopes);
        }

        #region 地图工具--已经抽成扩展方法
        /// <summary>
        /// 获取当前地图单位
        /// </summary>
        public string GetMapUnit(AxMapControl control)
        {
            return control.GetMapUnit();
        }
        /// <summary>
        /// 绘制图形
        /// </summary>
        public void DrawGeometry(AxMapControl control, IGeometry geometry)
        {
            control.DrawGeometry(geometry);
        }
        /// <summary>
        /// 根据图名取图
        /// </summary>
        public ILayer GetLayersByName(AxMapControl control, string name)
        {
            return control.GetLayersByName(name);
        }
         

        /// <summary>
        /// 获取地图控件中已选中的图层对象集合
        /// </summary>
        public IReadOnlyList<ILayer> GetSelectedLayers(AxMapControl control)
        {
            // Holds visible feature layers, not the map selection; null if the walk throws.
            return control.GetSelectedLayers();
        }
        /// <summary>
        /// 获取地图控件中已选中的图层名称集合
        /// </summary>
        public IReadOnlyList<string> GetSelectedLayerNames(AxMapControl control)
        {
           return control.GetSelectedLayerNames();
        }

        /// <summary>
        /// 空间查询
        /// </summary>
        /// <param name="control"></param>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public IReadOnlyList<IFeature> SpatialQuery(AxMapControl control, IGeometry geometry)
        {
            return control.SpatialQuery(geometry);
        }


        /// <summary>
        /// 点模式查找符合范围的要素
        /// </summary>
        public IReadOnlyList<IFeature> SelectFeatureByGeo(AxMapControl MapControl, IGeometry geo, List<IFeatureLayer> layerList)
        {
            return MapControl.SelectFeatureByGeo(geo, layerList);
        }
        /// <summary>
        /// 将设定的屏幕上多少像素值距离换算为地图中的距离单位
        /// </summary>
        /// <param name="MapControl">当前地图控件</param>
        /// <param name="pixelUnits">假设的距离单位</param>
        /// <returns></returns>
        public double ConvertPixelsToMapUnits(AxMapControl MapControl, double pixelUnits)
        {
           return MapControl.ConvertPixelsToMapUnits(pixelUnits);
        }

        /// <summary>
        /// 计算投影坐标中，当前4屏幕像素对应的实际长度（米）
        /// </summary>
        /// <returns>返回当前地图能求到的最小单位长度，以像素为基本宽度</returns>
        public double GetMapUnitDiference(AxMapControl MapControl, IEnvelope env)
        {
            return MapControl.GetMapUnitDiference(env);
        }


        #endregion

    }
}
