/*
 * Shows an ArcGIS page layout in a themed WPF window where a map page can be previewed, edited,
 * printed and exported. When a route polyline and a "1:N" scale are given, the route is cut into
 * overlapping tiles the size of the paper (SplitPage, GetEnvPosition). One page layout is then
 * built per tile (CloneMultiMap, changePageModel) with a bordered map frame, title, page number,
 * date and north arrow, and the tiles are outlined in red on the main map until the window closes.
 * layoutControl is the visible page and also serves as page 1, while layouts supplies the later
 * pages; printing walks m_CurrentPrintPage across both, and Print_Click resets that counter after
 * each job. Without a route, the page is filled from a given layout's graphics or from the main
 * map, and the toolbar handlers and the nested LayoutUtility install ArcObjects tools, add text,
 * images and map surrounds, and export the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.SystemUI;
using System.Windows;
using DevExpress.Xpf.Core;
using WelleNo.Utility.Common;
using WelleNo.Controls;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Plugin;
using System.Windows.Forms;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// 打印预览
    /// </summary>
    public partial class PrintPreviewPage : ThemedWindow, IDisposable
    {
        /// <summary>
        /// Each value selects a paper size that the constructor turns into the page width xmax and
        /// height ymax in centimetres. The landscape values also set pLandscape, which Print_Click
        /// uses to preset the orientation in the page setup dialog and to detect when the user
        /// changes it.
        /// </summary>
        public  enum PageMode
        {
            LandscapeA0,
            PortraitA0,
            LandscapeA1,
            PortraitA1,
            LandscapeA2,
            PortraitA2,
            LandscapeA3,
            PortraitA3,
            LandscapeA4,
            PortraitA4,
        }
        /// <summary>
        /// The print job. Each call of its PrintPage handler renders one sheet, and
        /// m_CurrentPrintPage chooses which layout that sheet comes from.
        /// </summary>
        readonly
        System.Drawing.Printing.PrintDocument document = new System.Drawing.Printing.PrintDocument();
        /// <summary>
        /// Tile envelopes in map units, in route order, filled by SplitPage. Their count is the
        /// page count used by CloneMultiMap, by the "i/N" page labels and by document_PrintPage to
        /// decide whether more sheets follow.
        /// </summary>
        readonly
        List< IEnvelope > envs = new List< IEnvelope >();
        /// <summary>
        /// Red outline elements that ThemedWindow_Loaded adds to the main map's graphics. They are
        /// kept so that ThemedWindow_Closed can delete exactly these elements and leave other
        /// graphics on the main map alone.
        /// </summary>
        readonly
        List< IElement > tileOutlines = new List< IElement >();
        readonly
        LayoutUtility layoutModel = new LayoutUtility();
        /// <summary>
        /// One page layout per tile, where index i holds page i+1. Printing reads this list only
        /// from index 1 onwards, because page 1 is printed from layoutControl, which shows the same
        /// first tile together with any edits made in the preview.
        /// </summary>
        readonly
        List< AxPageLayoutControl > layouts = new List< AxPageLayoutControl >();
        readonly ITrackCancel m_TrackCancel = new CancelTrackerClass();
        readonly
        System.Windows.Forms.PageSetupDialog pageSetupDialog1 = new System.Windows.Forms.PageSetupDialog();
        readonly
        System.Windows.Forms.PrintDialog printDialog1 = new System.Windows.Forms.PrintDialog();
        /// <summary>
        /// The main map. Tiling moves its extent from tile to tile and copies its map into each
        /// page layout; Loaded restores the extent to the whole route afterwards.
        /// </summary>
        readonly AxMapControl mapControl;
        readonly bool pLandscape;
        /// <summary>
        /// Page width and height in centimetres. The defaults describe A4 portrait, and the
        /// constructor overwrites both values for every PageMode value.
        /// </summary>
        double xmax = 21;
        double ymax = 29.7;
        readonly
        string pTitle;
        /// <summary>
        /// Overlap width in page centimetres. When a scale is given, the constructor converts it
        /// into map units in wd.
        /// </summary>
        readonly double CoverWidth;
        /// <summary>
        /// The layout shown in the window. Every toolbar handler acts on it, and when a route is
        /// given it also holds page 1.
        /// </summary>
        readonly
        AxPageLayoutControl layoutControl = new AxPageLayoutControl();
        IGeometry Geo;
        /// <summary>
        /// The page-number text element that changePageModel added most recently.
        /// </summary>
        IElement idElements;
        /// <summary>
        /// Set by DrawPoint_Click. While it is true and no tool is active, each mouse-down on the
        /// layout adds a marker.
        /// </summary>
        bool isDrawPoint;
        /// <summary>
        /// Factor returned by GetMapUnitDiference for the route's envelope, or 1 when there is no
        /// route. SplitPage multiplies xd, yd and wd by it before tiling.
        /// </summary>
        readonly double mapd = 1;
        readonly IPrinter printerResulter = new EmfPrinterClass();
        readonly AxPageLayoutControl mainPrintPage;
        /// <summary>
        /// Overlap in map units. It starts at 1 and is recomputed from CoverWidth when a scale is
        /// given; OutputImg_Click passes it as the export margin when there is no scale.
        /// </summary>
        double wd = 1;
        /// <summary>
        /// Zero-based index of the next sheet to print. document_PrintPage advances it after
        /// choosing a layout, and Print_Click resets it to 0 after each job.
        /// </summary>
        short m_CurrentPrintPage;
        /// <summary>
        /// Scale text. Everything after the first colon is parsed as the scale denominator, so
        /// "1:5000" gives 5000; without a colon, IndexOf returns -1 and the whole string is parsed.
        /// </summary>
        readonly string MapScale;
        readonly PageMode PageModel;
        /// <summary>
        /// The route polyline to cut into tiles. When it is null, the preview has a single page.
        /// </summary>
        readonly IPolyline PrintRange;
        /// <summary>
        /// Tile width and height in map units: the paper size in metres multiplied by the scale
        /// denominator, and afterwards by mapd inside SplitPage.
        /// </summary>
        double xd;
        double yd;
        double coverwidth;
        private bool disposed;
        private bool isPrint;

        #region 构造函数
        /// <summary>
        /// Stores the inputs and derives the paper and tile sizes. All of this runs before
        /// InitializeComponent, so elements such as printPageHost are only touched later, in
        /// ThemedWindow_Loaded.
        /// </summary>
        public PrintPreviewPage(AxMapControl mapControl, AxPageLayoutControl printpage, string scale = null, double coverWidth = 0, PageMode pageModel = PageMode.PortraitA4, string title = null, IPolyline geo = null)
        {
            // When no layout is passed, mainPrintPage stays null. Without a route, Loaded then
            // copies the main map into the page instead of copying graphics.
            if(printpage != null) mainPrintPage = printpage;
            this.mapControl = mapControl;
            MapScale = scale;
            CoverWidth = coverWidth;
            PageModel = pageModel;
            pTitle = title;
            PrintRange = geo;
            switch(PageModel) {
                case PageMode.LandscapeA0:
                    xmax = 118.9;
                    ymax = 84.1;
                    pLandscape = true;
                    break;
                case PageMode.PortraitA0:
                    xmax = 84.1;
                    ymax = 118.9;
                    break;
                case PageMode.LandscapeA1:
                    xmax = 84.1;
                    ymax = 59.4;
                    pLandscape = true;
                    break;
                case PageMode.PortraitA1:
                    xmax = 59.4;
                    ymax = 84.1;
                    break;
                case PageMode.LandscapeA2:
                    xmax = 59.4;
                    ymax = 42;
                    pLandscape = true;
                    break;
                case PageMode.PortraitA2:
                    xmax = 42;
                    ymax = 59.4;
                    break;
                case PageMode.LandscapeA3:
                    xmax = 42;
                    ymax = 29.7;
                    pLandscape = true;
                    break;
                case PageMode.PortraitA3:
                    xmax = 29.7;
                    ymax = 42;
                    break;
                case PageMode.LandscapeA4:
                    xmax = 29.7;
                    ymax = 21;
                    pLandscape = true;
                    break;
                case PageMode.PortraitA4:
                    xmax = 21;
                    ymax = 29.7;
                    break;
            }
            // PaperSize takes hundredths of an inch, so the size in centimetres is divided by 2.54
            // and multiplied by 100. For A4 portrait, 21/2.54*100 ≈ 826.8 rounds to 827, and 29.7
            // gives 1169.
            document.DefaultPageSettings.PaperSize = new System.Drawing.Printing.PaperSize("Custum", Convert.ToInt16((xmax / 2.54) * 100), Convert.ToInt16((ymax / 2.54) * 100));
            if(MapScale != null) {
                // Dividing centimetres by 100 gives metres on paper; multiplying by the
                // denominator gives the ground distance one page covers. For "1:10000" on A4
                // portrait, xd = 0.21*10000 = 2100 and yd = 0.297*10000 = 2970, and a CoverWidth
                // of 1 gives wd = 100.
                xd = (xmax / 100) * Convert.ToDouble(MapScale.Substring(MapScale.IndexOf(":") + 1));
                yd = (ymax / 100) * Convert.ToDouble(MapScale.Substring(MapScale.IndexOf(":") + 1));
                wd = (CoverWidth / 100) * Convert.ToDouble(MapScale.Substring(MapScale.IndexOf(":") + 1));
            }
            // The factor is only computed when a route exists, because it needs the route's
            // envelope.
            mapd = geo == null ? 1 : mapControl.GetMapUnitDiference(geo.Envelope);
            InitializeComponent();
        }

        /// <summary>
        /// The ribbon's print preview: the container fills only this constructor, from the main map
        /// that the map panel registers. With no layout to copy, the page shows the main map.
        /// </summary>
        public PrintPreviewPage(AxMapControl mapControl) : this(mapControl, null) { }
        #endregion

        #region 事件
        #region 窗体事件
        /// <summary>
        /// Runs after InitializeComponent, so printPageHost already exists. With a route, the tiles
        /// are computed and every per-page layout is built before the main layoutControl is hosted.
        /// Without a route, the graphics are copied from mainPrintPage, if one was given.
        /// Otherwise the page's map shows the main map.
        /// </summary>
        private void ThemedWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // SplitPage has to run before CloneMultiMap, because CloneMultiMap builds one layout
            // for each entry in envs. Both steps replace printPageHost.Child, and the next
            // statement puts layoutControl back as the visible page.
            if(PrintRange != null) {
                //打印范围存在，则进行分割打印
                SplitPage(mapControl);
                //获取每一个divPage中的子图
                CloneMultiMap(envs, mapControl);
            }
            //进行打印元素摆放等操作
            printPageHost.Child = layoutControl;
            // The handler does nothing unless isDrawPoint is set. Closed and Dispose remove it
            // with a new delegate instance, which works because delegate equality compares the
            // target and the method.
            layoutControl.OnMouseDown += new IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(AxPageLayoutControl_OnMouseDown);
            // Double-clicking a text element on the layout opens it in the text preview.
            new TextPreviewEvent(layoutControl);
            ((IActiveView)mapControl.Map).PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            // Redraws the main map before its scale and extent are changed below.
            mapControl.ActiveView.Refresh();
            // The main map gets the requested scale before any map is copied from it, so the copy
            // carries that scale.
            if(MapScale != null) mapControl.Map.MapScale = Convert.ToDouble(MapScale.Substring(MapScale.IndexOf(":") + 1));
            document.DocumentName = layoutControl.DocumentFilename;
            // Subscribed once per window. Closed and Dispose unsubscribe it again.
            document.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(document_PrintPage);
            // BeginInit and EndInit run after the control is hosted, so that ActiveView and
            // FocusMap are available to the steps below.
            layoutControl.BeginInit();
            layoutControl.EndInit();
            IObjectCopy objectCopy = new ObjectCopyClass();
            if(PrintRange != null) {//打印范围存在，则进行分割打印
                int pageCout = envs.Count;
                // Moving the main map to the first tile before Overwrite makes the copied map open
                // on that tile, so layoutControl shows the same area as page 1.
                mapControl.Extent = envs[0];
                object toMap = layoutControl.ActiveView.FocusMap;
                objectCopy.Overwrite(mapControl.Map, ref toMap);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objectCopy);
                // Dresses layoutControl as page 1 of pageCout, giving it the frame, title, "1/N"
                // label, date and north arrow.
                changePageModel(pTitle, 1, pageCout, layoutControl);
                layoutControl.ActiveView.Refresh();
                foreach(IEnvelope item in envs)//绘制红色的矩形框
                {
                    // Each tile becomes an unfilled rectangle with a red outline one point wide.
                    // It is inserted at the front of the main map's graphics, so the main map
                    // shows how the route was cut.
                    ISimpleFillSymbol simpleFillSymbol = new SimpleFillSymbolClass();
                    IRgbColor rgbColor = new RgbColorClass();
                    rgbColor.Red = 255;
                    IColor color = (IColor)rgbColor;
                    simpleFillSymbol.Outline.Color = color;
                    simpleFillSymbol.Outline.Width = 1;
                    simpleFillSymbol.Style = esriSimpleFillStyle.esriSFSNull;
                    IFillShapeElement fillShapeElement = new RectangleElementClass();
                    fillShapeElement.Symbol = simpleFillSymbol;
                    ((IElement)fillShapeElement).Geometry = item;
                    ((IGraphicsContainer)mapControl.Map).AddElement((IElement)fillShapeElement, 0);
                    // Recorded here so that closing the window removes these outlines and nothing
                    // else.
                    tileOutlines.Add((IElement)fillShapeElement);
                    mapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
                }
                // The tile loops moved the main map tile by tile; this restores its view to the
                // whole route.
                mapControl.Extent = PrintRange.Envelope;
            } else if(mainPrintPage != null) UpdateLayout(mainPrintPage);//按照配图范围打印，单图打印
            else {
                // Opened from the ribbon: the page's map frame starts with the main map's layers and extent.
                object toMap = layoutControl.ActiveView.FocusMap;
                objectCopy.Overwrite(mapControl.Map, ref toMap);
            }
            // Closes the wait indicator once the preview is built, on every branch above.
            WaitHelper.CloseWaiting();
        }
        /// <summary>
        /// Copies every graphic on mainlayoutControl's page into layoutControl. A copy of the
        /// source graphics container overwrites the target container; then its elements are read
        /// into a list, the page is cleared, and the elements are added back from last to first,
        /// each at z-order 0.
        /// </summary>
        private void UpdateLayout(AxPageLayoutControl mainlayoutControl)
        {
            ObjectCopyClass objectCopy = new ObjectCopyClass();
            object esriCarto = mainlayoutControl.ActiveView.GraphicsContainer;
            // Copy returns a separate object, which Overwrite then writes into the preview's own
            // container, so edits in the preview are made on the copy.
            object toObject = objectCopy.Copy(esriCarto);
            object newObject = layoutControl.ActiveView.GraphicsContainer;
            objectCopy.Overwrite(toObject, ref newObject);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(objectCopy);
            try
            {
                IGraphicsContainer pElemContainer = newObject as IGraphicsContainer;
                pElemContainer.Reset();
                IElement pElem = pElemContainer.Next();
                IArray pArr = new ESRI.ArcGIS.esriSystem.ArrayClass();
                // Collecting the elements first gives a fixed list that does not change while the
                // page is cleared below.
                while (pElem != null)
                {
                    pArr.Add(pElem);
                    pElem = pElemContainer.Next();
                }
                int count = pArr.Count;//记住添加的个数，方便移除

                IGraphicsContainer addCon = layoutControl.PageLayout as IGraphicsContainer;
                addCon.Reset();
                IElement deltElem = addCon.Next();
                // Empties the page layout's graphics before the collected elements are added back.
                while (deltElem != null)
                {
                    addCon.DeleteElement(deltElem);
                    deltElem = addCon.Next();
                }
                for (int i = 0; i < pArr.Count; i++)
                {
                    // count-1-i walks the list backwards. With 3 elements, i = 0, 1, 2 adds
                    // elements 2, 1 and 0 in that order, each at z-order 0.
                    addCon.AddElement(pArr.get_Element(count - 1 - i) as IElement, 0);
                }
            }
            catch (Exception)
            {

                throw;
            }
            // Redraws the whole control so the replaced graphics appear.
            layoutControl.Refresh();
        }
        #endregion
        #region 几何运算/添加元素/布局调整
        #region 添加元素

        /// <summary>
        /// 在pagelayoutControl上添加文字和经纬线标注
        /// </summary>
        /// <param name="TextSize">字号</param>
        /// <param name="content">文字内容</param>
        /// <param name="env">添加位置</param>
        /// <param name="bold">是否加粗</param>
        /// <param name="layout">pageLayoutControl</param>
        private IElement AddTextElement(int TextSize, string content, IEnvelope env, bool bold, AxPageLayoutControl layout)
        {
            // Adds one black text element in the box env on the given layout's page and returns
            // it, so that changePageModel can keep the page-number element. TextSize is in points;
            // changePageModel scales the sizes with the paper.
            IPageLayout pageLayout = layout.PageLayout;
            IActiveView pActive = (IActiveView)pageLayout;
            IGraphicsContainer pGraphicsCon = (IGraphicsContainer)pageLayout;
            TextElementClass textElement = new TextElementClass();
            ESRI.ArcGIS.Display.ITextSymbol pTextsymbol3;
            ESRI.ArcGIS.Display.IRgbColor pColor8;
            stdole.IFontDisp pFont2 = new stdole.StdFontClass() as stdole.IFontDisp;
            pFont2.Bold = bold;
            pFont2.Name = "宋体";
            pFont2.Size = TextSize;
            pFont2.Bold = true;

            pColor8 = new RgbColorClass();
            // An RGB value of 0 is black.
            pColor8.RGB = 0;
            pTextsymbol3 = new TextSymbolClass();
            pTextsymbol3.Color = pColor8;
            pTextsymbol3.Font = pFont2;
            textElement.Text = content;
            textElement.Symbol = pTextsymbol3;
            IElement pElement = textElement as IElement;
            pElement.Geometry = env;
            pGraphicsCon.AddElement(pElement, 0);

            // Redraws only the graphics phase, where the new text lives.
            pActive.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            return pElement;
        }

        #endregion

        #region 页面模式切换
        /// <summary>
        /// Dresses one layout as a printed page: it borders the map frame and then places the
        /// frame, title, "i/pageCout" page number, date and north arrow. The positions are designed
        /// for A4 and scaled by d, the page's short side divided by 21 cm. i is one-based. Finally,
        /// the page gets the custom size xmax by ymax.
        /// </summary>
        private void changePageModel(string title, int i, int pageCout, AxPageLayoutControl layout)
        {
            IMap map = layout.ActiveView.FocusMap;
            IGraphicsContainer graph = (IGraphicsContainer)layout.PageLayout;
            // FindFrame returns the frame that holds the focus map. The casts expect the layout to
            // contain that frame.
            IMapFrame mapF = (IMapFrame)graph.FindFrame(map);
            SymbolBorderClass border = new SymbolBorderClass();
            // The frame border gets rounded corners.
            border.CornerRounding = 2;
            IBorder frame = border;
            mapF.Border = frame;
            mapF.ExtentType = esriExtentTypeEnum.esriExtentBounds;
            IElement element = (IElement)mapF;
            IEnvelope env= new EnvelopeClass();
            double d, x, y, x1, y1;
            // Date stamp in year-month-day form, printed at the foot of every page.
            string fileTime = DateTime.Now.ToString("yyyy-MM-dd");
            var page = layout.Page;
            Int32 size;
            // xmax greater than ymax means a landscape page; no PageMode value has equal sides.
            if(xmax > ymax) {     //宽页面
                // For A4 landscape d = 1, for A3 landscape d = 29.7/21 ≈ 1.414, and for A0
                // landscape d = 84.1/21 ≈ 4.005. All boxes and font sizes below grow by this
                // factor.
                d = ymax / 21;
                int textSize = 0;
                // Orientation 2 is used for landscape pages and 1 for portrait pages.
                page.Orientation = 2;
                x = d;
                x1 = d;
                y = 28.7 * d;
                y1 = 19.5 * d;
                // PutCoords takes XMin, YMin, XMax, YMax, so the frame spans (d,d) to
                // (28.7d,19.5d). On A4 landscape that is (1,1) to (28.7,19.5) on a 29.7 by 21
                // page, leaving a strip above the frame for the title and north arrow and a strip
                // below for the labels.
                env.PutCoords(x, x1, y, y1);
                IGeometry geo = env;
                element.Geometry = geo;
                //图标题
                x = 14.7 * d;
                x1 = 19 * d;
                y = 15 * d;
                y1 = 20.5 * d;
                IEnvelope titleMapInfo = new EnvelopeClass();
                // The title box runs from (14.7d,19d) to (15d,20.5d), above the map frame.
                titleMapInfo.PutCoords(x, x1, y, y1);
                // Math.Ceiling keeps font sizes in whole points: on A3, 36*1.414 ≈ 50.9 becomes
                // 51.
                textSize = Convert.ToInt16(Math.Ceiling(36 * d));
                AddTextElement(textSize, title, titleMapInfo, true, layout);
                //图序号
                IEnvelope mapNumberInfo = new EnvelopeClass();
                x = d;
                x1 = 0;
                y = 5 * d;
                y1 = d;
                // The page-number box runs from (d,0) to (5d,d), along the bottom left.
                mapNumberInfo.PutCoords(x, x1, y, y1);
                textSize = Convert.ToInt16(Math.Ceiling(18 * d));
                // The label reads i/pageCout, for example "2/7", and the element is kept in
                // idElements.
                idElements = AddTextElement(textSize, $"图序号：{i}/{pageCout}", mapNumberInfo, false, layout);
                //制图时间
                IEnvelope editorTimeInfo = new EnvelopeClass();
                x = 22 * d;
                x1 = 0;
                y = 28.7 * d;
                y1 = d;
                // The date box runs from (22d,0) to (28.7d,d), along the bottom right.
                editorTimeInfo.PutCoords(x, x1, y, y1);
                textSize = Convert.ToInt16(Math.Ceiling(18 * d));
                AddTextElement(textSize, $"制图时间：" + fileTime, editorTimeInfo, false, layout);
                //图例
                IEnvelope legendEnv = new EnvelopeClass();
                x = 27.5 * d;
                x1 = 19.5 * d;
                y = 28.7 * d;
                y1 = 20.5 * d;
                // The north-arrow box runs from (27.5d,19.5d) to (28.7d,20.5d), at the top right;
                // its marker size is ceil(45d) points, 45 on A4.
                legendEnv.PutCoords(x, x1, y, y1);
                textSize = Convert.ToInt16(Math.Ceiling(45 * d));
                layoutModel.AddNorthArrowAction(layout, legendEnv, textSize);
            } else {              //高页面
                // Portrait pages scale by the width: A4 gives d = 1 and A0 gives 84.1/21 ≈ 4.005,
                // so the title font becomes ceil(36*4.005) = 145.
                d = xmax / 21;
                page.Orientation = 1;
                size = 0;
                x = d;
                x1 = d;
                y = 20 * d;
                y1 = 28.2 * d;
                // The frame spans (d,d) to (20d,28.2d); on A4 portrait that is (1,1) to (20,28.2)
                // on a 21 by 29.7 page.
                env.PutCoords(x, x1, y, y1);
                IGeometry geo = env;
                element.Geometry = geo;
                // In this branch the frame element is added to the page graphics at z-order 0, and
                // the background phase is redrawn.
                graph.AddElement(element, 0);
                layout.Refresh(esriViewDrawPhase.esriViewBackground, null, null);

                //图标题
                x = 9 * d;
                x1 = 27.8 * d;
                y = 12 * d;
                y1 = 29.2 * d;
                IEnvelope titleMapInfo = new EnvelopeClass();
                // The title box runs from (9d,27.8d) to (12d,29.2d), above the frame.
                titleMapInfo.PutCoords(x, x1, y, y1);
                size = Convert.ToInt16(Math.Ceiling(36 * d));
                AddTextElement(size, title, titleMapInfo, true, layout);
                //图序号
                IEnvelope mapNumberInfo = new EnvelopeClass();
                x = d;
                x1 = 0;
                y = 5 * d;
                y1 = 0.75 * d;
                // The page-number box runs from (d,0) to (5d,0.75d), at the bottom left.
                mapNumberInfo.PutCoords(x, x1, y, y1);
                size = Convert.ToInt16(Math.Ceiling(18 * d));
                idElements = AddTextElement(size, $"图序号：{i}/{pageCout}", mapNumberInfo, false, layout);
                //制图时间
                IEnvelope editorTimeInfo = new EnvelopeClass();
                x = 13 * d;
                x1 = 0;
                y = 20 * d;
                y1 = 0.75 * d;
                // The date box runs from (13d,0) to (20d,0.75d), at the bottom right.
                editorTimeInfo.PutCoords(x, x1, y, y1);
                size = Convert.ToInt16(Math.Ceiling(18 * d));
                AddTextElement(size, $"制图时间：" + fileTime, editorTimeInfo, false, layout);
                //图例
                IEnvelope legendEnv = new EnvelopeClass();
                x = 19 * d;
                x1 = 28.2 * d;
                y = 19.5 * d;
                y1 = 29.2 * d;
                // The north-arrow box runs from (19d,28.2d) to (19.5d,29.2d), at the top right
                // edge of the frame.
                legendEnv.PutCoords(x, x1, y, y1);
                size = Convert.ToInt16(Math.Ceiling(45 * d));
                layoutModel.AddNorthArrowAction(layout, legendEnv, size);
            }
            // The custom page size is set in centimetres after all elements are placed, so it
            // matches the xmax and ymax used for the paper.
            page.PutCustomSize(xmax, ymax);
            // Releases this method's reference to the page's graphics container.
            System.Runtime.InteropServices.Marshal.ReleaseComObject(graph);
            // layout.Object is kept alive, because later calls on the same layout reuse it.
        }
        #endregion
        #region 按照范围打印
        /// <summary>
        /// 根据打印出图范围图元对象，拆分细小图宽、图高数据
        /// </summary>
        /// <param name="mapControl"></param>
        private void SplitPage(AxMapControl mapControl)
        {
            envs.Clear();          //将List中的envelope清空，每次重新保证原始square的存储
            IPoint pStart = this.PrintRange.FromPoint;            //抓取范围拉框端点的起、末两端点
            IPoint pEnd = this.PrintRange.ToPoint;
            bool ifend = false;
            int direc = 0;
            // The swap makes pStart the endpoint with the smaller X, so walking always starts at
            // the western end. A route drawn from east to west therefore starts at its ToPoint.
            if(pStart.X > pEnd.X) {
                IPoint px = pStart;
                pStart = pEnd;
                pEnd = px;
            }
            // mapd is applied to the fields themselves, so GetEnvPosition works with the adjusted
            // sizes.
            xd = xd * mapd;
            yd = yd * mapd;
            wd = wd * mapd;
            ITopologicalOperator topological = this.PrintRange as ITopologicalOperator;
            // Each pass yields one tile and the next start point. The loop stops after a tile for
            // which GetEnvPosition set ifend, or when it returns an empty envelope, which happens
            // when it fails before any bounds were set, since its exceptions are only logged.
            while(!ifend) {            //当抓取拉框的边点，不是拉框结束点时，依次重序判断下一个矩形框
                IPoint pNew = new PointClass();
                IEnvelope env = new EnvelopeClass();
                env = GetEnvPosition(pStart, topological, ref ifend, ref pNew, ref direc);   //一次矩形重叠范围    
                if(env.IsEmpty)
                    break;
                envs.Add(env);
                pStart = pNew;
            }
        }
        /// <summary>
        /// Finds where the route leaves a search box around pStart, centres a tile of xd by yd on
        /// the midpoint between pStart and that exit point, and takes as the next start the point
        /// where the route crosses a line wd inside the tile's leading side. direc carries the
        /// chosen side between calls: 1 after a steep rise, 2 after a moderate slope, 3 after a
        /// steep descent, and 0 only on the first call.
        /// </summary>
        private IEnvelope GetEnvPosition(IPoint pStart, ITopologicalOperator topological, ref bool ifend, ref IPoint pNew, ref int direc)
        {
            IEnvelope pEnv = new EnvelopeClass();
            try {
                IPoint p1 = new PointClass();			//往北画图的右上角点
                IPoint p2 = new PointClass();		//往北画图的右下角点
                IPoint p3 = new PointClass();			//往南画图的左下角点
                IPoint p4 = new PointClass();			//往南画图的左上角点
                double x = pStart.X;
                double y = pStart.Y;
                // The box spans 2xd by 2yd around the start. With xd = 2100, yd = 2970 and a start
                // at (0,0): p1 = (-2100,2970), p2 = (2100,2970), p3 = (2100,-2970), p4 =
                // (-2100,-2970).
                p1.X = x - xd; p1.Y = y + yd;
                p2.X = x + xd; p2.Y = y + yd;
                p3.X = x + xd; p3.Y = y - yd;
                p4.X = x - xd; p4.Y = y - yd;
                // After a steep rise, the box top moves down to the start's Y and the bottom to 20
                // units below it. After a steep descent, the bottom moves to the start's Y and the
                // top to 20 units above it.
                if(direc == 1) {
                    p1.Y = y;
                    p2.Y = y;
                    p3.Y = y - 20;
                    p4.Y = y - 20;
                }
                if(direc == 3) {
                    p3.Y = y;
                    p4.Y = y;
                    p1.Y = y + 20;
                    p2.Y = y + 20;
                }
                // line1 is the box top (p1 to p2), line2 its east side (p2 to p3) and line3 its
                // bottom (p4 to p3); the west side is not tested.
                IPolyline line1 = new PolylineClass();
                IPolyline line2 = new PolylineClass();
                IPolyline line3 = new PolylineClass();
                line1.FromPoint = p1;
                line1.ToPoint = p2;
                line2.FromPoint = p2;
                line2.ToPoint = p3;
                line3.FromPoint = p4;
                line3.ToPoint = p3;
                IPoint pointAttribute = new PointClass();
                IPoint pEnd = new PointClass();
                pointAttribute = pStart;
                // A 0-dimension intersection returns the crossing points of the route with each
                // edge, and only point 0 of each result is used below.
                IGeometry pGeo1 = topological.Intersect(line1, esriGeometryDimension.esriGeometry0Dimension);      //线－线求交  
                IGeometry pGeo2 = topological.Intersect(line2, esriGeometryDimension.esriGeometry0Dimension);
                IGeometry pGeo3 = topological.Intersect(line3, esriGeometryDimension.esriGeometry0Dimension);
                // For direc 3, the east side is tried first and then the bottom. If neither is
                // crossed, the route's endpoint with the lower Y becomes pEnd, and this tile is
                // the last.
                if(direc == 3) {
                    if(!pGeo2.IsEmpty) {
                        pEnd = (pGeo2 as IPointCollection).get_Point(0);
                    } else if(!pGeo3.IsEmpty) {
                        pEnd = (pGeo3 as IPointCollection).get_Point(0);
                    } else {
                        if(this.PrintRange.FromPoint.Y > this.PrintRange.ToPoint.Y)
                            pEnd = this.PrintRange.ToPoint;
                        else
                            pEnd = this.PrintRange.FromPoint;
                        ifend = true;
                    }
                } else if(direc == 1) {
                    if(!pGeo1.IsEmpty) {
                        pEnd = (pGeo1 as IPointCollection).get_Point(0);
                    } else if(!pGeo2.IsEmpty) {
                        pEnd = (pGeo2 as IPointCollection).get_Point(0);
                    } else {
                        if(this.PrintRange.FromPoint.Y < this.PrintRange.ToPoint.Y)
                            pEnd = this.PrintRange.ToPoint;
                        else
                            pEnd = this.PrintRange.FromPoint;
                        ifend = true;
                    }
                } else {
                    if(!pGeo1.IsEmpty) {
                        pEnd = (pGeo1 as IPointCollection).get_Point(0);
                    } else if(!pGeo2.IsEmpty) {
                        pEnd = (pGeo2 as IPointCollection).get_Point(0);
                    } else if(!pGeo3.IsEmpty) {
                        pEnd = (pGeo3 as IPointCollection).get_Point(0);
                    } else {
                        if(this.PrintRange.FromPoint.X < this.PrintRange.ToPoint.X)
                            pEnd = this.PrintRange.ToPoint;
                        else
                            pEnd = this.PrintRange.FromPoint;
                        ifend = true;
                    }
                }
                // k is the slope from the start to the exit point. Equal X values give plus or
                // minus infinity, which fall into the steep cases. Identical points give NaN,
                // which matches no case below, so direc keeps its value and pLine gets no points.
                double k = (pEnd.Y - pointAttribute.Y) / (pEnd.X - pointAttribute.X);
                //以新的中点划边范围
                IPoint g3 = new PointClass();
                g3.X = (pointAttribute.X + pEnd.X) / 2;
                g3.Y = (pointAttribute.Y + pEnd.Y) / 2;
                // The tile is xd wide and yd high and is centred on g3. Example: start (0,0) and
                // exit on the east side at (2100,500) give k ≈ 0.238 and g3 = (1050,250), so the
                // tile spans X from 0 to 2100 and Y from -1235 to 1735.
                pEnv.XMin = g3.X - (xd / 2); pEnv.XMax = g3.X + (xd / 2);
                pEnv.YMin = g3.Y - (yd / 2); pEnv.YMax = g3.Y + (yd / 2);
                IPolyline pLine = new PolylineClass();
                IGeometry pNewGeo = null;
                // Steep rise: a horizontal line wd below the tile's top edge, and the next search
                // uses direc 1.
                if(k > 1) {
                    p1.Y = pEnv.YMax - wd; p1.X = pEnv.XMin;
                    p2.Y = pEnv.YMax - wd; p2.X = pEnv.XMax;
                    pLine.FromPoint = p1;
                    pLine.ToPoint = p2;
                    direc = 1;
                } else if(k >= -1 && k <= 1) {
                    p2.X = pEnv.XMax - wd; p2.Y = pEnv.YMax;
                    p3.X = pEnv.XMax - wd; p3.Y = pEnv.YMin;
                    pLine.FromPoint = p2;
                    pLine.ToPoint = p3;
                    direc = 2;
                } else if(k < -1) {
                    p3.Y = pEnv.YMin + wd; p3.X = pEnv.XMin;
                    p4.Y = pEnv.YMin + wd; p4.X = pEnv.XMax;
                    pLine.FromPoint = p3;
                    pLine.ToPoint = p4;
                    direc = 3;
                }
                pNewGeo = topological.Intersect(pLine, esriGeometryDimension.esriGeometry0Dimension);
                // The first crossing becomes the next start. If there is no crossing, the route
                // ends inside this tile, so this tile is the last.
                if(!pNewGeo.IsEmpty) {
                    IPointCollection pCol = pNewGeo as IPointCollection;
                    pNew = pCol.get_Point(0);
                } else {
                    ifend = true;
                }
            } catch(Exception ex) {
                // The exception is logged and the envelope is returned as far as it was set; if
                // its bounds were not set yet it is empty, and SplitPage stops there.
                LogHelper.Error("批量打印预览-绘制纸张矩形框时出错", ex);
            }
            return pEnv;
        }
        #endregion
        #region 鼠标事件
        /// <summary>
        /// Adds a default marker element at the clicked page position while point drawing is on and
        /// no other tool is active. isDrawPoint is not cleared here, so each further click adds
        /// another marker until a tool is chosen.
        /// </summary>
        private void AxPageLayoutControl_OnMouseDown(object sender, IPageLayoutControlEvents_OnMouseDownEvent e)
        {
            if(isDrawPoint && layoutControl.CurrentTool == null) {
                layoutControl.MousePointer = esriControlsMousePointer.esriPointerDefault;
                IGraphicsContainer container = (IGraphicsContainer)layoutControl.ActiveView;
                ESRI.ArcGIS.Geometry.Point g = new PointClass();
                // pageX and pageY are in page units, so the marker lands where the page was
                // clicked.
                g.X = e.pageX;
                g.Y = e.pageY;
                Geo = g;
                IElement pElement = new MarkerElementClass() as IElement;
                pElement.Geometry = Geo;
                container.AddElement(pElement, 0);
                layoutControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
        #endregion
        #endregion

        #region 打印事件
        /// <summary>
        /// PrintDocument calls this once per sheet. It picks the layout for the current index,
        /// hosts it, renders its extent into the sheet fitted to the printer's printable bounds,
        /// and sets HasMorePages by comparing the advanced counter with the tile count. Without a
        /// route, envs is empty: the counter becomes 1, 1 &lt; 0 is false, and one sheet prints.
        /// With 3 tiles the sheets come from layoutControl, layouts[1] and layouts[2].
        /// </summary>
        private void document_PrintPage(object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            AxPageLayoutControl layout = new AxPageLayoutControl();
            // Tells Print_Click that at least one sheet was rendered, so the completion message
            // only appears after an actual print.
            isPrint = true;
            layout.BeginInit();
            layout.EndInit();
            if(m_CurrentPrintPage > 0) {
                layout = layouts[m_CurrentPrintPage];
            } else {
                layout = layoutControl;
            }
            // The chosen layout is hosted so it has a live window to render from; after the last
            // sheet, layoutControl is put back.
            printPageHost.Child = layout;
            short pageCout = Convert.ToInt16(envs.Count);
            m_CurrentPrintPage++;
            IPaper paper = new PaperClass();
            // The paper is attached to the printer's DEVMODE and DEVNAMES handles, so the EMF
            // printer uses the printer, paper and orientation chosen in the dialogs.
            paper.Attach(document.PrinterSettings.GetHdevmode(document.DefaultPageSettings).ToInt32(), document.PrinterSettings.GetHdevnames().ToInt32());
            IPrinter m_Printer = new EmfPrinterClass();
            m_Printer.Paper = paper;
            IActiveView pView = layout.ActiveView;
            int resolution = m_Printer.Resolution;
            // determine the rectangle to draw to
            IEnvelope env2 = pView.Extent;
            double dWidth = env2.Width;
            double dHeight = env2.Height;

            double dPrintPaperWidth = 0;
            double dPrintPaperHeight = 0;
            m_Printer.QueryPaperSize(out dPrintPaperWidth, out dPrintPaperHeight);

            tagRECT exportFrame = pView.ExportFrame;
            exportFrame.left = (int)(m_Printer.PrintableBounds.XMin * resolution);
            exportFrame.top = (int)(m_Printer.PrintableBounds.YMin * resolution);
            // Keeps the view's aspect ratio. If the extent is relatively wider than the paper, the
            // full printable width is used and the height is scaled to match; otherwise the full
            // height is used. For example, an extent of 29.7 by 21 (ratio 1.414) on paper of 21 by
            // 29.7 (ratio 0.707) takes the full width, and the height becomes
            // width*resolution*21/29.7.
            if((dWidth / dHeight) > (dPrintPaperWidth / dPrintPaperHeight)) {
                exportFrame.right = exportFrame.left + (int)(m_Printer.PrintableBounds.Width * resolution);
                exportFrame.bottom = exportFrame.top + (int)((m_Printer.PrintableBounds.Width * resolution * dHeight) / dWidth);
            } else {
                exportFrame.bottom = exportFrame.top + (int)(m_Printer.PrintableBounds.Height * resolution);
                exportFrame.right = exportFrame.left + (int)((m_Printer.PrintableBounds.Height * resolution * dWidth) / dHeight);
            }
            IEnvelope deviceRect = new EnvelopeClass();
            deviceRect.PutCoords(exportFrame.left, exportFrame.top, exportFrame.right, exportFrame.bottom);
            ITrackCancel pCancel = new CancelTrackerClass();
            // GetHdc gives the sheet's device context, and Output draws the view's whole extent
            // into exportFrame at the printer's resolution.
            int hDC = e.Graphics.GetHdc().ToInt32();
            pView.Output(hDC, m_Printer.Resolution, ref exportFrame, pView.Extent, pCancel);

            // The counter was already advanced, so it now equals the number of sheets printed;
            // with 3 tiles it stops after the third.
            if(m_CurrentPrintPage < pageCout) {
                e.HasMorePages = true;
            } else {
                e.HasMorePages = false;
                printPageHost.Child = layoutControl;
            }
        }
        #endregion
        #region 标记绘制
        /// <summary>
        /// Runs the print dialog, then the page setup dialog preset to this page's paper,
        /// orientation and margins. After both are confirmed, it copies the settings to the
        /// document and calls Print, which drives document_PrintPage through all pages. The reset
        /// after the try runs on every path except the return taken when the orientation question
        /// is cancelled, and on that path nothing has printed.
        /// </summary>
        private void Print_Click(object sender, RoutedEventArgs e)
        {
            try {
                printDialog1.ShowHelp = true;
                printDialog1.Document = document;
                DialogResult dr = printDialog1.ShowDialog();
                if(dr == System.Windows.Forms.DialogResult.OK) {
                    // The paper is rebuilt from xmax and ymax exactly as in the constructor, and
                    // the orientation is preset from pLandscape. Margins are in hundredths of an
                    // inch, so 15 is 0.15 inch on each side.
                    pageSetupDialog1.PageSettings = new System.Drawing.Printing.PageSettings() { Landscape = pLandscape, PaperSize  = new System.Drawing.Printing.PaperSize("Custum", Convert.ToInt16((xmax / 2.54) * 100), Convert.ToInt16((ymax / 2.54) * 100)), Margins = new System.Drawing.Printing.Margins(15, 15, 15, 15) };
                    // The page setup dialog uses the printer chosen in the print dialog.
                    pageSetupDialog1.PrinterSettings = new System.Drawing.Printing.PrinterSettings() { PrinterName = printDialog1.PrinterSettings.PrinterName };
                    DialogResult dr1 = pageSetupDialog1.ShowDialog();
                    if(dr1 == System.Windows.Forms.DialogResult.OK) {
                        // If the user changed the orientation, a question is asked. Cancel or no
                        // answer aborts the print. OK or Yes keeps the user's choice, and any
                        // other answer restores pLandscape.
                        if(pageSetupDialog1.PageSettings.Landscape != pLandscape) {
                            var state = WelleNo.Plugin.MessageService.ShowQueryMessage("改变纸张方向可能导致打印不全，您确定更改吗？"
                                , (Action) => {
                                    Action.ShowCancelButton = true;
                                });
                            if(state == MessageBoxResult.Cancel || state == MessageBoxResult.None) {
                                return;
                            } else if(state != MessageBoxResult.OK && state != MessageBoxResult.Yes) {
                                pageSetupDialog1.PageSettings.Landscape = pLandscape;
                            }
                        }
                        WaitHelper.StartWaiting();
                        document.PrinterSettings = pageSetupDialog1.PrinterSettings;
                        document.DefaultPageSettings = pageSetupDialog1.PageSettings;
                        // The chosen paper is replaced by the printer's own entry of the same
                        // Kind. If several entries match, the last one wins; if none matches, the
                        // chosen paper stays.
                        IEnumerator pEnumerator = pageSetupDialog1.PrinterSettings.PaperSizes.GetEnumerator();
                        pEnumerator.Reset();
                        for(int i = 0; i < pageSetupDialog1.PrinterSettings.PaperSizes.Count; i++) {
                            pEnumerator.MoveNext();
                            if(((System.Drawing.Printing.PaperSize)pEnumerator.Current).Kind == document.DefaultPageSettings.PaperSize.Kind) {
                                document.DefaultPageSettings.PaperSize = (System.Drawing.Printing.PaperSize)pEnumerator.Current;
                            }
                        }
                        WaitHelper.CloseWaiting();
                        document.Print();
                        // isPrint is only true if document_PrintPage ran at least once.
                        if(isPrint) WelleNo.Plugin.MessageService.ShowMessage("打印结束！");
                    }
                }
            } catch(Exception ex) {
                MessageService.ShowError(ex.Message);
                LogHelper.Error("批量打印界面打印出错", ex);
            }
            isPrint = false;
            m_CurrentPrintPage = 0;
            GC.Collect();
        }

        #endregion
        #region 布局方法
        /// <summary>
        /// Builds one layout per tile: each new layout is hosted and initialised, the main map is
        /// moved to the tile and copied into the layout's focus map, and changePageModel labels it
        /// page i+1 of the count. MapScale is parsed here without a null check, so a route has to
        /// come with a scale.
        /// </summary>
        private void CloneMultiMap(List<IEnvelope> envs, AxMapControl page)
        {
            ((IActiveView)mapControl.Map).PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            mapControl.ActiveView.Refresh();
            // The scale is set before copying, so every tile's map carries it.
            mapControl.Map.MapScale = Convert.ToDouble(MapScale.Substring(MapScale.IndexOf(":") + 1));
            int pageCout = envs.Count;
            for(int i = 0; i < envs.Count; i++)
            {
                AxPageLayoutControl layout = new AxPageLayoutControl();
                // Hosting the layout first gives the control a window before BeginInit and
                // EndInit, so that ActiveView and FocusMap exist for the copy.
                printPageHost.Child = layout;
                layout.BeginInit();
                layout.EndInit();
                IObjectCopy objectCopy = new ObjectCopyClass();
                // The extent is set before Overwrite, so the copied map opens on this tile.
                mapControl.Extent = envs[i];
                object toMap = layout.ActiveView.FocusMap;
                objectCopy.Overwrite(mapControl.Map, ref toMap);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(objectCopy);
                changePageModel(pTitle, i + 1, pageCout, layout);
                // Appended in tile order, so layouts[i] is page i+1, which matches the index that
                // document_PrintPage reads.
                layouts.Add(layout);
                System.Runtime.InteropServices.Marshal.ReleaseComObject(toMap);
            }
        }
        #endregion
        #region 几何运算/添加元素/布局调整
        #region 布局调整
        /// <summary>
        /// The zoom, pan, select and drawing handlers only change layoutControl, so edits made in
        /// the preview reach the printout only on page 1, which is printed from layoutControl.
        /// </summary>
        private void ZoomIn_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.ZoomIn(layoutControl);
        }

        private void ZoomOut_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.ZoomOut(layoutControl);
        }

        private void Pan_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.Pan(layoutControl);
        }

        private void FullExtent_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.FullExtent(layoutControl);
        }

        private void SelectElement_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.SelectElement(layoutControl);
        }

        private void DrawPoint_Click(object sender, RoutedEventArgs e)
        {
            // Clearing CurrentTool lets the mouse-down handler add markers, because it only acts
            // when no tool is active.
            isDrawPoint = true;
            layoutControl.CurrentTool = null;
        }

        private void DrawBrokenLine_Click(object sender, RoutedEventArgs e)
        {
            // Each drawing tool is created against layoutControl.Object. Making it the current
            // tool also pauses point drawing, because the mouse-down handler requires that no tool
            // be active.
            ICommand tCommand = new ControlsNewLineToolClass();
            tCommand.OnCreate(layoutControl.Object);
            layoutControl.CurrentTool = tCommand as ITool;
        }

        private void DrwCurve_Click(object sender, RoutedEventArgs e)
        {
            ICommand tCommand = new ControlsNewCurveToolClass();
            tCommand.OnCreate(layoutControl.Object);
            layoutControl.CurrentTool = tCommand as ITool;
        }

        private void DrawPolygon_Click(object sender, RoutedEventArgs e)
        {
            ICommand tCommand = new ControlsNewPolygonToolClass();
            tCommand.OnCreate(layoutControl.Object);
            layoutControl.CurrentTool = tCommand as ITool;
        }

        private void DrawRectangle_Click(object sender, RoutedEventArgs e)
        {
            ICommand tCommand = new ControlsNewRectangleToolClass();
            tCommand.OnCreate(layoutControl.Object);
            layoutControl.CurrentTool = tCommand as ITool;
        }

        private void DrawCircle_Click(object sender, RoutedEventArgs e)
        {
            ICommand tCommand = new ControlsNewCircleToolClass();
            tCommand.OnCreate(layoutControl.Object);
            layoutControl.CurrentTool = tCommand as ITool;
        }
        #endregion
        #region 窗体关闭空间准备销毁
        /// <summary>
        /// Removes the tile outlines from the main map and unhooks this window's handlers. Dispose
        /// repeats the unsubscriptions; removing a handler that is not attached leaves the event
        /// unchanged.
        /// </summary>
        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
            // Deletes exactly the elements added in Loaded, so other graphics on the main map
            // stay.
            foreach(IElement outline in tileOutlines)
                ((IGraphicsContainer)mapControl.Map).DeleteElement(outline);
            tileOutlines.Clear();
            mapControl.Refresh();
            GC.Collect();
            layoutControl.OnMouseDown -= new IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(AxPageLayoutControl_OnMouseDown);
            TextPreviewEvent.RecallTextPreviewEvent();
            document.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(document_PrintPage);
        }
        #endregion
        #region 添加
        /// <summary>
        /// Switches to the select tool, then opens TextPreviewPage. A non-null Text result is added
        /// at the centre of the layout's visible extent, because no geometry is passed.
        /// </summary>
        private void AddText_Click(object sender, RoutedEventArgs e)
        {
            layoutModel.SelectElement(layoutControl);
            TextPreviewPage pageText = new TextPreviewPage(null);
            pageText.ShowDialog();
            if(pageText.Text != null) {
                layoutModel.AddTextElement(layoutControl, pageText.Text, null);
            }
        }
        /// <summary>
        /// 插入图片
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AddImage_Click(object sender, RoutedEventArgs e)
        {
            // The select tool is installed first, so the inserted picture can be picked and moved
            // right away.
            layoutModel.SelectElement(layoutControl);
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Filter = "BMP格式(*.bmp)|*.bmp|JPEG格式(*.jpg)|*.jpg|PNG格式(*.png)|*.png|gif格式(*.gif)|*.gif|EMF格式(*.emf)|*.emf";
            dlg.Title = "导入图片";
            if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                string path = dlg.FileName;
                // An empty file name adds nothing.
                if(path == "") return;
                double size = 0;
                // The picture size is 5 times the longer page side: 29.7*5 = 148.5 for A4 and
                // 118.9*5 = 594.5 for A0. It is passed on as the marker symbol size.
                if(xmax > ymax) size = xmax * 5;
                else size = ymax * 5;
                layoutModel.AddImage(layoutControl, path, size);
            }
        }
        /// <summary>
        /// 图例、比例尺、比例尺文本、指北针设置窗口，作用于预览的版面
        /// </summary>
        private void Legend_Click(object sender, RoutedEventArgs e)
        {
            // These settings dialogs act on the preview layout; ScaleTextSetting also receives the
            // main map.
            new LegendSetting(layoutControl).ShowDialog();
        }
        private void ScaleBar_Click(object sender, RoutedEventArgs e)
        {
            new ScaleSymbolSelector(layoutControl).ShowDialog();
        }
        private void ScaleText_Click(object sender, RoutedEventArgs e)
        {
            new ScaleTextSetting(layoutControl, mapControl).ShowDialog();
        }
        private void NorthArrow_Click(object sender, RoutedEventArgs e)
        {
            new NorthArrowSelector(layoutControl).ShowDialog();
        }
        #endregion
        #region 输出
        private void OutputImg_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Title = "选择输出路径";
            saveFileDialog.Filter = "BMP格式(*.bmp)|*.bmp|JPEG格式(*.jpg)|*.jpg|PNG格式(*.png)|*.png|TIFF格式(*.tiff)|*.tiff|gif格式(*.gif)|*.gif|EMF格式(*.emf)|*.emf";
            if(saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                string path = saveFileDialog.FileName;
                // The extension keeps its dot, for example ".png", which matches the cases in
                // ExportMapToImage.
                string ext = path.Substring(path.LastIndexOf("."));
                if(ext == "") {
                    MessageService.ShowMessage("请输入后缀");
                    return;
                }
                IPageLayoutControl pageLayoutControl = (IPageLayoutControl)layoutControl.Object;
                // The margin is CoverWidth, the overlap in page centimetres, when a scale is set.
                // Otherwise it is wd, which is 1 unless SplitPage scaled it.
                layoutModel.ExportMapToImage(pageLayoutControl, path, ext, xmax, ymax, MapScale != null ? CoverWidth : wd);
            }
        }
        #endregion

        #endregion
        #endregion
        #region 工具类
        /// <summary>
        /// Holds no state; each method acts only on the control passed to it. The tool methods
        /// create an ArcObjects command, bind it to the control's object with OnCreate, and install
        /// it as the current tool, which replaces any tool chosen before.
        /// </summary>
        class LayoutUtility
        {
            public void ZoomIn(AxPageLayoutControl layoutControl)
            {
                ICommand tCommand = new ControlsMapZoomInToolClass();
                tCommand.OnCreate(layoutControl.Object);
                layoutControl.CurrentTool = tCommand as ITool;
            }

            public void ZoomOut(AxPageLayoutControl layoutControl)
            {
                ICommand tCommand = new ControlsMapZoomOutToolClass();
                tCommand.OnCreate(layoutControl.Object);
                layoutControl.CurrentTool = tCommand as ITool;
            }

            public void Pan(AxPageLayoutControl layoutControl)
            {
                ICommand tCommand = new ControlsMapPanToolClass();
                tCommand.OnCreate(layoutControl.Object);
                layoutControl.CurrentTool = tCommand as ITool;
            }
            public void FullExtent(AxPageLayoutControl layoutControl)
            {
                // Full extent is a command rather than a tool: it runs once through OnClick, and
                // CurrentTool is cleared afterwards.
                ControlsMapFullExtentCommandClass pCommand = new ControlsMapFullExtentCommandClass();
                pCommand.OnCreate(layoutControl.Object);
                pCommand.OnClick();
                layoutControl.CurrentTool = null;
            }

            public void SelectElement(AxPageLayoutControl layoutControl)
            {
                ICommand tCommand = new ControlsSelectToolClass();
                tCommand.OnCreate(layoutControl.Object);
                layoutControl.CurrentTool = tCommand as ITool;
            }


            /// <summary>
            /// Creates a north-arrow surround tied to the layout's focus-map frame and sets its
            /// marker size in points. It is placed in env, or in a fixed default box when env is
            /// null, and added to the page graphics.
            /// </summary>
            public void AddNorthArrowAction(AxPageLayoutControl layoutControl, IEnvelope env, int size)
            {
                IPageLayout pPageLayout = layoutControl.PageLayout;
                IGraphicsContainer pGraphicsCont = pPageLayout as IGraphicsContainer;
                IActiveView pActiveView = pPageLayout as IActiveView;
                IMapFrame pMapFrame = pGraphicsCont.FindFrame(pActiveView.FocusMap) as IMapFrame;

                UID UID = new UIDClass();
                // The UID value is a ProgID, which selects the north-arrow class to create.
                UID.Value = "esriCarto.MarkerNorthArrow";
                IMapSurroundFrame surroundFrame = pMapFrame.CreateSurroundFrame(UID, null);
                IMarkerNorthArrow pMarkerNA = (surroundFrame.MapSurround as IMarkerNorthArrow);
                IMarkerSymbol pMarkerSymbol = pMarkerNA.MarkerSymbol;
                pMarkerSymbol.Size = size;
                pMarkerNA.MarkerSymbol = pMarkerSymbol;

                IElement pElement = surroundFrame as IElement;
                if(env == null) {
                    IEnvelope pEnvelope = new EnvelopeClass();
                    pEnvelope.PutCoords(18, 27, 250, 250);
                    pElement.Geometry = pEnvelope;
                }
                else{
                    pElement.Geometry = env;
                }
                pGraphicsCont.AddElement(pElement, 0);
                pActiveView.Refresh();
            }
            /// <summary>
            /// Creates an alternating scale bar bound to the given main map, in kilometres, with 4
            /// divisions of 2 subdivisions each and labels below, placed from (1,1) to (10,2) on
            /// the page.
            /// </summary>
            public void AddScaleBarAction(AxPageLayoutControl layoutControl, AxMapControl mapControl)
            {
                IPageLayout pPageLayout = layoutControl.PageLayout;
                IGraphicsContainer pGraphicsCont = pPageLayout as IGraphicsContainer;
                IActiveView pActiveView = pPageLayout as IActiveView;
                IMapFrame pMapFrame = pGraphicsCont.FindFrame(pActiveView.FocusMap) as IMapFrame;

                UID UID = new UIDClass();
                UID.Value = "esriCarto.AlternatingScaleBar";
                IMapSurroundFrame surroundFrame = pMapFrame.CreateSurroundFrame(UID, null);
                IScaleBar pScaleBar = surroundFrame.MapSurround as IScaleBar;

                pScaleBar.LabelPosition = esriVertPosEnum.esriBottom;        //刻度标签位置
                pScaleBar.UseMapSettings();
                pScaleBar.Division = 4;
                pScaleBar.Divisions = 4;
                pScaleBar.Map = mapControl.Map;
                pScaleBar.Subdivisions = 2;
                pScaleBar.UnitLabel = "";
                pScaleBar.UnitLabelGap = 4;
                pScaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarAboveRight;
                pScaleBar.Units = esriUnits.esriKilometers;

                IElement pElement = surroundFrame as IElement;
                IEnvelope pEnvelope = new EnvelopeClass();
                pEnvelope.PutCoords(1, 1, 10, 2);
                pElement.Geometry = pEnvelope;
                pGraphicsCont.AddElement(pElement, 0);
                pActiveView.Refresh();
            }
            /// <summary>
            /// 输出图片
            /// </summary>
            /// <param name="m_pPageLayoutControl"></param>
            /// <param name="sFileName"></param>
            /// <param name="sFileExtention"></param>
            public void ExportMapToImage(IPageLayoutControl m_pPageLayoutControl, string sFileName, string sFileExtention, double xmax=21, double ymax=29.7, double width=1)
            {
                // Chooses an exporter by extension. Raster formats draw the page with
                // ActiveView.Output into the ExportFrame pixel bounds at screen resolution, with
                // the visible area widened by width on every side. EMF and PDF go through
                // PrintAndExport at four times screen resolution. An unknown extension shows an
                // error and exports nothing.
                WaitHelper.StartWaiting();
                try {
                    IExport pExport = null;
                    IEnvelope envelop = new EnvelopeClass();
                    int flag = 1;
                    switch(sFileExtention) {
                        case ".bmp":
                            pExport = new ExportBMPClass();
                            break;

                        case ".jpg":
                            pExport = new ExportJPEGClass();
                            break;
                        case ".png":
                            pExport = new ExportPNGClass();
                            break;
                        case ".tiff":
                            pExport = new ExportTIFFClass();
                            break;
                        case ".gif":
                            pExport = new ExportGIFClass();
                            break;
                        case ".emf":
                            pExport = new ExportEMFClass();
                            flag = 2;
                            break;
                        case ".pdf":
                            pExport = new ExportPDFClass();
                            ((IExportPDF2)pExport).ExportPDFLayersAndFeatureAttributes = esriExportPDFLayerOptions.esriExportPDFLayerOptionsLayersAndFeatureAttributes;
                            ((IExportColorspaceSettings)pExport).Colorspace = esriExportColorspace.esriExportColorspaceRGB;
                            flag = 2;
                            break;
                        default:
                            WaitHelper.CloseWaiting();
                            MessageService.ShowError("输出格式错误");
                            return;
                    }
                    // flag 1 marks the raster formats, and flag 2 marks EMF and PDF.
                    if(flag == 1) {
                        tagRECT exportRECT = m_pPageLayoutControl.ActiveView.ExportFrame;
                        IEnvelope pixelBoundsEnv = new EnvelopeClass();
                        pixelBoundsEnv.PutCoords(exportRECT.left, exportRECT.top, exportRECT.right, exportRECT.bottom);
                        pExport.PixelBounds = pixelBoundsEnv;
                        //dpi的设置
                        pExport.Resolution = m_pPageLayoutControl.ActiveView.ScreenDisplay.DisplayTransformation.Resolution;
                        pExport.ExportFileName = sFileName;
                        int hDC = pExport.StartExporting();
                        ITrackCancel pTrackCancel = new CancelTrackerClass();
                        IEnvelope ie = new EnvelopeClass();
                        // For A4 portrait with width 1, the visible area runs from (-1,-1) to
                        // (22,30.7), so a margin of one page unit surrounds the sheet in the
                        // image.
                        ie.PutCoords(-width, -width, xmax + width, ymax + width);
                        m_pPageLayoutControl.ActiveView.Output(hDC, Convert.ToInt32(pExport.Resolution), ref exportRECT, ie, pTrackCancel);
                        // DoEvents lets pending window messages run before the file is finished.
                        System.Windows.Forms.Application.DoEvents();
                        pExport.FinishExporting();
                        pExport.Cleanup();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pExport);
                        WaitHelper.CloseWaiting();
                        MessageService.ShowMessage("导出成功!");
                    } else {
                        //分辨率设置
                        pExport.Resolution = m_pPageLayoutControl.ActiveView.ScreenDisplay.DisplayTransformation.Resolution * 4.0;
                        pExport.ExportFileName = sFileName;
                        try {
                            ITrackCancel pTrackCancel = new CancelTrackerClass();
                            IPrintAndExport pPrintExport = new PrintAndExportClass();
                            pPrintExport.Export(m_pPageLayoutControl.ActiveView, pExport, pExport.Resolution, true, pTrackCancel);
                        } catch {
                            throw;
                        }
                        pExport.Cleanup();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(pExport);
                        WaitHelper.CloseWaiting();
                        MessageService.ShowMessage("导出成功!");
                    }

                } catch(Exception ex) {
                    // Any failure shows its message under an export caption instead of propagating
                    // to the button handler.
                    WaitHelper.CloseWaiting();
                    MessageService.ShowMessage(ex.Message, "输出图片");
                } finally {
                    // Closing the wait indicator again in finally covers every path, including the
                    // early return for an unknown format.
                    WaitHelper.CloseWaiting();
                }
            }
            /// <summary>
            /// 在pagelayoutControl上添加文字和经纬线标注
            /// </summary>
            /// <param name="PageLayoutControl">pageLayoutControl</param>
            /// <param name="pElement">textElement</param>
            /// <param name="geo">添加位置</param>
            public void AddTextElement(AxPageLayoutControl PageLayoutControl, ITextElement pElement, IGeometry geo)
            {
                // Places a text element built by the caller. A null geo puts it at the centre
                // point of the control's visible extent, so the new text appears in view.
                IPageLayout pageLayout = PageLayoutControl.PageLayout;
                IActiveView pActive = (IActiveView)pageLayout; //IPageLayout
                IGraphicsContainer pGraphicsCon = (IGraphicsContainer)pageLayout;
                IElement element = pElement as IElement;
                if(geo == null) {
                    IPoint pt = new PointClass();
                    pt.X = (PageLayoutControl.Extent.XMin + PageLayoutControl.Extent.XMax) / 2;
                    pt.Y = (PageLayoutControl.Extent.YMax + PageLayoutControl.Extent.YMin) / 2;
                    element.Geometry = pt;
                } else {
                    element.Geometry = geo;
                }
                pGraphicsCon.AddElement(element, 0);
                //语句刷新活动数据框
                pActive.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
            /// <summary>
            /// 在pagelayoutControl上添加图片
            /// </summary>
            /// <param name="PageLayoutControl">pageLayoutControl</param>
            /// <param name="path">图片路径</param>
            /// <param name="size">图片大小</param>
            public void AddImage(AxPageLayoutControl PageLayoutControl, string path, double size)
            {
                // Loads the picture according to the file name's ending, using a picture marker of
                // the given size at angle 0, and places it at the centre of the control's visible
                // extent. An ending that matches none of the branches leaves the symbol without a
                // loaded picture.
                IActiveView pActive = PageLayoutControl.ActiveView;
                IGraphicsContainer pGraphicsCon = (IGraphicsContainer)pActive;
                IPictureMarkerSymbol pMarkerSymbol = new PictureMarkerSymbolClass();
                //设置图片大小
                pMarkerSymbol.Size = size;
                //Angle设为0
                pMarkerSymbol.Angle = 0;
                //按文件类型读入
                if(path.EndsWith("bmp")) {
                    pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, path);
                } else if(path.EndsWith("emf")) {
                    pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureEMF, path);
                } else if(path.EndsWith("gif")) {
                    pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureGIF, path);
                } else if(path.EndsWith("jpg")) {
                    pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureJPG, path);
                } else if(path.EndsWith("png")) {
                    pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPicturePNG, path);
                }
                IMarkerElement pMarkerElement = new MarkerElementClass() as IMarkerElement;
                //添加点符号（地图任意一点）
                pMarkerElement.Symbol = pMarkerSymbol;
                IElement pElement = pMarkerElement as IElement;
                IPoint pt = new PointClass();
                // The centre of the visible extent, the same placement that AddTextElement uses
                // when it gets no geometry.
                pt.X = (PageLayoutControl.Extent.XMin + PageLayoutControl.Extent.XMax) / 2;
                pt.Y = (PageLayoutControl.Extent.YMax + PageLayoutControl.Extent.YMin) / 2;
                //添加到图形
                pElement.Geometry = pt;
                pGraphicsCon.AddElement(pElement, 0);
                pActive.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            }
        }
        #endregion

        /// <summary>
        /// Releases the window's resources once; disposed makes any later call return at once,
        /// including the call from the finalizer. printPageHost is detached from its child before
        /// the host is disposed.
        /// </summary>
        public void Dispose()
        {
            if(disposed) return;
            disposed = true;
            layoutControl.OnMouseDown -= new IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(AxPageLayoutControl_OnMouseDown);
            layoutControl.Dispose();
            layouts.Clear();
            layouts.TrimExcess();
            // Clearing the child first detaches the layout from the host before the host is
            // disposed.
            printPageHost.Child = null;
            printPageHost.Dispose();
            printPageHost = null;
            envs.Clear();
            envs.TrimExcess();
            document.PrintPage -= new System.Drawing.Printing.PrintPageEventHandler(document_PrintPage);
            pageSetupDialog1.Dispose();
            printDialog1.Dispose();
            document.Dispose();
            // After an explicit Dispose, the finalizer no longer runs.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Delegates to Dispose; the disposed flag makes this a no-op when Dispose already ran.
        /// </summary>
        ~PrintPreviewPage()
        {
            Dispose();
        }
    }
}
