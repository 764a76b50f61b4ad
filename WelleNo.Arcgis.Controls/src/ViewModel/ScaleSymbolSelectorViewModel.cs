/*
 * Backs a dialog for picking a scale bar style from a symbology control, editing its settings and
 * placing it on a page layout. The constructor fills the option lists and font names, hooks the
 * control's events and builds the commands. Picking an item stores it in model.SelectedItem, and
 * ReadScaleBarAttribute copies the bar's settings into the bound properties, whose setters write
 * each value back into that same scale bar object and redraw the preview. The apply, confirm and
 * cancel commands call AddScaleBarAction, which swaps the layout's ScaleBar frame for a new frame
 * that wraps that object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms.Integration;
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using stdole;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    /// <summary>
    /// Holds event subscriptions on the model's symbology control, so the owner should call Dispose
    /// when the dialog goes away to unhook them and dispose the model.
    /// </summary>
    class ScaleSymbolSelectorViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The window supplies the two WindowsFormsHost controls and, for cancel, its initialId;
        /// the commands keep references to both the window and axPageLayout.
        /// </summary>
        public ScaleSymbolSelectorViewModel(ScaleSymbolSelector window, AxPageLayoutControl axPageLayout,
            esriSymbologyStyleClass esriStyleClassScaleBars)
        {
            // The model is built before any event hookup below, because the handlers are attached
            // to model.AxSymbologyControl.
            this.esriStyleClassScaleBars = esriStyleClassScaleBars;
            symbolLibrary = window.symbolLibrary;
            preview = window.preview;
            model = new SymbolCommonModel(esriStyleClassScaleBars, symbolLibrary, preview);

            // The display strings in these lists are also the switch keys in ReadScaleBarAttribute
            // and in the Selected... setters, so any text change must be made in all three places
            // or the mapping silently stops matching.
            ResizeChooseList = new List<string>()
            {
                "调整宽度",
                "调整分割值",
                "调整分割数",
                "校正分割数和分割值"
            };
            // These twelve entries match the twelve cases of the SelectedDivisionUnit setter;
            // "未知单位" is the entry that maps to esriUnknownUnits there.
            DivisionUnitList = new List<string>()
            {
                "分米", "海里", "毫米", "厘米", "码", "米", "千米", "度", "未知单位", "英尺", "英寸", "英里"
            };
            // These fourteen entries correspond one to one with the esriScaleBarPos cases that
            // SelectedLabelPosition writes and ReadScaleBarAttribute reads.
            LabelPositionList = new List<string>()
            {
                "左上", "中心以上", "右上", "两端以上", "标注前", "标注后", "标注前后", "条之前", "条之后", "条块前后",
                "左下", "中心以下", "右下", "两端以下"
            };
            // Only the first two strings differ from MarksFrequencyList ("无标注" and "单一标注" against
            // "无标记" and "单个"), so label and mark frequency each need their own spelling in their
            // own setter.
            NumberFrequencyList = new List<string>(){
                "无标注","单一标注","结束(和零)","分割",
                "分割和第一个中点","分割和第一个细分","分割和所有细分"
            };
            // Same text as MarksPositionList but a separate list instance, so editing one list
            // leaves the other as it is.
            NumberPositionList = new List<string>()
            {
                "条上方", "对齐到条的顶部", "在条上居中", "对齐到条的底部", "条下方"
            };
            // "无标记" here is also the string the SelectedMarksFrequency setter tests to turn
            // IsMarks off.
            MarksFrequencyList = new List<string>()
            {
                "无标记", "单个", "结束(和零)", "分割", "分割和第一个中点", "分割和第一个细分", "分割和所有细分"
            };
            MarksPositionList = new List<string>()
            {
                "条上方", "对齐到条的顶部", "在条上居中", "对齐到条的底部", "条下方"
            };
            // Each installed family is added to fontList and its name to TextFontList in the same
            // loop, so index i refers to the same family in both lists.
            InstalledFontCollection ifc = new InstalledFontCollection();
            FontFamily[] families = ifc.Families;
            int count = families.Length;
            for (int i = 0; i < count; i++)
            {
                fontList.Add(families[i]);
                TextFontList.Add(families[i].Name);
            }

            // Only OnItemSelected does work; the other two handlers are empty, and all three are
            // removed again in Dispose.
            model.AxSymbologyControl.OnDoubleClick += AxSymbologyControl_OnDoubleClick;
            model.AxSymbologyControl.OnItemSelected += AxSymbologyControl_OnItemSelected;
            model.AxSymbologyControl.OnStyleClassChanged += AxSymbologyControl_OnStyleClassChanged;
            // A placeholder; each font setter replaces it with the font read from the selected
            // bar's label symbol before changing it.
            font = new StdFontClass();
            // Places the current selection on the layout and leaves the dialog open, unlike
            // SureCmd.
            ApplyStyleCmd = new DelegateCommand(() => { AddScaleBarAction(axPageLayout); });
            // Reloads the style file into the symbology control and reselects the item that was
            // last selected, using selectedId.
            ResetStyleCmd = new DelegateCommand(() =>
            {
                WelleNo.Controls.WaitHelper.StartWaiting();
                // The root path is joined to the relative part with no separator added.
                var serverStylePath = Utility.Common.PathHelper.GetCurrentRootPath() + "Styles\\ESRI.ServerStyle";
                // The control is cleared before the file check, so when the file is missing the
                // control is left empty and only the error is shown.
                model.AxSymbologyControl.Clear();
                if (System.IO.File.Exists(serverStylePath))
                {
                    model.AxSymbologyControl.LoadStyleFile(serverStylePath);
                    // Read after LoadStyleFile, because the item count used below depends on the
                    // freshly loaded style.
                    ISymbologyStyleClass symbologyStyleClass =
                        model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass);
                   // selectedId holds the selected item's ID minus one, so selectedId + 1 is the
                   // ID again, kept within the item count. For example, with selectedId 2 and 10
                   // items, IdID is 3. The item is then selected as 3, then 0, then 2.
                   var  IdID = selectedId % symbologyStyleClass.get_ItemCount(Type.Missing) + 1;
                    symbologyStyleClass.SelectItem(IdID % symbologyStyleClass.get_ItemCount(Type.Missing));
                    // With selectedId 0 and 10 items, IdID is 1: index 1 is selected twice, then
                    // index 0. Either way the last call selects selectedId modulo the item count,
                    // after the selection was moved to another index.
                    if (IdID - 1 != 0)
                    {
                        symbologyStyleClass.SelectItem(0);
                    }
                    else
                    {
                        symbologyStyleClass.SelectItem(IdID);
                    }

                    symbologyStyleClass.SelectItem(IdID - 1);
                }
                else
                {
                    // The message includes the full path that was looked up.
                    Plugin.MessageService.ShowError($"缺乏符号文件：\n{serverStylePath}");
                }
                WelleNo.Controls.WaitHelper.CloseWaiting();
            });
            // Applies the selection to the layout and then closes the window.
            SureCmd = new DelegateCommand(() =>
            {
                AddScaleBarAction(axPageLayout);
                window.Close();
            });
            // Restores the selection the window opened with and applies it to the layout, which
            // undoes any scale bar placed by ApplyStyleCmd during this session.
            CancelCmd = new DelegateCommand(() =>
            {
                // An initialId of -1 clears the selection, so AddScaleBarAction below only removes
                // the ScaleBar frame and refreshes without adding one.
                if (window.initialId == -1)
                {
                    model.SelectedItem = null;
                }
                else
                {
                    model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass)
                        .SelectItem(window.initialId);
                }

                // Edits made through the setters went into the style item's own scale bar object,
                // so the reselected item is placed with whatever changes it received.
                AddScaleBarAction(axPageLayout);
                window.Close();
            });
        }

        /// <summary>
        /// Does nothing; it is subscribed in the constructor only to be removed in Dispose.
        /// </summary>
        private void AxSymbologyControl_OnStyleClassChanged(object sender,
            ISymbologyControlEvents_OnStyleClassChangedEvent e)
        {
        }

        /// <summary>
        /// Makes the picked item current, records its ID minus one in selectedId for ResetStyleCmd,
        /// and loads its settings into the bound properties. The item is cast to IScaleBar, so the
        /// control is expected to show scale bar styles.
        /// </summary>
        private void AxSymbologyControl_OnItemSelected(object sender,
            ISymbologyControlEvents_OnItemSelectedEvent e)
        {
            model.SelectedItem = (IStyleGalleryItem) e.styleGalleryItem;
            IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
            selectedId = model.SelectedItem.ID - 1;
            // Each property ReadScaleBarAttribute assigns goes through its setter, which writes
            // the same value back to the bar and redraws the preview, so the preview is redrawn
            // many times before the final call below.
            ReadScaleBarAttribute(ref scaleBar, this);
            model.PreviewImage();
        }

        /// <summary>
        /// Does nothing; it exists so the double-click subscription can be added and removed like
        /// the others.
        /// </summary>
        private void AxSymbologyControl_OnDoubleClick(object sender,
            ISymbologyControlEvents_OnDoubleClickEvent e)
        {
        }


        /// <summary>
        /// Copies a scale bar's settings into viewModel's bound properties by mapping enum values
        /// to the display strings of the option lists. Switches without a default leave the
        /// property at its previous value when the bar holds a value they do not list.
        /// </summary>
        internal void ReadScaleBarAttribute(ref IScaleBar scaleBar, ScaleSymbolSelectorViewModel viewModel)
        {
            // Goes through the MainDegree setter, which writes Divisions back to
            // model.SelectedItem's bar; scaleBar is that same bar when called from the
            // item-selected handler.
            viewModel.MainDegree = scaleBar.Divisions;
            viewModel.SubDegree = scaleBar.Subdivisions;
            switch (scaleBar.ResizeHint)
            {
                case esriScaleBarResizeHint.esriScaleBarFixed:
                    viewModel.SelectedResizeChoose = "调整宽度";
                    break;
                case esriScaleBarResizeHint.esriScaleBarAutoDivision:
                    viewModel.SelectedResizeChoose = "调整分割值";
                    break;
                case esriScaleBarResizeHint.esriScaleBarAutoDivisions:
                    viewModel.SelectedResizeChoose = "调整分割数";
                    break;
                case esriScaleBarResizeHint.esriScaleBarCompromiseValueAndNumber:
                    viewModel.SelectedResizeChoose = "校正分割数和分割值";
                    break;
            }


            // Any unit not listed falls to "未知单位", and that string's setter then writes
            // esriUnknownUnits into the bar.
            switch (scaleBar.Units)
            {
                case ESRI.ArcGIS.esriSystem.esriUnits.esriDecimeters:
                    viewModel.SelectedDivisionUnit = "分米";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriNauticalMiles:
                    viewModel.SelectedDivisionUnit = "海里";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriMillimeters:
                    viewModel.SelectedDivisionUnit = "毫米";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriCentimeters:
                    viewModel.SelectedDivisionUnit = "厘米";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriYards:
                    viewModel.SelectedDivisionUnit = "码";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriMeters:
                    viewModel.SelectedDivisionUnit = "米";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriKilometers:
                    viewModel.SelectedDivisionUnit = "千米";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriDecimalDegrees:
                    viewModel.SelectedDivisionUnit = "度";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriFeet:
                    viewModel.SelectedDivisionUnit = "英尺";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriInches:
                    viewModel.SelectedDivisionUnit = "英寸";
                    break;
                case ESRI.ArcGIS.esriSystem.esriUnits.esriMiles:
                    viewModel.SelectedDivisionUnit = "英里";
                    break;
                default:
                    viewModel.SelectedDivisionUnit = "未知单位";
                    break;
            }

            // The unit label is set to the display string, for example "米" for esriMeters, so the
            // bar shows that word after its numbers.
            scaleBar.UnitLabel = viewModel.SelectedDivisionUnit;
            switch (scaleBar.UnitLabelPosition)
            {
                case esriScaleBarPos.esriScaleBarUpperLeft:
                    viewModel.SelectedLabelPosition = "左上";
                    break;
                case esriScaleBarPos.esriScaleBarAboveCentered:
                    viewModel.SelectedLabelPosition = "中心以上";
                    break;
                case esriScaleBarPos.esriScaleBarUpperRight:
                    viewModel.SelectedLabelPosition = "右上";
                    break;
                case esriScaleBarPos.esriScaleBarAboveEnds:
                    viewModel.SelectedLabelPosition = "两端以上";
                    break;
                case esriScaleBarPos.esriScaleBarBefore:
                    viewModel.SelectedLabelPosition = "标注前";
                    break;
                case esriScaleBarPos.esriScaleBarAfter:
                    viewModel.SelectedLabelPosition = "标注后";
                    break;
                case esriScaleBarPos.esriScaleBarBeforeAndAfter:
                    viewModel.SelectedLabelPosition = "标注前后";
                    break;
                case esriScaleBarPos.esriScaleBarBeforeBars:
                    viewModel.SelectedLabelPosition = "条之前";
                    break;
                case esriScaleBarPos.esriScaleBarAfterBars:
                    viewModel.SelectedLabelPosition = "条之后";
                    break;
                case esriScaleBarPos.esriScaleBarBeforeAndAfterBars:
                    viewModel.SelectedLabelPosition = "条块前后";
                    break;
                case esriScaleBarPos.esriScaleBarLowerLeft:
                    viewModel.SelectedLabelPosition = "左下";
                    break;
                case esriScaleBarPos.esriScaleBarBelowCentered:
                    viewModel.SelectedLabelPosition = "中心以下";
                    break;
                case esriScaleBarPos.esriScaleBarLowerRight:
                    viewModel.SelectedLabelPosition = "右下";
                    break;
                case esriScaleBarPos.esriScaleBarBelowEnds:
                    viewModel.SelectedLabelPosition = "两端以下";
                    break;
            }

            // UnitLabelGap is the spacing between the bar and its unit label; the TaggingInterval
            // setter writes it back unchanged.
            viewModel.TaggingInterval = scaleBar.UnitLabelGap;
            // Label frequency uses the label list's strings, for example "单一标注" for
            // esriScaleBarOne, while the mark frequency switch below uses "单个" for the same value.
            switch (scaleBar.LabelFrequency)
            {
                case esriScaleBarFrequency.esriScaleBarNone:
                    viewModel.SelectedNumberFrequency = "无标注";
                    break;
                case esriScaleBarFrequency.esriScaleBarOne:
                    viewModel.SelectedNumberFrequency = "单一标注";
                    break;
                case esriScaleBarFrequency.esriScaleBarMajorDivisions:
                    viewModel.SelectedNumberFrequency = "结束(和零)";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisions:
                    viewModel.SelectedNumberFrequency = "分割";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndFirstMidpoint:
                    viewModel.SelectedNumberFrequency = "分割和第一个中点";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndFirstSubdivisions:
                    viewModel.SelectedNumberFrequency = "分割和第一个细分";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndSubdivisions:
                    viewModel.SelectedNumberFrequency = "分割和所有细分";
                    break;
            }

            switch (scaleBar.LabelPosition)
            {
                case esriVertPosEnum.esriAbove:
                    viewModel.SelectedNumberPosition = "条上方";
                    break;
                case esriVertPosEnum.esriTop:
                    viewModel.SelectedNumberPosition = "对齐到条的顶部";
                    break;
                case esriVertPosEnum.esriOn:
                    viewModel.SelectedNumberPosition = "在条上居中";
                    break;
                case esriVertPosEnum.esriBottom:
                    viewModel.SelectedNumberPosition = "对齐到条的底部";
                    break;
                case esriVertPosEnum.esriBelow:
                    viewModel.SelectedNumberPosition = "条下方";
                    break;
            }

            // LabelGap is the gap between the numbers and the bar, bound through NumberGaps.
            viewModel.NumberGaps = scaleBar.LabelGap;

            #region 标记

            // The same bar is read through IScaleMarks for the mark settings; the cast throws if
            // the bar does not implement that interface, and no try block catches it here.
            IScaleMarks scaleMarks = (IScaleMarks) scaleBar;
            switch (scaleMarks.MarkFrequency)
            {
                case esriScaleBarFrequency.esriScaleBarNone:
                    viewModel.SelectedMarksFrequency = "无标记";
                    break;
                case esriScaleBarFrequency.esriScaleBarOne:
                    viewModel.SelectedMarksFrequency = "单个";
                    break;
                case esriScaleBarFrequency.esriScaleBarMajorDivisions:
                    viewModel.SelectedMarksFrequency = "结束(和零)";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisions:
                    viewModel.SelectedMarksFrequency = "分割";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndFirstMidpoint:
                    viewModel.SelectedMarksFrequency = "分割和第一个中点";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndFirstSubdivisions:
                    viewModel.SelectedMarksFrequency = "分割和第一个细分";
                    break;
                case esriScaleBarFrequency.esriScaleBarDivisionsAndSubdivisions:
                    viewModel.SelectedMarksFrequency = "分割和所有细分";
                    break;
            }

            // IsMarks is true for any mark frequency other than none, matching the rule in the
            // SelectedMarksFrequency setter.
            if (scaleMarks.MarkFrequency == esriScaleBarFrequency.esriScaleBarNone)
            {
                viewModel.IsMarks = false;
            }
            else
            {
                viewModel.IsMarks = true;
            }

            switch (scaleMarks.MarkPosition)
            {
                case esriVertPosEnum.esriAbove:
                    viewModel.SelectedMarksPosition = "条上方";
                    break;
                case esriVertPosEnum.esriTop:
                    viewModel.SelectedMarksPosition = "对齐到条的顶部";
                    break;
                case esriVertPosEnum.esriOn:
                    viewModel.SelectedMarksPosition = "在条上居中";
                    break;
                case esriVertPosEnum.esriBottom:
                    viewModel.SelectedMarksPosition = "对齐到条的底部";
                    break;
                case esriVertPosEnum.esriBelow:
                    viewModel.SelectedMarksPosition = "条下方";
                    break;
            }

            // Mark heights are copied as they are; the setters write them back through
            // IScaleMarks.
            viewModel.DivisionHeight = scaleMarks.DivisionMarkHeight;
            viewModel.SubdivisionHeight = scaleMarks.SubdivisionMarkHeight;
            #endregion

            #region 文本

            // The label symbol is read once; the TextFont and TextSize setters below replace the
            // bar's label symbol, while the later bold, italic and underline reads still use this
            // local reference.
            ITextSymbol textSymbol = scaleBar.LabelSymbol;
            viewModel.TextFont = textSymbol.Font.Name;
            // The IColor's RGB value is read as an OLE color, turned into a System.Drawing color
            // and then into the media color that the bound property holds.
            viewModel.TextColor = SymbolCommonModel.GetMediaColorFromDrawingColor(
                ColorTranslator.FromOle(textSymbol.Color.RGB)
            );
            // The size comes from the text symbol's Size, while the TextSize setter writes it into
            // the font's Size as a decimal.
            viewModel.TextSize = textSymbol.Size;

            #endregion

            #region 刻度尺

            // Bar colour and height are read from the scale bar itself, not from its label symbol.
            viewModel.StickColor =
                SymbolCommonModel.GetMediaColorFromDrawingColor(
                    ColorTranslator.FromOle(scaleBar.BarColor.RGB)
                );
            viewModel.StickSize = scaleBar.BarHeight;
            // These three setters have no try block, so each one rewrites the label font and
            // redraws the preview in turn.
            viewModel.IsBold = textSymbol.Font.Bold;
            viewModel.IsItalics = textSymbol.Font.Italic;
            viewModel.IsUnderLine = textSymbol.Font.Underline;
            #endregion
        }
        
        /// <summary>
        /// Replaces the scale bar on the page layout with the selected style item. The first
        /// map surround frame whose name starts with "ScaleBar" is deleted, and its envelope is
        /// kept so the new bar takes the old one's place. Only that first match is removed. If
        /// nothing is selected, the layout just refreshes after the removal.
        /// </summary>
        void AddScaleBarAction(AxPageLayoutControl pPageLayoutControl, IEnvelope pEnv = null)
        {
            // The focus map's frame is looked up so the new surround frame is tied to the same map
            // as the one it replaces.
            IActiveView activeView = pPageLayoutControl.ActiveView;
            IMap map = activeView.FocusMap;
            IGraphicsContainer graphicsContainer = pPageLayoutControl.PageLayout as IGraphicsContainer;
            IMapFrame mapFrame = graphicsContainer.FindFrame(map) as IMapFrame;

            ISymbologyStyleClass symbologyStyleClass = model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass);
            // Searches the layout elements for a name starting with ScaleBar, whatever style ID
            // follows it.
            graphicsContainer.Reset();
            IElement element = graphicsContainer.Next();
            while (element != null)
            {
                // Elements that do not implement IElementProperties give a null name and are
                // skipped.
                string elementName = (element as IElementProperties)?.Name;
                if (element is IMapSurroundFrame && elementName != null && elementName.StartsWith("ScaleBar"))
                {
                    // The envelope is taken before deletion so the new bar reuses the old bar's
                    // position and size; any pEnv the caller passed is replaced in this case.
                    pEnv = element.Geometry.Envelope;
                    graphicsContainer.DeleteElement(element);
                    break;
                }
                element = graphicsContainer.Next();
            }
            // With nothing selected the whole view is refreshed, since a frame may have just been
            // deleted and no partial graphics refresh follows.
            if (model.SelectedItem == null)
            {
                pPageLayoutControl.ActiveView.Refresh();
                return;
            }

            MapSurroundFrame pMapSurroundFrame = new MapSurroundFrameClass();
            pMapSurroundFrame.MapFrame = mapFrame;
            // The style item's own scale bar object becomes the map surround, so settings edited
            // through the setters are exactly what appears on the layout.
            IScaleBar scaleBar = (IScaleBar)model.SelectedItem.Item;
            pMapSurroundFrame.MapSurround = (IMapSurround)scaleBar;
            IElement pElement = (IElement)pMapSurroundFrame;

            if (pEnv == null)
            {
                IEnvelope envelope = new EnvelopeClass();
                // With no previous frame and no envelope passed, the bar goes into the box from
                // (5, 2) to (14, 3) in page units, 9 wide and 1 high.
                envelope.PutCoords(5, 2, 14, 3);
                pElement.Geometry = envelope;

            }
            else
            {
                pElement.Geometry = pEnv;
            }
            ((IElementProperties)pElement).Name = "ScaleBar" + (model.SelectedItem.ID - 1).ToString();
            // The element is named "ScaleBar" plus the item ID minus one, so item ID 7 gives
            // "ScaleBar6"; the next call finds it by the "ScaleBar" prefix whatever number
            // follows.
            graphicsContainer.AddElement(pElement, 0);
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }
        #region 通用

        /// <summary>
        /// The style class passed to the model when it is built.
        /// </summary>
        private ESRI.ArcGIS.Controls.esriSymbologyStyleClass esriStyleClassScaleBars;

        private readonly WindowsFormsHost symbolLibrary;

        private readonly WindowsFormsHost preview;

        /// <summary>
        /// Owns the symbology control, the current selected item and the preview; every setter
        /// reads model.SelectedItem.Item.
        /// </summary>
        public SymbolCommonModel model;

        /// <summary>
        /// Item ID minus one of the last selected item, set in OnItemSelected and used by
        /// ResetStyleCmd to reselect after reloading.
        /// </summary>
        private int selectedId;

        #endregion

        /// <summary>
        /// Holds the font from the last font setter; it is reassigned from the label symbol each
        /// time before being changed.
        /// </summary>
        private stdole.StdFont font;

        #region 计算比例尺

        /// <summary>
        /// Created in the constructor; runs AddScaleBarAction with the page layout control given
        /// there.
        /// </summary>
        public DelegateCommand ApplyStyleCmd { get; }

        /// <summary>
        /// 下主刻度
        /// </summary>
        private short _mainDegree;

        /// <summary>
        /// 下主刻度
        /// </summary>
        public short MainDegree
        {
            get { return _mainDegree; }
            // Every setter of this kind stores and announces the value first, then writes it into
            // the selected bar inside a try whose empty catch swallows errors, so with no item
            // selected the bound value still changes and nothing else happens.
            set
            {
                _mainDegree = value;
                RaisePropertyChanged(nameof(MainDegree));
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).Divisions = _mainDegree;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 下辅刻度
        /// </summary>
        private short _subDegree;

        /// <summary>
        /// 下辅刻度
        /// </summary>
        public short SubDegree
        {
            get { return _subDegree; }
            set
            {
                _subDegree = value;
                RaisePropertyChanged(nameof(SubDegree));
                // Subdivisions are written the same way as Divisions, through the selected item
                // cast to IScaleBar.
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).Subdivisions = _subDegree;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 调整方法
        /// </summary>
        private List<string> resizeChooseList = new List<string>();

        /// <summary>
        /// 调整方法
        /// </summary>
        public List<string> ResizeChooseList
        {
            // Filled once in the constructor; replacing the list raises a change notification so
            // the bound list is refreshed.
            get { return resizeChooseList; }
            set
            {
                resizeChooseList = value;
                RaisePropertyChanged(nameof(ResizeChooseList));
            }
        }

        /// <summary>
        /// 调整方法选中
        /// </summary>
        private string selectedResizeChoose;

        /// <summary>
        /// 调整方法选中
        /// </summary>
        public string SelectedResizeChoose
        {
            get { return selectedResizeChoose; }
            set
            {
                selectedResizeChoose = value;
                RaisePropertyChanged(nameof(SelectedResizeChoose));
                try
                {
                    var scaleBar = (IScaleBar) model.SelectedItem.Item;
                    // A string that matches none of the cases leaves ResizeHint as it was but
                    // still redraws the preview.
                    switch (selectedResizeChoose)
                    {
                        case "调整宽度":
                            scaleBar.ResizeHint = esriScaleBarResizeHint.esriScaleBarFixed;
                            break;
                        case "调整分割值":
                            scaleBar.ResizeHint = esriScaleBarResizeHint.esriScaleBarAutoDivision;
                            break;
                        case "调整分割数":
                            scaleBar.ResizeHint = esriScaleBarResizeHint.esriScaleBarAutoDivisions;
                            break;
                        case "校正分割数和分割值":
                            //分割数和分割值校正
                            scaleBar.ResizeHint = esriScaleBarResizeHint.esriScaleBarCompromiseValueAndNumber;
                            break;
                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 划分单位
        /// </summary>
        private List<string> divisionUnitList;

        /// <summary>
        /// 划分单位
        /// </summary>
        public List<string> DivisionUnitList
        {
            get { return divisionUnitList; }
            set
            {
                divisionUnitList = value;
                RaisePropertyChanged(nameof(DivisionUnitList));
            }
        }

        /// <summary>
        /// 划分单位选中
        /// </summary>
        private string selectedDivisionUnit;

        /// <summary>
        /// 划分单位选中
        /// </summary>
        public string SelectedDivisionUnit
        {
            get { return selectedDivisionUnit; }
            set
            {
                selectedDivisionUnit = value;
                RaisePropertyChanged(nameof(SelectedDivisionUnit));
                try
                {
                    var scaleBar = (IScaleBar) model.SelectedItem.Item;
                    // UnitLabel is set before the switch, so even a string with no matching case
                    // becomes the label text while Units stays unchanged.
                    scaleBar.UnitLabel = selectedDivisionUnit;
                    switch (selectedDivisionUnit)
                    {
                        case "分米":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriDecimeters;
                            break;
                        case "海里":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriNauticalMiles;
                            break;
                        case "毫米":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriMillimeters;
                            break;
                        case "厘米":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriCentimeters;
                            break;
                        case "码":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriYards;
                            break;
                        case "米":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriMeters;
                            break;
                        case "千米":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriKilometers;
                            break;
                        case "度":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriDecimalDegrees;
                            break;
                        case "未知单位":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriUnknownUnits;
                            break;
                        case "英尺":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriFeet;
                            break;
                        case "英寸":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriInches;
                            break;
                        case "英里":
                            scaleBar.Units = ESRI.ArcGIS.esriSystem.esriUnits.esriMiles;
                            break;
                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 标注位置
        /// </summary>
        private List<string> labelPositionList = new List<string>();

        /// <summary>
        /// 标注位置
        /// </summary>
        public List<string> LabelPositionList
        {
            get { return labelPositionList; }
            set
            {
                labelPositionList = value;
                RaisePropertyChanged(nameof(LabelPositionList));
            }
        }

        /// <summary>
        /// 标注位置选中
        /// </summary>
        private string selectedLabelPosition;

        /// <summary>
        /// 标注位置选中
        /// </summary>
        public string SelectedLabelPosition
        {
            get { return selectedLabelPosition; }
            set
            {
                selectedLabelPosition = value;
                RaisePropertyChanged(nameof(SelectedLabelPosition));
                try
                {
                    var scaleBar = (IScaleBar) model.SelectedItem.Item;
                    // The cases mirror the label position switch in ReadScaleBarAttribute, so a
                    // position read from a bar is written back as the same enum value.
                    switch (selectedLabelPosition)
                    {
                        case "左上":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarUpperLeft;
                            break;
                        case "中心以上":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarAboveCentered;
                            break;
                        case "右上":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarUpperRight;
                            break;
                        case "两端以上":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarAboveEnds;
                            break;
                        case "标注前":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBefore;
                            break;
                        case "标注后":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarAfter;
                            break;
                        case "标注前后":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBeforeAndAfter;
                            break;
                        case "条之前":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBeforeBars;
                            break;
                        case "条之后":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarAfterBars;
                            break;
                        case "条块前后":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBeforeAndAfterBars;
                            break;
                        case "左下":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarLowerLeft;
                            break;
                        case "中心以下":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBelowCentered;
                            break;
                        case "右下":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarLowerRight;
                            break;
                        case "两端以下":
                            scaleBar.UnitLabelPosition = esriScaleBarPos.esriScaleBarBelowEnds;
                            break;
                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 标注间隔
        /// </summary>
        private double _taggingInterval;

        /// <summary>
        /// 标注间隔
        /// </summary>
        public double TaggingInterval
        {
            get { return _taggingInterval; }
            set
            {
                _taggingInterval = value;
                RaisePropertyChanged(nameof(TaggingInterval));
                // UnitLabelGap takes the double as is; no range is checked here.
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).UnitLabelGap = _taggingInterval;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        #endregion

        #region 刻度

        /// <summary>
        /// 数字频率
        /// </summary>
        private List<string> numberFrequencyList;

        /// <summary>
        /// 数字频率
        /// </summary>
        public List<string> NumberFrequencyList
        {
            get { return numberFrequencyList; }
            set
            {
                numberFrequencyList = value;
                RaisePropertyChanged(nameof(NumberFrequencyList));
            }
        }

        /// <summary>
        /// 数字频率选中
        /// </summary>
        private string selectedNumberFrequency;

        /// <summary>
        /// 数字频率选中
        /// </summary>
        public string SelectedNumberFrequency
        {
            get { return selectedNumberFrequency; }
            set
            {
                selectedNumberFrequency = value;
                RaisePropertyChanged(nameof(SelectedNumberFrequency));
                try
                {
                    var scaleBar = (IScaleBar) model.SelectedItem.Item;
                    // Writes the bar's LabelFrequency, which controls where numbers appear, for
                    // example "分割" for esriScaleBarDivisions.
                    switch (selectedNumberFrequency)
                    {
                        case "无标注":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarNone;
                            break;

                        case "单一标注":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarOne;
                            break;

                        case "结束(和零)":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarMajorDivisions;
                            break;

                        case "分割":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarDivisions;
                            break;

                        case "分割和第一个中点":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarDivisionsAndFirstMidpoint;
                            break;

                        case "分割和第一个细分":
                            scaleBar.LabelFrequency =
                                esriScaleBarFrequency.esriScaleBarDivisionsAndFirstSubdivisions;
                            break;

                        case "分割和所有细分":
                            scaleBar.LabelFrequency = esriScaleBarFrequency.esriScaleBarDivisionsAndSubdivisions;
                            break;

                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 数字位置
        /// </summary>
        private List<string> numberPositionList;

        /// <summary>
        /// 数字位置
        /// </summary>
        public List<string> NumberPositionList
        {
            get { return numberPositionList; }
            set
            {
                numberPositionList = value;
                RaisePropertyChanged(nameof(NumberPositionList));
            }
        }

        /// <summary>
        /// 数字位置选中
        /// </summary>
        private string selectedNumberPosition;

        /// <summary>
        /// 数字位置选中
        /// </summary>
        public string SelectedNumberPosition
        {
            get { return selectedNumberPosition; }
            set
            {
                selectedNumberPosition = value;
                RaisePropertyChanged(nameof(SelectedNumberPosition));
                try
                {
                    var scaleBar = (IScaleBar) model.SelectedItem.Item;
                    // Writes the vertical position of the numbers relative to the bar; the marks
                    // use the same five strings through SelectedMarksPosition.
                    switch (selectedNumberPosition)
                    {
                        case "条上方":
                            scaleBar.LabelPosition = esriVertPosEnum.esriAbove;
                            break;

                        case "对齐到条的顶部":
                            scaleBar.LabelPosition = esriVertPosEnum.esriTop;
                            break;

                        case "在条上居中":
                            scaleBar.LabelPosition = esriVertPosEnum.esriOn;
                            break;

                        case "对齐到条的底部":
                            scaleBar.LabelPosition = esriVertPosEnum.esriBottom;
                            break;

                        case "条下方":
                            scaleBar.LabelPosition = esriVertPosEnum.esriBelow;
                            break;

                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 数字间隔
        /// </summary>
        private double numberGaps;

        /// <summary>
        /// 数字间隔
        /// </summary>
        public double NumberGaps
        {
            get { return numberGaps; }
            set
            {
                numberGaps = value;
                RaisePropertyChanged(nameof(NumberGaps));
                // LabelGap takes the double as is, like the other gap and height setters.
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).LabelGap = numberGaps;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 标记频率
        /// </summary>
        private List<string> marksFrequencyList;

        /// <summary>
        /// 标记频率
        /// </summary>
        public List<string> MarksFrequencyList
        {
            get { return marksFrequencyList; }
            set
            {
                marksFrequencyList = value;
                RaisePropertyChanged(nameof(MarksFrequencyList));
            }
        }

        /// <summary>
        /// 标记频率选中
        /// </summary>
        private string selectedMarksFrequency;

        /// <summary>
        /// 标记频率选中
        /// </summary>
        public string SelectedMarksFrequency
        {
            get { return selectedMarksFrequency; }
            set
            {
                selectedMarksFrequency = value;
                RaisePropertyChanged(nameof(SelectedMarksFrequency));
                // IsMarks is updated from the string before the try, so it follows the selection
                // even when no item is selected.
                if (SelectedMarksFrequency == "无标记")
                {
                    IsMarks = false;
                }
                else
                {
                    IsMarks = true;
                }

                try
                {
                    // Mark settings go through IScaleMarks on the same bar object; a bar without
                    // that interface ends in the empty catch.
                    var scaleBarMarks = (IScaleMarks) model.SelectedItem.Item;
                    switch (selectedMarksFrequency)
                    {
                        case "无标记":
                            scaleBarMarks.MarkFrequency = esriScaleBarFrequency.esriScaleBarNone;
                            break;

                        case "单个":
                            scaleBarMarks.MarkFrequency = esriScaleBarFrequency.esriScaleBarOne;
                            break;

                        case "结束(和零)":
                            scaleBarMarks.MarkFrequency = esriScaleBarFrequency.esriScaleBarMajorDivisions;
                            break;

                        case "分割":
                            scaleBarMarks.MarkFrequency = esriScaleBarFrequency.esriScaleBarDivisions;
                            break;

                        case "分割和第一个中点":
                            scaleBarMarks.MarkFrequency =
                                esriScaleBarFrequency.esriScaleBarDivisionsAndFirstMidpoint;
                            break;

                        case "分割和第一个细分":
                            scaleBarMarks.MarkFrequency =
                                esriScaleBarFrequency.esriScaleBarDivisionsAndFirstSubdivisions;
                            break;

                        case "分割和所有细分":
                            scaleBarMarks.MarkFrequency =
                                esriScaleBarFrequency.esriScaleBarDivisionsAndSubdivisions;
                            break;

                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// True when the mark frequency is anything but none; it is set by SelectedMarksFrequency
        /// and by ReadScaleBarAttribute.
        /// </summary>
        private bool isMarks;

        public bool IsMarks
        {
            get { return isMarks; }
            set
            {
                isMarks = value;
                RaisePropertyChanged(nameof(IsMarks));
            }
        }

        /// <summary>
        /// 标记位置
        /// </summary>
        private List<string> marksPositionList = new List<string>();

        /// <summary>
        /// 标记位置
        /// </summary>
        public List<string> MarksPositionList
        {
            get { return marksPositionList; }
            set
            {
                // SetProperty stores and notifies only when the value differs, and its callback
                // then raises the same notification a second time.
                this.SetProperty(ref marksPositionList, value, () => MarksPositionList, () =>
                {
                    RaisePropertyChanged(nameof(MarksPositionList));
                });
            }
        }

        /// <summary>
        /// 标记位置选中
        /// </summary>
        private string selectedMarksPosition;

        /// <summary>
        /// 标记位置选中
        /// </summary>
        public string SelectedMarksPosition
        {
            get { return selectedMarksPosition; }
            set
            {
                selectedMarksPosition = value;
                RaisePropertyChanged(nameof(SelectedMarksPosition));
                try
                {
                    // Same five strings as the number position switch, but this one writes
                    // MarkPosition through IScaleMarks.
                    var scaleBarMarks = (IScaleMarks) model.SelectedItem.Item;
                    switch (selectedMarksPosition)
                    {
                        case "条上方":
                            scaleBarMarks.MarkPosition = esriVertPosEnum.esriAbove;
                            break;

                        case "对齐到条的顶部":
                            scaleBarMarks.MarkPosition = esriVertPosEnum.esriTop;
                            break;

                        case "在条上居中":
                            scaleBarMarks.MarkPosition = esriVertPosEnum.esriOn;
                            break;

                        case "对齐到条的底部":
                            scaleBarMarks.MarkPosition = esriVertPosEnum.esriBottom;
                            break;

                        case "条下方":
                            scaleBarMarks.MarkPosition = esriVertPosEnum.esriBelow;
                            break;

                        default:
                            break;
                    }

                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 主刻度高度
        /// </summary>
        private double divisionHeight;

        /// <summary>
        /// 主刻度高度
        /// </summary>
        public double DivisionHeight
        {
            get { return divisionHeight; }
            set
            {
                divisionHeight = value;
                RaisePropertyChanged(nameof(DivisionHeight));
                // Division mark height goes through IScaleMarks, not IScaleBar.
                try
                {
                    ((IScaleMarks) model.SelectedItem.Item).DivisionMarkHeight = divisionHeight;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 辅刻度高度
        /// </summary>
        private double subdivisionHeight;

        /// <summary>
        /// 辅刻度高度
        /// </summary>
        public double SubdivisionHeight
        {
            get { return subdivisionHeight; }
            set
            {
                subdivisionHeight = value;
                RaisePropertyChanged(nameof(SubdivisionHeight));
                // Subdivision mark height is written the same way as the division height.
                try
                {
                    ((IScaleMarks) model.SelectedItem.Item).SubdivisionMarkHeight = subdivisionHeight;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        #endregion

        #region 文本

        /// <summary>
        /// Filled in the constructor in step with TextFontList, one FontFamily per name at the same
        /// index.
        /// </summary>
        private readonly List<FontFamily> fontList = new List<FontFamily>();

        /// <summary>
        /// 文本字体
        /// </summary>
        private List<string> textFontList = new List<string>();

        /// <summary>
        /// 文本字体
        /// </summary>
        public List<string> TextFontList
        {
            get { return textFontList; }
            set
            {
                // Uses SetProperty like MarksPositionList, so an unchanged list raises no
                // notification.
                this.SetProperty(ref textFontList, value, () => TextFontList, () => { RaisePropertyChanged(nameof(TextFontList)); });
            }
        }

        /// <summary>
        /// 文本字体
        /// </summary>
        private string _textFont;

        /// <summary>
        /// 文本字体
        /// </summary>
        public string TextFont
        {
            get { return _textFont; }
            set
            {
                _textFont = value;
                RaisePropertyChanged(nameof(TextFont));
                // Unlike the bar setters, the text setters have no try block: with no item
                // selected the cast throws to the caller after the field and notification are
                // already updated.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                // The label symbol's IFontDisp is cast to the StdFont class so its Name can be
                // changed.
                font = (stdole.StdFont) textSymbol.Font;
                font.Name = _textFont;
                // Assigning the font to the symbol and the symbol to the bar makes the edit reach
                // the bar even if either getter hands out a copy.
                textSymbol.Font = font as stdole.IFontDisp;
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        /// <summary>
        /// 文本的大小
        /// </summary>
        private double _textSize;

        /// <summary>
        /// 文本的大小
        /// </summary>
        public double TextSize
        {
            get { return _textSize; }
            set
            {
                _textSize = value;
                RaisePropertyChanged(nameof(TextSize));
                // The double is cast to decimal because the StdFont Size property is decimal; a
                // value outside decimal's range throws here.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                font = (stdole.StdFont) textSymbol.Font;
                font.Size = (decimal) _textSize;
                textSymbol.Font = font as stdole.IFontDisp;
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        /// <summary>
        /// 是否加粗
        /// </summary>
        private bool _isBold;

        /// <summary>
        /// 是否加粗
        /// </summary>
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
                RaisePropertyChanged(nameof(IsBold));
                // Bold follows the same read, change and assign-back steps as the other font
                // setters.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                font = (stdole.StdFont) textSymbol.Font;
                font.Bold = _isBold;
                textSymbol.Font = font as stdole.IFontDisp;
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        /// <summary>
        /// 是否斜体
        /// </summary>
        private bool _isItalics;

        /// <summary>
        /// 是否斜体
        /// </summary>
        public bool IsItalics
        {
            get { return _isItalics; }
            set
            {
                _isItalics = value;
                RaisePropertyChanged(nameof(IsItalics));
                // Italic is written through the shared font field in the same way.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                font = (stdole.StdFont) textSymbol.Font;
                font.Italic = _isItalics;
                textSymbol.Font = font as stdole.IFontDisp;
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        /// <summary>
        /// 是否下划线
        /// </summary>
        private bool _isUnderLine;

        /// <summary>
        /// 是否下划线
        /// </summary>
        public bool IsUnderLine
        {
            get { return _isUnderLine; }
            set
            {
                _isUnderLine = value;
                RaisePropertyChanged(nameof(IsUnderLine));
                // Underline is written through the shared font field in the same way.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                font = (stdole.StdFont) textSymbol.Font;
                font.Underline = _isUnderLine;
                textSymbol.Font = font as stdole.IFontDisp;
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        /// <summary>
        /// 文本颜色
        /// </summary>
        private System.Windows.Media.Color _textColor;

        /// <summary>
        /// 文本颜色
        /// </summary>
        public System.Windows.Media.Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                RaisePropertyChanged(nameof(TextColor));
                // The media colour is turned into an IColor and set on the label symbol, which is
                // then assigned back to the bar.
                IScaleBar scaleBar = (IScaleBar) model.SelectedItem.Item;
                ITextSymbol textSymbol = scaleBar.LabelSymbol;
                textSymbol.Color = SymbolCommonModel.ConvertColorToIColor(_textColor);
                scaleBar.LabelSymbol = textSymbol;
                model.PreviewImage();
            }
        }

        #endregion

        #region 符号样式

        /// <summary>
        /// 刻度尺颜色
        /// </summary>
        private System.Windows.Media.Color _stickColor;

        /// <summary>
        /// 刻度尺颜色
        /// </summary>
        public System.Windows.Media.Color StickColor
        {
            get { return _stickColor; }
            set
            {
                _stickColor = value;
                RaisePropertyChanged(nameof(StickColor));
                // The bar colour is set on the scale bar itself, separately from the label text
                // colour.
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).BarColor = SymbolCommonModel.ConvertColorToIColor(_stickColor);
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// 刻度尺大小
        /// </summary>
        private double _stickSize;

        /// <summary>
        /// 刻度尺大小
        /// </summary>
        public double StickSize
        {
            get { return _stickSize; }
            set
            {
                _stickSize = value;
                RaisePropertyChanged(nameof(StickSize));
                // StickSize maps to the bar's BarHeight, read back in ReadScaleBarAttribute.
                try
                {
                    ((IScaleBar) model.SelectedItem.Item).BarHeight = _stickSize;
                    model.PreviewImage();
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// Reloads the style file and reselects the last selected item.
        /// </summary>
        public DelegateCommand ResetStyleCmd { get; }

        /// <summary>
        /// Applies the selection and closes the window.
        /// </summary>
        public DelegateCommand SureCmd { get; }

        /// <summary>
        /// Restores the initial selection, applies it and closes the window.
        /// </summary>
        public DelegateCommand CancelCmd { get; }

        /// <summary>
        /// Set on the first Dispose call so that later calls return at once.
        /// </summary>
        private bool disposed;
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            // The handlers are removed before the model is disposed, so they are no longer
            // attached to its control once disposal begins.
            model.AxSymbologyControl.OnDoubleClick -= AxSymbologyControl_OnDoubleClick;
            model.AxSymbologyControl.OnItemSelected -= AxSymbologyControl_OnItemSelected;
            model.AxSymbologyControl.OnStyleClassChanged -= AxSymbologyControl_OnStyleClassChanged;

            // Disposing the model comes last; after it the setters and commands have no usable
            // model.
            model.Dispose();
        }
    }
}
