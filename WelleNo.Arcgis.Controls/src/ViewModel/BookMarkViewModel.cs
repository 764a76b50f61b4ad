/*
 * Keeps the list of saved map bookmarks for a bound view. Each bookmark stores a map extent, a
 * layer-name string and a JPEG thumbnail of the map control. The constructor loads every stored
 * bookmark, then wires the commands. Add and edit put a record into Book and open a modal edit
 * window that uses this object as its data context; CommitCommand or CancelCommand then closes
 * that window. Refresh overwrites a listed bookmark from the current map, and BookMarkClickEvent
 * does the reverse, moving the map to a saved extent. MapControl must be set before any command
 * that reads the map runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using DevExpress.Mvvm;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Output;
using PWMIS.DataMap.Entity;

using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.View;
using WelleNo.Business.Service;
using WelleNo.Plugin;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    partial class BookMarkViewModel : ViewModelBase
    {
        /// <summary>
        /// 编辑前的书签名
        /// </summary>
        private string initialName = null;

        /// <summary>
        /// 展示的书签信息列表
        /// </summary>
        private ObservableCollection<PrjBookmark> bookmarks = new ObservableCollection<PrjBookmark>();

        /// <summary>
        /// Loads the bookmark list once and builds every command. Both edit paths share the single
        /// Book property with the edit window.
        /// </summary>
        public BookMarkViewModel()
        {
            //加载书签列表
            if (DbHelper.DbInfo != null)
            {
                try
                {
                    // Clears the list through the getter before the backing field is replaced
                    // below.
                    Bookmarks.Clear();
                    PrjBookmark book = new PrjBookmark();
                    // Reads every bookmark in ascending CreateTime order, so the oldest comes
                    // first in the list.
                    List<PrjBookmark> allbooks = DbHelper.QueryList<PrjBookmark>(new OQL(book).Select().OrderBy(book.CreateTime).END);
                    // Replaces the backing field without raising change notification. The adds
                    // below reach this new collection through the getter.
                    bookmarks = new ObservableCollection<PrjBookmark>();
                    allbooks.ForEach(f =>
                    {
                        Bookmarks.Add(f);
                    });
                }
                catch (Exception ex)
                {
                    // If the query fails, the error is logged and the list stays empty.
                    LogHelper.Error("书签查询出错：",ex);
                }
            }

            //添加新书签
            this.AddBookMarkCommand = new DelegateCommand<PrjBookmark>((d) =>
            {
                // A fresh record has no Id, and CommitCommand takes an empty Id to mean an insert.
                Book = new PrjBookmark();
                BookMarkEditWindowPage editPage = new BookMarkEditWindowPage();
                editPage.DataContext = this;
                editPage.Owner = Application.Current.MainWindow;
                // Blocks until CommitCommand or CancelCommand closes the window.
                editPage.ShowDialog();
            });

            //编辑书签信息
            this.EditBookMarkCommand = new DelegateCommand<PrjBookmark>((d) =>
            {
                // Copies the listed bookmark field by field, so typing in the window does not
                // touch the listed item. The copied Id makes CommitCommand treat it as an update.
                Book = new PrjBookmark()
                {
                    Id = d.Id,
                    Name = d.Name,
                    LayerNameList = d.LayerNameList,
                    MaxX = d.MaxX,
                    MaxY = d.MaxY,
                    MinX = d.MinX,
                    MinY = d.MinY,
                    Thumbnail = d.Thumbnail,
                    CreateTime = d.CreateTime,
                    CreateUser = d.CreateUser
                };
                BookMarkEditWindowPage editPage = new BookMarkEditWindowPage();
                editPage.DataContext = this;
                editPage.Owner = Application.Current.MainWindow;
                editPage.ShowDialog();
            });

            //删除书签
            this.DeleteBookMarkCommand = new DelegateCommand<PrjBookmark>((d) =>
            {
                var result = MessageService.ShowQueryMessage($"是否删除书签：{d.Name}？",null);
                if(result == MessageBoxResult.Yes)
                {
                    // The database delete runs first, so if it throws, the item stays in the list.
                    DbHelper.Delete<PrjBookmark>(d);
                    this.Bookmarks.Remove(d);
                }
            });

            //刷新书签
            this.RefreshBookMarkCommand = new DelegateCommand<PrjBookmark>((d) =>
            {
                // Refresh works on the listed object itself, not a copy, so the new values show in
                // the list right away.
                Book = d;
                PrjBookmark editbook = d;
                AxMapControl mapCtrl = MapControl;
                //设置位置
                editbook.MinX = Convert.ToDecimal(mapCtrl.Extent.XMin);
                editbook.MinY = Convert.ToDecimal(mapCtrl.Extent.YMin);
                editbook.MaxX = Convert.ToDecimal(mapCtrl.Extent.XMax);
                editbook.MaxY = Convert.ToDecimal(mapCtrl.Extent.YMax);
                //设置图层
                byte[] bytes = GenerateImage(mapCtrl);
                // A null thumbnail or a null layer string stops the refresh before anything is
                // written to the database.
                string layerNames = GetLayerNames(mapCtrl);
                if (bytes == null || layerNames == null)
                {
                    MessageService.ShowMessage("没有勾选图层或生成缩略图失败");
                    return;
                }
                editbook.Thumbnail = bytes;
                editbook.LayerNameList = layerNames;
                // Resetting CreateTime means this bookmark sorts last the next time the list
                // loads.
                editbook.CreateTime = DateTime.Now;
                try
                {
                    // Any exception from the update is caught with no message.
                    DbHelper.Update<PrjBookmark>(editbook);
                }
                catch (Exception)
                {
                }
            });

            //确定
            this.CommitCommand = new DelegateCommand<Window>((w) =>
            {
                // Book was set by the add or edit command that opened this window.
                PrjBookmark editbook = this.Book;
                // Rejects a missing Book, a missing name, and a name that is only whitespace; for
                // example, "  " trims to empty.
                if (string.IsNullOrEmpty(editbook?.Name?.Trim()))
                {
                    MessageService.ShowMessage("请填写书签名称");
                    return;
                }
                bool isAdd = false;
                // An empty Id marks a new bookmark, as set by AddBookMarkCommand.
                if (string.IsNullOrEmpty(editbook.Id))
                {
                    isAdd = true;
                }
                //检查书签名称是否重复
                List<PrjBookmark> bookList = DbHelper.QueryList<PrjBookmark>(new OQL(new PrjBookmark()).Select().END).Where(p => p.Name == editbook.Name).ToList();
                // When adding, any stored bookmark with exactly the same name (compared untrimmed)
                // blocks the insert.
                if (isAdd)
                {
                    if (bookList != null && bookList.Count >0)
                    {
                        MessageService.ShowMessage("已存在相同名称的书签");
                        return;
                    }
                }
                else
                {
                    // When editing, only a same-named record with a different Id blocks the save.
                    // For example, keeping the name "A" on bookmark Id 1 finds only Id 1 and
                    // passes.
                    if(bookList != null && bookList.Find(p=>p.Id != editbook.Id) != null)
                    {
                        MessageService.ShowMessage("已存在相同名称的书签");
                        return;
                    }
                }
                // Only new bookmarks capture the map. An edit saves the copied extent, thumbnail
                // and layers unchanged, with just the new name.
                if (isAdd)
                {
                    //设置位置
                    editbook.MinX = Convert.ToDecimal(MapControl.Extent.XMin);
                    editbook.MinY = Convert.ToDecimal(MapControl.Extent.YMin);
                    editbook.MaxX = Convert.ToDecimal(MapControl.Extent.XMax);
                    editbook.MaxY = Convert.ToDecimal(MapControl.Extent.YMax);
                    //设置图层
                    byte[] bytes = GenerateImage(MapControl);
                    string layerNames = GetLayerNames(MapControl);
                    if (bytes == null || layerNames == null)
                    {
                        MessageService.ShowMessage("没有勾选图层或生成缩略图失败");
                        return;
                    }
                    editbook.Thumbnail = bytes;
                    editbook.LayerNameList = layerNames;
                    // CreateUser stays null if no user is logged in.
                    editbook.CreateUser = SystemLoader.CurrentUser?.Realname;
                    editbook.CreateTime = DateTime.Now;
                    // The GUID string Id is assigned just before the insert. After that, the same
                    // object is added to the list.
                    editbook.Id = Guid.NewGuid().ToString();
                    //插入新书签
                    DbHelper.Insert<PrjBookmark>(editbook);
                    //更新控件输出
                    Bookmarks.Add(this.Book);
                }
                else
                {
                    //更新
                    DbHelper.Update<PrjBookmark>(editbook);
                    //更新控件输出
                    Bookmarks.FirstOrDefault(b => b.Id == editbook.Id).Name = editbook.Name;

                }
                // The window closes only on success; every validation return leaves it open.
                w.Close();
            });

            //取消
            this.CancelCommand = new DelegateCommand<Window>((d) =>
            {
                // An existing bookmark gets its name set back to initialName. A new, unsaved
                // record is simply dropped.
                if (!string.IsNullOrEmpty(this.Book.Id))
                {
                    this.Book.Name = initialName;
                }
                d.Close();
            });
        }

        /// <summary>
        /// Assigning a new collection raises change notification so the bound list rebinds.
        /// </summary>
        public ObservableCollection<PrjBookmark> Bookmarks
        {
            get { return bookmarks; }
            set
            {
                bookmarks = value;
                base.RaisePropertiesChanged(nameof(Bookmarks));
            }
        }

        /// <summary>
        /// 书签面板编辑的书签对象
        /// </summary>
        public PrjBookmark Book { get; set; }

        /// <summary>
        /// 添加新书签
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<PrjBookmark> AddBookMarkCommand { get; }   

        /// <summary>
        /// 编辑书签信息
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<PrjBookmark> EditBookMarkCommand { get; }

        /// <summary>
        /// 删除书签
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<PrjBookmark> DeleteBookMarkCommand { get; }

        /// <summary>
        /// 刷新书签
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<PrjBookmark> RefreshBookMarkCommand { get; }

        /// <summary>
        /// 确定
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<Window> CommitCommand { get; }

        /// <summary>
        /// 取消
        /// </summary>
        public DevExpress.Mvvm.DelegateCommand<Window> CancelCommand { get; }

        /// <summary>
        /// The map whose extent, layers and picture are captured or restored. It is assigned from
        /// outside.
        /// </summary>
        public AxMapControl MapControl { get; set; }

        /// <summary>
        /// 生成地图缩略图
        /// </summary>
        byte[] GenerateImage(AxMapControl mapCtrl)
        {
            // Renders the active view into a temporary file in the current directory, reads its
            // bytes back and deletes the file. Any exception returns null, which callers report as
            // a failed thumbnail.
            try
            {
                string filePath = $"bookmarkP.png";
                // Removes a file left behind by an earlier run before the export writes to the
                // same name.
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                // The thumbnail bytes are JPEG data, whatever the file extension.
                IExporter pExporter = new JpegExporter() as IExporter;
                short pExportResolution = 96;
                pExporter.ExportFileName = filePath;
                pExporter.Resolution = pExportResolution;
                tagRECT currentExtent = mapCtrl.ActiveView.ExportFrame;
                IEnvelope imageEnvelope = new Envelope();
                // Pixel bounds match the view's export frame, so the image is the control's
                // on-screen size at 96 DPI.
                imageEnvelope.PutCoords(currentExtent.left, currentExtent.top, currentExtent.right, currentExtent.bottom);
                pExporter.PixelBounds = imageEnvelope;
                // StartExporting returns the device context that Output draws into.
                // FinishExporting must run before the file is read.
                int maphDC = pExporter.StartExporting();
                IEnvelope pEnvelope = null;
                ITrackCancel pTrackCancel = null;
                mapCtrl.ActiveView.Output(maphDC, (int)pExporter.Resolution, ref currentExtent, pEnvelope, pTrackCancel);//输出到压缩
                pExporter.FinishExporting();

                FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                BinaryReader binaryReader = new BinaryReader(fileStream);
                byte[] bytes = binaryReader.ReadBytes((int)fileStream.Length);
                // The stream is disposed before the delete so that no open handle keeps the file.
                fileStream.Dispose();
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }
                return bytes;
            }
            catch (Exception ex)
            {
                LogHelper.Error("地图转书签缩略图二进制流byte[]出错：", ex);
                return null;
            }
        }

        /// <summary>
        /// 双击书签，跳转页面，加载书签图层
        /// </summary>
        public void BookMarkClickEvent(PrjBookmark book)
        {
            // Converts the stored decimal extent back to doubles, sets it as the view extent,
            // restores the layer selection from the stored names, then redraws the geography
            // phase. Failures are logged only.
            try
            {
                AxMapControl mapctrl = MapControl;
                IEnvelope envelope = new EnvelopeClass();
                envelope.XMin = Convert.ToDouble(book.MinX);
                envelope.YMin = Convert.ToDouble(book.MinY);
                envelope.XMax = Convert.ToDouble(book.MaxX);
                envelope.YMax = Convert.ToDouble(book.MaxY);
                mapctrl.ActiveView.Extent = envelope;

                // Uses the layer-name string saved with the bookmark.
                SetLayerSelected(mapctrl, book.LayerNameList);

                mapctrl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
            }
            catch (Exception ex)
            {
                LogHelper.Error("双击书签刷新地图时出错：", ex);
            }
            return;
        }

    }
}
