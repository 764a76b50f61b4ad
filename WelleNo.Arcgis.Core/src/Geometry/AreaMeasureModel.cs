/*
 * Interactive area-measuring map tool. Left clicks start and extend a rubber-band polygon sketch
 * and also collect the clicked map points, while mouse moves drag the sketch's loose end. A
 * double-click closes the ring, draws a filled polygon on the map's graphics layer, computes its
 * area and optionally labels it. A right click deletes all graphics and resets the sketch. The
 * clicked points, the feedback and the result polygon live in fields shared by the mouse handlers,
 * so a double-click relies on at least one earlier left click having set them up. OnCreate
 * disables the tool when its hook yields no active view.
 */
using ESRI.ArcGIS.ADF;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.SystemUI;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;

namespace WelleNo.Arcgis.Core.Geometry
{
    /// <summary>
    /// State is carried between mouse events in these fields. Area and polygon are public so
    /// callers can read the last result after a double-click.
    /// </summary>
    public class AreaMeasureModel : BaseTool
    {
        private AxMapControl mMapControl;
        private IElement drawElement;
        private IElement label;
        private IHookHelper mHookHelper;
        /// <summary>
        /// Map points of the current sketch, held in a polyline. It is null between sketches and
        /// created again on the next left click.
        /// </summary>
        private IPointCollection mPoints;
        /// <summary>
        /// Rubber-band display of the sketch. Null means no sketch is open, and OnMouseDown uses
        /// this to choose between Start and AddPoint.
        /// </summary>
        private INewPolygonFeedback mPolygonFeedback;
        /// <summary>
        /// 计算的面积
        /// </summary>
        public double Area { get; private set; }
        /// <summary>
        /// Unit suffix appended to the area label. Only the constructor sets it.
        /// </summary>
        private string mMapUnit = "";
        public IPolygon polygon;
        private bool iflabel = true;
        /// <summary>
        /// 面积测量构造方法
        /// </summary>
        /// <param name="mapControl"></param>
        /// <param name="ifLabel">是否显示结果</param>
        public AreaMeasureModel(AxMapControl mapControl,bool ifLabel=true)
        {
            this.iflabel = ifLabel;
            this.mMapControl = mapControl;
            // The GetMapUnit result is replaced on both paths below. Decimal-degree maps are
            // labelled in square metres, because CalculateArea rescales their areas by an envelope
            // factor. Other maps get "平方" plus the unit text from the GetMapUnit extension, or
            // that extension's unknown-unit text unchanged.
            this.mMapUnit = GetMapUnit(mMapControl);
            if (mapControl.Map.MapUnits == ESRI.ArcGIS.esriSystem.esriUnits.esriDecimalDegrees)
            {
                mMapUnit = "平方米";
                return;
            }
            mMapUnit = mMapControl.GetMapUnit() == "未知单位" ? "未知单位" : "平方" + mMapControl.GetMapUnit();
        }
        /// <summary>
        /// 地图单位
        /// </summary>
        /// <param name="mapContol"></param>
        /// <returns></returns>
        private string GetMapUnit(AxMapControl mapContol)
        {
            // Centimetres and kilometres get their own names and unknown units get an empty
            // string. Every other unit, degrees included, falls back to metres.
            switch (mapContol.MapUnits)
            {
                case ESRI.ArcGIS.esriSystem.esriUnits.esriCentimeters:
                    return "厘米";
                case ESRI.ArcGIS.esriSystem.esriUnits.esriKilometers:
                    return "千米";
                case ESRI.ArcGIS.esriSystem.esriUnits.esriUnknownUnits:
                    return "";
                default:
                    return "米";
            }
        }
        /// <summary>
        /// The tool is enabled only when the hook yields an active view. An exception while hooking
        /// is logged and also leaves the tool disabled.
        /// </summary>
        public override void OnCreate(object hook)
        {
            try
            {
                this.mHookHelper = new HookHelperClass();
                this.mHookHelper.Hook = hook;
                if (this.mHookHelper.ActiveView == null)
                    mHookHelper = null;
            }
            catch (Exception ex)
            {
                LogHelper.Error("面积测量OnCreate出错", ex);
                this.mHookHelper = null;
            }
            if (this.mHookHelper == null)
                this.m_enabled = false;
            else
                this.m_enabled = true;
        }
        public override void OnMouseMove(int Button, int Shift, int X, int Y)
        {
            // Acts only while a sketch is open. It converts the cursor from screen pixels to map
            // coordinates and moves the feedback's loose vertex there.
            if (this.mPolygonFeedback != null)
            {
                IPoint pt = this.mMapControl.ToMapPoint(X, Y);
                mPolygonFeedback.MoveTo(pt);
            }
        }
        /// <summary>
        /// 计算面积
        /// </summary>
        /// <param name="pPnt"></param>
        private void CalculateArea(IPoint pPnt)
        {
            try
            {
                // Builds a temporary polygon from the collected points plus pPnt, leaving mPoints
                // untouched. With two or fewer points in total, Area keeps its previous value.
                IPointCollection tpPointColl = new Polygon();
                tpPointColl.AddPointCollection(mPoints);
                object missing = Type.Missing;
                object missingValue1 = System.Reflection.Missing.Value;
                tpPointColl.AddPoint(pPnt, ref missing, ref missingValue1);
                if (tpPointColl.PointCount > 2)
                {
                    IPolygon tpGeo = tpPointColl as IPolygon;
                    // The polygon is simplified before measuring. The Math.Abs below keeps the
                    // stored Area non-negative whatever direction the ring runs.
                    tpGeo.SimplifyPreserveFromTo();
                    IArea pArea = tpGeo as IArea;
                    this.Area = pArea.Area;
                    if (this.mMapControl.Map.MapUnits == ESRI.ArcGIS.esriSystem.esriUnits.esriDecimalDegrees)
                    {
                        // On degree maps the area is divided twice by the factor
                        // GetMapUnitDiference returns for the polygon's envelope, once per axis.
                        // For example, 0.0001 square degrees with a factor of 0.00001 becomes
                        // 0.0001 / 0.00001 / 0.00001 = 1,000,000.
                        double lenxy = mMapControl.GetMapUnitDiference(tpGeo.Envelope);
                        this.Area = this.Area / lenxy / lenxy;
                    }
                    this.Area = Math.Abs(this.Area);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and shown to the user, and Area keeps its earlier value.
                LogHelper.Error("面积测量计算面积出错", ex);
                MessageService.ShowError(ex.Message);
            }
        }
        public override void OnDblClick()
        {
            // DrawPolygon reads mPoints, so it must run before the points are cleared. Afterwards
            // the feedback, points and label references are dropped, so the next left click starts
            // a new sketch. The drawn element and its label stay on the map.
            drawElement = DrawPolygon();
            mPolygonFeedback.Stop();
            mPolygonFeedback = null;
            mPoints.RemovePoints(0, mPoints.PointCount);
            mPoints = null;
            label = null;
            drawElement = null;
        }
        /// <summary>
        /// 绘制结果
        /// </summary>
        private IElement DrawPolygon()
        {
            IPointCollection tpPointColl = new Polygon();
            tpPointColl.AddPointCollection(mPoints);
            object missing = Type.Missing;
            // Closes the ring by appending the first clicked point again. The closed shape becomes
            // the public polygon.
            tpPointColl.AddPoint(mPoints.get_Point(0), ref missing, ref missing);
            polygon = tpPointColl as IPolygon;
            ISimpleFillSymbol innerFillSymbol = new SimpleFillSymbol();
            innerFillSymbol.Outline.Color = TransColorToAEColor(System.Drawing.Color.Black);
            innerFillSymbol.Outline.Width = 2;
            innerFillSymbol.Color = TransColorToAEColor(System.Drawing.Color.LightSlateGray);
            innerFillSymbol.Style = esriSimpleFillStyle.esriSFSSolid;
            IElement ele = new PolygonElement() { Opacity = 20, Symbol = innerFillSymbol };
            ele.Geometry = polygon;
            // A separate hook on the map control supplies the graphics container that receives the
            // element.
            HookHelperClass hook = new HookHelperClass();
            hook.Hook = mMapControl.Object;
            (hook.ActiveView as IGraphicsContainer).AddElement(ele, 0);
            // This LengthMeasureModel is created only to call ShowLabel with the last clicked
            // point and the formatted area.
            LengthMeasureModel lin = new LengthMeasureModel(mMapControl, true);
            IPoint point = mPoints.get_Point(mPoints.PointCount - 1);
            // CalculateArea appends this point to a copy of mPoints, so the measured ring repeats
            // its last vertex rather than gaining a new one.
            CalculateArea(point);
            if (iflabel)
            this.label = lin.ShowLabel(point, Area.ToString("#0.000") + mMapUnit);
            hook.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            return ele;
        }
        public IColor TransColorToAEColor(System.Drawing.Color color)
        {
            RgbColor retColor = new RgbColorClass();
            // Packs the colour as red + green·256 + blue·65536. For example, LightSlateGray (119,
            // 136, 153) gives 119 + 34816 + 10027008 = 10061943.
            retColor.RGB = color.R + color.G * 256 + color.B * 65536;
            return retColor;
        }
        public override void OnMouseDown(int Button, int Shift, int X, int Y)
        {
            // Button 2 is the right button. It deletes every graphic in the view, including those
            // from other tools, and resets the sketch state, so the next left click starts fresh.
            if (Button == 2)
            {
                //清除地图上绘制的图层
                (mHookHelper.ActiveView as IGraphicsContainer).DeleteAllElements();
                this.mHookHelper.ActiveView.Refresh();
                this.mHookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, this.mHookHelper.ActiveView.Extent);
                mPolygonFeedback = null;
                mPoints = null;
                polygon = null;
                return;
            }
            if (Button == 1)
            {
                // The first left click of a sketch clears all graphics and starts the feedback at
                // the clicked point. Later clicks add vertices to it.
                if (this.mPolygonFeedback == null)
                {
                    //清除地图上绘制的图层
                    (mHookHelper.ActiveView as IGraphicsContainer).DeleteAllElements();
                    this.mHookHelper.ActiveView.Refresh();
                    this.mHookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, this.mHookHelper.ActiveView.Extent);
                    //实例化并设置绘制显示模式

                    mPolygonFeedback = new NewPolygonFeedbackClass();
                    mPolygonFeedback.Display = mMapControl.ActiveView.ScreenDisplay;
                    mPolygonFeedback.Start(mMapControl.ToMapPoint(X, Y));
                }
                else

                {

                    mPolygonFeedback.AddPoint(mMapControl.ToMapPoint(X, Y));

                }
                object other = System.Reflection.Missing.Value;
                // mPoints mirrors the feedback's vertices. It is created lazily, so the first
                // click of each sketch starts a new point set.
                if (this.mPoints == null)
                {
                    this.mMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                    this.mPoints = new PolylineClass();
                    this.mPoints.AddPoint(this.mMapControl.ToMapPoint(X, Y), ref other, ref other);
                }
                else
                {
                    this.mPoints.AddPoint(this.mMapControl.ToMapPoint(X, Y), ref other, ref other);
                }
            }
        }
    }
}
