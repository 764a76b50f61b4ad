/*
 * Exports the map control's active view to an image file chosen by the user. The save-dialog
 * command stores the path and takes the file extension, which later picks the exporter class. The
 * output command checks the resolution and path, then sets the export pixel bounds from the view's
 * export frame. It draws the view into the exporter's device context and closes the dialog window.
 * A waiting overlay stays up for the whole export and is always closed at the end.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using System;
using System.Linq;
using System.Windows;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    /// <summary>
    /// 地图输出设置业务类
    /// </summary>
    internal class MapOutputViewModel: ViewModelBase
    {
        /// <summary>
        /// Resolution given to the exporter; it starts at 80, and a value of zero blocks the
        /// export.
        /// </summary>
        private int resolution = 80;
        private string outPath;
        /// <summary>
        /// File extension of the chosen path, used to select the exporter; it stays null until a
        /// file is picked, which leads to the JPEG default.
        /// </summary>
        private string filter;
        public MapOutputViewModel(AxMapControl mapControl)
        {
            this.OpenFileDialogCommand = new DelegateCommand(()=> 
            {
                // 选择文件保存路径
                Microsoft.Win32.SaveFileDialog fileDialog = new Microsoft.Win32.SaveFileDialog();
                fileDialog.Title = "选择输出图片路径";
                fileDialog.Filter = "图像文件*.jpg|*.jpg|*.bmp|*.bmp|*.png|*.png";
                if (fileDialog.ShowDialog().Value)
                {
                    this.OutPath = fileDialog.FileName;
                    // Takes the text after the last dot, so "map.v2.png" gives "png", while a name
                    // with no dot gives the whole name and falls to the default case.
                    filter = fileDialog.SafeFileName.Split('.').Last();
                }
            });

            this.OutPutCommand = new DelegateCommand<Window>((w) =>
            {
                // 遮罩层
                try
                {
                    WaitHelper.StartWaiting();
                    // These checks sit inside the try block, so returning early still runs the
                    // finally block that closes the waiting overlay.
                    if (this.resolution == 0)
                    {
                        MessageService.ShowError("请输入分辨率！");
                        return;
                    }
                    if (string.IsNullOrEmpty(this.OutPath))
                    {
                        MessageService.ShowError("输出路径不能为空");
                        return;
                    }
                    IExport pExport = null;

                    // The match is case-sensitive, so "PNG" does not match "png" and falls to the
                    // JPEG default.
                    switch (filter)
                    {
                        case "jpg":
                            pExport= new ExportJPEGClass() as IExport;
                            break;
                        case "bmp":
                            pExport  = new ExportBMPClass() as IExport ;
                            break;
                        case "gif":
                            pExport  = new ExportGIFClass() as IExport ;
                            break;
                        case "tif":
                            pExport  = new ExportTIFFClass() as IExport ;
                            break;
                        case "png":
                           pExport  = new ExportPNGClass() as IExport ;
                            break;
                        case "emf":
                           pExport  = new ExportEMFClass() as IExport ;
                            break;
                        case "pdf":
                           pExport  = new ExportPDFClass() as IExport ;
                            break;
                        case ".ai":
                           pExport  = new ExportAIClass() as IExport ;
                            break;
                        case "svg":
                           pExport  = new ExportSVGClass() as IExport ;
                            break;
                        default:
                            pExport  = new ExportJPEGClass() as IExport ;
                            break;
                    }
                    pExport.ExportFileName = this.OutPath;
                    // Narrowed to short before it becomes the exporter's double resolution.
                    pExport.Resolution = (double)(short)this.Resolution;
                    tagRECT exportRECT = mapControl.ActiveView.ExportFrame;
                    IEnvelope pEnvelope = new EnvelopeClass();
                    // The exporter's pixel bounds match the view's export frame, so an 800 by 600
                    // frame gives an envelope from (0,0) to (800,600).
                    pEnvelope.PutCoords(exportRECT.left, exportRECT.top, exportRECT.right, exportRECT.bottom);
                    pExport.PixelBounds = pEnvelope;
                    // StartExporting returns the device context that Output draws into.
                    // FinishExporting must come after Output so the drawn content is written to
                    // the file.
                    int hDC = pExport.StartExporting();
                    IEnvelope pEnv = null;
                    ITrackCancel pCancel = null;
                    // The null envelope and null cancel tracker are passed straight through, and
                    // the exporter's resolution is cast back to int for drawing.
                    mapControl.ActiveView.Output(hDC, (int)pExport.Resolution, ref exportRECT, pEnv, pCancel);
                    pExport.FinishExporting();
                    w.Close();
                    MessageService.ShowMessage("图片输出成功");
                }
                catch (Exception ee)
                {
                    // The window is closed on failure as well. The user sees a short error and the
                    // exception is logged.
                    w.Close();
                    MessageService.ShowError("图片输出异常");
                    LogHelper.Error("打印模块-图片输出异常：",ee);
                }
                finally
                {
                    WaitHelper.CloseWaiting();
                }

            });
            this.CancelCommand = new DelegateCommand<Window>((w) =>
            {
                w.Close();
            });
        }
        public int Resolution 
        {
            get=> resolution;
            // The callback runs only when SetProperty detects a change, and it raises notification
            // using the new value's text.
            set => SetProperty(ref resolution, value, nameof(Resolution), ()=> 
            {
                this.RaisePropertiesChanged(this.Resolution.ToString());
            });
        }
        public string OutPath 
        {
            get=>outPath;
            set => SetProperty(ref outPath, value, nameof(OutPath), () =>
             {
                 this.RaisePropertiesChanged(this.OutPath);
             });
        }

        public DelegateCommand OpenFileDialogCommand { get; }
        /// <summary>
        /// Both window commands take the dialog window as their parameter so they can close it.
        /// </summary>
        public DelegateCommand<Window> OutPutCommand { get; }
        public DelegateCommand<Window> CancelCommand { get; }
    }
}
