/*
 * A wizard window that edits the page layout's legend. It lists the visible map layers and lets
 * the user choose which ones the legend shows and in what order. It also sets the title font, the
 * gaps, the patch sizes and the frame's border, background and shadow, then rebuilds the page
 * element named "Legend" from these settings. On load it fills the layer and font lists, and
 * InitialLegend copies any existing legend's settings into the controls and keeps that element.
 * Every layer is keyed as "index_name", where index is its position in the layers field, and that
 * key links the list boxes to the patch-index table. Preview and Finish call MakeLegend to swap in
 * a freshly built legend, while Cancel calls MakeInitialLegend to put the kept element back.
 */
using DevExpress.Xpf.Core;
using ESRI.ArcGIS.ADF.COMSupport;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.esriSystem;
using WelleNo.Arcgis.Controls.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using WelleNo.Controls;
using stdole;

namespace WelleNo.Arcgis.Controls.View {
    /// <summary>
    /// LegendSetting.xaml 的交互逻辑
    /// </summary>
    public partial class LegendSetting : IDisposable {
        /// <summary>
        /// Page layout control whose active view, page layout and graphics container the legend is
        /// read from and written to.
        /// </summary>
        private readonly AxPageLayoutControl AxPageLayout;
        /// <summary>
        /// Installed font families, with strList holding their names in the same order; strList is
        /// the font combo's item source.
        /// </summary>
        private readonly List<FontFamily> list = new List<FontFamily>();
        private readonly List<string> strList = new List<string>();
        /// <summary>
        /// Every listed layer's "index_name" key in enumeration order; InitialLegend matches
        /// existing legend items against the part after the first underscore.
        /// </summary>
        private readonly List<string> allLayers = new List<string>();
        /// <summary>
        /// Keys of listed layers whose feature class is polyline, multipatch or polygon; only these
        /// get line and area patch choices.
        /// </summary>
        private readonly List<string> lineAndPolygonLayers = new List<string>();
        /// <summary>
        /// Has two rows and one column per line/polygon key: row 0 holds the chosen position in the
        /// line-symbol gallery, row 1 the position in the fill-symbol gallery, both 0 until
        /// changed.
        /// </summary>
        private readonly DataTable lineAndPolyonSymbolTab = new DataTable();
        /// <summary>
        /// Listed layers in key order, so the number before a key's underscore indexes this list.
        /// </summary>
        private List<ILayer> layers = new List<ILayer>();
        /// <summary>
        /// The legend element found on load, kept so Cancel can re-add it after previews have
        /// replaced it.
        /// </summary>
        private IElement initialElement;
        /// <summary>
        /// Selection snapshot taken by changeState, in reverse of SelectedItems order, with
        /// legendLayerPosition holding each item's list index at that moment; the Remove and Move
        /// handlers work from it because they clear and rebuild the selection as they go.
        /// </summary>
        private readonly List<object> tempLegendLayerList = new List<object>();
        private readonly List<object> tempLegendLayerList2 = new List<object>();
        private readonly List<int> legendLayerPosition = new List<int>();
        private readonly List<int> legendLayerPosition2 = new List<int>();
        /// <summary>
        /// False while a handler edits LegendLayerList itself, so the SelectionChanged events
        /// raised by those edits don't retake the snapshot midway; each such handler sets it back
        /// and calls changeState once.
        /// </summary>
        private bool ifValid = true;
        private bool disposed;
        /// <summary>
        /// One model per symbol gallery: each wraps a symbology control for one style class in its
        /// host and shows the chosen item in a preview host.
        /// </summary>
        private readonly SymbolCommonModel modelBorder;
        private readonly SymbolCommonModel modelBackground;
        private readonly SymbolCommonModel modelShadow;
        private readonly SymbolCommonModel modelLine;
        private readonly SymbolCommonModel modelPolygon;

        /// <summary>
        /// Builds each gallery model over its XAML hosts and hooks its item-selected event, and
        /// Dispose unhooks the same set; map layers and any existing legend are read only once the
        /// window has loaded.
        /// </summary>
        public LegendSetting(AxPageLayoutControl axPageLayoutControl) {
            InitializeComponent();
            modelBorder =
                new SymbolCommonModel(esriSymbologyStyleClass.esriStyleClassBorders, BordersHost, BorderPreviewHost);
            modelBorder.AxSymbologyControl.OnItemSelected += ModelBorder_OnItemSelected;
            modelBackground =
                new SymbolCommonModel(esriSymbologyStyleClass.esriStyleClassBackgrounds, BackgroundsHost, BackgroundsPreviewHost);
            modelBackground.AxSymbologyControl.OnItemSelected += ModelBackground_OnItemSelected;
            modelShadow =
                new SymbolCommonModel(esriSymbologyStyleClass.esriStyleClassShadows, ShadowsHost, ShadowsPreviewHost);
            modelShadow.AxSymbologyControl.OnItemSelected += ModelShadow_OnItemSelected;
            modelLine =
                new SymbolCommonModel(esriSymbologyStyleClass.esriStyleClassLineSymbols, PatchLineHost, PatchLinePreviewHost);
            modelLine.AxSymbologyControl.OnItemSelected += ModelLine_OnItemSelected;
            modelPolygon = new SymbolCommonModel(esriSymbologyStyleClass.esriStyleClassFillSymbols, PatchPolygonHost, PatchPolygonPreviewHost);
            modelPolygon.AxSymbologyControl.OnItemSelected += ModelPolygon_OnItemSelected;
            AxPageLayout = axPageLayoutControl;
        }

