/*
 * Implements an interactive length-measuring map tool. The first left click starts a rubber-band
 * line, and each later left click adds a vertex and adds the segment length to a running total. A
 * double-click finishes the measurement with an end label, and a right click abandons it and
 * clears all graphics. OnMouseMove supplies the cursor point that OnMouseDown commits, and it
 * redraws a temporary segment and label at every move. ShowLabel and DrawLine add graphic elements
 * and return them so callers can delete them later.
 */
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Core.Tool;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace WelleNo.Arcgis.Core.Geometry
{
    public class LengthMeasureModel : BaseTool
    {
        /// <summary>
        /// When true, text labels are drawn. The constructor overwrites this with ifLabel.
        /// </summary>
        private readonly bool isLengthMeature = true;
        private readonly string LengthUnits;
        private readonly AxMapControl mMapControl;
        /// <summary>
        /// Length from the last committed vertex to the cursor or new vertex, in map units before
        /// any degree conversion.
        /// </summary>
        public double DistanceSegment = 0;
        private bool isMouseDoubleClick = false;
        //定义当前的地图文档
        private IHookHelper m_hookHelper = null;

        /// <summary>
        /// Sum of the committed segment lengths in map units. It is reset to zero when a
        /// measurement ends or is cancelled.
        /// </summary>
        public double measureDistance = 0;
        private IActiveView pActiveView;
        private IDisplayFeedback pDisplayFeedback;
        private IGraphicsContainer pGraphicContainer;
        private IMap pMap;
        private INewLineFeedback pNewLineFeedback;
        private IPoint pPoint;
        private IPoint pPointLast;

        private IPoint pPointStd;
        /// <summary>
        /// Static, so every instance of the tool shares the same polyline of committed vertices.
        /// </summary>
        private static IPointCollection mPoints = null;
        private IProximityOperator pProximity;
        private IScreenDisplay pScreenDisplay;
        /// <summary>
        /// Holds the preview label and line from the latest mouse move so the next move can delete
        /// them. Elements not stored here stay on the map until the next measurement starts or a
        /// right click clears everything.
        /// </summary>
        private IElement label;
        private IElement line;

        public LengthMeasureModel(AxMapControl mapControl,bool ifLabel=true)
        {
            isLengthMeature = ifLabel;
            mMapControl = mapControl;
            // For geographic maps the label uses a fixed unit string, because lengths are divided
            // by GetMapUnitDiference before display. Otherwise it uses whatever
            // mMapControl.GetMapUnit() returns.
            if (mapControl.Map.MapUnits==esriUnits.esriDecimalDegrees)
            {
                this.LengthUnits = "米";
            }
            else
            {
                this.LengthUnits = mMapControl.GetMapUnit();
            }
                
            m_category = "SpatailAnalyst";
            m_caption = "长度量算";
            m_message = "长度量算";
            m_toolTip = "长度量算";
            m_name = "长度量算";
        }

        /// <summary>
        /// Caches the view, map, graphics container and screen display that the mouse handlers use,
        /// and clears any feedback so the next left click starts a new measurement.
        /// </summary>
        public override void OnCreate(object hook)
        {
            if (m_hookHelper == null)
                m_hookHelper = new HookHelperClass();
            m_hookHelper.Hook = hook;
            pActiveView = m_hookHelper.ActiveView;
            pMap = pActiveView.FocusMap;
            pGraphicContainer = (IGraphicsContainer)pMap; //当前地图的数据对象
            pDisplayFeedback = null;
            pScreenDisplay = pActiveView.ScreenDisplay;
        }

        /// <summary>
        /// A null pDisplayFeedback means no measurement is in progress. Otherwise a left click
        /// commits pPoint, the cursor point last set by OnMouseMove.
        /// </summary>
        public override async void OnMouseDown(int Button, int shift, int X, int Y)
        {
            if (Button == 1)
            {
                object aa, bb;
                if (pDisplayFeedback == null)
                {
                    IGraphicsContainer pgc = (IGraphicsContainer)m_hookHelper.ActiveView;
                    // Starting a measurement removes every element from the previous one,
                    // including its persistent labels and lines.
                    pgc.DeleteAllElements();
                    Marshal.ReleaseComObject(pgc);

                    pPointStd = new PointClass();
                    pPointStd.SpatialReference = pMap.SpatialReference;
                    pPointStd = pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);

                    pDisplayFeedback = new NewLineFeedbackClass();
                    pDisplayFeedback.Display = pScreenDisplay;

                    pNewLineFeedback = (INewLineFeedback)pDisplayFeedback;
                    // The feedback draws the rubber-band line from this start point to the cursor
                    // until Stop is called.
                    pNewLineFeedback.Start(pPointStd);//这里是为了独自开启一个线状图

                    pPointLast = pPointStd;
                    pProximity = (IProximityOperator)pPointStd;

                    mPoints = new PolylineClass();

                    aa = Type.Missing;
                    bb = Type.Missing;
                    mPoints.AddPoint(pPointStd, ref aa, ref bb);
                    if (isLengthMeature)
                    {
                        ShowLabel(pPointStd, "起点");
                    }
                }
                else//在非第一次按左键时，会进入到这里
                {
                    pNewLineFeedback = (INewLineFeedback)pDisplayFeedback;

                    pNewLineFeedback.AddPoint(pPoint);
                    IProximityOperator iProx = (IProximityOperator)pPointLast;
                    // Measures the segment from the previous vertex to the new one. For example,
                    // with a total of 120 and a segment of 30.5, measureDistance becomes 150.5.
                    DistanceSegment = iProx.ReturnDistance(pPoint);
                    measureDistance += iProx.ReturnDistance(pPoint);//返回两个点之间的距离累加
                    var measure = measureDistance;
                    // For decimal-degree maps only the displayed value is divided. measureDistance
                    // itself keeps accumulating in map units.
                    if(this.mMapControl.Map.MapUnits == esriUnits.esriDecimalDegrees)
                    {
                        measure = measureDistance / this.mMapControl.GetMapUnitDiference(pPoint.Envelope);
                    }
                    pPointLast = pPoint;

                    bb = Type.Missing;
                    aa = Type.Missing;
                    mPoints.AddPoint(pPoint, ref bb, ref aa);
                    // This element is not stored, so the committed polyline up to this vertex
                    // stays visible.
                    DrawLine((IPolyline)mPoints);
                    // Awaiting yields to the message loop, so a pending OnDblClick can set
                    // isMouseDoubleClick before it is read below.
                    await Task.Delay(250);
                    if (isMouseDoubleClick)
                    {
                        IGraphicsContainer pgc = (IGraphicsContainer)m_hookHelper.ActiveView;
                        if(label != null)
                        {
                            pgc.DeleteElement(label);
                            label = null;
                        }
                        if (line != null)
                        {
                            pgc.DeleteElement(line);
                            line = null;
                        }
                        if (isLengthMeature)
                        {
                            // Replaces the last preview segment and label with a final label
                            // showing the total to three decimals.
                            ShowLabel(pPointLast,"终点：共" + measure.ToString("#0.000") + LengthUnits);
                        }
                        if (pNewLineFeedback != null)
                        {
                            // Stopping the feedback and nulling both references returns the tool
                            // to its idle state, so the next left click starts a new line.
                            pNewLineFeedback.Stop();
                            DrawLine((IPolyline)mPoints);
                            measureDistance = 0;
                            DistanceSegment = 0;
                            pNewLineFeedback = null;
                            pDisplayFeedback = null;
                        }
                    }
                    else
                    {
                        // On a single click, a running-total label is left at the vertex and never
                        // deleted individually.
                        if (isLengthMeature)
                        {
                            ShowLabel(pPointLast, (measure).ToString("#0.000") + LengthUnits);
                        }
                    }
                    // Cleared after every committed click, so only a double-click that arrives
                    // during the delay ends the measurement.
                    isMouseDoubleClick = false;
                }
            }
            else if (Button == 2)
            {
                // A right click discards the in-progress state and every graphic element, then
                // redraws the view.
                pNewLineFeedback = null;
                pDisplayFeedback = null;
                measureDistance = 0;
                DistanceSegment = 0;
                (m_hookHelper.ActiveView as IGraphicsContainer).DeleteAllElements();
                m_hookHelper.ActiveView.Refresh();
                m_hookHelper.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, m_hookHelper.ActiveView.Extent);
            }
        }
        /// <summary>
        /// Does nothing until a measurement has started. It sets pPoint, which the next left click
        /// commits.
        /// </summary>
        public override void OnMouseMove(int Button, int shift, int X, int Y)
        {
            if (pDisplayFeedback != null)
            {
                pPoint = new PointClass();
                pPoint.SpatialReference = pMap.SpatialReference;
                pPoint = pActiveView.ScreenDisplay.DisplayTransformation.ToMapPoint(X, Y);
                IProximityOperator pProxi = (IProximityOperator)pPointLast;

                ///经纬度计算
                DistanceSegment = pProxi.ReturnDistance(pPoint);
                // The preview total is the committed total plus the live segment. For example,
                // 150.5 formats with "#0.000" as "150.500", and 0.25 formats as "0.250".
                var measure = measureDistance + DistanceSegment;
                if (this.mMapControl.Map.MapUnits == esriUnits.esriDecimalDegrees)
                {
                    measure = (measureDistance + DistanceSegment) / this.mMapControl.GetMapUnitDiference(pPoint.Envelope);
                }
                IGraphicsContainer pgc = (IGraphicsContainer)m_hookHelper.ActiveView;
                if (label != null)
                {
                    pgc.DeleteElement(label);
                    label = null;
                }
                if (line != null)
                {
                    pgc.DeleteElement(line);
                    line = null;
                }
                Marshal.ReleaseComObject(pgc);
                // A temporary two-point polyline from the last vertex to the cursor, redrawn on
                // each move.
                IPolyline segment = new PolylineClass();
                segment.FromPoint = pPointLast;
                segment.ToPoint = pPoint;
                //没控制使用newlineFeedback时，再生成element会提前生成一个端点element，可以会报错，这里设置一个if判断
                if (segment != null)
                {
                    this.line = DrawLine(segment);
                    if (isLengthMeature)
                    {
                        this.label = ShowLabel(pPoint, (measure).ToString("#0.000") + LengthUnits);
                    }
                }
            }
        }

        /// <summary>
        /// Only sets a flag. The awaiting OnMouseDown reads it and finishes the measurement.
        /// </summary>
        public override void OnDblClick()
        {
            base.OnDblClick();
            //操作了of我们的测量
            isMouseDoubleClick = true;
        }

        
        /// <summary>
        /// Draws black, bold, size-10 text anchored at the point and returns the element so callers
        /// can delete it later.
        /// </summary>
        public IElement ShowLabel(IPoint pPoint, string textName)
        {
            ITextElement textElement = new TextElementClass();
            IElement pEle;
            ITextSymbol pTxSym;
            IRgbColor pRgb;
            stdole.IFontDisp myFont = new stdole.StdFontClass() as stdole.IFontDisp;
            myFont.Bold = true;
            myFont.Name = "宋体";
            myFont.Size = 10;
            pRgb = new RgbColorClass();
            pRgb.RGB = 0;
            pTxSym = new TextSymbolClass();
            pTxSym.Color = pRgb;
            pTxSym.Font = myFont;
            textElement.Text = textName;
            textElement.Symbol = pTxSym;
            pEle = (IElement)textElement;
            pEle.Geometry = pPoint;
            // Gets the graphics container through a new hook on the map control, not through
            // m_hookHelper.
            HookHelperClass my = new HookHelperClass();
            my.Hook = mMapControl.Object;
            IGraphicsContainer pGraphicsContainer = my.ActiveView as IGraphicsContainer;
            pGraphicsContainer.AddElement(pEle, 0);
            my.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            Marshal.ReleaseComObject(pGraphicsContainer);
            return pEle;
        }
        /// <summary>
        /// Adds a red line element one unit wide to the map control's active view, refreshes the
        /// graphics phase and returns the element so callers can remove it.
        /// </summary>
        public IElement DrawLine(IPolyline pLine)
        {
            IElement pEle;
            RgbColor pColor = new RgbColorClass();
            pColor.Red = 255;
            pColor.Green = 0;
            pColor.Blue = 0;
            pColor.Transparency = 1;
            //线宽等信息通过这个类赋值 
            ISimpleLineSymbol pLineSym = new SimpleLineSymbolClass();
            pLineSym.Color = pColor;
            pLineSym.Width = 1;
            // Create a polyline element and add it to the graphics container
            ILineElement pLineElement = new LineElementClass();
            pLineElement.Symbol = pLineSym;
            pEle = pLineElement as IElement;
            RubberLineClass pRubberLine = new RubberLineClass();     //绘制线对象
            pEle.Geometry = pLine;
            IGraphicsContainer pGra = mMapControl.ActiveView as IGraphicsContainer;
            pGra.AddElement(pEle, 0);
            mMapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            return pEle;
        }
    }
}
