/*
 * Extension methods that let a page layout control add graphics to its page, resize the page and
 * send the layout to an image file or a printer. Each add method takes the layout's graphics
 * container and active view, builds one element, gives it a geometry, adds it and refreshes.
 * Legend, north arrow and scale bar are built as surround frames of the map frame that holds the
 * focus map, so the layout must already contain that frame. Export picks a raster or a vector path
 * from the file extension, and PrintMap runs two dialogs before passing the active view to the
 * private Print helper.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using ESRI.ArcGIS.SystemUI;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Windows;
using System.Windows.Forms;

namespace WelleNo.Arcgis.Core.Tool
{
    public static class AxPageLayoutControlExtension
    {
        #region 添加
        /// <summary>
        /// 加载文本信息
        /// </summary>
        public static void AddTextElement(this AxPageLayoutControl pageLayoutControl, ESRI.ArcGIS.Carto.ITextElement pElement, IGeometry geo)
        {
            IPageLayout pPageLayout = pageLayoutControl.PageLayout;
            IActiveView pActiveView = pPageLayout as IActiveView;
            IGraphicsContainer pGraphicsContainer = pPageLayout as IGraphicsContainer;

            // The cast throws if the text element does not also implement IElement; the element is
            // added as given, so its text and symbol must already be set by the caller.
            IElement element = (IElement)pElement;
            // With no geometry the text is placed at the centre of the control's visible extent,
            // e.g. an extent from (0,0) to (20,30) puts it at (10,15).
            if (geo == null)
            {
                IPoint pPoint = new PointClass();
                pPoint.X = (pageLayoutControl.Extent.XMin + pageLayoutControl.Extent.XMax) / 2;
                pPoint.Y = (pageLayoutControl.Extent.YMax + pageLayoutControl.Extent.YMin) / 2;
                element.Geometry = pPoint;
            }
            else
            {
                element.Geometry = geo;
            }
            // The second argument is the z-order passed to the container; only the graphics draw
            // phase is refreshed afterwards, not the whole view.
            pGraphicsContainer.AddElement(element, 0);
            pActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGraphics, null, null);
        }
        /// <summary>
        /// 加载图例信息
        /// </summary>
        public static void AddLegend(this AxPageLayoutControl control, IEnvelope envelope, double size)
        {
            IPageLayout pagelayout = control.PageLayout;
            IActiveView pActiveView = pagelayout as IActiveView;//1.
            IGraphicsContainer pGraphics = pagelayout as IGraphicsContainer;//2.
            // FindFrame returns null when the layout has no frame for the focus map, and the
            // CreateSurroundFrame call below then throws.
            IMapFrame pMapFrame = pGraphics.FindFrame(pActiveView.FocusMap) as IMapFrame;//3.
            //添加图例图元
            UID LegendUID = new UIDClass();
            LegendUID.Value = "esriCarto.Legend";
            IMapSurroundFrame pMapSurroundFrame = pMapFrame.CreateSurroundFrame(LegendUID, null);//4.
            ILegend pLegend = pMapSurroundFrame.MapSurround as ILegend;//6.
            pLegend.Title = "地图图例";
            ILegendFormat pLegendFormat = new LegendFormatClass();
            ITextSymbol pTextSymbol = new TextSymbolClass();
            // The size is applied to the legend's title symbol only.
            pTextSymbol.Size = size;
            pLegendFormat.TitleSymbol = pTextSymbol;
            pLegend.Format = pLegendFormat;

            IElement element = pMapSurroundFrame as IElement;
            // There is no fallback here: the caller's envelope alone sets where and how large the
            // legend frame sits on the page.
            element.Geometry = envelope;
            pGraphics.AddElement(element, 0);//5.
            // A full Refresh redraws every phase, unlike the partial graphics refresh used for
            // text and images.
            pActiveView.Refresh();

        }
        /// <summary>
        /// 添加指北针
        /// </summary>
        public static void AddNorthArrow(this AxPageLayoutControl layoutControl, IEnvelope env, int size = 56)
        {
            IPageLayout pPageLayout = layoutControl.PageLayout;
            IGraphicsContainer g = pPageLayout as IGraphicsContainer;
            IActiveView pActiveView = pPageLayout as IActiveView;
            IMapFrame pMapFrame = g.FindFrame(pActiveView.FocusMap) as IMapFrame;

            UID pUID = new UIDClass();
            pUID.Value = "esriCarto.MarkerNorthArrow";
            IMapSurroundFrame pMapSurroundFrame = pMapFrame.CreateSurroundFrame(pUID, null);
            IMarkerNorthArrow pMarkerNorthArrow = pMapSurroundFrame.MapSurround as IMarkerNorthArrow;
            IMarkerSymbol pMarkerSymbol = pMarkerNorthArrow.MarkerSymbol;
            // The size, 56 by default, is set on the arrow's marker symbol, which is then assigned
            // back to the arrow.
            pMarkerSymbol.Size = size;
            pMarkerNorthArrow.MarkerSymbol = pMarkerSymbol;

            IElement element = pMapSurroundFrame as IElement;
            // Without an envelope a fixed rectangle from (18,27) to (250,250) in page units is
            // used.
            if (env == null)
            {
                IEnvelope pEnvelope = new EnvelopeClass();
                pEnvelope.PutCoords(18, 27, 250, 250);
                element.Geometry = pEnvelope;
            }
            else
            {
                element.Geometry = env;
            }

            g.AddElement(element, 0);
            pActiveView.Refresh();
        }
        /// <summary>
        /// 添加比例尺
        /// </summary>
        public static void AddScaleBar(this AxPageLayoutControl control, IEnvelope envelope)
        {
            IPageLayout pagelayout = control.PageLayout;
            IGraphicsContainer pGraphics = pagelayout as IGraphicsContainer;//1.
            IActiveView pActiveView = pagelayout as IActiveView;
            IMapFrame pMapFrame = pGraphics.FindFrame(pActiveView.FocusMap) as IMapFrame;//2.
            //添加比例尺图元
            UID ScaleBarUID = new UIDClass();
            ScaleBarUID.Value = "esriCarto.AlternatingScaleBar";
            IMapSurroundFrame pMapSurroundFrame = pMapFrame.CreateSurroundFrame(ScaleBarUID, null);//3.
            // This direct cast throws InvalidCastException if the surround is not a scale bar,
            // whereas the legend and north arrow use as-casts.
            IScaleBar pScaleBar = (IScaleBar)pMapSurroundFrame.MapSurround;//4.
            pScaleBar.LabelPosition = esriVertPosEnum.esriBottom;//5.
            // The explicit settings below follow UseMapSettings: four divisions of two
            // subdivisions each, an empty unit label placed as superscript with a gap of 4,
            // kilometre units, and the bar bound to the control's focus map.
            pScaleBar.UseMapSettings();
            pScaleBar.Division = 4;
            pScaleBar.Divisions = 4;
            pScaleBar.Map = control.ActiveView.FocusMap;
            pScaleBar.Subdivisions = 2;
            pScaleBar.UnitLabel = "";
            pScaleBar.UnitLabelGap = 4;
            pScaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarSuperscript;
            pScaleBar.Units = esriUnits.esriKilometers;

            IElement element = pMapSurroundFrame as IElement;
            element.Geometry = envelope;
            pGraphics.AddElement(element, 0);//6.
            pActiveView.Refresh();
        }
        /// <summary>
        /// 加载图片
        /// </summary>
        public static void AddImage(this AxPageLayoutControl pageLayoutControl, string path, double size)
        {
            // Unlike the other add methods, the graphics container comes from the active view
            // rather than from the page layout object.
            IActiveView pActiveView = pageLayoutControl.ActiveView;
            IGraphicsContainer pGraphicsContainer = pActiveView as IGraphicsContainer;

            IPictureMarkerSymbol pMarkerSymbol = new PictureMarkerSymbolClass()
            {
                Size = size,
                Angle = 0
            };
            // The picture type is chosen from the path's ending, matched exactly as written in
            // lower case; a path with any other ending loads no picture into the symbol.
            if (path.EndsWith("bmp"))
            {
                pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureBitmap, path);
            }
            else if (path.EndsWith("emf"))
            {
                pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureEMF, path);
            }
            else if (path.EndsWith("gif"))
            {
                pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureGIF, path);
            }
            else if (path.EndsWith("jpg"))
            {
                pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPictureJPG, path);
            }
            else if (path.EndsWith("png"))
            {
                pMarkerSymbol.CreateMarkerSymbolFromFile(esriIPictureType.esriIPicturePNG, path);
            }

            IMarkerElement pMarkerElement = new MarkerElementClass() as IMarkerElement;
            pMarkerElement.Symbol = pMarkerSymbol;

            IElement element = pMarkerElement as IElement;
            IPoint pPoint = new PointClass();
            // As with text, the image marker is centred on the control's visible extent.
            pPoint.X = (pageLayoutControl.Extent.XMin + pageLayoutControl.Extent.XMax) / 2;
            pPoint.Y = (pageLayoutControl.Extent.YMax + pageLayoutControl.Extent.YMin) / 2;
            element.Geometry = pPoint;
            pGraphicsContainer.AddElement(element, 0);
            pActiveView.PartialRefresh(ESRI.ArcGIS.Carto.esriViewDrawPhase.esriViewGraphics, null, null);
        }
        #endregion 添加

        #region 更改
        /// <summary>
        /// 更改显示区域大小
        /// </summary>
        public static void ChangePageSize(this AxPageLayoutControl control, double width, double height)
        {
            IMap pMap = control.ActiveView.FocusMap;
            IMapFrame pMapFrame = ((IGraphicsContainer)control.PageLayout).FindFrame(pMap) as IMapFrame;
            SymbolBorderClass symbolBorder = new SymbolBorderClass();//构造borderclass类型对象
            // Zero corner rounding gives the map frame a square-cornered border.
            symbolBorder.CornerRounding = 0;
            IBorder border = symbolBorder;
            pMapFrame.Border = border;
            //添加地图边界，隔开地图内容和图框之间的白色区域；
            pMapFrame.ExtentType = esriExtentTypeEnum.esriExtentBounds;
            IElement pElement = pMapFrame as IElement;
            //计算左下角和右上角坐标
            IEnvelope pEnvelope = new EnvelopeClass();
            ///设置布局空间大小
            if (width > height)
            {
                //如果宽度大于高度则横放
                //以下是计算地图布局的内容范围
                double n1 = height / 21;  //n1值为页面边框距离黑色边框线的精度倍数，可根据实际需要确定大小
                //西南角坐标
                double xmin = n1;
                double ymin = n1;
                //东北角坐标
                double xmax = 28.7 * n1;
                double ymax = 19.5 * n1;
                // For a landscape page of width 29.7 and height 21, n1 is 1 and the frame spans
                // (1,1) to (28.7,19.5), leaving margins of 1 at left, bottom and right and 1.5 at
                // the top; all values scale with the page height.
                pEnvelope.PutCoords(xmin, ymin, xmax, ymax);
                pElement.Geometry = pEnvelope;
            }
            else
            {
                //以下是计算地图布局的内容范围
                double n1 = width / 21;  //n1值为页面边框距离黑色边框线的精度倍数，可根据实际需要确定大小
                //西南角坐标
                double xmin = n1;
                double ymin = n1;
                //东北角坐标
                double xmax = 20 * n1;
                double ymax = 28.2 * n1;
                // For a portrait page of 21 by 29.7, n1 is 1 and the frame spans (1,1) to
                // (20,28.2), leaving 1 at left, bottom and right and 1.5 at the top; a square page
                // also takes this branch, and a zero width collapses the frame to a point at the
                // origin.
                pEnvelope.PutCoords(xmin, ymin, xmax, ymax);
                pElement.Geometry = pEnvelope;
            }
            // The frame geometry is set before the page size changes, and the page is given the
            // caller's width and height as a custom size.
            control.Page.PutCustomSize(width, height);
            control.Refresh();
        }
        #endregion 更改

        #region 事件
        /// <summary>
        /// 输出为图片
        /// </summary>
        public static void ExportMapToImage(this AxPageLayoutControl control, string filePath, IEnvelope envelope = null)
        {
            try
            {
                IExport export = null;
                // Method 1 draws the active view directly into a raster exporter; method 2, chosen
                // for EMF and PDF, hands the view to PrintAndExport.
                var method = 1;
                //格式选择
                switch (Path.GetExtension(filePath))
                {
                    // Extensions must match exactly as Path.GetExtension returns them, so '.jpeg',
                    // '.tif' or an upper-case '.PNG' all reach the default branch.
                    case ".bmp":
                        export = new ExportBMPClass();
                        break;
                    case ".jpg":
                        export = new ExportJPEGClass();
                        break;
                    case ".png":
                        export = new ExportPNGClass();
                        break;
                    case ".tiff":
                        export = new ExportTIFFClass();
                        break;
                    case ".gif":
                        export = new ExportGIFClass();
                        break;
                    case ".emf":
                        export = new ExportEMFClass();
                        method = 2;
                        break;
                    case ".pdf":
                        // PDF output keeps layers and feature attributes and uses the CMYK colour
                        // space.
                        export = new ExportPDFClass();
                        ((IExportPDF2)export).ExportPDFLayersAndFeatureAttributes = esriExportPDFLayerOptions.esriExportPDFLayerOptionsLayersAndFeatureAttributes;
                        ((IExportColorspaceSettings)export).Colorspace = esriExportColorspace.esriExportColorspaceCMYK;
                        method = 2;
                        break;
                    default:
                        // An unsupported extension shows an error and returns before any file is
                        // written.
                        MessageService.ShowError("输出格式错误");
                        return;
                }

                //导出的坐标范围
                if (method == 1)
                {
                    // ExportFrame is the view's frame in device coordinates; it supplies the
                    // default pixel bounds and is also the rectangle drawn into, even when a
                    // caller envelope replaces those bounds.
                    tagRECT pExporRect = control.ActiveView.ExportFrame;
                    if (envelope == null)
                    {
                        envelope = new EnvelopeClass();
                        // PutCoords takes xmin, ymin, xmax, ymax, so top and bottom become the
                        // envelope's y range; a frame 800 wide and 600 high at the origin gives
                        // (0,0) to (800,600).
                        envelope.PutCoords(pExporRect.left, pExporRect.top, pExporRect.right, pExporRect.bottom);
                    }
                    export.PixelBounds = envelope;
                    // Raster output uses the screen resolution, which is rounded to an integer
                    // when passed to Output.
                    export.Resolution = control.ActiveView.ScreenDisplay.DisplayTransformation.Resolution;
                    //文件名
                    export.ExportFileName = filePath;
                    // StartExporting returns the device context that Output draws into;
                    // FinishExporting completes the file, and Cleanup and ReleaseComObject free
                    // the exporter.
                    int hDC = export.StartExporting();
                    ITrackCancel pTrackCal = new CancelTrackerClass();
                    control.ActiveView.Output(hDC, Convert.ToInt32(export.Resolution), ref pExporRect, control.ActiveView.Extent, pTrackCal);
                    export.FinishExporting();
                    export.Cleanup();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(export);
                    MessageService.ShowMessage("导出成功!");
                }
                else
                {
                    // Vector output uses four times the screen resolution, e.g. 384 dpi for a 96
                    // dpi screen.
                    export.Resolution = control.ActiveView.ScreenDisplay.DisplayTransformation.Resolution * 4;
                    export.ExportFileName = filePath;
                    try
                    {
                        ITrackCancel pTrackCal = new CancelTrackerClass();
                        IPrintAndExport printAndExport = new PrintAndExportClass();
                        // Any failure here releases the export object and is passed to the outer
                        // handler, so no success message is shown.
                        printAndExport.Export(control.ActiveView, export, export.Resolution, true, pTrackCal);
                    }
                    catch
                    {
                        export.Cleanup();
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(export);
                        throw;
                    }
                    export.Cleanup();
                    System.Runtime.InteropServices.Marshal.ReleaseComObject(export);
                    MessageService.ShowMessage("导出成功!");
                }
            }
            catch (Exception ex)
            {
                // Any failure in either path, including an error rethrown from PrintAndExport,
                // ends here as a message box rather than a log entry.
                System.Windows.MessageBox.Show(ex.Message, "输出图片", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
        /// <summary>
        /// 打印
        /// </summary>
        public static void PrintMap(this AxPageLayoutControl control, System.Drawing.Printing.PrintDocument printDocument)
        {
            //定义打印对话框
            PrintDialog pPrintdialog = new PrintDialog();
            // The active view is first set to its full extent, so the printout covers the full
            // layout regardless of the user's current zoom.
            try
            {
                //给当前地图视图加载地图
                control.ActiveView.Extent = control.FullExtent;
                //打印对话框的控制属性
                pPrintdialog.ShowHelp = true;
                pPrintdialog.Document = printDocument; //文档赋值
                // Any wait indicator is closed before the modal dialogs open and started again
                // only once both are confirmed.
                WaitHelper.CloseWaiting();
                //打印对话框显示
                if (pPrintdialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Page setup follows the print dialog on the same document; cancelling either
                    // dialog prints nothing and shows no message.
                    System.Windows.Forms.PageSetupDialog pPageSetupDialog = new PageSetupDialog();
                    pPageSetupDialog.Document = printDocument;
                    if (pPageSetupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        WaitHelper.StartWaiting();
                        IEnumerator pEnumPapersizes;
                        int i;
                        // The loop looks for the printer's own PaperSize entry whose Kind matches
                        // the chosen page size and assigns it; if none matches, the page size is
                        // left unchanged.
                        pEnumPapersizes = printDocument.PrinterSettings.PaperSizes.GetEnumerator();
                        pEnumPapersizes.Reset();
                        //纸张大小
                        for (i = 0; i < printDocument.PrinterSettings.PaperSizes.Count; i++)
                        {
                            pEnumPapersizes.MoveNext();
                            if (((PaperSize)(pEnumPapersizes.Current)).Kind == printDocument.DefaultPageSettings.PaperSize.Kind)
                            {
                                printDocument.DefaultPageSettings.PaperSize = (PaperSize)(pEnumPapersizes.Current);
                                break;
                            }
                        }

                        //执行打印
                        Print(control.ActiveView, printDocument);
                        WaitHelper.CloseWaiting();
                        MessageService.ShowMessage("打印成功！");
                    }
                }
            }
            catch (Exception exception)
            {
                WaitHelper.CloseWaiting();
                // Errors are only logged; after the wait indicator closes, no message reaches the
                // user.
                LogHelper.Error("打印输出界面开始打印出错", exception);
            }
        }
        #endregion 事件

        #region 私有函数
        /// <summary>
        /// Prints an active view through an EMF printer bound to the document's printer settings,
        /// scaled so the view keeps its aspect ratio inside the printable area.
        /// </summary>
        private static void Print(IActiveView pActiveView, PrintDocument document)
        {
            IPaper pPaper = new PaperClass();

            // The paper is attached to the Windows DEVMODE and DEVNAMES handles of the document's
            // settings, so the chosen printer and page settings drive the output.
            pPaper.Attach(document.PrinterSettings.GetHdevmode(document.DefaultPageSettings).ToInt32(),
                document.PrinterSettings.GetHdevnames().ToInt32());
            IPrinter pPrinter = new EmfPrinterClass();
            pPrinter.Paper = pPaper;
            int res = pPrinter.Resolution;
            IEnvelope pEnv = pActiveView.Extent;
            double xWidth = pEnv.Width;
            double yHeight = pEnv.Height;
            double paperWidth, paperHeight;
            pPrinter.QueryPaperSize(out paperWidth, out paperHeight);
            tagRECT exportRECT = pActiveView.ExportFrame;
            // The output rectangle starts at the printable origin, converted to printer pixels by
            // multiplying by the printer resolution.
            exportRECT.left = (int)(pPrinter.PrintableBounds.XMin * res);
            exportRECT.top = (int)(pPrinter.PrintableBounds.YMin * res);
            // A view that is wider relative to the paper fills the printable width and takes its
            // height from the view ratio, otherwise the reverse; e.g. a view of 200 by 100 on
            // paper of 8.5 by 11, with printable width 8 and resolution 600, gives a width of 4800
            // and a height of 2400.
            if (xWidth / yHeight > paperWidth / paperHeight)
            {
                exportRECT.right = exportRECT.left + (int)(pPrinter.PrintableBounds.Width * res);
                exportRECT.bottom = exportRECT.top + (int)(pPrinter.PrintableBounds.Width * res * yHeight / xWidth);
            }
            else
            { 
                exportRECT.bottom = exportRECT.top + (int)(pPrinter.PrintableBounds.Height * res);
                exportRECT.right = exportRECT.left + (int)(pPrinter.PrintableBounds.Height * res * xWidth / yHeight);
            } 

            IEnvelope pPixelBounds = new EnvelopeClass();
            pPixelBounds.PutCoords(exportRECT.left, exportRECT.top, exportRECT.right, exportRECT.bottom);
            ITrackCancel pTC = new CancelTrackerClass();
            // StartPrinting returns the device context that Output draws into, and FinishPrinting
            // ends the job.
            int hDC = pPrinter.StartPrinting(pPixelBounds, 0);
            pActiveView.Output(hDC, (int)pPrinter.Resolution, ref exportRECT, pActiveView.Extent, pTC);
            pPrinter.FinishPrinting();
        }
        #endregion 私有函数
    }
}
