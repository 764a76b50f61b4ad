// Stand-in for the ArcGIS symbology control (ESRI.ArcGIS.Controls AxSymbologyControl): a WinForms
// control keeping one gallery per style class and the style files loaded. The style files themselves
// are not read, so a gallery holds the items the code adds; selecting an item raises OnItemSelected.
// Previews are blank bitmaps of the asked size.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Controls
{
    public enum esriSymbologyStyleClass
    {
        esriStyleClassFillSymbols = 0,
        esriStyleClassLineSymbols = 1,
        esriStyleClassMarkerSymbols = 2,
        esriStyleClassTextSymbols = 3,
        esriStyleClassNorthArrows = 4,
        esriStyleClassScaleBars = 5,
        esriStyleClassScaleTexts = 6,
        esriStyleClassBackgrounds = 7,
        esriStyleClassBorders = 8,
        esriStyleClassShadows = 9
    }

    public interface ISymbologyStyleClass
    {
        esriSymbologyStyleClass StyleClass { get; }
        int get_ItemCount(object category);
        IStyleGalleryItem GetItem(int index);
        IStyleGalleryItem GetSelectedItem();
        void AddItem(IStyleGalleryItem item, int index);
        void RemoveItem(int index);
        void SelectItem(int index);
        void UnselectItem();
        stdole.IPictureDisp PreviewItem(IStyleGalleryItem item, int width, int height);
    }

    public class ISymbologyControlEvents_OnItemSelectedEvent
    {
        public object styleGalleryItem;
        public ISymbologyControlEvents_OnItemSelectedEvent(object styleGalleryItem) { this.styleGalleryItem = styleGalleryItem; }
    }

    public class ISymbologyControlEvents_OnDoubleClickEvent
    {
        public int button, shift, x, y;
        public ISymbologyControlEvents_OnDoubleClickEvent(int button, int shift, int x, int y)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y;
        }
    }

    public class ISymbologyControlEvents_OnStyleClassChangedEvent
    {
        public object symbologyStyleClass;
        public ISymbologyControlEvents_OnStyleClassChangedEvent(object symbologyStyleClass) { this.symbologyStyleClass = symbologyStyleClass; }
    }

    public delegate void ISymbologyControlEvents_Ax_OnItemSelectedEventHandler(object sender, ISymbologyControlEvents_OnItemSelectedEvent e);
    public delegate void ISymbologyControlEvents_Ax_OnDoubleClickEventHandler(object sender, ISymbologyControlEvents_OnDoubleClickEvent e);
    public delegate void ISymbologyControlEvents_Ax_OnStyleClassChangedEventHandler(object sender, ISymbologyControlEvents_OnStyleClassChangedEvent e);

    public class AxSymbologyControl : Control
    {
        private readonly Dictionary<esriSymbologyStyleClass, SymbologyStyleClass> classes = new Dictionary<esriSymbologyStyleClass, SymbologyStyleClass>();
        private readonly List<string> styleFiles = new List<string>();
        private esriSymbologyStyleClass styleClass;

        public AxSymbologyControl()
        {
            // Shift is always 0 here, and every button other than left is reported as 2, unlike
            // ArcGIS, which passes the shift state and reports the middle button as 4.
            base.MouseDoubleClick += (s, e) => OnDoubleClick?.Invoke(this, new ISymbologyControlEvents_OnDoubleClickEvent(e.Button == MouseButtons.Left ? 1 : 2, 0, e.X, e.Y));
        }

        public esriSymbologyStyleClass StyleClass
        {
            get => styleClass;
            set
            {
                styleClass = value;
                OnStyleClassChanged?.Invoke(this, new ISymbologyControlEvents_OnStyleClassChangedEvent(GetStyleClass(value)));
            }
        }

        public IReadOnlyList<string> StyleFiles => styleFiles;

        public ISymbologyStyleClass GetStyleClass(esriSymbologyStyleClass styleClass)
        {
            if (!classes.TryGetValue(styleClass, out var c))
            {
                c = new SymbologyStyleClass(this, styleClass);
                classes[styleClass] = c;
            }
            return c;
        }

        public void LoadStyleFile(string fileName)
        {
            if (!styleFiles.Contains(fileName)) styleFiles.Add(fileName);
        }

        public void LoadDesktopStyleFile(string fileName) => LoadStyleFile(fileName);

        public void RemoveFile(string fileName) => styleFiles.Remove(fileName);

        public void Clear()
        {
            styleFiles.Clear();
            classes.Clear();
        }

        public new event ISymbologyControlEvents_Ax_OnItemSelectedEventHandler OnItemSelected;
        public new event ISymbologyControlEvents_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public new event ISymbologyControlEvents_Ax_OnStyleClassChangedEventHandler OnStyleClassChanged;

        internal void RaiseItemSelected(IStyleGalleryItem item) => OnItemSelected?.Invoke(this, new ISymbologyControlEvents_OnItemSelectedEvent(item));

        private class SymbologyStyleClass : ISymbologyStyleClass
        {
            private readonly AxSymbologyControl control;
            private readonly List<IStyleGalleryItem> items = new List<IStyleGalleryItem>();
            private int selected = -1;

            public SymbologyStyleClass(AxSymbologyControl control, esriSymbologyStyleClass styleClass)
            {
                this.control = control;
                StyleClass = styleClass;
            }

            public esriSymbologyStyleClass StyleClass { get; }
            /// <summary>
            /// The category argument is ignored, so this counts every item in the gallery, whereas
            /// ArcGIS counts only the items of the given category.
            /// </summary>
            public int get_ItemCount(object category) => items.Count;
            public IStyleGalleryItem GetItem(int index) => index >= 0 && index < items.Count ? items[index] : null;
            public IStyleGalleryItem GetSelectedItem() => GetItem(selected);

            public void AddItem(IStyleGalleryItem item, int index)
            {
                if (index < 0 || index > items.Count) items.Add(item);
                else items.Insert(index, item);
            }

            public void RemoveItem(int index) => items.RemoveAt(index);

            /// <summary>An index past the gallery selects nothing and raises nothing.</summary>
            public void SelectItem(int index)
            {
                if (index < 0 || index >= items.Count) return;
                selected = index;
                control.RaiseItemSelected(items[index]);
            }

            public void UnselectItem() => selected = -1;

            public stdole.IPictureDisp PreviewItem(IStyleGalleryItem item, int width, int height)
            {
                using (var bitmap = new Bitmap(width > 0 ? width : 1, height > 0 ? height : 1))
                    return new stdole.StdPicture(bitmap.GetHbitmap().ToInt32());
            }
        }
    }
}
