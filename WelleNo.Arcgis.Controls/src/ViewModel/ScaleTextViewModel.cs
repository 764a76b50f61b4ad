/*
 * Drives a dialog for choosing and editing a scale-text element on an ArcGIS page layout. Picking
 * an item in the symbology gallery copies its style, units, labels, separator and font settings
 * into bound properties. Each property setter writes its value straight back into the selected
 * scale-text object and redraws the preview, so the gallery item itself is edited in place. The
 * apply, confirm and cancel commands replace the layout element named ScaleText with a new map
 * surround frame built from that item, reusing the old element's position when one exists.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;
using System;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using stdole;
using System.Reflection;
using ESRI.ArcGIS.esriSystem;
using System.Drawing;
using ESRI.ArcGIS.Geometry;
using System.IO;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using Color = System.Windows.Media.Color;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    class ScaleTextViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// Fallback units: when a selected scale text reports map or page units of 0, these values
        /// are written into it before the unit names are read.
        /// </summary>
        public esriUnits mapunits, layoutUnits;
        public SymbolCommonModel model;

        /// <summary>
        /// Scratch font that each font setter reassigns from the current symbol's font before
        /// changing and writing it back.
        /// </summary>
        private StdFont _pFont;
        private esriSymbologyStyleClass esriStyleClassTextSymbols;
        private readonly WindowsFormsHost symbolLibrary;
        private readonly WindowsFormsHost preview;
        /// <summary>
        /// The selected gallery item's ID minus one, kept so the reset command can reselect the
        /// same position after reloading the style file.
        /// </summary>
        private int selectedId;

        public ScaleTextViewModel(ScaleTextSetting window, AxPageLayoutControl axPageLayout, esriSymbologyStyleClass esriStyleClassTextSymbols)
        {
            this.esriStyleClassTextSymbols = esriStyleClassTextSymbols;
            symbolLibrary = window.symbolLibrary;
            preview = window.preview;
            model = new SymbolCommonModel(esriStyleClassTextSymbols, symbolLibrary, preview);
            // Every gallery selection goes through this handler, and the handler is what loads the
            // bound properties from the chosen item.
            model.AxSymbologyControl.OnItemSelected += new ISymbologyControlEvents_Ax_OnItemSelectedEventHandler(AxSymbologyControl_OnItemSelected);
            _pFont = new StdFontClass() as StdFont;
            ApplyStyleCmd = new DelegateCommand(() =>
            {
                AddScaleTextAction(axPageLayout);
            });
            ResetStyleCmd = new DelegateCommand(() =>
            {
                #region 加载文字符号样式库
                WaitHelper.StartWaiting();
                // The style file is looked up under the application's root path. If it is missing,
                // the gallery is still cleared and an error naming the path is shown.
                string pathStyles = PathHelper.GetCurrentRootPath() + "Styles\\ESRI.ServerStyle";
                model.AxSymbologyControl.Clear();
                if (File.Exists(pathStyles))
                {
                    model.AxSymbologyControl.LoadStyleFile(pathStyles);
                    ISymbologyStyleClass pStyleClass = model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass);

                    // The selection is walked so that the last call picks a different item from
                    // the one before it. With 10 items and selectedId 3, reallocateId is 4; then 0
                    // is selected because 4 - 1 is not 0; then (4 + 10 - 1) % 10 = 3. With
                    // selectedId 0 the sequence is 1, 1 again, then 0. For a non-negative
                    // selectedId the last index equals selectedId modulo the item count.
                    int reallocateId = (selectedId + 1) % pStyleClass.get_ItemCount(Type.Missing);
                    pStyleClass.SelectItem(reallocateId);
                    if (reallocateId - 1 != 0)
                    {
                        pStyleClass.SelectItem(0);
                    }
                    else
                    {
                        pStyleClass.SelectItem(reallocateId);
                    }
                    pStyleClass.SelectItem((reallocateId + pStyleClass.get_ItemCount(Type.Missing) - 1) % pStyleClass.get_ItemCount(Type.Missing));
                }
                else
                {
                    MessageService.ShowError("缺乏符号文件：\n" + pathStyles);
                }

                // Runs on both branches, so the waiting indicator closes whether or not the file
                // was found.
                WaitHelper.CloseWaiting();
                #endregion
            });
            // Places the scale text the same way as ApplyStyleCmd, then closes the window.
            SureCmd = new DelegateCommand(() =>
            {
                AddScaleTextAction(axPageLayout);
                window.Close();
            });
            CancelCmd = new DelegateCommand(() =>
            {
                // Selects the gallery's first item before deciding. If the selection then carries
                // the name in the check, it is placed on the layout. Otherwise SelectedItem is
                // cleared, and AddScaleTextAction with no item only deletes any existing ScaleText
                // element and refreshes.
                model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass).SelectItem(0);
                if (model.SelectedItem.Name == "当前符号")
                {
                    AddScaleTextAction(axPageLayout);
                }
                else
                {
                    model.SelectedItem = null;
                    AddScaleTextAction(axPageLayout);
                }
                window.Close();
            });
        }

        private bool _isAbsolute;
        public bool IsAbsolute
        {
            get { return _isAbsolute; }
            set
            {
                _isAbsolute = value;
                RaisePropertyChanged("IsAbsolute");
                // Any exception here, for example when no item is selected, ends the setter
                // quietly; the field and notification are already updated by then.
                try
                {
                    IScaleText scaleText = model.SelectedItem.Item as IScaleText;
                    if (_isAbsolute == true)
                    {
                        scaleText.Style = esriScaleTextStyleEnum.esriScaleTextAbsolute;
                    }
                    else
                    {
                        scaleText.Style = esriScaleTextStyleEnum.esriScaleTextRelative;
                    }
                    model.PreviewImage();
                }
                catch (Exception ex)
                {
                    return;
                }
            }
        }

        private string _pageUnit;
        public string PageUnit
        {
            get { return _pageUnit; }
            set
            {
                _pageUnit = value;
                RaisePropertyChanged("PageUnit");
                (model.SelectedItem.Item as IScaleText).PageUnits = (esriUnits)Enum.Parse(typeof(esriUnits), _pageUnit);
                // PageUnits was just parsed from the name, so the name must be an esriUnits
                // member. Assigning the object's new label to PageUnitLabel runs that setter,
                // which writes the label back and redraws the preview before this setter does.
                PageUnitLabel = (model.SelectedItem.Item as IScaleText).PageUnitLabel;
                model.PreviewImage();
            }
        }

        private string[] _pageUnits;
        public string[] PageUnits
        {
            get { return _pageUnits; }
            set
            {
                _pageUnits = value;
                RaisePropertyChanged("PageUnits");
            }
        }

        private string _mapUnit;
        public string MapUnit
        {
            get { return _mapUnit; }
            set
            {
                _mapUnit = value;
                RaisePropertyChanged("MapUnit");
                (model.SelectedItem.Item as IScaleText).MapUnits = (esriUnits)Enum.Parse(typeof(esriUnits), _mapUnit);
                MapUnitLabel = (model.SelectedItem.Item as IScaleText).MapUnitLabel;
                model.PreviewImage();
            }
        }

        private string[] _mapUnits;
        public string[] MapUnits
        {
            get { return _mapUnits; }
            set
            {
                _mapUnits = value;
                RaisePropertyChanged("MapUnits");
            }
        }


        private string _pageUnitLabel;
        public string PageUnitLabel
        {
            get { return _pageUnitLabel; }
            set
            {
                _pageUnitLabel = value;
                RaisePropertyChanged("PageUnitLabel");
                (model.SelectedItem.Item as IScaleText).PageUnitLabel = _pageUnitLabel;
                model.PreviewImage();
            }
        }

        private string _mapUnitLabel;
        public string MapUnitLabel
        {
            get { return _mapUnitLabel; }
            set
            {
                _mapUnitLabel = value;
                RaisePropertyChanged("MapUnitLabel");
                (model.SelectedItem.Item as IScaleText).MapUnitLabel = _mapUnitLabel;
                model.PreviewImage();
            }
        }

        private bool _showText;
        public bool ShowText
        {
            get { return _showText; }
            set
            {
                _showText = value;
                RaisePropertyChanged("ShowText");
                try
                {
                    IScaleText scaleText = model.SelectedItem.Item as IScaleText;
                    // A fresh numeric format replaces the old one. Only UseSeparator is set from
                    // this flag, and no other setting of the previous format is carried over.
                    INumericFormat numFormat = new NumericFormatClass();
                    numFormat.UseSeparator = _showText;
                    scaleText.NumberFormat = numFormat as INumberFormat;
                    model.PreviewImage();
                }
                catch (Exception ex)
                {
                    return;
                }
            }
        }

        private string _separator;
        public string SeparatorText
        {
            get { return _separator; }
            set
            {
                _separator = value;
                RaisePropertyChanged("SeparatorText");
                // Separator lives on IScaleText2, so the selected object is cast to that
                // interface. A failed cast or a missing item is swallowed by the catch.
                try
                {
                    (model.SelectedItem.Item as IScaleText2).Separator = SeparatorText;
                    model.PreviewImage();
                }
                catch (Exception ex)
                {
                    return;
                }
            }
        }

        private string _textFont;
        public string TextFont
        {
            get { return _textFont; }
            set
            {
                _textFont = value;
                RaisePropertyChanged("TextFont");
                // Reads the symbol, changes and reassigns its font, then assigns the symbol back
                // to the scale text. The same read-modify-write runs in the size, color, bold,
                // italic and underline setters.
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                _pFont = _TextSymbol.Font as StdFont;
                _pFont.Name = _textFont;
                _TextSymbol.Font = _pFont as IFontDisp;
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        private double _textSize;
        public double TextSize
        {
            get { return _textSize; }
            set
            {
                _textSize = value;
                RaisePropertyChanged("TextSize");
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                _pFont = _TextSymbol.Font as StdFont;
                // StdFont size is a decimal, so the double is converted. ReadScaleTextAttribute
                // feeds this from the symbol's Size, so loading an item sets the font size to the
                // symbol size.
                _pFont.Size = Convert.ToDecimal(_textSize);
                _TextSymbol.Font = _pFont as IFontDisp;
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        private Color _textColor;
        public Color TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                RaisePropertyChanged("TextColor");
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                // Converts the WPF color to an ArcObjects IColor with the shared model helper.
                _TextSymbol.Color = SymbolCommonModel.ConvertColorToIColor(_textColor);
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        private bool _isBold;
        public bool IsBold
        {
            get { return _isBold; }
            set
            {
                _isBold = value;
                RaisePropertyChanged("IsBold");
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                _pFont = _TextSymbol.Font as StdFont;
                _pFont.Bold = _isBold;
                _TextSymbol.Font = _pFont as IFontDisp;
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        private bool _isItalics;
        public bool IsItalics
        {
            get { return _isItalics; }
            set
            {
                _isItalics = value;
                RaisePropertyChanged("IsItalics");
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                _pFont = _TextSymbol.Font as StdFont;
                _pFont.Italic = _isItalics;
                _TextSymbol.Font = _pFont as IFontDisp;
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        private bool _isUnderLine;
        public bool IsUnderLine
        {
            get { return _isUnderLine; }
            set
            {
                _isUnderLine = value;
                RaisePropertyChanged("IsUnderLine");
                ITextSymbol _TextSymbol = (model.SelectedItem.Item as IScaleText).Symbol;
                _pFont = _TextSymbol.Font as StdFont;
                _pFont.Underline = _isUnderLine;
                _TextSymbol.Font = _pFont as IFontDisp;
                (model.SelectedItem.Item as IScaleText).Symbol = _TextSymbol;
                model.PreviewImage();
            }
        }

        #region 事件
        public DelegateCommand ApplyStyleCmd { get; }
        public DelegateCommand ResetStyleCmd { get; }
        public DelegateCommand SureCmd { get; }
        public DelegateCommand CancelCmd { get; }
        #endregion

        #region 方法
        /// <summary>
        /// AxSymbologyControl控件选择项改变时的事件处理程序
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AxSymbologyControl_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e)
        {
            // Stores selectedId as ID minus one for the reset command, then reloads all bound
            // properties from the item and redraws the preview.
            model.SelectedItem = e.styleGalleryItem as IStyleGalleryItem;
            IScaleText item = model.SelectedItem.Item as IScaleText;
            selectedId = model.SelectedItem.ID - 1;
            ReadScaleTextAttribute(item, this);
            model.PreviewImage();
        }

        /// <summary>
        /// Each assignment to a view-model property runs its setter, which writes the value back
        /// into the selected scale text and redraws the preview, so loading an item rewrites it
        /// once per property. The handler passes the selected item's object, so scaleText and
        /// model.SelectedItem.Item are the same object there; it is returned as given.
        /// </summary>
        internal IScaleText ReadScaleTextAttribute(IScaleText scaleText, ScaleTextViewModel viewModel)
        {
            ITextSymbol _TextSymbol = scaleText.Symbol;
            viewModel.IsAbsolute = ((model.SelectedItem.Item as IScaleText).Style == esriScaleTextStyleEnum.esriScaleTextAbsolute) ? true : false;
            (model.SelectedItem.Item as IScaleText).MapUnits = (model.SelectedItem.Item as IScaleText).MapUnits == 0 ? mapunits : (model.SelectedItem.Item as IScaleText).MapUnits;
            (model.SelectedItem.Item as IScaleText).PageUnits = (model.SelectedItem.Item as IScaleText).PageUnits == 0 ? layoutUnits : (model.SelectedItem.Item as IScaleText).PageUnits;
            // Map and page units of 0 were just replaced with mapunits and layoutUnits. The name
            // lists are filled before PageUnit and MapUnit are set, so the chosen names are among
            // the listed ones.
            viewModel.PageUnits = Enum.GetNames(typeof(esriUnits));
            viewModel.MapUnits = Enum.GetNames(typeof(esriUnits));
            viewModel.PageUnit = Enum.GetName(typeof(esriUnits), (model.SelectedItem.Item as IScaleText).PageUnits);
            viewModel.MapUnit = Enum.GetName(typeof(esriUnits), (model.SelectedItem.Item as IScaleText).MapUnits);
            viewModel.PageUnitLabel = (model.SelectedItem.Item as IScaleText).PageUnitLabel;
            viewModel.MapUnitLabel = (model.SelectedItem.Item as IScaleText).MapUnitLabel;
            INumericFormat pNumFormat = scaleText.NumberFormat as INumericFormat;
            viewModel.ShowText = pNumFormat.UseSeparator;
            IScaleText2 pScaleText2 = scaleText as IScaleText2;
            viewModel.SeparatorText = pScaleText2.Separator;
            viewModel.TextFont = _TextSymbol.Font.Name;
            // The symbol's RGB is an OLE color value; it is converted through System.Drawing and
            // then to a WPF color.
            viewModel.TextColor = SymbolCommonModel.GetMediaColorFromDrawingColor(ColorTranslator.FromOle(_TextSymbol.Color.RGB));
            viewModel.TextSize = _TextSymbol.Size;
            viewModel.IsBold = _TextSymbol.Font.Bold;
            viewModel.IsItalics = _TextSymbol.Font.Italic;
            viewModel.IsUnderLine = _TextSymbol.Font.Underline;
            return scaleText;
        }

        /// <summary>
        /// 添加比例尺文字核心方法
        /// </summary>
        /// <param name="pPageLayoutControl">页面视图PageLayout显示控件</param>
        /// <param name="pEnv">IEnvelope类型，批量生成时可能会用到</param>
        private void AddScaleTextAction(AxPageLayoutControl pPageLayoutControl, IEnvelope pEnv = null)
        {
            // The new surround is tied to the map frame that holds the focus map.
            IActiveView activeView = pPageLayoutControl.ActiveView;
            IMap map = activeView.FocusMap;
            IGraphicsContainer pGraphicsContainer = pPageLayoutControl.PageLayout as IGraphicsContainer;
            IMapFrame pMapFrame = pGraphicsContainer.FindFrame(map) as IMapFrame;
            IElement pElement = pPageLayoutControl.FindElementByName("ScaleText");
            // An existing ScaleText surround frame is deleted and its envelope kept, so the
            // replacement lands where the old one was. That envelope overrides any pEnv passed in.
            if (pElement is IMapSurroundFrame)
            {
                pEnv = pElement.Geometry.Envelope;
                pGraphicsContainer.DeleteElement(pElement);
            }
            // With no item selected, the method stops after the deletion; this is how cancel
            // removes the element.
            if (model.SelectedItem == null)
            {
                pPageLayoutControl.ActiveView.Refresh();
                return;
            }
            MapSurroundFrame mapSurroundFrame = new MapSurroundFrameClass();
            mapSurroundFrame.MapFrame = pMapFrame;
            IScaleText pScaleText = model.SelectedItem.Item as IScaleText;
            mapSurroundFrame.MapSurround = pScaleText;
            ISymbologyStyleClass pStyleClass = model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass);
            IElement pEle = mapSurroundFrame as IElement;
            if (pEnv == null)
            {
                IEnvelope pEnvelope = new EnvelopeClass();
                // Default placement when no previous element exists: an envelope from (5, 2) to
                // (14, 3), 9 page units wide and 1 high.
                pEnvelope.PutCoords(5, 2, 14, 3);
                pEle.Geometry = pEnvelope as IGeometry;
            }
            else
            {
                pEle.Geometry = pEnv as IGeometry;
            }
            (pEle as IElementProperties).Name = "ScaleText";
            // The ScaleText name set just above is what lets the next call find and replace this
            // element. It is added at index 0 of the graphics container, and a partial refresh of
            // the graphics phase is followed by a full refresh of the view.
            pGraphicsContainer.AddElement(pEle, 0);
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
            pPageLayoutControl.ActiveView.Refresh();
        }
        #endregion

        #region IDispose接口定义=====================================
        /// <summary>
        /// Set on the first Dispose, so later calls return without disposing the model again.
        /// </summary>
        protected bool disposed = false;        //是否回收

        public void Dispose()
        {
            //不允许多次释放
            if (disposed) return;
            disposed = true;
            model.Dispose();
        }
        #endregion==================================================
    }
}
