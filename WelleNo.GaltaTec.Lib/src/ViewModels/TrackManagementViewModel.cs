/*
 * Turns one GPX track file into map layers and a Word report. The user picks the input file, an
 * output path and four styles: sampling-point, track-point and track-line symbols plus a label
 * text element. The style commands keep each ArcGIS symbol and its WinForms or WPF preview in
 * step. Loading, previewing and exporting all run through GpxToWord, which checks the input, reads
 * the GPX points and builds three feature layers. It then either adds them to the shared map
 * control or draws them on a temporary map, turns that into a JPEG and passes it to WriteWord to
 * fill a Word template.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using Microsoft.Win32;
using WelleNo.Arcgis.Controls;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Arcgis.Core.Tool;
using WelleNo.Controls;
using WelleNo.Document.Abstractions;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Models;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using stdole;
using Path = System.IO.Path;
using System.Runtime.InteropServices;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using WelleNo.Arcgis.Core.Utility;
using System.Windows.Forms.Integration;
using System.Windows.Forms;
using DevExpress.Xpf.Core;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// The constructor copies the page's preview hosts, text block and rotate transform, and
    /// initial() places the picture boxes inside those hosts, so the page's controls must exist
    /// before this view model is built.
    /// </summary>
    class TrackManagementViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// PictureBox for the sampling-point preview; it is created with the instance and initial()
        /// puts it into its WindowsFormsHost.
        /// </summary>
        PictureBox samplingPointBox = new PictureBox();
        PictureBox trackPointBox = new PictureBox();
        PictureBox trackLineBox = new PictureBox();
        /// <summary>
        /// Holds the value that DocumentUtility.GpxToList returned through its out parameter on the
        /// last read that had points; WriteWord puts it into the report's WorkDate field, or an
        /// empty string while it is null.
        /// </summary>
        string code;
        WindowsFormsHost SamplingPointPreview;
        WindowsFormsHost TrackPointPreview;
        WindowsFormsHost TrackLinePreview;
        /// <summary>
        /// WPF text block that mirrors the label text element: font family, size, color, weight,
        /// italic, underline and, through RotateTransform, angle.
        /// </summary>
        System.Windows.Controls.TextBlock FontPreview;
        /// <summary>
        /// Transform taken from the page; FontCommmand sets its angle from the text symbol.
        /// </summary>
        RotateTransform RotateTransform;
        /// <summary>
        /// 采样点样式
        /// </summary>
        public PictureBox SamplingPointBox
        {
            get { return samplingPointBox; }
            set
            {
                SetProperty(ref samplingPointBox, value, "SamplingPointBox", () => RaisePropertiesChanged(nameof(SamplingPointBox)));
            }
        }
        /// <summary>
        /// 导航点样式
        /// </summary>
        public PictureBox TrackPointBox
        {
            get { return trackPointBox; }
            set
            {
                SetProperty(ref trackPointBox, value, "TrackPointBox", () => RaisePropertiesChanged(nameof(TrackPointBox)));
            }
        }
        /// <summary>
        /// 导航线样式
        /// </summary>
        public PictureBox TrackLineBox
        {
            get { return trackLineBox; }
            set
            {
                SetProperty(ref trackLineBox, value, "TrackLineBox", () => RaisePropertiesChanged(nameof(TrackLineBox)));
            }
        }

        /// <summary>
        /// 采样点样式
        /// </summary>
        public ISymbol samplingPointSymbol { get; set; }
        /// <summary>
        /// 导航点样式
        /// </summary>
        public ISymbol trackPointSymbol { get; set; }
        /// <summary>
        /// 导航线样式
        /// </summary>
        public ISymbol trackLineSymbol { get; set; }
        /// <summary>
        /// 注记样式
        /// </summary>
        public ITextElement text { get; set; }

        /// <summary>
        /// Backing field for TargetGpx; the commands and GpxToWord read this field directly.
        /// </summary>
        string targetGpx;
        /// <summary>
        /// 输入路径
        /// </summary>
        public string TargetGpx
        {
            get { return targetGpx; }
            set
            {
                SetProperty(ref targetGpx, value, "TargetGpx", () => RaisePropertiesChanged(nameof(TargetGpx)));
            }
        }
        /// <summary>
        /// Backing field for SavePath; FileOutputCommand reads it directly, and WriteWord uses its
        /// file name as the report Code.
        /// </summary>
        string savePath;
        /// <summary>
        /// 输出绝对路径
        /// </summary>
        public string SavePath
        {
            get { return savePath; }
            set
            {
                SetProperty(ref savePath, value, "SavePath", () => RaisePropertiesChanged(nameof(SavePath)));
            }
        }

        private ILocalization Localization { get; }

        /// <summary>
        /// Used by WriteWord as a chain: set template, fill the GpxWordModel, build, then write to
        /// the target path.
        /// </summary>
        IDocumentBuilder<GpxWordModel> WordOutputBuilder;
        /// <summary>
        /// Layers this instance added to the shared map; DeleteLayers removes only these, so layers
        /// from other sources stay untouched.
        /// </summary>
        List<IFeatureLayer> MapLayers = new List<IFeatureLayer>();
        /// <summary>
        /// 判断是否已经加载过图层
        /// </summary>
        bool IfAddToMap = false;
        /// <summary>
        /// Short date string of the first GPX point's time; WriteWord parses it back and formats it
        /// as yyyy/MM/dd, and uses today's date while it is null.
        /// </summary>
        string Time;
        private IProjectManagement ProjectManagement { get; }

        private IUserManagement UserManagement { get; }

        /// <summary>
        /// Stores the services and copies the page controls before calling initial(), which needs
        /// those controls to already be set.
        /// </summary>
        public TrackManagementViewModel(TrackManagementPage page, ILocalization localization, IDocumentBuilder<GpxWordModel> wordOutputBuilder,
            IProjectManagement projectManagement, IUserManagement userManagement)
        {
            Localization = localization;
            WordOutputBuilder = wordOutputBuilder;
            ProjectManagement = projectManagement;
            UserManagement = userManagement;
            SamplingPointPreview = page.SamplingPointPreview;
            TrackPointPreview = page.TrackPointPreview;
            TrackLinePreview = page.TrackLinePreview;
            FontPreview = page.FontPreview;
            RotateTransform = page.rotateTransform;
            initial();
        }

        /// <summary>
        /// Sets the default styles. Each picture box is placed into its host between BeginInit and
        /// EndInit. It then gets an image drawn from its symbol at the box's current Width and
        /// Height.
        /// </summary>
        private void initial()
        {
            ((System.ComponentModel.ISupportInitialize)SamplingPointBox).BeginInit();
            SamplingPointPreview.Child = SamplingPointBox;
            SamplingPointBox.SizeMode = PictureBoxSizeMode.CenterImage;
            ((System.ComponentModel.ISupportInitialize)SamplingPointBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)TrackPointBox).BeginInit();
            TrackPointPreview.Child = TrackPointBox;
            TrackPointBox.SizeMode = PictureBoxSizeMode.CenterImage;
            ((System.ComponentModel.ISupportInitialize)TrackPointBox).EndInit();
            ((System.ComponentModel.ISupportInitialize)TrackLineBox).BeginInit();
            TrackLinePreview.Child = TrackLineBox;
            TrackLineBox.SizeMode = PictureBoxSizeMode.CenterImage;
            ((System.ComponentModel.ISupportInitialize)TrackLineBox).EndInit();
            // Default sampling-point symbol: a red character marker of size 15.
            ICharacterMarkerSymbol characterMarkerSymbol = new CharacterMarkerSymbolClass();
            characterMarkerSymbol.Color = new RgbColorClass() { Red = 255 };
            characterMarkerSymbol.Size = 15;
            characterMarkerSymbol.CharacterIndex = 35;
            samplingPointSymbol = characterMarkerSymbol as ISymbol;
            SamplingPointBox.Image = SymbolHelper.GetImageFromSymbol(samplingPointSymbol, SamplingPointBox.Width, SamplingPointBox.Height);
            SamplingPointBox.SizeMode = PictureBoxSizeMode.CenterImage;

            // Default track-point symbol: a black circle marker of size 4.
            ISimpleMarkerSymbol pMarkerSymbol = new SimpleMarkerSymbolClass();
            pMarkerSymbol.Color = new RgbColorClass() { Red = 0, Green = 0, Blue = 0 };
            pMarkerSymbol.Size = 4;
            pMarkerSymbol.Style = esriSimpleMarkerStyle.esriSMSCircle;
            trackPointSymbol = pMarkerSymbol as ISymbol;
            TrackPointBox.Image = SymbolHelper.GetImageFromSymbol(trackPointSymbol, TrackPointBox.Width, TrackPointBox.Height);
            TrackPointBox.SizeMode = PictureBoxSizeMode.CenterImage;
            // Default track-line symbol: a cartographic line of width 4 in RGB(255, 97, 0).
            ICartographicLineSymbol polylineSymbol = new CartographicLineSymbolClass();
            polylineSymbol.Color = new RgbColorClass() { Red = 255, Green = 97, Blue = 0 };
            polylineSymbol.Width = 4;
            trackLineSymbol = polylineSymbol as ISymbol;
            TrackLineBox.Image = SymbolHelper.GetImageFromSymbol(trackLineSymbol, TrackLineBox.Width, TrackLineBox.Height);
            TrackLineBox.SizeMode = PictureBoxSizeMode.CenterImage;
            // Default label: a text element with sample text and a bold size-8 symbol; the three
            // FontPreview lines below match it, so the preview agrees with the symbol before the
            // font dialog is ever opened.
            text = new TextElementClass();
            text.Text = "AAaa";
            ITextSymbol symbol = new TextSymbolClass();
            symbol.Size = 8;
            symbol.Font.Bold = true;
            text.Symbol = symbol;
            FontPreview.FontSize = 8;
            FontPreview.FontWeight = FontWeights.Bold;
            FontPreview.FontFamily = new System.Windows.Media.FontFamily("宋体");
        }
        /// <summary>
        /// Each get returns a new command. It lets the user pick one .gpx file. On OK it sets
        /// TargetGpx and proposes a .docx next to it, e.g. D:\tracks\a.gpx gives D:\tracks\a.docx.
        /// Cancel leaves both paths unchanged.
        /// </summary>
        public DelegateCommand InputCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    using (System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog())
                    {
                        dialog.Title = Localization.GetString("SelectGpsFiletString");
                        dialog.Filter = "(*.gpx)|*.gpx";
                        dialog.Multiselect = false;

                        if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            TargetGpx = dialog.FileName;
                            SavePath = String.IsNullOrEmpty(TargetGpx) ? "" : Path.ChangeExtension(TargetGpx, ".docx");
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Shows the raw text of the chosen GPX file in a modal GpxPreviewPage; an unset path and a
        /// missing file each get their own error, and the latter names the path.
        /// </summary>
        public DelegateCommand PreviewCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (string.IsNullOrEmpty(targetGpx))
                    {
                        MessageService.ShowError(Localization.GetString("GpxNullErrorString"));
                        return;
                    }
                    if (File.Exists(targetGpx))
                    {
                        GpxPreviewPage gpxWindow = new GpxPreviewPage(File.ReadAllText(targetGpx));
                        gpxWindow.ShowDialog();
                    }
                    else
                    {
                        MessageService.ShowError("'" + targetGpx + "' " + Localization.GetString("GpxnotExistsErrorString"));
                    }
                });
            }
        }
        /// <summary>
        /// Offers .docx and .doc, with the GPX file name (no extension) as the default name;
        /// SavePath changes only on OK, replacing the .docx path proposed by InputCommand.
        /// </summary>
        public DelegateCommand SaveCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    using (System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog())
                    {
                        sfd.Title = Localization.GetString("SelectSavePathString");
                        sfd.Filter = "(*.docx)|*.docx|(*.doc)|*.doc";
                        sfd.FileName = String.IsNullOrEmpty(TargetGpx) ? "" : Path.GetFileNameWithoutExtension(TargetGpx);

                        if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                        {
                            SavePath = sfd.FileName;
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Opens the symbol selector on the current sampling-point symbol, limited to marker
        /// symbols; only a non-null result replaces the symbol, and the box shows the selector's
        /// own preview image instead of redrawing it.
        /// </summary>
        public DelegateCommand SamplingPointCommmand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LayerSymbolSelector selector = new LayerSymbolSelector(samplingPointSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                    selector.ShowDialog();
                    if (selector.pSymbol != null)
                    {
                        samplingPointSymbol = selector.pSymbol;
                        SamplingPointBox.SizeMode = PictureBoxSizeMode.CenterImage;
                        SamplingPointBox.Image = selector.previewImage;
                    }
                });
            }
        }
        /// <summary>
        /// Same flow as SamplingPointCommmand for the track-point symbol, also limited to marker
        /// symbols, because SymbolConvert later casts both point symbols to IMarkerSymbol.
        /// </summary>
        public DelegateCommand TrackPointCommmand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LayerSymbolSelector selector = new LayerSymbolSelector(trackPointSymbol, esriSymbologyStyleClass.esriStyleClassMarkerSymbols);
                    selector.ShowDialog();
                    if (selector.pSymbol != null)
                    {
                        trackPointSymbol = selector.pSymbol;
                        TrackPointBox.Image = selector.previewImage;
                    }
                });
            }
        }
        /// <summary>
        /// Same flow for the track-line symbol, limited to line symbols, matching the ILineSymbol
        /// cast in SymbolConvert.
        /// </summary>
        public DelegateCommand TrackLineCommmand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    LayerSymbolSelector selector = new LayerSymbolSelector(trackLineSymbol, esriSymbologyStyleClass.esriStyleClassLineSymbols);
                    selector.ShowDialog();
                    if (selector.pSymbol != null)
                    {
                        trackLineSymbol = selector.pSymbol;
                        TrackLineBox.Image = selector.previewImage;
                    }
                });
            }
        }
        /// <summary>
        /// Hands the current text element to TextPreviewPage; when the dialog returns a text
        /// element it replaces `text` and every visible font property is copied into FontPreview.
        /// </summary>
        public DelegateCommand FontCommmand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    TextPreviewPage gpxoutput = new TextPreviewPage(text);
                    gpxoutput.ShowDialog();
                    if (gpxoutput.Text != null)
                    {
                        text = gpxoutput.Text;
                        IFontDisp iFontDisp = text.Symbol.Font;
                        FontPreview.FontFamily = new System.Windows.Media.FontFamily(iFontDisp.Name);
                        FontPreview.FontSize = Convert.ToDouble(iFontDisp.Size);
                        // The symbol color's RGB value is an OLE color, which
                        // ColorTranslator.FromOle splits into R, G and B for the WPF brush.
                        System.Drawing.Color fontcolor = System.Drawing.ColorTranslator.FromOle(text.Symbol.Color.RGB);
                        FontPreview.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromRgb(fontcolor.R, fontcolor.G, fontcolor.B));

                        if (iFontDisp.Bold)
                        {
                            FontPreview.FontWeight = FontWeights.Bold;
                        }
                        else
                        {
                            FontPreview.FontWeight = FontWeights.Normal;
                        }
                        if (iFontDisp.Italic)
                        {
                            FontPreview.FontStyle = FontStyles.Italic;
                        }
                        else
                        {
                            FontPreview.FontStyle = FontStyles.Normal;
                        }
                        if (iFontDisp.Underline)
                        {
                            FontPreview.TextDecorations = TextDecorations.Underline;
                        }
                        else
                        {
                            FontPreview.TextDecorations = null;
                        }
                        // ArcGIS measures text angles counterclockwise, while a positive WPF
                        // RotateTransform angle turns clockwise, so the sign is flipped.
                        RotateTransform.Angle = -text.Symbol.Angle;
                        // Asks the adorner layer above FontPreview to redraw after its size and
                        // rotation changed.
                        AdornerLayer.GetAdornerLayer(FontPreview).Update();
                    }

                });
            }
        }
        /// <summary>
        /// A second load first removes the layers from the previous one. Calling GpxToWord with a
        /// null path and AddToMap true only builds layers and adds them to the map; no Word file is
        /// written. IfAddToMap is set whatever GpxToWord returns.
        /// </summary>
        public DelegateCommand LoadToMapCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (IfAddToMap)
                    {
                        DeleteLayers();
                    }
                    await GpxToWord(null, true);
                    IfAddToMap = true;
                });
            }
        }
        public DelegateCommand TrackMapPreviewCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    // The preview writes to a fixed temporary document that is deleted first; when a
                    // preview still open in Word blocks the delete, the error is shown instead.
                    string dir = PathHelper.GetCurrentRootPath() + @"gpxtemp\";
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    string tempFile = dir + @"tempword.docx";
                    if (File.Exists(tempFile))
                    {
                        try
                        {
                            File.Delete(tempFile);
                        }
                        catch (IOException ex)
                        {
                            MessageService.ShowError(ex.Message);
                            return;
                        }
                    }
                    // The temporary document is opened only on success; on failure GpxToWord has
                    // already shown its error.
                    if (await GpxToWord(tempFile, false))
                    {
                        FileUtility.LaunchFile(tempFile);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the report to the chosen save path; with no path it stops with an error, and on
        /// success it shows a message and then opens the file.
        /// </summary>
        public DelegateCommand FileOutputCommand
        {
            get
            {
                return new DelegateCommand(async () =>
                {
                    if (string.IsNullOrEmpty(savePath))
                    {
                        MessageService.ShowError(Localization.GetString("SavePathNullErrorString"));
                        return;
                    }
                    if (await GpxToWord(savePath))
                    {
                        MessageService.ShowMessage(Localization.GetString("ExportSuccessInfoString"));
                        FileUtility.LaunchFile(savePath);
                    }
                });

            }
        }

        /// <summary>
        /// Removes this instance's layers from the shared map, then disposes the preview picture
        /// boxes.
        /// </summary>
        public void Dispose()
        {
            DeleteLayers();
            SamplingPointBox.Dispose();
            TrackPointBox.Dispose();
            TrackLineBox.Dispose();
            trackLineBox.Dispose();
            trackPointBox.Dispose();
            samplingPointBox.Dispose();
        }

        /// <summary>
        /// 删除图层
        /// </summary>
        private void DeleteLayers()
        {
            // The map control is looked up through the plugin provider on each call rather than
            // kept in a field.
            AxMapControl pMapControl = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
            foreach (var item in MapLayers)
            {
                // Each deletion is tried on its own, and errors are dropped, so one layer that
                // fails to delete does not stop the rest.
                try
                {
                    pMapControl.Map.DeleteLayer(item);
                }
                catch { }
            }
            // The list is emptied and then replaced, so the next load starts with no tracked
            // layers.
            MapLayers?.Clear();
            MapLayers = new List<IFeatureLayer>();
        }

        /// <summary>
        /// 将gpx文件转word表格
        /// </summary>
        private async Task<bool> GpxToWord(string path, bool AddToMap = false)
        {
            // `path` is the Word output file and is only used when AddToMap is false. The checks
            // run in order: a file is chosen, the file exists, then all four styles are set. Each
            // failure shows a message and returns false before the wait indicator starts.
            if (string.IsNullOrEmpty(targetGpx))
            {
                MessageService.ShowError(Localization.GetString("GpxNullErrorString"));
                return false; ;
            }
            else if (!File.Exists(targetGpx))
            {
                MessageService.ShowError("'" + targetGpx + "' " + Localization.GetString("GpxnotExistsErrorString"));
                return false;
            }
            if (samplingPointSymbol == null || trackLineSymbol == null || trackPointSymbol == null || text == null)
            {
                MessageService.ShowError(Localization.GetString("StyleNullErrorString"));
                return false;
            }
            try
            {
                // The wait indicator opens here; the finally block closes it on every exit,
                // including the early return after a FormatException.
                WaitHelper.StartWaiting();
                List<GpxModel> gpsData = null;
                try
                {
                    gpsData = DocumentUtility.GpxToList(TargetGpx, out var code);

                    if (gpsData?.Count > 0)
                    {
                        try
                        {
                            // Only the first point's time is used. Any exception here is just
                            // logged, which leaves Time and code at their earlier values or null.
                            Time = gpsData.FirstOrDefault().Time.ToShortDateString();
                            this.code = code;//代号 
                        }
                        catch (Exception ex)
                        {
                            AppHost.Current.Logger?.Debug("航迹管理：" + ex);
                        }
                    }
                }
                catch (FormatException)
                {
                    // A FormatException while reading is reported as a badly formed track file.
                    MessageService.ShowError(Localization.GetString("TrackFileFormatErrorString"));
                    return false;
                }
                // Points with IfSample true become sampling points; all others are track points,
                // and that one list feeds both the track-point layer and the track-line layer.
                List<GpxModel> SampleList = gpsData.FindAll(p => p.IfSample == true);
                List<GpxModel> TackPointList = gpsData.FindAll(p => p.IfSample == false);

                // WKID 4326 is WGS 84 geographic coordinates, the coordinate system GPX positions
                // use.
                ISpatialReference pSpatialReference = CoorTransformUtility.GetSpatialReferenceByWkid(4326);
                IFeatureLayer sampleLayer = DocumentUtility.CreateShpByList(SampleList, "Sample", pSpatialReference, esriGeometryType.esriGeometryPoint);
                IFeatureLayer trackPointLayer = DocumentUtility.CreateShpByList(TackPointList, "TackPoint", pSpatialReference, esriGeometryType.esriGeometryPoint, true);
                IFeatureLayer trackLineLayer = DocumentUtility.CreateShpByList(TackPointList, "TrackLine", pSpatialReference, esriGeometryType.esriGeometryPolyline, true);
                // Map branch: symbols keep their chosen size (factor 1), and both point layers are
                // labeled at the preview font size.
                if (AddToMap)
                {
                    SetLayerSymbol(1, ref sampleLayer, ref trackPointLayer, ref trackLineLayer);
                    LabelLayer(sampleLayer, FontPreview.FontSize);
                    LabelLayer(trackPointLayer, FontPreview.FontSize);
                    AxMapControl view = AppHost.Current.PluginProvider.Get<MapControlPage>().MapControl;
                    // 图层名称
                    trackLineLayer.Name = Localization.GetString("TrackLineString");
                    trackPointLayer.Name = Localization.GetString("TrackPointString");
                    sampleLayer.Name = Localization.GetString("SamplingPointString");
                    // AddLayer without an index puts each layer on top, so the sampling points
                    // draw above the track points, which draw above the line.
                    view.AddLayer(trackLineLayer);
                    view.AddLayer(trackPointLayer);
                    view.AddLayer(sampleLayer);
                    // 组织图层
                    MapLayers?.Clear();
                    MapLayers = new List<IFeatureLayer>();
                    MapLayers.Add(trackLineLayer);
                    MapLayers.Add(trackPointLayer);
                    MapLayers.Add(sampleLayer);

                    // Zooms the shared map to the extent of the track points and redraws it.
                    IGeoDataset geoDataset = trackPointLayer as IGeoDataset;
                    view.ActiveView.Extent = geoDataset.Extent;
                    view.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
                }
                else
                {
                    #region 生成遥感影像范围图
                    // Report branch: symbols are scaled by 10 and the sampling-point labels use
                    // ten times the preview size, e.g. a size-8 font becomes 80 and a 4-wide line
                    // becomes 40. Only the sampling layer gets labels here. The temporary map is
                    // disposed once the image is taken.
                    using (TempMapControlPage tempMap = new TempMapControlPage())
                    {
                        SetLayerSymbol(10, ref sampleLayer, ref trackPointLayer, ref trackLineLayer);
                        AxMapControl temp = tempMap.MapControl;
                        LabelLayer(sampleLayer, FontPreview.FontSize * 10);
                        // 添加图层到地图
                        temp.AddLayer(trackLineLayer);
                        temp.AddLayer(trackPointLayer);
                        temp.AddLayer(sampleLayer);
                        // 组织图层
                        IEnvelope trackExtent = (trackLineLayer as IGeoDataset).Extent;
                        double bottom = temp.ConvertPixelsToMapUnits(30);
                        double left = temp.ConvertPixelsToMapUnits(5);
                        trackExtent.PutCoords(trackExtent.XMin - left, trackExtent.YMin - bottom, trackExtent.XMax + bottom, trackExtent.YMax + bottom);
                        temp.ActiveView.Extent = trackExtent;

                        temp.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewAll, null, null);
                        // The image stream stays open until WriteWord has finished with it, then
                        // is disposed.
                        using (var img = await MapToJpg(temp.ActiveView))
                        {
                            await WriteWord(img, SampleList, path);
                        }
                    }
                    #endregion
                }
                // Reached once the layers are on the map or the report has been written.
                WaitHelper.CloseWaiting();
                return true;
            }
            catch (COMException ex)
            {
                // ArcObjects errors arrive as COMException; like other errors they are shown and
                // logged, while an out-of-memory error gets its own fixed message.
                MessageService.ShowError(ex.Message);
                AppHost.Current.Logger?.Debug(ex);
                return false;
            }
            catch (OutOfMemoryException ex)
            {
                MessageService.ShowError("内存资源不足，无法导出");
                AppHost.Current.Logger?.Debug(ex);
                return false;
            }
            catch (Exception ex)
            {
                MessageService.ShowError(ex.Message);
                AppHost.Current.Logger?.Debug(ex);
                return false;
            }
            finally
            {
                WaitHelper.CloseWaiting();
            }
        }
        /// <summary>
        /// 获得符号化结果
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="d"></param>
        /// <returns></returns>
        private ISymbol SymbolConvert(ISymbol symbol, double d, bool ifPoint)
        {
            //复制符号
            ObjectCopyClass objectCopy = new ObjectCopyClass();
            // Works on a copy so the user's stored symbol keeps its original size across loads and
            // exports.
            ISymbol symbol1 = objectCopy.Copy(symbol) as ISymbol;

            // The COM copier is released right away, since only the copied symbol is needed.
            Marshal.ReleaseComObject(objectCopy);
            //特殊符号化
            if (ifPoint)
            {
                // With ifPoint true the copy must be a marker symbol, otherwise the cast throws;
                // size 15 at factor 10 becomes 150, and a line of width 4 becomes 40.
                IMarkerSymbol markerSymbol = (IMarkerSymbol)symbol1;
                markerSymbol.Size = markerSymbol.Size * d;
                return markerSymbol as ISymbol;
            }
            else
            {
                ILineSymbol lineSymbol = (ILineSymbol)symbol1;
                lineSymbol.Width = lineSymbol.Width * d;
                return lineSymbol as ISymbol;
            }
        }
        /// <summary>
        /// Gives each layer a simple renderer that draws every feature with one scaled copy of its
        /// symbol: marker copies for both point layers and a line copy for the track line.
        /// </summary>
        private void SetLayerSymbol(double d, ref IFeatureLayer sampleLayer, ref IFeatureLayer trackPointLayer, ref IFeatureLayer trackLineLayer)
        {

            IGeoFeatureLayer layer = sampleLayer as IGeoFeatureLayer;
            ISimpleRenderer simpleRenderer = new SimpleRendererClass();
            simpleRenderer.Symbol = SymbolConvert(samplingPointSymbol, d, true);
            layer.Renderer = simpleRenderer as IFeatureRenderer;

            IGeoFeatureLayer layer1 = trackPointLayer as IGeoFeatureLayer;
            ISimpleRenderer simpleRenderer1 = new SimpleRendererClass();
            simpleRenderer1.Symbol = SymbolConvert(trackPointSymbol, d, true);
            layer1.Renderer = simpleRenderer1 as IFeatureRenderer;

            IGeoFeatureLayer layer2 = trackLineLayer as IGeoFeatureLayer;
            ISimpleRenderer simpleRenderer2 = new SimpleRendererClass();
            simpleRenderer2.Symbol = SymbolConvert(trackLineSymbol, d, false);
            layer2.Renderer = simpleRenderer2 as IFeatureRenderer;
        }
        /// <summary>
        /// 将word输出到本地
        /// </summary>
        /// <param name="img"></param>
        /// <param name="sampleList"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        private async Task WriteWord(Stream img, List<GpxModel> sampleList, string savePath)
        {
            // Template chosen by UI culture: culture names containing "zh" use the template
            // directly in the templates folder, all others use the one in templates\en; if it is
            // missing, an error shows its full path and nothing is written.
            string tmpName = System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh") ? "航迹图文件" : "en\\Track Report";
            string wordTemp = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "templates\\" + tmpName + ".docx")).FullName;
            if (!File.Exists(wordTemp))
            {
                MessageService.ShowError(Localization.GetString("MissTemplateErrorString") + " " + wordTemp);
                return;
            }


            string FileName = Path.GetFileNameWithoutExtension(TargetGpx);
            // Uses the last project returned. If there is none, projectInfo is null and reading
            // its properties below throws, which GpxToWord catches and shows.
            ItemInfo projectInfo = ProjectManagement.GetAll().LastOrDefault();
            List<UserInfo> userInfos = UserManagement.GetAll().ToList();
            // Users with this role are joined with ';' and the trailing ';' is trimmed, e.g. users
            // A and B give "A;B".
            List<UserInfo> users = userInfos.FindAll(p => p.UserRole == "项目负责人/技术负责人");
            string checker = "";
            users.ForEach(p => checker = checker + p.UserName + ";");
            // The team is the part of the GPX file name before the first "group", in any case:
            // "T1Group05" gives "T1". Without "group" the team is empty and only users whose Team
            // equals "" match.
            int number = FileName.IndexOf("group", StringComparison.OrdinalIgnoreCase);
            string group = number != -1 ? FileName.Substring(0, number) : "";
            List<UserInfo> userInfos1 = userInfos.FindAll(p => p.Team == group);
            string usergroup = "";
            userInfos1.ForEach(p => usergroup = usergroup + p.UserName + ";");
            GpxWordModel model = new GpxWordModel
            {
                PrjName = projectInfo.Itemname,
                Year = Time == null ? DateTime.Now.ToString("yyyy/MM/dd") : DateTime.Parse(Time).ToString("yyyy/MM/dd"),
                WorkPlace = projectInfo.Workarea_name,
                WorkDate = this.code == null ? "" : this.code,
                Code = this.SavePath == null ? "" : Path.GetFileNameWithoutExtension(this.SavePath),
                Map = img,
                GpxData = sampleList,
                Investigator = string.IsNullOrWhiteSpace(usergroup) ? "" : usergroup.TrimEnd(';'),
                Checker = string.IsNullOrWhiteSpace(checker) ? "" : checker.TrimEnd(';'),
                Insititute = projectInfo.Company,
            };
            // The builder fills the template with the model, including the map image and the
            // sampling-point rows, and writes the result to savePath.
            await WordOutputBuilder // word builder object
                .SetTemplate(wordTemp) //load word template
                .FillData(model) //fill data
                .Build()
                .WriteAsync(savePath);//save into target file path

        }
        /// <summary>
        /// 标注图层
        /// </summary>
        /// <param name="pFeaturelayer"></param>
        /// <param name="size"></param>
        public void LabelLayer(IFeatureLayer pFeaturelayer, double size)
        {
            // Rebuilds labeling from scratch: a null layer is ignored, existing label classes are
            // cleared so repeated calls don't stack, and one class labels each feature with its
            // Sid field.
            if (pFeaturelayer == null) { return; }
            IGeoFeatureLayer gLayer = (IGeoFeatureLayer)pFeaturelayer;
            IAnnotateLayerPropertiesCollection pLayerPropsCollection = gLayer.AnnotationProperties;
            ILabelEngineLayerProperties pLabelEngineLayerProps;
            pLayerPropsCollection.Clear();
            IBasicOverposterLayerProperties4 pBasicOverposterLayerProps = new BasicOverposterLayerPropertiesClass();
            // The overposter feature type follows the layer's shape type; other geometry types
            // keep the class's default.
            switch (pFeaturelayer.FeatureClass.ShapeType)
            {
                case esriGeometryType.esriGeometryPolygon: pBasicOverposterLayerProps.FeatureType = esriBasicOverposterFeatureType.esriOverposterPolygon; break;
                case esriGeometryType.esriGeometryPoint: pBasicOverposterLayerProps.FeatureType = esriBasicOverposterFeatureType.esriOverposterPoint; break;
                case esriGeometryType.esriGeometryPolyline: pBasicOverposterLayerProps.FeatureType = esriBasicOverposterFeatureType.esriOverposterPolyline; break;
            }
            pBasicOverposterLayerProps.PointPlacementMethod = esriOverposterPointPlacementMethod.esriAroundPoint;
            pLabelEngineLayerProps = new LabelEngineLayerPropertiesClass();
            pLabelEngineLayerProps.Expression = "[Sid]";
            // The size is written back through text.Symbol, so after this call the shared text
            // element's symbol carries the size passed in here.
            text.ScaleText = true;
            ITextSymbol symbol = text.Symbol;
            symbol.Size = size;
            text.Symbol = symbol;
            pLabelEngineLayerProps.Symbol = text.Symbol;
            pLabelEngineLayerProps.BasicOverposterLayerProperties = pBasicOverposterLayerProps as IBasicOverposterLayerProperties;
            pLayerPropsCollection.Add((IAnnotateLayerProperties)pLabelEngineLayerProps);
            gLayer.DisplayAnnotation = true;
        }
        /// <summary>
        /// 将地图转换为图像流
        /// </summary>
        /// <param name="view"></param>
        /// <returns></returns>
        private async Task<Stream> MapToJpg(IActiveView view)
        {
            // Exports to a fixed gpx.jpg in the gpxtemp folder, deleting any previous copy first,
            // then reads the file back as a stream.
            string dir = PathHelper.GetCurrentRootPath() + @"gpxtemp\";
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            string File = dir + "gpx.jpg";
            if (System.IO.File.Exists(File))
            {
                System.IO.File.Delete(File);
            }

            // 创建导出JPEG对象
            ExportJPEGClass jpegExporter = new ExportJPEGClass();

            // 设置导出范围和分辨率
            double toSceenResolution = view.ScreenDisplay.DisplayTransformation.Resolution;
            // Square pixel area from 0 to 9136 on each side; the exporter's resolution is 13 times
            // the screen resolution, while view.Output below draws at the screen resolution cast
            // to an integer.
            tagRECT vTagPixelRect;
            vTagPixelRect.left = 0;
            vTagPixelRect.top = 0;
            vTagPixelRect.right = 9136;
            vTagPixelRect.bottom = 9136;
            IEnvelope tagRECTPixelBound = new EnvelopeClass();
            tagRECTPixelBound.PutCoords(vTagPixelRect.left, vTagPixelRect.bottom, vTagPixelRect.right, vTagPixelRect.top);
            jpegExporter.PixelBounds = tagRECTPixelBound;
            jpegExporter.ExportFileName = File; ;
            jpegExporter.Resolution = toSceenResolution * 13;
            (view.ScreenDisplay.DisplayTransformation as IOutputRasterSettings).ResampleRatio = 1;
            // Draws the current extent into the exporter's device context within the pixel area;
            // FinishExporting writes the file and Cleanup releases the exporter before the file is
            // read.
            view.Output(jpegExporter.StartExporting(), (int)toSceenResolution, ref vTagPixelRect, view.Extent, null);
            jpegExporter.FinishExporting();
            jpegExporter.Cleanup();
            return await FileUtility.ReadAsync(File);
        }

    }
}
