// Stand-in for the style gallery classes of ESRI.ArcGIS.Display, which preview a symbol of their kind
// onto a device context: here the preview leaves the picture blank (nothing is drawn).
namespace ESRI.ArcGIS.Display
{
    public interface IStyleGalleryClass
    {
        string Name { get; }
        void Preview(object item, int hDC, ref tagRECT rectangle);
    }

    public abstract class StyleGalleryClassBase : IStyleGalleryClass
    {
        public abstract string Name { get; }

        public void Preview(object item, int hDC, ref tagRECT rectangle) { }
    }

    public class MarkerSymbolStyleGalleryClass : StyleGalleryClassBase { public override string Name => "Marker Symbols"; }
    public class MarkerSymbolStyleGalleryClassClass : MarkerSymbolStyleGalleryClass { }
    public class LineSymbolStyleGalleryClass : StyleGalleryClassBase { public override string Name => "Line Symbols"; }
    public class LineSymbolStyleGalleryClassClass : LineSymbolStyleGalleryClass { }
    public class FillSymbolStyleGalleryClass : StyleGalleryClassBase { public override string Name => "Fill Symbols"; }
    public class FillSymbolStyleGalleryClassClass : FillSymbolStyleGalleryClass { }
}