        private void DXWindow_Loaded(object sender, RoutedEventArgs e) {
            // The wait indicator covers font enumeration, the layer scan and reading the existing
            // legend, and is closed at the end of this handler.
            WaitHelper.StartWaiting();
            var installedFontCollection = new System.Drawing.Text.InstalledFontCollection();
            var fsize = installedFontCollection.Families.Length;
            // Copies every installed family; the name list becomes the font combo's source before
            // the default title font is selected by name.
            for (var i = 0; i < fsize; i++)
            {
                list.Add(installedFontCollection.Families[i]);
                strList.Add(installedFontCollection.Families[i].Name);
            }

            FontName.ItemsSource = strList;
            FontName.SelectedItem = "宋体";

            var pActiveView = AxPageLayout.ActiveView;
            // Both patch-table rows are created before any column, so each column added later has
            // a cell in row 0 and row 1.
            var row = lineAndPolyonSymbolTab.NewRow();
            lineAndPolyonSymbolTab.Rows.Add(row);
            var row1 = lineAndPolyonSymbolTab.NewRow();
            lineAndPolyonSymbolTab.Rows.Add(row1);
            var j = 0;
            // A null UID with recursive true enumerates layers of every type, including those
            // nested in group layers; group layers themselves and hidden layers are skipped below.
            var enumLayer = pActiveView.FocusMap.Layers[null, true];
            var localLayer = enumLayer.Next();
            layers.Clear();
            while (localLayer != null) {
                if (!(localLayer is IGroupLayer) && localLayer.Visible) {
                    // The key is the counter, an underscore and the layer name, e.g. the fourth
                    // listed layer named Roads becomes "3_Roads"; the counter only stays advanced
                    // for listed layers, so each prefix equals the layer's position in layers.
                    var name = j + "_" + localLayer.Name;
                    j++;
                    var isListed = true;
                    switch (localLayer) {
                        case IFeatureLayer featureLayer: {
                            // Coverage annotation layers are kept out of every list; stepping the
                            // counter back lets the next layer reuse this number, so prefixes stay
                            // aligned with layers.
                            if (featureLayer.FeatureClass.FeatureType == esriFeatureType.esriFTCoverageAnnotation) {
                                isListed = false;
                                j--;
                            }

                            // Polyline, multipatch and polygon layers get an entry in the patch
                            // layer list and an int column in the patch table with both positions
                            // starting at 0.
                            if (featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolyline ||
                                featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryMultiPatch ||
                                featureLayer.FeatureClass.ShapeType == esriGeometryType.esriGeometryPolygon) {
                                lineAndPolygonLayers.Add(name);
                                LineAndPolygonLayerList.Items.Add(name);
                                lineAndPolyonSymbolTab.Columns.Add(name, typeof(int));
                                lineAndPolyonSymbolTab.Rows[0][name] = 0;
                                lineAndPolyonSymbolTab.Rows[1][name] = 0;
                            }

                            break;
                        }
                    }

                    // Each listed layer goes into both the source list and the legend list, so by
                    // default the legend shows every listed layer until InitialLegend replaces the
                    // legend list with an existing legend's items.
                    if (isListed) {
                        allLayers.Add(name);
                        LayerList.Items.Add(name);
                        LegendLayerList.Items.Add(name);
                        layers.Add(localLayer);
                    }
                }

                localLayer = enumLayer.Next();
            }

            // Runs after the lists are filled because it matches existing legend items against
            // allLayers and rebuilds the legend and patch lists from them.
            InitialLegend();
            WaitHelper.CloseWaiting();
        }

