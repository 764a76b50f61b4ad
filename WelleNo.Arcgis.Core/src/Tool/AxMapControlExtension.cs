/*
 * Extension methods on AxMapControl for view work: copying the map into page layouts per extent,
 * naming the map unit, drawing a highlight polygon, finding layers, spatial queries and point or
 * area selection, and converting screen pixels to map distances. Several methods walk the layer
 * tree the same way, reaching at most two levels into group layers and keeping only visible
 * layers. ConvertPixelsToMapUnits supplies the buffer tolerance in SelectFeatureByGeo and both
 * measurements in GetMapUnitDiference. CloneMultiMap and GetMapUnitDiference change control state
 * (Extent, SpatialReference) during the call. Most failures are logged through LogHelper and
 * turned into null, -1, 1 or a partial list instead of being thrown.
 */
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geometry;
using System.Reflection;
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Geodatabase;
using System.Data;
using WelleNo.Utility.Common;
using WelleNo.Plugin;
using System.Windows;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;

namespace WelleNo.Arcgis.Core.Tool
{
    public static class AxMapControlExtension
    {
        /// <summary>
        /// Builds one new page layout per envelope, in envelope order. For each one it moves the
        /// map control to that envelope and overwrites the page's focus map with a copy of the
        /// control's map. The control's Extent is not restored, so afterwards it shows the last
        /// envelope.
        /// </summary>
        public static IReadOnlyList<AxPageLayoutControl> CloneMultiMap(this AxMapControl control, IEnumerable<IEnvelope> envelopes)
        {
            List<AxPageLayoutControl> pageLayoutControls = new List<AxPageLayoutControl>();
            ((IActiveView)control.Map).PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            control.ActiveView.Refresh();

            int num = envelopes.Count();
            // Count() and ElementAt(i) enumerate envelopes again on every pass, so the sequence
            // must yield the same items each time it is enumerated.
            for (int i = 0; i < envelopes.Count(); i++)
            {

                var page = new AxPageLayoutControl();
                ((System.ComponentModel.ISupportInitialize)(page)).BeginInit();
                ((System.ComponentModel.ISupportInitialize)(page)).EndInit();
                ObjectCopyClass copy = new ObjectCopyClass();

                // The extent is set before the copy, so each overwrite starts from the map as
                // positioned on envelope i.
                control.Extent = envelopes.ElementAt(i);
                object toCopy = page.ActiveView.FocusMap;
                // Overwrite replaces the contents of the page's existing focus map with a copy of
                // control.Map, so the page keeps its own map object.
                copy.Overwrite(control.Map, ref toCopy);

                // Releases only this method's runtime-callable wrappers; the page still holds its
                // map.
                System.Runtime.InteropServices.Marshal.ReleaseComObject(copy);
                pageLayoutControls.Add(page);

                System.Runtime.InteropServices.Marshal.ReleaseComObject(toCopy);
            }
            return pageLayoutControls;
        }
        /// <summary>
        /// 获取当前地图单位
        /// </summary>
        public static string GetMapUnit(this AxMapControl control)
        {
            // Turns the map's esriUnits value into a Chinese unit name. Units without a case, such
            // as esriUnknownUnits, fall through to the default label.
            switch (control.MapUnits)
            {
                case  esriUnits.esriDecimeters:
                    return "分米";
                case esriUnits.esriNauticalMiles:
                    return "海里";
                case esriUnits.esriMillimeters:
                    return "毫米";
                case esriUnits.esriCentimeters:
                    return "厘米";
                case esriUnits.esriYards:
                    return "码";
                case esriUnits.esriMeters:
                    return "米";
                case esriUnits.esriKilometers:
                    return "千米";
                case esriUnits.esriDecimalDegrees:
                    return "度";
                case esriUnits.esriFeet:
                    return "英尺";
                case esriUnits.esriInches:
                    return "英寸";
                case esriUnits.esriMiles:
                    return "英里";
                default:
                    return "未知单位";
            }
        }
        /// <summary>
        /// 绘制图形
        /// </summary>
        public static void DrawGeometry(this AxMapControl control, IGeometry geometry, int Opacity = 25)
        {
            // A null geometry does nothing, not even a refresh.
            if (geometry != null)
            {
                var MapControl_graphicsContainer = control.ActiveView as IGraphicsContainer;

                // Clears every graphic element in the view, not only an earlier highlight, so one
                // shape is shown at a time.
                MapControl_graphicsContainer.DeleteAllElements();

                //使用SimpleFillSymbol模拟调绘器（Sketch）的输出效果
                ISimpleFillSymbol pRingFillSymbol = new SimpleFillSymbolClass();
                IRgbColor pRingColor = new RgbColorClass();
                // Packs the color as R + G*256 + B*65536. LightGray is (211, 211, 211): 211 +
                // 54016 + 13828096 = 13882323.
                pRingColor.RGB = System.Drawing.Color.LightGray.R + System.Drawing.Color.LightGray.G * 256 + System.Drawing.Color.LightGray.B * 65536;
                pRingFillSymbol.Color = pRingColor;
                pRingFillSymbol.Style = esriSimpleFillStyle.esriSFSSolid;

                //创建图形元素对象
                IElement pElement = new WelleNo.Arcgis.Core.Geometry.PolygonElement()
                {
                    Opacity = Opacity,
                    Symbol = pRingFillSymbol,
                };
                pElement.Geometry = geometry;
                // Adds the element at z-order 0.
                MapControl_graphicsContainer.AddElement(pElement, 0);

                // Redraws only the graphics phase, leaving layers untouched.
                control.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
        /// <summary>
        /// 根据图名取图
        /// </summary>
        public static ILayer GetLayersByName(this AxMapControl control, string name)
        {
            // A null UID asks for layers of every type, and true makes the enumeration descend
            // into group layers. The first layer whose Name matches exactly (case-sensitive) is
            // returned; if none matches, the result is null.
            IEnumLayer pLayers = control.Map.get_Layers(null, true);
            ILayer pLayer = pLayers.Next();
            while (pLayer != null)
            {
                if (pLayer.Name == name)
                {
                    return pLayer;
                }
                pLayer = pLayers.Next();
            }
            return null;
        }
        /// <summary>
        /// 获取某矢量图层矢量数据量
        /// </summary>
        public static int GetFeaturesCount(this AxMapControl control, IFeatureClass featureClass)
        {
            // Counts features by wrapping the class in a throwaway FeatureLayer and selecting with
            // a null filter, which selects every feature. Any exception is logged and gives -1.
            try
            {
                FeatureLayerClass layserClass = new FeatureLayerClass();
                layserClass.FeatureClass = featureClass;
                var selectedLayer = layserClass as IFeatureSelection;
                selectedLayer.SelectFeatures(null, esriSelectionResultEnum.esriSelectionResultNew, false);
                return selectedLayer.SelectionSet.Count;
            }
            catch (Exception ex)
            {
                LogHelper.Debug(ex);
                return -1;
            }
        }
        /// <summary>
        /// 获取地图控件中已选中的图层对象集合
        /// </summary>
        public static IReadOnlyList<ILayer> GetSelectedLayers(this AxMapControl control)
        {
            // Returns visible feature layers, not the map's selection. A visible top-level feature
            // layer is taken directly. For a visible group, its visible feature children are
            // added. For a group nested in it, the children are added when they are visible
            // themselves, whatever the nested group's own visibility. Groups three levels deep are
            // not read. Returns null if the walk throws.
            try
            {
                List<IFeatureLayer> layerList = new List<IFeatureLayer>();
                for (int i = 0; i < control.LayerCount; i++)
                {
                    var layer = control.get_Layer(i);
                    if (layer.Visible)
                    {
                        if (layer is IGroupLayer)  //递归查找最里层的第一层图层，只有可见图层才被加入结果
                        {
                            var pCompositeLayer = (layer as IGroupLayer) as ICompositeLayer;
                            for (int j = 0; j < pCompositeLayer.Count; j++)
                            {
                                var subLayer = pCompositeLayer.get_Layer(j);
                                if (!(subLayer is IGroupLayer))
                                {
                                    if (subLayer is IFeatureLayer)
                                    {
                                        if (subLayer.Visible)
                                            layerList.Add(subLayer as IFeatureLayer);
                                    }
                                }
                                else
                                {
                                    var pinnerCompositeLayer = (subLayer as IGroupLayer) as ICompositeLayer;
                                    for (int k = 0; k < pinnerCompositeLayer.Count; k++)
                                    {
                                        var innerLayer = pinnerCompositeLayer.get_Layer(k);
                                        if (!(innerLayer is IGroupLayer))
                                        {
                                            if (innerLayer is IFeatureLayer)
                                            {
                                                if (innerLayer.Visible)
                                                    layerList.Add(innerLayer as IFeatureLayer);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (layer is IFeatureLayer)
                            {
                                IFeatureLayer pFeatureLayer = control.get_Layer(i) as IFeatureLayer;
                                layerList.Add(pFeatureLayer);
                            }
                        }
                    }
                }

                return layerList;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取地图图层失败：", ex);
                return null;
            }

        }
        /// <summary>
        /// 获取地图控件中已选中的图层名称集合
        /// </summary>
        public static IReadOnlyList<string> GetSelectedLayerNames(this AxMapControl control)
        {
            // Names follow GetSelectedLayers' order; layers that share a name give repeated
            // entries.
            List<string> LayerNames = new List<string>();
            var layers = control.GetSelectedLayers();
            foreach (var layer in layers)
            {
                LayerNames.Add(layer.Name);
            }
            return LayerNames;
        }

        /// <summary>
        /// 空间查询
        /// </summary>
        /// <param name="control"></param>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static IReadOnlyList<IFeature> SpatialQuery(this AxMapControl control, IGeometry geometry)
        {
            List<IFeature> listFeature = new List<IFeature>();
            // A null geometry shows an error and returns null rather than an empty list.
            if (geometry == null)
            {
                 MessageService.ShowError("请选择空间范围");
               
                return null;
            }

            // Same walk as GetSelectedLayers, except that a nested group's children are only read
            // when the nested group is itself visible.
            List<IFeatureLayer> layerList = new List<IFeatureLayer>();
            ///获取当前显示图层
            for (int i = 0; i < control.LayerCount; i++)
            {
                var layer = control.get_Layer(i);
                if (layer.Visible)
                {
                    if (layer is IGroupLayer)  //递归查找最里层的第一层图层，只有可见图层才被加入结果
                    {
                        var pCompositeLayer = (layer as IGroupLayer) as ICompositeLayer;
                        for (int j = 0; j < pCompositeLayer.Count; j++)
                        {
                            var subLayer = pCompositeLayer.get_Layer(j);
                            if (!(subLayer is IGroupLayer))
                            {
                                if (subLayer is IFeatureLayer)
                                {
                                    if (subLayer.Visible)
                                        layerList.Add(subLayer as IFeatureLayer);
                                }
                            }
                            else if (subLayer.Visible)
                            {
                                var pinnerCompositeLayer = (subLayer as IGroupLayer) as ICompositeLayer;
                                for (int k = 0; k < pinnerCompositeLayer.Count; k++)
                                {
                                    var innerLayer = pinnerCompositeLayer.get_Layer(k);
                                    if (!(innerLayer is IGroupLayer))
                                    {
                                        if (innerLayer is IFeatureLayer)
                                        {
                                            if (innerLayer.Visible)
                                                layerList.Add(innerLayer as IFeatureLayer);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (layer is IFeatureLayer)
                        {
                            IFeatureLayer pFeatureLayer = control.get_Layer(i) as IFeatureLayer;
                            layerList.Add(pFeatureLayer);
                        }
                    }
                }
            }

            /// 根据当前选择图层进行空间选择
            ISpatialFilter pSpatialFilter = new SpatialFilterClass();
            // An empty WhereClause adds no attribute condition, so only the intersects test
            // filters features.
            pSpatialFilter.WhereClause = "";
            pSpatialFilter.Geometry = geometry;
            pSpatialFilter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;

            int GpsPointsCount = 0;
            int Polygoncount = 0;
            DataTable resultTab = new DataTable();
            foreach (IFeatureLayer layer in layerList)
            {
                IFeatureClass pfeatureclass = layer.FeatureClass;
                IFeatureCursor featureCursor = null;
                try
                {
                    // A non-recycling cursor (false) gives each feature its own object, so
                    // features stay valid in listFeature after the cursor moves on. A layer whose
                    // search throws is logged and skipped.
                    featureCursor = layer.Search(pSpatialFilter, false);
                }
                catch (Exception e)
                {
                    LogHelper.Debug("空间查询遍历图层出错", e);
                    featureCursor = null;
                }
                if (featureCursor != null)
                {
                    IFeature feature = featureCursor.NextFeature();
                    // Only point, polyline and polygon classes contribute features. For other
                    // shape types the cursor is opened and released without reading.
                    if (pfeatureclass.ShapeType == esriGeometryType.esriGeometryPoint)
                    {
                        while (feature != null)
                        {
                            GpsPointsCount++;
                            var row = resultTab.NewRow();
                            resultTab.Rows.Add(row);
                            listFeature.Add(feature);
                            feature = featureCursor.NextFeature();
                        }
                    }
                    else if (pfeatureclass.ShapeType == esriGeometryType.esriGeometryPolyline || pfeatureclass.ShapeType == esriGeometryType.esriGeometryPolygon)
                    {
                        var field = pfeatureclass.Fields;
                        while (feature != null)
                        {
                            Polygoncount++;
                            var row = resultTab.NewRow();
                            resultTab.Rows.Add(row);
                            listFeature.Add(feature);
                            feature = featureCursor.NextFeature();
                        }
                    }

                    System.Runtime.InteropServices.Marshal.ReleaseComObject(featureCursor);
                }
            }
            //取消选择
            ControlsClearSelectionCommandClass cmd = new ControlsClearSelectionCommandClass();
            cmd.OnCreate(control.Object);
            cmd.OnClick();
            return listFeature;

        }


    
            /// <summary>
            /// 点模式查找符合范围的要素
            /// </summary>
            public static IReadOnlyList<IFeature> SelectFeatureByGeo(this AxMapControl MapControl, IGeometry geo, List< IFeatureLayer> layerList)
            {
            // Tests each given layer against a buffered copy of geo. Point layers use a 4-pixel
            // tolerance with Contains, polygon layers 2 pixels with Intersects, and polyline
            // layers 2 pixels with Crosses. For other shape types the tolerance and relation from
            // the previous layer are reused; the first layer starts from 0. Example: at 0.5 map
            // units per pixel, point layers are buffered by 2 units and the others by 1.
            List<IFeature> listFeature = new List<IFeature>();
            double minDistance = 0;
            ITopologicalOperator pto = geo as ITopologicalOperator;
            ISpatialFilter filter = new SpatialFilterClass();
                try
                {                
                    foreach (IFeatureLayer item in layerList)
                    {
                        switch (item.FeatureClass.ShapeType)
                        {

                            case esriGeometryType.esriGeometryPoint:
                                minDistance = MapControl.ConvertPixelsToMapUnits(4);//像素
                            filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelContains;
                                break;
                            case esriGeometryType.esriGeometryPolygon:
                                minDistance = MapControl.ConvertPixelsToMapUnits(2);//像素
                            filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects;
                                break;
                            case esriGeometryType.esriGeometryPolyline:
                                minDistance = MapControl.ConvertPixelsToMapUnits(2);
                            filter.SpatialRel = esriSpatialRelEnum.esriSpatialRelCrosses;
                            break;
                        }

                        // Without ITopologicalOperator, geo itself is used, so the caller's
                        // geometry gets its SpatialReference set and is projected in place.
                        var newGeo = pto == null ? geo : pto.Buffer(minDistance);
                    newGeo.SpatialReference = MapControl.SpatialReference;
                    var geoDataset = item as IGeoDataset;
                    // Projects the search shape from the map's spatial reference into the layer's,
                    // so the filter compares coordinates in the layer's own system.
                    newGeo.Project(geoDataset.SpatialReference);
                    filter.Geometry = newGeo;             
                    filter.GeometryField = item.FeatureClass.ShapeFieldName;//几何字段名称
                    IQueryFilter pQueryFilter = (IQueryFilter)filter;
                    IFeatureCursor ptSearchCursor = item.FeatureClass.Search(pQueryFilter, false);
                    IFeature fea = ptSearchCursor.NextFeature();
                    while (fea != null)
                    {
                        listFeature.Add(fea);
                        // With a point input, the first hit is selected alone and returned at
                        // once, and later features and layers are not searched.
                        if(geo.GeometryType== esriGeometryType.esriGeometryPoint)
                        {
                            MapControl.Map.SelectByShape(fea.Shape, null, true);
                            MapControl.Refresh(esriViewDrawPhase.esriViewGeoSelection, Type.Missing, Type.Missing);
                            return listFeature;
                        }
                        fea = ptSearchCursor.NextFeature();
                    }
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(ptSearchCursor);
                    }

                if (listFeature.Count > 0)
                {
                    // For area input, selection uses the original unbuffered geo across the map,
                    // with more than one selection allowed.
                    MapControl.Map.SelectByShape(geo, null, false);
                    MapControl.Refresh(esriViewDrawPhase.esriViewGeoSelection, Type.Missing, Type.Missing);

                }

            }
            catch (Exception ex)
                {
                    // An exception is logged and the features gathered up to that point are still
                    // returned.
                    LogHelper.Error("点选出错", ex);                
                }
            return listFeature;
            }
            /// <summary>
            /// 将设定的屏幕上多少像素值距离换算为地图中的距离单位
            /// </summary>
            /// <param name="MapControl">当前地图控件</param>
            /// <param name="pixelUnits">假设的距离单位</param>
            /// <returns></returns>
            public static double ConvertPixelsToMapUnits(this AxMapControl MapControl, double pixelUnits)
            {
                // Measures how many map units one screen pixel covers along the top edge of the
                // visible bounds, then scales pixelUnits by that ratio. Example: 1000 map units
                // shown across 800 pixels gives 1.25 units per pixel, so 4 pixels become 5. If
                // both corners fall on the same pixel column, pxWidth is 0 and the double division
                // gives Infinity or NaN instead of throwing.
                IActiveView activeView = MapControl.ActiveView;
                //获取当前屏幕的左上角和右上角的坐标
                IPoint ptScreenBottomLeft = activeView.ScreenDisplay.DisplayTransformation.VisibleBounds.UpperLeft;
                IPoint ptScreenBottomRight = activeView.ScreenDisplay.DisplayTransformation.VisibleBounds.UpperRight;

                //声明对象暂时变量
                int pFromx, ptox, pFromy;
                //将地图坐标转换到屏幕坐标
                activeView.ScreenDisplay.DisplayTransformation.FromMapPoint(ptScreenBottomLeft, out pFromx, out pFromy);
                int pTox;
                activeView.ScreenDisplay.DisplayTransformation.FromMapPoint(ptScreenBottomRight, out ptox, out pTox);
                //获得左上角与右上角的屏幕距离
                double pxWidth = ptox - pFromx;
                //得到缩放比例
                double pxZoom = activeView.ScreenDisplay.DisplayTransformation.VisibleBounds.Width / pxWidth;
                //返回自定义单位pixelUnits在地图坐标系中的长度
                return pixelUnits * pxZoom;
            }

        /// <summary>
        /// 获取当前范围内图层对象集合
        /// </summary>
        public static List<string> GetLayerNames(this AxMapControl mapCtrl)
        {
            // Lists the names of visible layers of any type, group layers included. Each visible
            // group adds its own name, then the names of its visible non-group children. A visible
            // nested group adds only its visible non-group children; the nested group's own name
            // is not listed. Returns null if the walk throws.
            try
            {
                List<string> layerList = new List<string>();
                for (int i = 0; i < mapCtrl.LayerCount; i++)
                {
                    var layer = mapCtrl.get_Layer(i);
                    if (layer.Visible)
                    {
                        layerList.Add(layer.Name);
                    }
                    if (layer.Visible && layer is IGroupLayer)  //递归查找最里层的第一层图层，只有可见图层才被加入结果
                    {
                        var pCompositeLayer = (layer as IGroupLayer) as ICompositeLayer;
                        for (int j = 0; j < pCompositeLayer.Count; j++)
                        {
                            var subLayer = pCompositeLayer.get_Layer(j);
                            if (!(subLayer is IGroupLayer))
                            {
                                if (subLayer.Visible)
                                {
                                    layerList.Add(subLayer.Name);
                                }
                            }
                            else if (subLayer.Visible)
                            {
                                var pinnerCompositeLayer = (subLayer as IGroupLayer) as ICompositeLayer;
                                for (int k = 0; k < pinnerCompositeLayer.Count; k++)
                                {
                                    var innerLayer = pinnerCompositeLayer.get_Layer(k);
                                    if (!(innerLayer is IGroupLayer))
                                    {
                                        if (innerLayer.Visible)
                                        {
                                            layerList.Add(innerLayer.Name);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return layerList;
            }
            catch (Exception ex)
            {
                LogHelper.Error("获取勾选图层名时出错：", ex);
                return null;
            }

        }
        /// <summary>
        /// 计算投影坐标中，当前4屏幕像素对应的实际长度（米）
        /// </summary>
        /// <returns>返回当前地图能求到的最小单位长度，以像素为基本宽度</returns>
        public static double GetMapUnitDiference(this AxMapControl MapControl, IEnvelope env)
        {
            try
            {
                // Measures 4 pixels in the current spatial reference, then switches the control to
                // a projected system picked from the envelope's center x and measures again. It
                // restores the original reference and returns the first distance divided by the
                // second, the current map units per projected unit.
                double distance_4px = MapControl.ConvertPixelsToMapUnits(4);
                var spref = MapControl.SpatialReference;
                ISpatialReferenceFactory SpatialReferenceFactory = new SpatialReferenceEnvironmentClass();
                double xmean = (env.XMin + env.XMax) / 2;
                // The ±180 test only passes for coordinates within degree range; other centers
                // return 1 without switching.
                if (Math.Abs(xmean) < 180)
                {
                    // Example: xmean = 117 gives (117 + 1.5 - 102) / 3 = 5.5, floor 5, plus 4543,
                    // so code 4548 is requested from the factory.
                    int zone = (Convert.ToInt16(Math.Floor((xmean + 1.5 - 102) / 3)) + 4543);
                    IProjectedCoordinateSystem projectedCoordinateSystem = SpatialReferenceFactory.CreateProjectedCoordinateSystem(zone);
                    MapControl.SpatialReference = projectedCoordinateSystem;
                    double distance_4px1 = MapControl.ConvertPixelsToMapUnits(4);
                    double diference = distance_4px / distance_4px1;
                    MapControl.SpatialReference = spref;
                    return diference;
                }
                else
                {
                    return 1;
                }
            }
            catch
            {
                // Any failure, such as a code the factory rejects, yields 1.
                return 1;
            }
        }

    }
}
