/*
 * Gives a WPF view an ArcGIS symbol picker. A WinForms AxSymbologyControl and a PictureBox are
 * placed inside the two WindowsFormsHost elements passed in. The control is loaded with the
 * ESRI.ServerStyle file from the application's Styles folder and limited to one style class, and
 * PreviewImage draws the current SelectedItem into the picture box. Static helpers convert colours
 * between ArcObjects IRgbColor/IColor, System.Drawing and WPF media types.
 */
using DevExpress.Mvvm;
using ESRI.ArcGIS.Display;
using WelleNo.Utility.Common;
using System;
using System.Drawing;
using System.Windows.Forms.Integration;
using System.Windows.Interop;
using WelleNo.Plugin;
using ESRI.ArcGIS.Controls;
using System.IO;
using System.Drawing.Imaging;

namespace WelleNo.Arcgis.Controls.Model
{
    public class SymbolCommonModel : BindableBase, IDisposable
    {
        #region 构造
        public SymbolCommonModel(esriSymbologyStyleClass styleClass, WindowsFormsHost symbolLibrary, WindowsFormsHost preview)
        {
            // Both controls come from field initializers, which run before this body, so they
            // already exist here. Each is wrapped in BeginInit/EndInit while it is hosted, and the
            // style file is loaded after hosting.
            _stylePath = PathHelper.GetCurrentRootPath() + @"Styles\ESRI.ServerStyle";
            if (File.Exists(_stylePath))
            {
                ((System.ComponentModel.ISupportInitialize)(_symbologyControl)).BeginInit();
                symbolLibrary.Child = _symbologyControl;
                ((System.ComponentModel.ISupportInitialize)(_symbologyControl)).EndInit();
                //
                // preview
                //
                ((System.ComponentModel.ISupportInitialize)(_pictureBox)).BeginInit();
                preview.Child = _pictureBox;
                ((System.ComponentModel.ISupportInitialize)(_pictureBox)).EndInit();
                _symbologyControl.LoadStyleFile(_stylePath);
                _symbologyControl.StyleClass = styleClass;
                disposed = false;

            }
            else
            {
                // When the style file is missing, only an error is shown: neither host receives
                // its control and no style is loaded, though StylePath still returns the missing
                // path.
                MessageService.ShowError("不存在以下符号文件：" + "\n\n" + _stylePath + ",\n\n请补充！");
                
            }
           
            
        }
        #endregion

        #region 属性
        /// <summary>
        /// 符号选择器
        /// </summary>
        public AxSymbologyControl AxSymbologyControl
        {
            get { return _symbologyControl; }
            set
            {
                _symbologyControl = value;
                this.RaisePropertyChanged("AxSymbologyControl");
            }
        }
        private System.Windows.Forms.PictureBox _pictureBox = new System.Windows.Forms.PictureBox();
        /// <summary>
        /// 符号选择器图片预览
        /// </summary>
        public System.Windows.Forms.PictureBox PictureBox
        {
            get { return _pictureBox; }
            set
            {
                _pictureBox = value;
                this.RaisePropertyChanged("PictureBox");
            }
        }
        private AxSymbologyControl _symbologyControl = new AxSymbologyControl();

        /// <summary>
        /// 选择符号
        /// </summary>
        public IStyleGalleryItem SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                RaisePropertyChanged("SelectedItem");
            }
        }
        private IStyleGalleryItem _selectedItem;
        /// <summary>
        /// 符号库
        /// </summary>
        public string FilePath
        {
            get;
        }
        /// <summary>
        /// 符号库库
        /// </summary>
        public string StylePath
        {
            get { return _stylePath; }
            set
            {
                // Setting a path loads it into the symbology control at once, before the change
                // notification is raised.
                _stylePath = value;
                AxSymbologyControl.LoadStyleFile(_stylePath);
                RaisePropertiesChanged("StylePath");
            }
        }
        private string _stylePath;
        #endregion

        #region 方法
        private string GetPath(string path)
        {
            int i=0;
            for (; i < path.Length; i++)
            {
                if (path.Substring(i,5).ToLower()=="debug")
                {
                    break;
                }
            
            }
            return  path.Substring(0,i);
        }

        /// <summary>
        /// 预览符号
        /// </summary>
        public void PreviewImage()
        {
            // The gallery class for the control's current StyleClass renders _selectedItem at the
            // picture box's current pixel size.
            stdole.IPictureDisp picture = _symbologyControl.GetStyleClass(_symbologyControl.StyleClass).PreviewItem(_selectedItem, PictureBox.Width, PictureBox.Height);
      
            // The picture handle is an HBITMAP, which is copied into a GDI+ image that replaces
            // the box's Image.
            System.Drawing.Image map = System.Drawing.Image.FromHbitmap(new IntPtr(picture.Handle));
            _pictureBox.Image = map;
        }
        /// <summary>
        /// IRgbColor 转换成 Color
        /// </summary>
        /// <param name="pRgbColor"></param>
        /// <returns></returns>
        public static Color ConvertIRgbColorToColor(IRgbColor pRgbColor)
        {
            // IRgbColor.RGB packs a colour as 0x00BBGGRR, the OLE order that FromOle reads; a
            // value of 255 becomes opaque red.
            return ColorTranslator.FromOle(pRgbColor.RGB);
        }

        /// <summary>
        /// 从 System.Drawing.Color  到 System.Windows.Media.Color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color GetMediaColorFromDrawingColor(Color color)
        {
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);

        }

        /// <summary>
        /// System.Windows.Media.Color 到 IRgbColor  
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static IColor ConvertColorToIColor(System.Windows.Media.Color color)
        {
            IColor aColor = new RgbColorClass();
            // Only fully transparent black becomes a null colour; any other colour keeps its RGB
            // and its alpha is not copied. R 255, G 128, B 0 packs to 0*65536 + 128*256 + 255 =
            // 33023.
            if (color.ToString().Equals("#00000000"))
            {
                aColor.NullColor = true;
            }
            else
            {
                aColor.RGB = color.B * 65536 + color.G * 256 + color.R;
            }
            return aColor;
        }

        #endregion

        #region 释放资源
        bool disposed = false;
        public void Dispose()
        {
            if (disposed)
            {
                return;
            }
            // The flag is set before anything is disposed, so a second Dispose call returns at
            // once.
            disposed = true;
            _pictureBox.Dispose();
            this.PictureBox.Dispose();
        }

        #endregion
    }

}
