/*
 * Browses the local Windows file system as StorageItems. The root item lists the desktop and each
 * drive, and reading a drive or folder returns its subfolders and then its files, each carrying
 * shell icon bytes. ExplorerIconManager asks shell32 for a path's system icon index, fetches that
 * icon from the jumbo image list and converts it to a byte array. imageCache keeps one such array
 * per file extension and one for all folders. The constructor builds the root, the filters and the
 * commands in that order. CanRead claims drives, folders and the root with high priority.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace WelleNo.Arcgis.Controls.Model.Reader
{
    public class WindowFileSystemReader : IStorageItemReader
    {
        /// <summary>
        /// Wraps the shell icon calls; both public entry points swallow every exception and return
        /// an empty result instead, so callers never see a failed lookup.
        /// </summary>
        protected static class ExplorerIconManager {

            /// <summary>
            /// Same sizes as the SizeConst literals used in SHFILEINFO below.
            /// </summary>
            private const int MAX_PATH = 260;
            private const int MAX_TYPE = 80;

            /// <summary>
            /// Sequential layout with fixed-length inline string buffers so the shell can fill the
            /// struct in place; CharSet.Auto must agree with the CharSet on the SHGetFileInfo
            /// import.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            public struct SHFILEINFO {
                public IntPtr hIcon;
                public int iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                public string szTypeName;
                /// <summary>
                /// The bool argument is ignored; the constructor exists so the strings start as
                /// empty rather than null.
                /// </summary>
                public SHFILEINFO(bool b) {
                    hIcon = IntPtr.Zero;
                    iIcon = 0;
                    dwAttributes = 0U;
                    szDisplayName = "";
                    szTypeName = "";
                }
            }

            /// <summary>
            /// Bit flags for SHGetFileInfo; LargeIcon is zero, so it is implied whenever SmallIcon
            /// is absent. Only Icon is used below.
            /// </summary>
            [Flags]
            public enum SHGFI : int {
                Icon = 0x000000100,     // get icon
                DisplayName = 0x000000200,     // get display name
                TypeName = 0x000000400,     // get type name
                Attributes = 0x000000800,     // get attributes
                IconLocation = 0x000001000,     // get icon location
                ExeType = 0x000002000,     // return exe type
                SysIconIndex = 0x000004000,     // get system icon index
                LinkOverlay = 0x000008000,     // put a link overlay on icon
                Selected = 0x000010000,     // show icon in selected state
                Attr_Specified = 0x000020000,     // get only specified attributes
                LargeIcon = 0x000000000,     // get large icon
                SmallIcon = 0x000000001,     // get small icon
                OpenIcon = 0x000000002,     // get open icon
                ShellIconSize = 0x000000004,     // get shell size icon
                PIDL = 0x000000008,     // pszPath is a pidl
                UseFileAttributes = 0x000000010,     // use passed dwFileAttribute
                AddOverlays = 0x000000020,     // apply the appropriate overlays
                OverlayIndex = 0x000000040,     // Get the index of the overlay
            }
            [DllImport("shell32.dll", CharSet = CharSet.Auto)]
            private static extern int SHGetFileInfo(string pszPath, int dwFileAttributes, out SHFILEINFO psfi, uint cbfileInfo, SHGFI uFlags);
            /// <summary>
            /// Imported by ordinal rather than by name; fills ppv with the image list whose
            /// interface is chosen by riid.
            /// </summary>
            [DllImport("shell32.dll", EntryPoint = "#727")]
            private static extern int SHGetImageList(int iImageList, ref Guid riid, ref IImageList ppv);
            /// <summary>
            /// Frees an icon handle; used both for the throwaway handle from SHGetFileInfo and for
            /// the jumbo handle after conversion.
            /// </summary>
            [DllImport("user32")]
            private static extern int DestroyIcon(IntPtr hIcon);
            /// <summary>
            /// Goes through an HBITMAP to produce a WPF BitmapSource, then freezes it so it becomes
            /// read-only and usable from other threads.
            /// </summary>
            private static BitmapSource IconSource(Icon ic, bool maybeMinIcon) {
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHBitmap(GetBitmap(ic, maybeMinIcon).GetHbitmap(), IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                bitmapSource.Freeze();
                return bitmapSource;
            }
            /// <summary>
            /// maybeMinIcon has no effect; the full icon is always converted.
            /// </summary>
            private static Bitmap GetBitmap(Icon ic, bool maybeMinIcon) {
                return ic.ToBitmap();
            }
            /// <summary>
            /// Copies the top-left sizeReal square and draws it centred on a new itemSize canvas.
            /// For example, a 256x256 canvas and sizeReal 48 place the copy at (104,104). The
            /// transparent pen leaves no visible border.
            /// </summary>
            private static Bitmap MakeBorder(System.Drawing.Size itemSize, Bitmap bmpSource, int sizeReal) {
                using var source = bmpSource.Clone(new Rectangle(0, 0, sizeReal, sizeReal), bmpSource.PixelFormat);
                Bitmap bmp = new(itemSize.Width, itemSize.Height);
                using (Graphics g = Graphics.FromImage(bmp)) {
                    g.DrawRectangle(Pens.Transparent, 0, 0, itemSize.Width - 1, itemSize.Height - 1);
                    System.Drawing.Point p = new(bmp.Width / 2 - source.Width / 2, bmp.Width / 2 - source.Width / 2);
                    g.DrawImage(source, p);
                }
                return bmp;
            }
            /// <summary>
            /// Estimates the painted extent of an icon that may sit in the top-left corner of a
            /// larger transparent bitmap. First it scans the middle row from the right, then the
            /// lower half of the middle column from the bottom, and keeps the larger opaque index.
            /// If the middle row is fully transparent, it walks the diagonal from 48 instead. For
            /// example, a 256x256 bitmap holding only a 48x48 icon returns 48 there. If nothing is
            /// found, it falls back to the larger dimension.
            /// </summary>
            private static int CalcRealSize(Bitmap bmp) {
                int hw = bmp.Width / 2;
                int hh = bmp.Height / 2;
                int s = 0;
                for (int i = bmp.Width - 1; i > 0; i--) {
                    if (bmp.GetPixel(i, hh).A != 0) {
                        s = i;
                        break;
                    }
                }
                if (s != 0) {
                    for (int i = bmp.Height - 1; i > hh; i--) {
                        if (bmp.GetPixel(hw, i).A != 0) {
                            s = Math.Max(i, s);
                            break;
                        }
                    }
                } else {
                    for (int i = 48; i < bmp.Width; i++) {
                        if (bmp.GetPixel(i, i).A == 0 &&
                            bmp.GetPixel(i - 1, i).A == 0 &&
                            bmp.GetPixel(i, i - 1).A == 0) {
                            return i;
                        }
                    }
                }
                if (s == 0) {
                    return Math.Max(bmp.Width, bmp.Height);
                }
                return s;
            }
            /// <summary>
            /// Read once at type initialisation through reflection on a non-public static property
            /// of SystemParameters.
            /// </summary>
            private static readonly int dpi = (int)typeof(SystemParameters).GetProperty("DpiX", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null, null);
            private static double dpiCoef = dpi / 76.0;
            /// <summary>
            /// Ratio to 96 dpi, e.g. 1.5 at 144 dpi; dpiCoef divides the same value by 76.
            /// </summary>
            private static double dpiCoef2 = dpi / 96.0;
            /// <summary>
            /// One shared buffer that each GetFileIcon call overwrites, so the fields read after a
            /// call belong to the latest path looked up.
            /// </summary>
            private static SHFILEINFO info = new(true);
            /// <summary>
            /// Passed to SHGetFileInfo so the shell knows how large the info buffer is.
            /// </summary>
            private static readonly uint cbFileInfo = (uint)Marshal.SizeOf(info);
            private static readonly SHGFI flags = SHGFI.Icon;
            /// <summary>
            /// Interface identifier passed by reference to SHGetImageList, selecting which
            /// image-list interface is returned into il.
            /// </summary>
            private static Guid guil = new("192B9D83-50FC-457B-90A0-2B82A8B5DAE1");
            /// <summary>
            /// Combined drawing flags passed to IImageList.GetIcon when the jumbo icon is copied.
            /// </summary>
            private static readonly int flagListImage = 0x00000020 | 0x00000001;
            /// <summary>
            /// Only info.iIcon, the system image index, is needed from SHGetFileInfo, so the icon
            /// handle it also returns is destroyed at once. The returned Icon wraps hIcon without
            /// owning it, so the caller must still call DestroyIcon on hIcon after disposing the
            /// Icon.
            /// </summary>
            private static Icon GetFileIcon(string path, out IntPtr hIcon) {
                // Get the system icon index associated with the file path
                SHGetFileInfo(path, 0x00000100, out info, cbFileInfo, flags);
                if (info.hIcon != IntPtr.Zero) {
                    DestroyIcon(info.hIcon);
                }
                // now get the jumbo – HiDPi supported Icon
                hIcon = GetJumboIcon(info.iIcon);
                return System.Drawing.Icon.FromHandle(hIcon);
            }
            /// <summary>
            /// If SHGetImageList does not set il, the GetIcon call throws a NullReferenceException,
            /// which the try blocks in GetLargeIcon and GetLargeIconByte absorb.
            /// </summary>
            private static IntPtr GetJumboIcon(int iImage) {
                IImageList il = null;
                // get the IImageList
                SHGetImageList(0x00000004, ref guil, ref il);
                //SHIL_JUMBO      = 4, // The image size is normally 256x256 pixels.
                IntPtr hIcon = IntPtr.Zero;
                //Copies the handle of the icon that represents the image specified by index in the specified image list.
                il.GetIcon(iImage, flagListImage, ref hIcon);
                return hIcon;
            }
            /// <summary>
            /// Converts the bitmap to bytes through System.Drawing.ImageConverter; maybeMinIcon has
            /// no effect.
            /// </summary>
            private static byte[] IconByte(Icon ic, bool maybeMinIcon) {
                System.Drawing.ImageConverter converter = new();
                return (byte[])converter.ConvertTo(GetBitmap(ic, maybeMinIcon), typeof(byte[]));
            }
            /// <summary>
            /// Returns an empty BitmapImage on any failure. On success the Icon is disposed and the
            /// jumbo handle destroyed after conversion, because the Icon from FromHandle does not
            /// free it.
            /// </summary>
            public static BitmapSource GetLargeIcon(string fileName, bool maybeSmall) {
                try {
                    //Get the large icon. 
                    IntPtr hIcon;
                    Icon myIcon = ExplorerIconManager.GetFileIcon(fileName, out hIcon);
                    // Get System.Drawing.Bitmap from System.Drawing.Icon that we got
                    BitmapSource bitampSoure = ExplorerIconManager.IconSource(myIcon, maybeSmall);
                    myIcon.Dispose();
                    ExplorerIconManager.DestroyIcon(hIcon);
                    return bitampSoure;
                } catch (Exception) {
                }
                return new BitmapImage();
            }
            /// <summary>
            /// Byte-array twin of GetLargeIcon: the same handle cleanup, and an empty array on any
            /// failure, which ReadStorageItems then caches like a real icon.
            /// </summary>
            public static byte[] GetLargeIconByte(string fileName, bool maybeSmall) {
                try {
                    //Get the large icon. 
                    IntPtr hIcon;
                    Icon myIcon = ExplorerIconManager.GetFileIcon(fileName, out hIcon);
                    // Get System.Drawing.Bitmap from System.Drawing.Icon that we got
                    byte[] bitampSoure = ExplorerIconManager.IconByte(myIcon, maybeSmall);
                    myIcon.Dispose();
                    ExplorerIconManager.DestroyIcon(hIcon);
                    return bitampSoure;
                } catch {

                }
                return new byte[] { };
            }
        }
        /// <summary>
        /// Managed mirrors of the native structures named in the IImageList method signatures
        /// below; their field order must stay as declared.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct IMAGEINFO {
            public IntPtr hbmImage;
            public IntPtr hbmMask;
            public int Unused1;
            public int Unused2;
            public RECT rcImage;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct IMAGELISTDRAWPARAMS {
            public int cbSize;
            public IntPtr himl;
            public int i;
            public IntPtr hdcDst;
            public int x;
            public int y;
            public int cx;
            public int cy;
            public int xBitmap;        // x offest from the upperleft of bitmap
            public int yBitmap;        // y offset from the upperleft of bitmap
            public int rgbBk;
            public int rgbFg;
            public int fStyle;
            public int dwRop;
            public int fState;
            public int Frame;
            public int crEffect;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct POINT {
            private readonly int x;
            private readonly int y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }
        /// <summary>
        /// COM interface declared as IUnknown-based, so the runtime calls methods by vtable slot:
        /// the declaration order must match the native interface exactly, or calls land on the
        /// wrong method. PreserveSig returns HRESULTs as ints instead of throwing. Only GetIcon is
        /// called in this class.
        /// </summary>
        [ComImportAttribute()]
        [GuidAttribute("46EB5926-582E-4017-9FDF-E8998DAA0950")]
        [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IImageList {

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Add(IntPtr hbmImage, IntPtr hbmMask, ref int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int ReplaceIcon(int i, IntPtr hicon, ref int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetOverlayImage(int iImage, int iOverlay);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Replace(int i, IntPtr hbmImage, IntPtr hbmMask);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int AddMasked(IntPtr hbmImage, int crMask, ref int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Draw(ref IMAGELISTDRAWPARAMS pimldp);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Remove(int i);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetIcon(int i, int flags, ref IntPtr picon);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetImageInfo(int i, ref IMAGEINFO pImageInfo);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Copy(int iDst, IImageList punkSrc, int iSrc, int uFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Merge(int i1, IImageList punk2, int i2, int dx, int dy, ref Guid riid, ref IntPtr ppv);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int Clone(ref Guid riid, ref IntPtr ppv);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetImageRect(int i, ref RECT prc);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetIconSize(ref int cx, ref int cy);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetIconSize(int cx, int cy);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetImageCount(ref int pi);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetImageCount(int uNewCount);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetBkColor(int clrBk, ref int pclr);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetBkColor(ref int pclr);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int BeginDrag(int iTrack, int dxHotspot, int dyHotspot);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int EndDrag();

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int DragEnter(IntPtr hwndLock, int x, int y);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int DragLeave(IntPtr hwndLock);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int DragMove(int x, int y);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int SetDragCursorImage(ref IImageList punk, int iDrag, int dxHotspot, int dyHotspot);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int DragShowNolock(int fShow);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetDragImage(ref POINT ppt, ref POINT pptHotspot, ref Guid riid, ref IntPtr ppv);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetItemFlags(int i, ref int dwFlags);

            [MethodImpl(MethodImplOptions.PreserveSig)]
            int GetOverlayImage(int iOverlay, ref int piIndex);
        }

        /// <summary>
        /// Icon bytes keyed by file extension, with the key 文件夹 shared by all folders. Every folder
        /// therefore reuses the first folder's icon, and every file with the same extension reuses
        /// one icon. Keys compare case-sensitively, so .PDF and .pdf are fetched separately. The
        /// cache lives as long as the reader and is never cleared.
        /// </summary>
        private readonly Dictionary<string, byte[]> imageCache = new();
        /// <summary>
        /// These virtual calls run overrides before any derived constructor body, so an override
        /// must not depend on state that a derived constructor sets.
        /// </summary>
        public WindowFileSystemReader()
        {
            OnRootStorageItemInit();
            OnFiltersInit();
            OnCommandsInit();
        }

        /// <summary>
        /// An item with this name and a null Source is treated as the root by ReadStorageItems and
        /// CanRead.
        /// </summary>
        protected virtual string RootItemName => "计算机文件";

        public StorageItem RootItem { get; protected set; }

        public ObservableCollection<StorageItemFilter> Filters { get; protected set; }

        public ObservableCollection<StorageItemCommand> Commands { get; protected set; }

        /// <summary>
        /// The root is rebuilt on each read, so drives added since the last read appear, and its
        /// Items are returned. A drive is read through its root directory and a folder directly;
        /// any other item yields an empty list. Folders are listed before files. Each enumeration
        /// has its own try, so a failure while listing files still keeps the folders already added.
        /// </summary>
        public virtual IReadOnlyList<StorageItem> ReadStorageItems(StorageItem storageItem)
        {
            List<StorageItem> items = new();
            if (storageItem.Name == RootItemName && storageItem.Source == null)
            {
                OnRootStorageItemInit();
                return RootItem.Items;
            }
            DirectoryInfo directoryInfo = null;
            if (storageItem.Source is DriveInfo drive)
            {
                directoryInfo = drive.RootDirectory;
            } else if (storageItem.Source is DirectoryInfo di)
            {
                directoryInfo = di;
            }
            if (directoryInfo != null)
            {
                try
                {
                    // Select is lazy, but AddRange runs it inside the try, so errors from building
                    // items are caught here too.
                    items.AddRange(directoryInfo.GetDirectories().Select(p =>
                    {
                        if (!imageCache.TryGetValue("文件夹", out byte[] image))
                        {
                            image = ExplorerIconManager.GetLargeIconByte(p.FullName, true);
                            imageCache["文件夹"] = image;
                        }
                        return new StorageItem
                        {
                            Name = p.Name,
                            Icon = image,
                            Source = p,
                            SourceType = "文件夹",
                            ModifyDate = p.LastWriteTime,
                        };
                    }));
                }
                catch (UnauthorizedAccessException) { }
                catch (Exception ex)
                {

                }
                try
                {
                    // SourceType is built from the extension, e.g. report.PDF gives Extension .PDF
                    // and SourceType "PDF 文件".
                    items.AddRange(directoryInfo.GetFiles().Select(p =>
                    {
                        if (!imageCache.TryGetValue(p.Extension, out byte[] image))
                        {
                            image = ExplorerIconManager.GetLargeIconByte(p.FullName, true);
                            imageCache[p.Extension] = image;
                        }
                        return new StorageItem
                        {
                            Name = p.Name,
                            Icon = image,
                            Source = p,
                            SourceType = p.Extension.Replace(".", "") + " 文件",
                            Size = p.Length,
                            ModifyDate = p.LastWriteTime
                        };
                    }));
                }
                catch (UnauthorizedAccessException) { }
                catch (Exception ex)
                {

                }
            }
            return items;
        }

        /// <summary>
        /// Drives, folders and the root get High priority with this reader; anything else, such as
        /// a FileInfo item, gets Low with a null reader.
        /// </summary>
        public virtual CanReadResult CanRead(StorageItem storageItem)
        {
            bool canOpen = storageItem.Source is DirectoryInfo || storageItem.Source is DriveInfo ||
                (storageItem.Name == RootItemName && storageItem.Source == null);
            return new CanReadResult(canOpen, canOpen ? StorageItemReadPriority.High : StorageItemReadPriority.Low, canOpen ? this : null);
        }

        protected virtual void OnCommandsInit()
        {
            ObservableCollection<StorageItemCommand> commands = new();
            commands.Add(new WelleNo.Arcgis.Controls.Model.Command.WindowsFileSystemCreateFolderCommand());
            commands.Add(new WelleNo.Arcgis.Controls.Model.Command.WindowsFileSystemDeleteCommand());

            Commands = commands;
        }

        /// <summary>
        /// Filters is assigned before the filters are added, and the list keeps the order in which
        /// they are added below. Each reader gets its own filter instances.
        /// </summary>
        protected virtual void OnFiltersInit()
        {
            ObservableCollection<StorageItemFilter> filters = new ObservableCollection<StorageItemFilter>();
            Filters = filters;
            filters.Add(new Filter.WindowFileSystemAllFileFilter());
            filters.Add(new Filter.WindowFileSystemShpFilter());
            filters.Add(new Filter.WindowFileSystemRasterFilter());
            filters.Add(new Filter.WindowFileSystemGdbFilter());
            filters.Add(new Filter.WindowFileSystemMdbFilter());
            filters.Add(new Filter.WindowFileSystemCadFilter());
            filters.Add(new Filter.WindowFileSystemMxdFilter());
            filters.Add(new Filter.WindowFileSystemLayoutFilter());
        }
        /// <summary>
        /// The root's Icon is a character string, while its children carry icon byte arrays. The
        /// desktop comes first, followed by the drives in the order DriveInfo.GetDrives returns
        /// them.
        /// </summary>
        protected virtual void OnRootStorageItemInit()
        {
            StorageItem root = new StorageItem
            {
                Name = RootItemName,
                Icon = "\uf71E",
                Items = new ObservableCollection<StorageItem>(),
            };
            RootItem = root;

            string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            root.Items.Add(new StorageItem
            {
                Name = "桌面",
                Icon = ExplorerIconManager.GetLargeIconByte(desktopPath, true),
                Source = new DirectoryInfo(desktopPath),
                SourceType = "文件夹"
            });
            foreach (var di in DriveInfo.GetDrives())
            {
                root.Items.Add(new StorageItem
                {
                    Name = di.Name,
                    Icon = ExplorerIconManager.GetLargeIconByte(di.RootDirectory.FullName, true),
                    Source = di,
                    SourceType = "磁盘",
                });
                // TotalSize throws for a drive that is not ready, such as an empty disc drive; the
                // catch leaves Size unset on the item just added, which Last() refers to.
                try
                {
                    root.Items.Last().Size = di.TotalSize;
                } catch (Exception ex)
                {

                }
            }
        }
    }
}
