// Stand-in for ESRI.ArcGIS.Framework: the style gallery (the style files registered with it; no style
// file is read, so it lists no items) and the COM property sheet (it keeps its title and pages and
// takes categories without keeping them; no page can be shown, so editing says so and changes nothing).
using System.Collections.Generic;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Display
{
    public interface IEnumStyleGalleryItem
    {
        void Reset();
        IStyleGalleryItem Next();
    }

    public interface IStyleGallery
    {
        IEnumStyleGalleryItem get_Items(string className, string styleSet, string category);
    }

    public interface IStyleGalleryStorage
    {
        int FileCount { get; }
        string get_File(int index);
        void AddFile(string path);
    }
}

namespace ESRI.ArcGIS.Framework
{
    public class EnumStyleGalleryItem : IEnumStyleGalleryItem
    {
        private readonly List<IStyleGalleryItem> items;
        private int index;
        public EnumStyleGalleryItem(IEnumerable<IStyleGalleryItem> items) { this.items = new List<IStyleGalleryItem>(items); }
        public void Reset() => index = 0;
        public IStyleGalleryItem Next() => index < items.Count ? items[index++] : null;
    }

    public class StyleGallery : IStyleGallery, IStyleGalleryStorage
    {
        private readonly List<string> files = new List<string>();
        public int FileCount => files.Count;
        public string get_File(int index) => files[index];
        public void AddFile(string path) { if (!files.Contains(path)) files.Add(path); }

        /// <summary>
        /// Style files are not read by the stand-in, so no items are listed.
        /// </summary>
        public IEnumStyleGalleryItem get_Items(string className, string styleSet, string category) => new EnumStyleGalleryItem(new IStyleGalleryItem[0]);
    }

    public class StyleGalleryClass : StyleGallery { }

    public interface IPropertyPage
    {
    }

    public interface IComPropertySheet
    {
        string Title { get; set; }
        void AddCategoryID(UID categoryID);
        void AddPage(IPropertyPage page);
        bool EditProperties(ISet objects, int hParentWnd);
    }

    public class ComPropertySheet : IComPropertySheet
    {
        public string Title { get; set; }
        public List<IPropertyPage> Pages { get; } = new List<IPropertyPage>();
        public void AddCategoryID(UID categoryID) { }
        public void AddPage(IPropertyPage page) => Pages.Add(page);

        /// <summary>
        /// No property pages exist in the stand-in: the user is told so and nothing is edited.
        /// </summary>
        public bool EditProperties(ISet objects, int hParentWnd)
        {
            System.Windows.Forms.MessageBox.Show("Layer property pages are not available in the ArcGIS stand-in.", Title);
            return false;
        }
    }

    public class ComPropertySheetClass : ComPropertySheet { }
}
