// Stand-in for the event argument classes and handler delegates of the ArcGIS map and page-layout
// controls (ESRI.ArcGIS.Controls).
namespace ESRI.ArcGIS.Controls
{
    public class IMapControlEvents2_OnMouseDownEvent
    {
        public int button, shift, x, y;
        public double mapX, mapY;
        public IMapControlEvents2_OnMouseDownEvent(int button, int shift, int x, int y, double mapX, double mapY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY;
        }
    }

    public class IMapControlEvents2_OnMouseUpEvent
    {
        public int button, shift, x, y;
        public double mapX, mapY;
        public IMapControlEvents2_OnMouseUpEvent(int button, int shift, int x, int y, double mapX, double mapY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY;
        }
    }

    public class IMapControlEvents2_OnMouseMoveEvent
    {
        public int button, shift, x, y;
        public double mapX, mapY;
        public IMapControlEvents2_OnMouseMoveEvent(int button, int shift, int x, int y, double mapX, double mapY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY;
        }
    }

    public class IMapControlEvents2_OnDoubleClickEvent
    {
        public int button, shift, x, y;
        public double mapX, mapY;
        public IMapControlEvents2_OnDoubleClickEvent(int button, int shift, int x, int y, double mapX, double mapY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.mapX = mapX; this.mapY = mapY;
        }
    }

    /// <summary>
    /// This stub carries only newEnvelope, while the library's event also has displayTransformation
    /// and sizeChanged fields.
    /// </summary>
    public class IMapControlEvents2_OnExtentUpdatedEvent
    {
        public object newEnvelope;
        public IMapControlEvents2_OnExtentUpdatedEvent(object newEnvelope) { this.newEnvelope = newEnvelope; }
    }

    public class IPageLayoutControlEvents_OnMouseDownEvent
    {
        public int button, shift, x, y;
        public double pageX, pageY;
        public IPageLayoutControlEvents_OnMouseDownEvent(int button, int shift, int x, int y, double pageX, double pageY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.pageX = pageX; this.pageY = pageY;
        }
    }

    public class IPageLayoutControlEvents_OnDoubleClickEvent
    {
        public int button, shift, x, y;
        public double pageX, pageY;
        public IPageLayoutControlEvents_OnDoubleClickEvent(int button, int shift, int x, int y, double pageX, double pageY)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y; this.pageX = pageX; this.pageY = pageY;
        }
    }

    public delegate void IMapControlEvents2_Ax_OnMouseDownEventHandler(object sender, IMapControlEvents2_OnMouseDownEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseUpEventHandler(object sender, IMapControlEvents2_OnMouseUpEvent e);
    public delegate void IMapControlEvents2_Ax_OnMouseMoveEventHandler(object sender, IMapControlEvents2_OnMouseMoveEvent e);
    public delegate void IMapControlEvents2_Ax_OnDoubleClickEventHandler(object sender, IMapControlEvents2_OnDoubleClickEvent e);
    public delegate void IMapControlEvents2_Ax_OnExtentUpdatedEventHandler(object sender, IMapControlEvents2_OnExtentUpdatedEvent e);
    public delegate void IPageLayoutControlEvents_Ax_OnMouseDownEventHandler(object sender, IPageLayoutControlEvents_OnMouseDownEvent e);
    public delegate void IPageLayoutControlEvents_Ax_OnDoubleClickEventHandler(object sender, IPageLayoutControlEvents_OnDoubleClickEvent e);
}
