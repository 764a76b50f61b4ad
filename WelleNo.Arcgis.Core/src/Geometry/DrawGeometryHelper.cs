/*
 * Drives drawing of a point, line, rectangle or polygon with the ArcGIS Controls new-geometry
 * tools. The constructor disposes any earlier helper on the same map control, subscribes to the
 * control's mouse-down, mouse-up and double-click events, and makes the matching tool current.
 * Mouse-down collects map points into pointCollection according to the current tool's caption.
 * Mouse-up completes a rectangle, and double-click completes a polygon or a line. Each finished
 * shape is stored in the static PubGeometry, drawn with the static colour and opacity, optionally
 * labelled with lengths or an area, and announced through the static FinishDrawGeoEvent. Because
 * these members are static, all helpers share them and each finished shape overwrites the previous
 * one.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.SystemUI;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Utility.Common;
using stdole;
using System;
using System.Drawing;

namespace WelleNo.Arcgis.Core.Geometry
{
    /// <summary>
    /// 绘图帮助类
    /// </summary>
    public class DrawGeometryHelper
    {
        /// <summary>
        /// 潜在绘图的MapControl
        /// </summary>
        private readonly AxMapControl MapControl;

        /// <summary>
        /// 绘图样式（几何类型）
        /// </summary>
        private GeoType geoType;

        //绘图测量（是否带标签）
        private bool ifMeasure = false;

        //当前绘创建几何，供其他地方使用
        public static IGeometry PubGeometry = null;

        // 面积
        public static double Area = 0;

        /// <summary>
        /// 线的累计长度
        /// </summary>
        public static double sumLen = 0;

        /// <summary>
        /// 绘制线的几何点集合
        /// </summary>
        private IPointCollection pointCollection;

        /// <summary>
        /// 完成几何绘制后的触发
        /// </summary>
        public static event EventHandler<ESRI.ArcGIS.Geometry.IGeometry> FinishDrawGeoEvent;

        // 最近创建的绘图帮助类实例
        private static DrawGeometryHelper activeHelper;

        /// <summary>
        /// 绘制图形（面、线、点）帮助类
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="type"></param>
        /// <param name="color"></param>
        /// <param name="opacity"></param>
        /// <param name="iflabel"></param>
        public DrawGeometryHelper(AxMapControl mapControl, GeoType type, System.Drawing.Color color, int opacity = 50, bool iflabel = false)
        {
            MapControl = mapControl;
            //绘制之前清空之前所有的要素
            if (activeHelper != null && activeHelper.MapControl == mapControl)
            {
                // An earlier helper on the same control is disposed first so its handlers stop
                // firing.
                activeHelper.Dispose(mapControl);
            }
            // This call then clears the map, the current tool, the static PubGeometry and the
            // measure flag before the new state is set. Removing handlers that are not yet
            // attached has no effect.
            this.Dispose(mapControl);
            activeHelper = this;
            this.geoType = type;
            this.ifMeasure = iflabel;
            // Colour and opacity are static, so they also apply to any DrawGeo call made elsewhere
            // until another helper replaces them.
            Opatity = opacity;
            geoColor = color;
            //实例化Maoncontrol中鼠标按下、双击事件
            MapControl.OnMouseDown += MapControl1_OnMouseDown;
            // The handlers read the current tool's caption to decide what each click means. That
            // caption comes from the tool CreateTool installs below.
            MapControl.OnMouseUp += MapControl_OnMouseUp;
            MapControl.OnDoubleClick += MapControl1_OnDoubleClick;
            //创建绘制工具
            CreateTool(MapControl);
        }

        /// <summary>
        /// 矩形绘制时，绘制结束时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapControl_OnMouseUp(object sender, ESRI.ArcGIS.Controls.IMapControlEvents2_OnMouseUpEvent e)
        {
            // Only a left-button release completes a shape, and only while the rectangle tool is
            // current. Other tools ignore mouse-up.
            if (e.button != 1 || MapControl == null) return;
            IPoint point = new ESRI.ArcGIS.Geometry.Point();
            point.X = e.mapX;
            point.Y = e.mapY;
            point.SpatialReference = MapControl.SpatialReference;

            string currentCommandTitle = MapControl.CurrentTool.Caption;
            if (currentCommandTitle == "New Rectangle" || currentCommandTitle == "新建矩形")
            {
                if (pointCollection == null || pointCollection.PointCount == 0) return;
                // The point collected on mouse-down is one corner and the release point is the
                // opposite corner. The ring runs (x0,y0), (x1,y0), (x1,y1), (x0,y1), (x0,y0). For
                // example, pressing at (0,10) and releasing at (5,2) gives (0,10), (5,10), (5,2),
                // (0,2), (0,10).
                double dblMinX = pointCollection.get_Point(0).X;
                double dblMaxY = pointCollection.get_Point(0).Y;
                //根据鼠标移动过程中的坐标，动态的绘制矩形，达到拉框的效果
                pointCollection.AddPoint(new ESRI.ArcGIS.Geometry.Point() { X = e.mapX, Y = dblMaxY, SpatialReference = MapControl.SpatialReference });
                pointCollection.AddPoint(point);
                pointCollection.AddPoint(new ESRI.ArcGIS.Geometry.Point() { X = dblMinX, Y = e.mapY, SpatialReference = MapControl.SpatialReference });
                pointCollection.AddPoint(pointCollection.get_Point(0));
                PubGeometry = pointCollection as PolygonClass;
                DrawGeo(MapControl, PubGeometry);
                // A fresh polygon collection is in place for the next rectangle before subscribers
                // are notified.
                this.pointCollection = new PolygonClass();
                FinishDrawGeoEvent?.Invoke(this, PubGeometry);
            }
        }
        /// <summary>
        /// 实例化Maoncontrol中鼠标按下事件（获取几何坐标）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapControl1_OnMouseDown(object sender, ESRI.ArcGIS.Controls.IMapControlEvents2_OnMouseDownEvent e)
        {
            //判断鼠标按键为鼠标左键
            if (e.button != 1) return;
            IPoint point = new ESRI.ArcGIS.Geometry.Point();
            point.X = e.mapX;
            point.Y = e.mapY;
            point.SpatialReference = MapControl.SpatialReference;
            // With no current tool, the helper detaches its handlers and clears the map instead of
            // collecting a point.
            if (MapControl.CurrentTool == null)
            {
                this.Dispose(MapControl);
                return;
            }
            // Each tool is recognised by its caption in either English or Chinese.
            string name = MapControl.CurrentTool.Caption;
            switch (name)
            {
                case "New Marker":
                case "新建标记":
                    PubGeometry = point;
                    DrawGeo(MapControl, PubGeometry);
                    break;
                case "New Line":
                case "新建线":
                    // A missing collection, or one left over from a polygon or rectangle, is
                    // replaced by an empty polyline and the map is cleared, so every line starts
                    // empty.
                    if (pointCollection == null || pointCollection.GetType().Name == "PolygonClass")
                    {
                        ClearMap(MapControl);
                        this.pointCollection = new ESRI.ArcGIS.Geometry.PolylineClass();//new操作符来创建几何类实例
                    }
                    if (ifMeasure)
                    {
                        // On a measured line, the first point is labelled "起点" and resets sumLen.
                        // Each later point is labelled with its segment length, which is also
                        // added to sumLen.
                        if (pointCollection.PointCount == 0)
                        {
                            ClearMap(MapControl);
                            DrawText(point, MapControl, "起点");
                            sumLen = 0;
                        }
                        else
                        {
                            IPoint selPoint = pointCollection.get_Point(pointCollection.PointCount - 1);
                            // This is a planar Euclidean distance in map units, so in degree maps
                            // it is in degrees. For example, from (0,0) to (3,4) the distance is 5.
                            double curDist = Math.Sqrt((point.X - selPoint.X) * (point.X - selPoint.X) + (point.Y - selPoint.Y) * (point.Y - selPoint.Y));
                            sumLen += curDist;
                            // The label sits at the new point. For example, a 5-unit segment on a
                            // metre map reads "5.000米".
                            DrawText(point, MapControl, curDist.ToString("#0.000") + GetMapUnit(MapControl));
                        }
                    }
                    pointCollection.AddPoint(point);
                    break;
                case "New Rectangle":
                case "新建矩形":
                case "New Polygon":
                case "新建多边形":
                    // One polygon collection serves both rectangle and polygon clicks. It is
                    // replaced only when missing or when it is a polyline.
                    if (pointCollection == null || pointCollection.GetType().Name == "PolylineClass")
                    {
                        this.pointCollection = new ESRI.ArcGIS.Geometry.PolygonClass();
                    }
                    pointCollection.AddPoint(point);
                    break;
                default:
                    // Any other current tool detaches the helper and clears the map.
                    this.Dispose(MapControl);
                    break;
            }
        }
        /// <summary>
        /// 实例化Maoncontrol中鼠标双击结束事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MapControl1_OnDoubleClick(object sender, ESRI.ArcGIS.Controls.IMapControlEvents2_OnDoubleClickEvent e)
        {
            // Only a left-button double-click finishes a shape, and only when a map control is
            // present.
            if (e.button != 1 || MapControl == null) return;
            string currentTitile = MapControl.CurrentTool.Caption;
            if (currentTitile == "New Rectangle" || currentTitile == "New Polygon" || currentTitile == "新建矩形" || currentTitile == "新建多边形")
            {
                // Closes the ring by repeating the first point. After closing, a count above three
                // means at least three vertices came before the closing one. Otherwise PubGeometry
                // becomes null and subscribers receive null.
                pointCollection.AddPoint(pointCollection.get_Point(0));
                if (pointCollection.PointCount > 3)
                {
                    PubGeometry = pointCollection as PolygonClass;
                    PubGeometry.SpatialReference = MapControl.SpatialReference;
                    DrawGeo(this.MapControl, PubGeometry);//创建pubGeometry的屏幕显示（图层）
                    if (ifMeasure)
                    {
                        // The area text, or an empty string if it could not be computed, is placed
                        // at the polygon's first vertex.
                        string graArea = CalculateArea(pointCollection, MapControl);
                        DrawText(((IPointCollection)PubGeometry).get_Point(0), MapControl, graArea);//显示面积
                    }
                }
                else
                {
                    PubGeometry = null;
                }
                //触发绘画结束交互，以便多边形生成，并在多边形下添加地图上的查询功能，如查询符合绘制的多边形内的要素集。
                FinishDrawGeoEvent?.Invoke(this, PubGeometry);
                // The next polygon starts from an empty collection.
                this.pointCollection = new ESRI.ArcGIS.Geometry.PolygonClass();
                return;
            }
            else if (currentTitile == "New Line" || currentTitile == "新建线")
            {
                // The points are copied into a new polyline, so pointCollection can be replaced
                // after the event without changing the published line.
                var geoCol = new PolylineClass();
                geoCol.AddPointCollection(pointCollection);
                if (ifMeasure)
                {
                    //清除当前地图上绘制的结束标志
                    IGraphicsContainer graphicsContainer = MapControl.ActiveView as IGraphicsContainer;
                    IPoint point = new ESRI.ArcGIS.Geometry.Point();
                    point.X = e.mapX;
                    point.Y = e.mapY;
                    point.SpatialReference = MapControl.SpatialReference;
                    // Elements within 0.1 map units of the double-click point are deleted, so the
                    // end label below stands alone at that spot.
                    IEnumElement tempGraphics = graphicsContainer.LocateElements(point, 0.1);
                    IElement currentGraphic = tempGraphics.Next();
                    while (currentGraphic != null)
                    {
                        graphicsContainer.DeleteElement(currentGraphic);
                        currentGraphic = tempGraphics.Next();
                    }
                    // The end label shows the total of all segment lengths. For example, segments
                    // of 5 and 3 read "终点：共8.000米" on a metre map.
                    DrawText(point, MapControl, "终点：共" + sumLen.ToString("#0.000") + GetMapUnit(MapControl));
                }
                PubGeometry = geoCol as PolylineClass;
                PubGeometry.SpatialReference = MapControl.SpatialReference;
                IGraphicsContainer labelContainer = MapControl.ActiveView as IGraphicsContainer;
                System.Collections.Generic.List<IElement> labels = new System.Collections.Generic.List<IElement>();
                // DrawGeo deletes every element, so the existing labels are gathered first and
                // added back after the line is drawn.
                if (ifMeasure)
                {
                    labelContainer.Reset();
                    for (IElement label = labelContainer.Next(); label != null; label = labelContainer.Next())
                    {
                        labels.Add(label);
                    }
                }
                DrawGeo(this.MapControl, PubGeometry);//创建pubGeometry的屏幕显示（图层）
                if (labels.Count > 0)
                {
                    foreach (IElement label in labels)
                    {
                        labelContainer.AddElement(label, 0);
                    }
                    // Only the graphics phase is redrawn, because only labels changed since
                    // DrawGeo's own refresh.
                    MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, MapControl.Extent);
                }
                FinishDrawGeoEvent?.Invoke(this, PubGeometry);
                // The next line starts from an empty polyline.
                this.pointCollection = new ESRI.ArcGIS.Geometry.PolylineClass();

            }
        }

        private void Dispose(AxMapControl mapControl)
        {
            //this.MapControl还引用自controller的mapcontrol
            mapControl.OnMouseDown -= MapControl1_OnMouseDown;
            mapControl.OnMouseUp -= MapControl_OnMouseUp;
            mapControl.OnDoubleClick -= MapControl1_OnDoubleClick;
            mapControl.CurrentTool = null;
            PubGeometry = null;
            ifMeasure = false;
            this.pointCollection = null;
            ClearMap(mapControl);//调用清空地图的方法，清空查看结果的symbol
        }

        /// <summary>
        /// 创建绘图工具
        /// </summary>
        /// <param name="mapControl"></param>
        private void CreateTool(AxMapControl mapControl)
        {
            // A control that is null is ignored. The polygon tool is the default for any GeoType
            // outside the four listed cases. OnCreate hooks the tool to the control before it
            // becomes current.
            if (mapControl != null)
            {
                ICommand tool = new ControlsNewPolygonToolClass();//多边形
                switch (geoType)
                {
                    case GeoType.Polygon:
                        tool = new ControlsNewPolygonToolClass();//多边形
                        break;
                    case GeoType.Rectangle:
                        tool = new ControlsNewRectangleToolClass();//格网
                        break;
                    case GeoType.Point:
                        tool = new ControlsNewMarkerToolClass();//点
                        break;
                    case GeoType.Line:
                        tool = new ControlsNewLineToolClass();//线
                        break;
                    default:
                        break;
                }
                tool.OnCreate(mapControl.Object);
                mapControl.CurrentTool = tool as ITool;
            }
        }
        /// <summary>
        /// 绘制几何图形
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="pubGeometry"></param>
        public static void DrawGeo(AxMapControl mapControl, IGeometry pubGeometry)
        {
            try
            {
                // Replaces all graphics with a single element for the geometry, styled by the
                // static geoColor and Opatity. A null geometry leaves the map untouched, and
                // exceptions are logged rather than thrown.
                if (pubGeometry != null)
                {
                    ClearMap(mapControl);
                    IGraphicsContainer graphicsContainer = mapControl.ActiveView as IGraphicsContainer;
                    // Geometry types other than polygon, polyline and point add no element, but
                    // the map has already been cleared and is still refreshed.
                    switch (pubGeometry.GeometryType)
                    {
                        case esriGeometryType.esriGeometryPolygon:
                            ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass();
                            simpleFillSymbol.Color = TransColorToAEColor(geoColor);
                            simpleFillSymbol.Style = esriSimpleFillStyle.esriSFSSolid;
                            IElement ele = new PolygonElement() { Opacity = Opatity, Symbol = simpleFillSymbol };
                            ele.Geometry = pubGeometry;
                            graphicsContainer.AddElement(ele, 0);
                            break;
                        case esriGeometryType.esriGeometryPolyline:
                            ISimpleLineSymbol simpleLineSymbol = new SimpleLineSymbolClass();
                            simpleLineSymbol.Color = TransColorToAEColor(geoColor);
                            // Lines are drawn 2 wide in the static colour. Polygons get a solid
                            // fill with the static opacity.
                            simpleLineSymbol.Width = 2;
                            var lineElement = new LineElementClass();
                            lineElement.Symbol = simpleLineSymbol;
                            IElement elem2 = lineElement as IElement;
                            elem2.Geometry = pubGeometry;
                            graphicsContainer.AddElement(elem2, 0);
                            break;
                        case esriGeometryType.esriGeometryPoint:
                            // Points keep the marker element's default symbol, with only its
                            // colour changed.
                            var markerElement = new MarkerElementClass() as IMarkerElement;//绘制点控件返回的一个图形元素对象
                            markerElement.Symbol.Color = TransColorToAEColor(geoColor);
                            IElement element = markerElement as IElement;
                            element.Geometry = pubGeometry;
                            graphicsContainer.AddElement(element, 0);
                            break;
                    }
                    mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, mapControl.Extent);
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("绘制geometry时报错", e);
            }
        }
        /// <summary>
        /// 绘制文本
        /// </summary>
        /// <param name="pPoint">绘制文本的位置</param>
        /// <param name="mapControl"></param>
        /// <param name="textName">要绘制的文本</param>
        public void DrawText(IPoint pPoint, AxMapControl mapControl, string textName)
        {
            try
            {
                // Labels use a bold 10-point "宋体" font in black, placed with the point as the
                // text's geometry.
                ITextElement textEle = new TextElement() as ITextElement;
                IElement element = textEle as IElement;
                stdole.IFontDisp font = new stdole.StdFontClass() as IFontDisp;
                font.Bold = true;
                font.Name = "宋体";
                font.Size = 10;
                IRgbColor color = new RgbColorClass();
                // An RGB value of 0 packs red, green and blue as 0, which is black.
                color.RGB = 0;
                ITextSymbol symbol = new TextSymbol();
                symbol.Color = color;
                symbol.Font = font;
                textEle.Text = textName;
                textEle.Symbol = symbol;
                element.Geometry = pPoint;
                HookHelperClass hook = new HookHelperClass();
                hook.Hook = mapControl.Object;
                (hook.ActiveView as IGraphicsContainer).AddElement(element, 0);
                // The whole view is refreshed after each label, not just the graphics phase.
                hook.ActiveView.Refresh();
            }
            catch (Exception e)
            {
                // Failures are logged and the label is skipped, so measuring continues without it.
                LogHelper.Error("长度测量显示长度标签出错", e);
            }

        }
        /// <summary>
        /// 清空地图
        /// </summary>
        /// <param name="mapControl"></param>
        public static void ClearMap(AxMapControl mapControl)
        {
            (mapControl.ActiveView as IGraphicsContainer).DeleteAllElements();
            // Removes every graphic element, including shapes and labels from other tools, then
            // redraws the whole view.
            mapControl.ActiveView.Refresh();
        }

        /// <summary>
        /// 计算结果
        /// </summary>
        /// <param name="pPointColl">存储坐标的集合</param>
        /// <param name="mapContol"></param>
        /// <returns></returns>
        private string CalculateArea(IPointCollection pPointColl, AxMapControl mapContol)
        {
            // Returns an empty string when there are three or fewer points or when the calculation
            // throws. Otherwise it also stores the absolute area in the static Area.
            string area = "";
            try
            {
                if (pPointColl.PointCount > 3)
                {
                    IPolygon tpGeo = pPointColl as IPolygon;
                    // The polygon is simplified before its area is read. The absolute value below
                    // keeps Area non-negative.
                    tpGeo.SimplifyPreserveFromTo();
                    IArea pArea = tpGeo as IArea;
                    Area = pArea.Area;
                    Area = Math.Abs(Area);

                    // Areas are in the map's units, so decimal degrees give "平方度". An unknown
                    // unit gives a bare number.
                    string mapUnit = GetMapUnit(mapContol);
                    if (mapUnit != "")
                    {
                        mapUnit = "平方" + mapUnit;
                    }
                    // For example, an area of 12.5 on a metre map reads "12.500平方米", and on a map
                    // with an unnamed unit it reads "12.500".
                    area = Area.ToString("#0.000") + mapUnit;
                }
            }
            catch (Exception e)
            {
                LogHelper.Error("面积测量计算面积出错", e);
            }
            return area;
        }
        /// <summary>
        /// 转换颜色
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        private static IColor TransColorToAEColor(System.Drawing.Color color)
        {
            RgbColor retColor = new RgbColorClass();
            // Same packing as AreaMeasureModel: red + green·256 + blue·65536. For example, pure
            // red (255,0,0) gives 255 and pure blue (0,0,255) gives 16711680.
            retColor.RGB = color.R + color.G * 256 + color.B * 65536;
            return retColor;
        }

        /// <summary>
        /// 获取图层单位
        /// </summary>
        /// <param name="mapContol"></param>
        /// <returns></returns>
        private static string GetMapUnit(AxMapControl mapContol)
        {
            // Unlike the version in AreaMeasureModel, metres and degrees are named explicitly
            // here. Every other unit returns an empty string, so labels on such maps carry no
            // unit.
            switch (mapContol.MapUnits)
            {
                case ESRI.ArcGIS.esriSystem.esriUnits.esriCentimeters:
                    return "厘米";
                case ESRI.ArcGIS.esriSystem.esriUnits.esriKilometers:
                    return "千米";
                case ESRI.ArcGIS.esriSystem.esriUnits.esriMeters:
                    return "米";
                case ESRI.ArcGIS.esriSystem.esriUnits.esriDecimalDegrees:
                    return "度";
                default:
                    return "";
            }
        }

        //透明度设置
        private static int Opatity = 50;
        //设置绘制颜色
        private static System.Drawing.Color geoColor;
    }
}