        /// <summary>
        /// Builds a new legend surround for the focus map from the control values and swaps it in
        /// for the element named "Legend". The old legend's envelope overrides pEnv, so a moved or
        /// resized legend keeps its place. The numeric text fields go through Convert and
        /// float.Parse, so a non-numeric entry throws before the old legend is deleted.
        /// </summary>
        private void MakeLegend(IEnvelope pEnv) {
            var pActiveView = AxPageLayout.ActiveView;
            var pPageLayout = AxPageLayout.PageLayout;
            UID pUID = new UIDClass();
            pUID.Value = "esriCore.Legend";
            // Page units are set to centimeters, so the fallback envelope further down is measured
            // in centimeters.
            pPageLayout.Page.Units = esriUnits.esriCentimeters;
            var pGraphicsContainer = pPageLayout as IGraphicsContainer;
            var pMapFrame = pGraphicsContainer.FindFrame(pActiveView.FocusMap) as IMapFrame;
            var element = AxPageLayout.FindElementByName("Legend");
            if (element != null) {
                pEnv = element.Geometry.Envelope;
            }

            _ = (pMapFrame as IElement).Geometry.Envelope;
            // The legend is created as a surround of the focus map's frame, so its items refer to
            // that frame's map.
            var surroundFrame = pMapFrame.CreateSurroundFrame(pUID, null);
            var legend = surroundFrame.MapSurround as ILegend2;
            ILegendFormat pLegendFormat = new LegendFormatClass {
                TitlePosition = esriRectanglePosition.esriRectangleTop,
                TitleGap = Convert.ToDouble(TitelAndLegendItems.Text),
                GroupGap = Convert.ToDouble(LegendItems.Text),
                HorizontalItemGap = Convert.ToDouble(Columns.Text),
                HeadingGap = Convert.ToDouble(HeadingsAndClasses.Text),
                TextGap = Convert.ToDouble(LabelsAndDescriptions.Text),
                VerticalPatchGap = Convert.ToDouble(Patches.Text),
                LayerNameGap = Convert.ToDouble(PatchesAndLabels.Text),
                ShowTitle = true
            };
            legend.ScaleSymbols = true;
            var pTextSymbol = new TextSymbolClass {
                Color = SymbolCommonModel.ConvertColorToIColor(TitleColor.Color)
            };
            // A GDI font built from the chosen family and title size is turned into the OLE font
            // the text symbol needs; bold, italic and underline are then set on that OLE font.
            var pFontDisp = (IFontDisp)OLE.GetIFontDispFromFont(new Font(FontName.Text, float.Parse(TitleSize.Text)));

            pFontDisp.Bold = TitleBold.IsChecked.Value;
            pFontDisp.Italic = TitleItalic.IsChecked.Value;
            pFontDisp.Underline = TitleUnderLine.IsChecked.Value;
            pTextSymbol.Font = pFontDisp;
            pTextSymbol.Size = Convert.ToDouble(TitleSize.Text);
            pLegendFormat.TitleSymbol = pTextSymbol;
            legend.Format = pLegendFormat;
            legend.Title = LegendTitle.Text;
            legend.FlowRight = true;
            // Items are cleared and re-added in LegendLayerList order, so the list's order becomes
            // the legend's order.
            legend.ClearItems();
            var focusMap = pActiveView.FocusMap;
            foreach (object j in LegendLayerList.Items) {
                // The prefix before the first underscore selects the layer, e.g. "3_Roads" gives 3
                // and so layers[3].
                var i = Convert.ToInt16(j.ToString().Substring(0, j.ToString().IndexOf("_")));
                var item = new HorizontalLegendItemClass {
                    ShowDescriptions = true,
                    NewColumn = true
                };
                ILegendClassFormat pLegendClassFormat = new LegendClassFormatClass {
                    PatchHeight = Convert.ToDouble(PatchHeight.Text),
                    PatchWidth = Convert.ToDouble(PatchWidth.Text)
                };
                // For line and polygon layers, the stored positions choose the gallery items used
                // as line and area patches; e.g. row values 2 and 5 take item 2 of the line
                // gallery and item 5 of the fill gallery. The pair is also written as "2_5" into
                // the heading and description text, which is where InitialLegend reads it back
                // next time.
                if (lineAndPolygonLayers.Contains(j.ToString())) {
                    var linePatchIndex = Convert.ToInt16(lineAndPolyonSymbolTab.Rows[0][j.ToString()]);
                    var fillPatchIndex = Convert.ToInt16(lineAndPolyonSymbolTab.Rows[1][j.ToString()]);
                    pLegendClassFormat.LinePatch = (ILinePatch)modelLine.AxSymbologyControl
                        .GetStyleClass(modelLine.AxSymbologyControl.StyleClass).GetItem(linePatchIndex).Item;
                    pLegendClassFormat.AreaPatch = (IAreaPatch)modelPolygon.AxSymbologyControl
                        .GetStyleClass(modelPolygon.AxSymbologyControl.StyleClass).GetItem(fillPatchIndex).Item;
                    item.HeadingSymbol.Text = linePatchIndex + "_" + fillPatchIndex;
                    pLegendClassFormat.DescriptionSymbol.Text = linePatchIndex + "_" + fillPatchIndex;
                }

                item.LegendClassFormat = pLegendClassFormat;
                item.Layer = layers[i];
                legend.AddItem(item);
            }

            // Column layout is applied only after all items have been added.
            legend.AdjustColumns(Convert.ToInt16(LegendColumnCount.Text));
            // The surround is named "Legend", which is how FindElementByName finds it again for
            // the next Preview, Finish, Cancel or opening of the window.
            surroundFrame.MapSurround.Name = "Legend";
            var pFrameProperties = surroundFrame as IFrameProperties;
            // Without a gallery choice a default symbol border is used; either way its gap and
            // corner rounding come from the text fields.
            ISymbolBorder pBorder = new SymbolBorderClass();
            if (modelBorder.SelectedItem != null) {
                pBorder = modelBorder.SelectedItem.Item as ISymbolBorder;
            }

            pBorder.Gap = Convert.ToDouble(Gap.Text);
            pBorder.CornerRounding = Convert.ToInt16(Rounding.Text);
            pFrameProperties.Border = pBorder;
            pFrameProperties.Border.Gap = Convert.ToDouble(Gap.Text);
            // Background and shadow are set only when chosen in their galleries; otherwise the new
            // frame keeps its own defaults.
            if (modelBackground.SelectedItem != null)
            {
                pFrameProperties.Background = (IBackground) modelBackground.SelectedItem.Item;
            }

            if (modelShadow.SelectedItem != null)
            {
                pFrameProperties.Shadow = (IShadow) modelShadow.SelectedItem.Item;
            }

            var pElement = surroundFrame as IElement;
            // Fallback when no legend existed and no envelope was passed: a box from (1,1) to
            // (6,8), which is 5 cm wide and 7 cm high.
            if (pEnv == null) {
                pEnv = new EnvelopeClass();
                pEnv.PutCoords(1, 1, 6, 8);
            }

            pElement.Geometry = pEnv;
            // The element is activated on the screen display before it is added to the container.
            pElement.Activate(pActiveView.ScreenDisplay);
            // The old legend is deleted only after the new one is fully built, so the page holds a
            // single element named "Legend".
            if (element != null) {
                pGraphicsContainer.DeleteElement(element);
            }

            pGraphicsContainer.AddElement(pElement, 0);

            // Only the graphics draw phase is refreshed, which is enough to show the new legend
            // element.
            pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        /// <summary>
        /// Restores the legend as it was at load. The current "Legend" element, whether the
        /// original or a preview, is deleted, and the kept element is re-added with the deleted
        /// one's envelope. When no legend existed at load, initialElement is null, so this only
        /// removes any preview.
        /// </summary>
        private void MakeInitialLegend(IEnvelope pEnv) {
            var pActiveView = AxPageLayout.ActiveView;
            var pPageLayout = AxPageLayout.PageLayout;
            UID pUID = new UIDClass();
            pUID.Value = "esriCore.Legend";
            pPageLayout.Page.Units = esriUnits.esriCentimeters;
            var pGraphicsContainer = pPageLayout as IGraphicsContainer;
            pGraphicsContainer.FindFrame(pActiveView.FocusMap);
            var element = AxPageLayout.FindElementByName("Legend");
            if (element != null) {
                pEnv = element.Geometry.Envelope;
                pGraphicsContainer.DeleteElement(element);
            }

            if (initialElement != null) {
                var myElement = initialElement;
                // The kept element takes the envelope of the element just deleted, so it appears
                // wherever the legend currently sits on the page.
                myElement.Geometry = pEnv;
                myElement.Activate(pActiveView.ScreenDisplay);
                pGraphicsContainer.AddElement(myElement, 0);
            }

            pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        /// <summary>
        /// When the page already has a "Legend" element, its format, title font, item layout and
        /// frame symbols are copied into the controls and the element is kept in initialElement;
        /// otherwise the XAML defaults and the load handler's lists remain.
        /// </summary>
        private void InitialLegend() {
            _ = AxPageLayout.ActiveView;
            _ = AxPageLayout.PageLayout;
            var element = AxPageLayout.FindElementByName("Legend");
            if (element != null) {
                initialElement = element;
                var pMapSurroundFrame = element as IMapSurroundFrame;
                var legend = pMapSurroundFrame.MapSurround as ILegend;
                var pLegendFormat = legend.Format;
                TitelAndLegendItems.Text = pLegendFormat.TitleGap.ToString();
                LegendItems.Text = pLegendFormat.GroupGap.ToString();
                Columns.Text = pLegendFormat.HorizontalItemGap.ToString();
                HeadingsAndClasses.Text = pLegendFormat.HeadingGap.ToString();
                LabelsAndDescriptions.Text = pLegendFormat.TextGap.ToString();
                Patches.Text = pLegendFormat.VerticalPatchGap.ToString();
                PatchesAndLabels.Text = pLegendFormat.LayerNameGap.ToString();
                var pTextSymbol = pLegendFormat.TitleSymbol;
                LegendTitle.Text = legend.Title;
                // The title color is stored as an OLE RGB value and converted through a
                // System.Drawing color to the WPF color the picker uses.
                TitleColor.Color =
                    SymbolCommonModel.GetMediaColorFromDrawingColor(
                        ColorTranslator.FromOle(pTextSymbol.Color.RGB));
                TitleBold.IsChecked = pTextSymbol.Font.Bold;
                TitleItalic.IsChecked = pTextSymbol.Font.Italic;
                TitleUnderLine.IsChecked = pTextSymbol.Font.Underline;
                TitleSize.Text = pTextSymbol.Size.ToString();
                FontName.Text = pTextSymbol.Font.Name;
                // The legend and patch lists and the table's columns are emptied and rebuilt from
                // the legend's items only; the two table rows stay in place for the columns
                // re-added below.
                LegendLayerList.Items.Clear();
                LineAndPolygonLayerList.Items.Clear();
                lineAndPolyonSymbolTab.Columns.Clear();
                for (var j = 0; j < legend.ItemCount; j++) {
                    var item = legend[j];
                    var name = item.Layer.Name;
                    // These values are per item, so the controls end up showing the last item's
                    // column count and patch size.
                    LegendColumnCount.Text = item.Columns.ToString();
                    var pLegendClassFormat = item.LegendClassFormat;
                    PatchHeight.Text = pLegendClassFormat.PatchHeight.ToString();
                    PatchWidth.Text = pLegendClassFormat.PatchWidth.ToString();
                    // Items are matched by layer name against the part of each key after its first
                    // underscore, e.g. a layer named Roads matches "3_Roads". Keys already in the
                    // legend list are skipped, so two layers with the same name map to successive
                    // keys, and only the first fitting key is taken per item.
                    foreach (var allLayerName in allLayers) {
                        if (allLayerName.Substring(allLayerName.IndexOf("_") + 1) != name ||
                            LegendLayerList.Items.Contains(allLayerName))
                        {
                            continue;
                        }

                        LegendLayerList.Items.Add(allLayerName);
                        // A layer without line or polygon geometry needs no patch data, so the
                        // search stops once it is in the legend list.
                        if (!lineAndPolygonLayers.Contains(allLayerName)) {
                            break;
                        }

                        LineAndPolygonLayerList.Items.Add(allLayerName);
                        _ = pLegendClassFormat.LinePatch;
                        // Columns re-added here have no declared type; their cells are read back
                        // through Convert.ToInt16 wherever they are used.
                        lineAndPolyonSymbolTab.Columns.Add(allLayerName);
                        try {
                            // Parses the "line_fill" pair that MakeLegend wrote into the
                            // description text, e.g. "2_5" gives 2 and 5, and selects those
                            // positions in both galleries. Description text of any other form
                            // makes the parse throw, and both positions fall back to 0.
                            var linePatchIndex = Convert.ToInt16(
                                pLegendClassFormat.DescriptionSymbol.Text.Substring(0,
                                    pLegendClassFormat.DescriptionSymbol.Text
                                        .IndexOf("_"))); 
                            var fillPatchIndex = Convert.ToInt16(
                                pLegendClassFormat.DescriptionSymbol.Text.Substring(
                                    pLegendClassFormat.DescriptionSymbol.Text.IndexOf("_") + 1));
                            lineAndPolyonSymbolTab.Rows[0][allLayerName] = linePatchIndex;
                            lineAndPolyonSymbolTab.Rows[1][allLayerName] = fillPatchIndex;
                            modelLine.AxSymbologyControl
                                .GetStyleClass(modelLine.AxSymbologyControl.StyleClass).SelectItem(linePatchIndex);
                            modelPolygon.AxSymbologyControl
                                .GetStyleClass(modelPolygon.AxSymbologyControl.StyleClass).SelectItem(fillPatchIndex);
                        } catch {
                            lineAndPolyonSymbolTab.Rows[0][allLayerName] = 0;
                            lineAndPolyonSymbolTab.Rows[1][allLayerName] = 0;
                        }

                        break;
                    }
                }

                var pFrameProperties = pMapSurroundFrame as IFrameProperties;
                var pBorder = pMapSurroundFrame.Border as ISymbolBorder;
                // Gap and rounding are shown only when the frame border is a symbol border.
                if (pBorder != null) {
                    Gap.Text = pBorder.Gap.ToString();
                    Rounding.Text = pBorder.CornerRounding.ToString();
                }
                var pFrameBorder = pFrameProperties.Border;
                // The legend's current border is inserted into the border gallery at position 0
                // and selected, so the gallery opens on it; background and shadow do the same
                // below. These inserts touch only those three style classes, so the line and fill
                // positions in the patch table are not shifted.
                if (pFrameBorder != null) {
                    IStyleGalleryItem galleryItem = new ServerStyleGalleryItemClass {
                        Name = "当前符号",
                        Item = pFrameBorder
                    };
                    var pStyleClass = modelBorder.AxSymbologyControl.GetStyleClass(modelBorder.AxSymbologyControl
                        .StyleClass);
                    pStyleClass.AddItem(galleryItem, 0);
                    pStyleClass.SelectItem(0);
                }

                var pFrameBackground = pFrameProperties.Background;
                if (pFrameBackground != null) {
                    IStyleGalleryItem galleryItem = new ServerStyleGalleryItemClass {
                        Name = "当前符号",
                        Item = pFrameBackground
                    };
                    var pStyleClass =
                        modelBackground.AxSymbologyControl.GetStyleClass(modelBackground.AxSymbologyControl
                            .StyleClass);
                    pStyleClass.AddItem(galleryItem, 0);
                    pStyleClass.SelectItem(0);
                }

                var pFrameShadow = pFrameProperties.Shadow;
                if (pFrameShadow != null) {
                    IStyleGalleryItem galleryItem = new ServerStyleGalleryItemClass {
                        Name = "当前符号",
                        Item = pFrameShadow
                    };
                    var pStyleClass =
                        modelShadow.AxSymbologyControl.GetStyleClass(modelShadow.AxSymbologyControl.StyleClass);
                    pStyleClass.AddItem(galleryItem, 0);
                    pStyleClass.SelectItem(0);
                }
            }
        }

        /// <summary>
        /// Selecting a patch layer selects its stored positions in the line and fill galleries, so
        /// the galleries show that layer's current choices.
        /// </summary>
        private void LineAndPolygonLayerList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (LineAndPolygonLayerList.SelectedItem == null) {
                return;
            }

            var name = LineAndPolygonLayerList.SelectedItem.ToString();
            var linePatchIndex = Convert.ToInt16(lineAndPolyonSymbolTab.Rows[0][name]);
            var fillPatchIndex = Convert.ToInt16(lineAndPolyonSymbolTab.Rows[1][name]);
            modelLine.AxSymbologyControl.GetStyleClass(modelLine.AxSymbologyControl.StyleClass).SelectItem(linePatchIndex);
            modelPolygon.AxSymbologyControl.GetStyleClass(modelPolygon.AxSymbologyControl.StyleClass).SelectItem(fillPatchIndex);
        }

        /// <summary>
        /// Stores the picked border as the choice MakeLegend uses, refreshes its preview and
        /// unchecks its toggle; the background and shadow handlers below work the same way.
        /// </summary>
        private void ModelBorder_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e) {
            modelBorder.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
            modelBorder.PreviewImage();
            BorderSelect.IsChecked = false;
        }

