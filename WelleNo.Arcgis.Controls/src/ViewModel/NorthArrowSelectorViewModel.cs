/*
 * Dialog view model for choosing a north arrow from an ESRI symbology control and placing it on a
 * page layout. A SymbolCommonModel built from the window's two hosts holds the symbology control,
 * the selected gallery item and the preview. Selecting an item copies its color, size and angle
 * into bound properties; their setters push the values back into the item and redraw the preview.
 * Apply, OK and Cancel all go through AddNorthArrow, which removes the first layout frame whose
 * name begins with the "NorthArrows" prefix and, if an item is selected, adds the new arrow in its
 * place. Extra .style files can be loaded and their paths listed for the combo box.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media;
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    class NorthArrowSelectorViewModel : ViewModelBase
    {
        //样式类型：指北针类型，比例尺类型
        private esriSymbologyStyleClass esriStyleClassNorthArrows;
        /// <summary>
        /// The window's Windows Forms hosts for the symbol gallery and the preview, handed to the
        /// model.
        /// </summary>
        private readonly WindowsFormsHost symbolLibrary;
        private readonly WindowsFormsHost preview;

        public SymbolCommonModel model;

        /// <summary>
        /// Backing list of full style file paths shown in the combo box.
        /// </summary>
        private readonly ObservableCollection<string> moreStyleList = new ObservableCollection<string>();
        /// <summary>
        /// The window also supplies initialId and unmatchedArrow, which CancelCmd reads to decide
        /// what to restore.
        /// </summary>
        public NorthArrowSelectorViewModel(NorthArrowSelector window, AxPageLayoutControl pPageLayoutControl, esriSymbologyStyleClass esriStyleClassNorthArrows)
        {
            this.esriStyleClassNorthArrows = esriStyleClassNorthArrows;
            this.symbolLibrary = window.symbolLibrary;
            this.preview = window.preview;
            this.model = new SymbolCommonModel(esriStyleClassNorthArrows, symbolLibrary, preview);

            //初始化combox
            ComboItem comboItem = new ComboItem()
            {
                FilePath = this.model.StylePath
            };
            // The combo box starts with the model's default style path. SelectedStyle holds the
            // file name plus ";", for example "b.style;".
            MoreStyleList.Add(this.model.StylePath);
            SelectedStyle = comboItem.FileName + ";";

            #region 订阅外部组件事件
            // Of these three handlers, only OnItemSelected does any work.
            this.model.AxSymbologyControl.OnDoubleClick += AxSymbologyControl_OnDoubleClick;
            this.model.AxSymbologyControl.OnItemSelected += AxSymbologyControl_OnItemSelected;
            this.model.AxSymbologyControl.OnStyleClassChanged += AxSymbologyControl_OnStyleClassChanged;
            #endregion

            AddMoreStyleCmd = new DelegateCommand(() =>
            {
                string addStylePath = null;
                OpenFileDialog folderBrowserDialog1 = new OpenFileDialog();
                folderBrowserDialog1.Filter = "更多样式|*.style";
                folderBrowserDialog1.Multiselect = false;
                folderBrowserDialog1.Title = "添加更多样式";
                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    addStylePath = folderBrowserDialog1.FileName;
                    //选择样式文件  .style
                    this.model.AxSymbologyControl.LoadDesktopStyleFile(addStylePath);

                    ComboItem comboItem1 = new ComboItem()
                    {
                        FilePath = addStylePath
                    };
                    // Lists the full path and selects its file name with the trailing ";".
                    MoreStyleList.Add(comboItem1.FilePath);
                    SelectedStyle = comboItem1.FileName + ";";
                }
                // The dialog is disposed whether or not a file was chosen.
                folderBrowserDialog1.Dispose();
            });
            ApplyStyleCmd = new DelegateCommand(() =>
            {
                // Places the arrow but keeps the window open.
                AddNorthArrow(pPageLayoutControl, null);
            });
            ResetStyleCmd = new DelegateCommand(() =>
            {
                // Without a selection the property setters below would have no item to write to,
                // so reset does nothing.
                if (this.model.SelectedItem == null)
                {
                    return;
                }
                // Each setter writes the default into the selected item and redraws the preview:
                // size 48, angle 0 and black.
                Size = 48;
                CalibrationAngle = 0;
                Color = System.Windows.Media.Color.FromRgb(0, 0, 0);
            });
            SureCmd = new DelegateCommand(() =>
            {
                AddNorthArrow(pPageLayoutControl, null);
                window.Close();
            });

            //模拟取消事件
            CancelCmd = new DelegateCommand(() =>
            {
                // An arrow that matched no loaded item at open is left on the layout as it is.
                if (window.initialId == -1 && window.unmatchedArrow)
                {
                    // initialId -1 means nothing was selected when the window opened.
                    window.Close();
                    return;
                }
                if (window.initialId == -1)
                {
                    // Clearing the selection makes AddNorthArrow only remove the current arrow.
                    this.model.SelectedItem = null;
                }
                else
                {
                    // Reselects the item that was selected when the window opened, so
                    // AddNorthArrow puts that arrow back.
                    this.model.AxSymbologyControl.GetStyleClass(this.model.AxSymbologyControl.StyleClass).SelectItem(window.initialId);
                }
                AddNorthArrow(pPageLayoutControl, null);
                window.Close();
            });
        }

        //方向指针更改
        private void AxSymbologyControl_OnStyleClassChanged(object sender, ISymbologyControlEvents_OnStyleClassChangedEvent e)
        {
        }

        //样式更换
        private void AxSymbologyControl_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e)
        {
            // Reads the item's OLE RGB color, size and angle into the bound properties. Each
            // setter writes the value back into the item and redraws the preview. The item's Name
            // is set to its ID.
            this.model.SelectedItem = e.styleGalleryItem as IStyleGalleryItem;
            INorthArrow pMarkerNorthArrow = this.model.SelectedItem.Item as INorthArrow;
            System.Drawing.Color curewColor = System.Drawing.ColorTranslator.FromOle((pMarkerNorthArrow.Color as IRgbColor).RGB);
            Color = SymbolCommonModel.GetMediaColorFromDrawingColor(curewColor);
            Size = pMarkerNorthArrow.Size;
            CalibrationAngle = pMarkerNorthArrow.CalibrationAngle;
            pMarkerNorthArrow.Name = this.model.SelectedItem.ID.ToString();
            //预览
            this.model.PreviewImage();
        }

        private void AxSymbologyControl_OnDoubleClick(object sender, ISymbologyControlEvents_OnDoubleClickEvent e)
        {
        }

        //应用方向指针
        private void AddNorthArrow(AxPageLayoutControl pPageLayoutControl, IEnvelope pEnv)
        {
            // Uses the frame of the layout's focus map, so the new arrow is tied to that map.
            IActiveView pActiveView = pPageLayoutControl.ActiveView;
            IMap map = pActiveView.FocusMap;
            IGraphicsContainer graContainer = pPageLayoutControl.PageLayout as IGraphicsContainer;
            IMapFrame mapFramework = graContainer.FindFrame(map) as IMapFrame;
            ISymbologyStyleClass hostSymbolSC = this.model.AxSymbologyControl.GetStyleClass(this.model.AxSymbologyControl.StyleClass);
            // Searches the layout elements for a name starting with NorthArrows. Only the first map surround
            // frame found is deleted, and its envelope is kept so the replacement lands in the
            // same spot.
            graContainer.Reset();
            IElement element = graContainer.Next();
            while (element != null)
            {
                // Elements without element properties give a null name and are skipped.
                string elementName = (element as IElementProperties)?.Name;
                if (element is IMapSurroundFrame && elementName != null && elementName.StartsWith("NorthArrows"))
                {
                    pEnv = element.Geometry.Envelope;
                    graContainer.DeleteElement(element);
                    break;
                }
                element = graContainer.Next();
            }
            // With no selection, the old arrow is removed and the whole view is refreshed.
            if (this.model.SelectedItem == null)
            {
                pPageLayoutControl.ActiveView.Refresh();
                return;
            }
            MapSurroundFrame pMapSurroundFrame = new MapSurroundFrame();
            pMapSurroundFrame.MapFrame = mapFramework;
            INorthArrow markerNorthArrow = new MarkerNorthArrow();
            // The gallery item's own arrow object replaces the new MarkerNorthArrow, so that
            // object is placed on the layout with the current size and color.
            markerNorthArrow = this.model.SelectedItem.Item as INorthArrow;
            markerNorthArrow.Size = this.Size;
            markerNorthArrow.Color = SymbolCommonModel.ConvertColorToIColor(this.Color);
            // Uses ID-1 for the element name; for example,
            // ID 5 gives "NorthArrows4".
            markerNorthArrow.Name = (this.model.SelectedItem.ID - 1).ToString();
            pMapSurroundFrame.MapSurround = markerNorthArrow as IMapSurround;
            IElement pElement = pMapSurroundFrame as IElement;

            // With no earlier arrow, the element gets a fixed envelope from (16,24) to (19,28) in
            // layout page coordinates.
            if (pEnv == null)
            {
                IEnvelope newEnv = new EnvelopeClass();
                newEnv.PutCoords(16, 24, 19, 28);
                pElement.Geometry = newEnv;
            }
            else
            {
                pElement.Geometry = pEnv;
            }

            (pElement as IElementProperties).Name = "NorthArrows" + (this.model.SelectedItem.ID - 1).ToString();
            // The element is added at z-order 0, then only the graphics phase is redrawn.
            graContainer.AddElement(pElement, 0);
            pActiveView.PartialRefresh(esriViewDrawPhase.esriViewGraphics, null, null);
        }

        #region 绑定属性
        private double _size;
        /// <summary>
        /// The Size, Color and CalibrationAngle setters all assume an item is selected. Each writes
        /// into that item's arrow and redraws the preview.
        /// </summary>
        public double Size
        {
            get { return _size; }
            set
            {
                _size = value;
                RaisePropertyChanged("Size");
                (this.model.SelectedItem.Item as INorthArrow).Size = _size;
                this.model.PreviewImage();
            }
        }
        private System.Windows.Media.Color _color;
        public System.Windows.Media.Color Color
        {
            get { return _color; }
            set
            {
                _color = value;
                RaisePropertyChanged("Color");
                (this.model.SelectedItem.Item as INorthArrow).Color = SymbolCommonModel.ConvertColorToIColor(_color);
                this.model.PreviewImage();
            }
        }
        private double _calibrationAngle;
        public double CalibrationAngle
        {
            get { return _calibrationAngle; }
            set
            {
                _calibrationAngle = value;
                RaisePropertyChanged("CalibrationAngle");
                (this.model.SelectedItem.Item as INorthArrow).CalibrationAngle = _calibrationAngle;
                this.model.PreviewImage();
            }
        }

        /// <summary>
        /// combox数据源
        /// </summary>
        public ObservableCollection<string> MoreStyleList
        {
            get { return moreStyleList; }
            set
            {
                value = moreStyleList;
                RaisePropertiesChanged("DataSource");
            }
        }

        private string selectedStyle;
        public string SelectedStyle
        {
            get { return selectedStyle; }
            set
            {
                // When the value changes, SetProperty calls cw, which raises SelectedStyle again.
                SetProperty(ref selectedStyle, value, () => SelectedStyle, cw);
            }
        }
        #endregion

        #region 命令
        /// <summary>
        /// 添加更多样式
        /// </summary>
        public DelegateCommand AddMoreStyleCmd { get; }
        /// <summary>
        /// 应用;
        /// </summary>
        public DelegateCommand ApplyStyleCmd { get; }
        /// <summary>
        /// 重置
        /// </summary>
        public DelegateCommand ResetStyleCmd { get; }
        /// <summary>
        /// 确定
        /// </summary>
        public DelegateCommand SureCmd { get; }
        /// <summary>
        /// 取消
        /// </summary>
        public DelegateCommand CancelCmd { get; }
        #endregion

        #region 方法
        private void cw()
        {
            RaisePropertyChanged(nameof(SelectedStyle));
        }
        #endregion
    }

    /// <summary>
    /// Derives FileName from FilePath by taking the text after the last backslash. For example,
    /// "C:\\s\\b.style" gives "b.style", and a path with no backslash is used whole.
    /// </summary>
    class ComboItem
    {
        private string filePath;
        public string FilePath
        {
            get { return filePath; }
            set
            {
                filePath = value;
                try
                {
                    // A null path throws here; the exception is swallowed and FileName keeps its
                    // earlier value.
                    FileName = value.Substring(value.LastIndexOf("\\") + 1);
                }
                catch
                {

                }
            }
        }

        public string FileName { get; set; }
    }
}
