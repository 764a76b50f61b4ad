// Stand-in for the style gallery items of ESRI.ArcGIS.Display (IStyleGalleryItem, ServerStyleGalleryItem):
// a named item holding its symbol or map surround.
namespace ESRI.ArcGIS.Display
{
    public interface IStyleGalleryItem
    {
        string Name { get; set; }
        string Category { get; set; }
        int ID { get; }
        object Item { get; set; }
    }

    public class ServerStyleGalleryItem : IStyleGalleryItem
    {
        private static int lastId;

        public string Name { get; set; }
        public string Category { get; set; }
        public int ID { get; } = System.Threading.Interlocked.Increment(ref lastId);
        public object Item { get; set; }
    }

    public class ServerStyleGalleryItemClass : ServerStyleGalleryItem { }
}