        private void ModelBackground_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e) {
            modelBackground.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
            modelBackground.PreviewImage();
            BackgroundsSelect.IsChecked = false;
        }

        private void ModelShadow_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e) {
            modelShadow.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
            modelShadow.PreviewImage();
            ShadowsSelect.IsChecked = false;
        }

        /// <summary>
        /// The picked line item is also recorded for the selected patch layer as its ID minus one,
        /// the position MakeLegend later passes to GetItem, e.g. ID 3 stores 2; with no patch layer
        /// selected only the preview changes.
        /// </summary>
        private void ModelLine_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e) {
            modelLine.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
            modelLine.PreviewImage();
            PatchLineSelect.IsChecked = false;

            if (LineAndPolygonLayerList.SelectedItem != null) {
                var item = LineAndPolygonLayerList.SelectedItem.ToString();
                lineAndPolyonSymbolTab.Rows[0][item] = modelLine.SelectedItem.ID - 1;
            }
        }

        /// <summary>
        /// Same as the line handler, writing row 1 of the table with the fill patch position for
        /// the selected layer.
        /// </summary>
        private void ModelPolygon_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e) {
            modelPolygon.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
            modelPolygon.PreviewImage();
            PatchPolygonSelect.IsChecked = false;
            if (LineAndPolygonLayerList.SelectedItem != null) {
                var item = LineAndPolygonLayerList.SelectedItem.ToString();
                lineAndPolyonSymbolTab.Rows[1][item] = modelPolygon.SelectedItem.ID - 1;
            }
        }

        /// <summary>
        /// The five Select toggles are mutually exclusive: checking one unchecks the other four,
        /// and the four handlers below follow the same pattern.
        /// </summary>
        private void BorderSelect_Checked(object sender, RoutedEventArgs e) {
            BackgroundsSelect.IsChecked = false;
            ShadowsSelect.IsChecked = false;
            PatchLineSelect.IsChecked = false;
            PatchPolygonSelect.IsChecked = false;
        }

        private void BackgroundsSelect_Checked(object sender, RoutedEventArgs e) {
            BorderSelect.IsChecked = false;
            ShadowsSelect.IsChecked = false;
            PatchLineSelect.IsChecked = false;
            PatchPolygonSelect.IsChecked = false;
        }

        private void ShadowsSelect_Checked(object sender, RoutedEventArgs e) {
            BorderSelect.IsChecked = false;
            BackgroundsSelect.IsChecked = false;
            PatchLineSelect.IsChecked = false;
            PatchPolygonSelect.IsChecked = false;
        }

        private void PatchLineSelect_Checked(object sender, RoutedEventArgs e) {
            BorderSelect.IsChecked = false;
            BackgroundsSelect.IsChecked = false;
            ShadowsSelect.IsChecked = false;
            PatchPolygonSelect.IsChecked = false;
        }

        private void PatchPolygonSelect_Checked(object sender, RoutedEventArgs e) {
            BorderSelect.IsChecked = false;
            BackgroundsSelect.IsChecked = false;
            ShadowsSelect.IsChecked = false;
            PatchLineSelect.IsChecked = false;
        }

        /// <summary>
        /// Sets the step buttons per page: back is off on page 0 and next is off on page 4.
        /// LastStep can still be null when this event fires while the window content is being
        /// created.
        /// </summary>
        private void TabControl_SelectionChanged(object sender, TabControlSelectionChangedEventArgs e) {
            if (LastStep == null) {
                return;
            }
            switch (TabControl.SelectedIndex) {
                case 0:
                    LastStep.IsEnabled = false;
                    NextStep.IsEnabled = true;
                    break;
                case 1:
                case 2:
                    LastStep.IsEnabled = true;
                    NextStep.IsEnabled = true;
                    break;
                case 3: {
                    LastStep.IsEnabled = true;
                    NextStep.IsEnabled = true;
                    // Selecting the first patch layer on entering page 3 fires
                    // LineAndPolygonLayerList_SelectionChanged, which loads that layer's choices
                    // into the galleries.
                    if (LineAndPolygonLayerList.Items.Count > 0) {
                        LineAndPolygonLayerList.SelectedIndex = 0;
                    }

                    break;
                }
                case 4:
                    LastStep.IsEnabled = true;
                    NextStep.IsEnabled = false;
                    break;
            }
        }

        /// <summary>
        /// There is no bounds check here; the index stays in range because
        /// TabControl_SelectionChanged disables this button on the first page and NextStep on the
        /// last.
        /// </summary>
        private void LastStep_Click(object sender, RoutedEventArgs e) {
            TabControl.SelectedIndex = TabControl.SelectedIndex - 1;
        }

        private void NextStep_Click(object sender, RoutedEventArgs e) {
            TabControl.SelectedIndex = TabControl.SelectedIndex + 1;
        }

        /// <summary>
        /// Builds the legend and closes; DXWindow_Closed then disposes the window.
        /// </summary>
        private void Finish_Click(object sender, RoutedEventArgs e) {
            MakeLegend(null);
            Close();
        }

        /// <summary>
        /// Builds without closing; since MakeLegend deletes the previous "Legend" element and
        /// reuses its envelope, repeated previews replace one another in place.
        /// </summary>
        private void Preview_Click(object sender, RoutedEventArgs e) {
            MakeLegend(null);
        }

        /// <summary>
        /// Puts back the legend as it was at load, then closes.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e) {
            MakeInitialLegend(null);
            Close();
        }

        /// <summary>
        /// Add is enabled only while something is selected in the source list.
        /// </summary>
        private void LayerList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (LayerList.SelectedItems.Count == 0) {
                Add.IsEnabled = false;
            }
            else {
                Add.IsEnabled = true;
            }
        }

        private void LegendLayerList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Skipped while a handler is editing the list itself; that handler calls changeState
            // once it is done.
            if (ifValid) {
                changeState();
            }
        }

        /// <summary>
        /// Retakes the selection snapshot and sets the button states. With no selection, Remove and
        /// every Move button are off. A selected item at index 0 turns off MoveTop and MoveUp, and
        /// one at the last index turns off MoveDown and MoveBottom; e.g. with five items and
        /// indices 0 and 4 selected, all four Move buttons are off.
        /// </summary>
        private void changeState() {
            tempLegendLayerList.Clear();
            legendLayerPosition.Clear();
            tempLegendLayerList2.Clear();
            legendLayerPosition2.Clear();
            MoveTop.IsEnabled = true;
            MoveUp.IsEnabled = true;
            MoveDown.IsEnabled = true;
            MoveBottom.IsEnabled = true;
            if (LegendLayerList.SelectedItems.Count == 0) {
                Remove.IsEnabled = false;
                MoveTop.IsEnabled = false;
                MoveUp.IsEnabled = false;
                MoveDown.IsEnabled = false;
                MoveBottom.IsEnabled = false;
            }
            else {
                Remove.IsEnabled = true;
            }

            foreach (var selectedItem in LegendLayerList.SelectedItems) {
                var index = LegendLayerList.Items.IndexOf(selectedItem);
                // Inserting at the front stores the snapshot in reverse SelectedItems order, which
                // MoveTop relies on.
                tempLegendLayerList.Insert(0, selectedItem);
                legendLayerPosition.Insert(0, index);
                tempLegendLayerList2.Add(selectedItem);
                legendLayerPosition2.Add(index);
                if (index == 0) {
                    MoveTop.IsEnabled = false;
                    MoveUp.IsEnabled = false;
                }
                else if (index == LegendLayerList.Items.Count - 1) {
                    MoveDown.IsEnabled = false;
                    MoveBottom.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Adds each selected source layer to the legend list if absent. A line or polygon layer
        /// not yet in the patch list also gets a patch entry and a table column with both positions
        /// 0, while existing columns keep their values.
        /// </summary>
        private void Add_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            foreach (var selectedItem in LayerList.SelectedItems) {
                if (!LegendLayerList.Items.Contains(selectedItem)) {
                    LegendLayerList.Items.Add(selectedItem);
                }

                if (!lineAndPolygonLayers.Contains(selectedItem.ToString()) ||
                    LineAndPolygonLayerList.Items.Contains(selectedItem)) {
                    continue;
                }

                LineAndPolygonLayerList.Items.Add(selectedItem);
                lineAndPolyonSymbolTab.Columns.Add(selectedItem.ToString());
                lineAndPolyonSymbolTab.Rows[0][selectedItem.ToString()] = 0;
                lineAndPolyonSymbolTab.Rows[1][selectedItem.ToString()] = 0;
            }

            ifValid = true;
        }

        /// <summary>
        /// Same as Add_Click for every item in the source list, whether selected or not.
        /// </summary>
        private void AddAll_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            foreach (var item in LayerList.Items) {
                if (!LegendLayerList.Items.Contains(item)) {
                    LegendLayerList.Items.Add(item);
                }

                if (!lineAndPolygonLayers.Contains(item.ToString()) ||
                    LineAndPolygonLayerList.Items.Contains(item)) {
                    continue;
                }

                LineAndPolygonLayerList.Items.Add(item);
                lineAndPolyonSymbolTab.Columns.Add(item.ToString());
                lineAndPolyonSymbolTab.Rows[0][item.ToString()] = 0;
                lineAndPolyonSymbolTab.Rows[1][item.ToString()] = 0;
            }

            ifValid = true;
        }

        /// <summary>
        /// Removes each snapshot item from the legend list; line and polygon layers also lose their
        /// patch entry and table column, discarding their chosen patches.
        /// </summary>
        private void Remove_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            foreach (var item in tempLegendLayerList) {
                LegendLayerList.Items.Remove(item);
                if (!LineAndPolygonLayerList.Items.Contains(item)) {
                    continue;
                }

                LineAndPolygonLayerList.Items.Remove(item);
                lineAndPolyonSymbolTab.Columns.Remove(item.ToString());
            }

            ifValid = true;
            changeState();
        }

        /// <summary>
        /// Empties both lists and drops every table column; the two rows remain, so later adds can
        /// fill new columns.
        /// </summary>
        private void RemoveAll_Click(object sender, RoutedEventArgs e) {
            LegendLayerList.Items.Clear();
            LineAndPolygonLayerList.Items.Clear();
            lineAndPolyonSymbolTab.Columns.Clear();
        }

        /// <summary>
        /// Since the snapshot is in reverse SelectedItems order and each item is inserted at 0, the
        /// moved items end up on top in SelectedItems order: if SelectedItems holds B then D, the
        /// snapshot is [D, B], D goes to 0 and then B to 0, leaving B, D first.
        /// </summary>
        private void MoveTop_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            LegendLayerList.SelectedItems.Clear();
            foreach (var item in tempLegendLayerList) {
                LegendLayerList.Items.Remove(item);
                LegendLayerList.Items.Insert(0, item);
            }

            foreach (var legendLayer in tempLegendLayerList) {
                LegendLayerList.SelectedItems.Add(legendLayer);
            }

            ifValid = true;
            changeState();
        }

        /// <summary>
        /// Closing by any route disposes the window, so Finish and Cancel both release the
        /// galleries.
        /// </summary>
        private void DXWindow_Closed(object sender, EventArgs e) {
            Dispose();
        }

        /// <summary>
        /// Handles snapshot items by ascending old index, moving each one place up with a floor of
        /// 0. Working top first keeps earlier moves from disturbing later targets, e.g. in A, B, C,
        /// D with B and C selected, B goes to 0 and C to 1, giving B, C, A, D.
        /// </summary>
        private void MoveUp_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            LegendLayerList.SelectedItems.Clear();
            foreach (var j in Enumerable.Range(0, tempLegendLayerList.Count).OrderBy(k => legendLayerPosition[k])) {
                LegendLayerList.Items.Remove(tempLegendLayerList[j]);
                var newIndex = legendLayerPosition[j] - 1 >= 0 ? legendLayerPosition[j] - 1 : 0;
                LegendLayerList.Items.Insert(newIndex, tempLegendLayerList[j]);
            }

            foreach (var legendLayer in tempLegendLayerList) {
                LegendLayerList.SelectedItems.Add(legendLayer);
            }

            ifValid = true;
            changeState();
        }

        /// <summary>
        /// Each snapshot item is removed and reinserted at its old index plus one, or appended when
        /// that is past the end, in snapshot order rather than index order; e.g. in five items, the
        /// item at 2 returns at 3, while the item at 3 is reinserted at 4, the end.
        /// </summary>
        private void MoveDown_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            LegendLayerList.SelectedItems.Clear();
            for (var j = 0; j < tempLegendLayerList.Count; j++) {
                LegendLayerList.Items.Remove(tempLegendLayerList[j]);
                var newIndex = legendLayerPosition[j] + 1 < LegendLayerList.Items.Count
                    ? legendLayerPosition[j] + 1
                    : LegendLayerList.Items.Count;
                LegendLayerList.Items.Insert(newIndex, tempLegendLayerList[j]);
            }

            foreach (var legendLayer in tempLegendLayerList) {
                LegendLayerList.SelectedItems.Add(legendLayer);
            }

            ifValid = true;
            changeState();
        }

        private void MoveBottom_Click(object sender, RoutedEventArgs e) {
            ifValid = false;
            LegendLayerList.SelectedItems.Clear();
            try {
                // Every item is shifted to the last index, handled from the top down so the
                // selection keeps its order at the bottom. Any exception leaves the list as it
                // stands, and the selection is rebuilt by changeState.
                var count = LegendLayerList.Items.Count;
                foreach (var j in Enumerable.Range(0, tempLegendLayerList.Count).OrderBy(k => legendLayerPosition[k])) {
                    LegendLayerList.Items.Remove(tempLegendLayerList[j]);
                    // count is the size before any removal, so old index plus count is never below
                    // the shrunken list size and every item is appended; e.g. with 5 items, index
                    // 1 gives 6 against 4, so it is inserted at 4.
                    var newIndex = legendLayerPosition[j] + count < LegendLayerList.Items.Count
                        ? legendLayerPosition[j] + count
                        : LegendLayerList.Items.Count;
                    LegendLayerList.Items.Insert(newIndex, tempLegendLayerList[j]);
                }

                foreach (var legendLayer in tempLegendLayerList) {
                    LegendLayerList.SelectedItems.Add(legendLayer);
                }
            }
            catch { }

            ifValid = true;
            changeState();
        }

        /// <summary>
        ///     Unhooks the symbology events and releases the symbol models and their hosts.
        /// </summary>
        public void Dispose() {
            // Later calls return here, so calling Dispose again after the Closed handler has run
            // does nothing.
            if (disposed)
                return;
            disposed = true;

            // The selection handlers are unhooked first, so none of them runs against a model that
            // has already been disposed.
            modelBorder.AxSymbologyControl.OnItemSelected -= ModelBorder_OnItemSelected;
            modelBackground.AxSymbologyControl.OnItemSelected -= ModelBackground_OnItemSelected;
            modelShadow.AxSymbologyControl.OnItemSelected -= ModelShadow_OnItemSelected;
            modelLine.AxSymbologyControl.OnItemSelected -= ModelLine_OnItemSelected;
            modelPolygon.AxSymbologyControl.OnItemSelected -= ModelPolygon_OnItemSelected;
            list?.Clear();
            strList?.Clear();
            allLayers?.Clear();
            layers?.Clear();
            modelBorder.Dispose();
            modelBackground.Dispose();
            modelShadow.Dispose();
            modelLine?.Dispose();
            modelPolygon?.Dispose();

            // The hosts are disposed after the models that were created over them.
            BackgroundsHost.Dispose();
            BackgroundsPreviewHost.Dispose();
            BorderPreviewHost.Dispose();
            BordersHost.Dispose();
            PatchLineHost.Dispose();
            PatchLinePreviewHost.Dispose();
            PatchPolygonHost.Dispose();
            PatchPolygonPreviewHost.Dispose();
            ShadowsHost.Dispose();
            ShadowsPreviewHost.Dispose();
        }
    }
}
