// Stand-in for the ArcGIS table-of-contents control (ESRI.ArcGIS.Controls AxTOCControl): a WinForms
// control bound to a buddy map control, forwarding its mouse events. It draws no entries, so hit
// tests and the selected item find nothing.
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;

namespace ESRI.ArcGIS.Controls
{
    public enum esriTOCControlItem
    {
        esriTOCControlItemNone = 0,
        esriTOCControlItemMap = 1,
        esriTOCControlItemLayer = 2,
        esriTOCControlItemHeading = 3,
        esriTOCControlItemLegendClass = 4
    }

    public class ITOCControlEvents_OnDoubleClickEvent
    {
        public int button, shift, x, y;
        public ITOCControlEvents_OnDoubleClickEvent(int button, int shift, int x, int y)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y;
        }
    }

    public class ITOCControlEvents_OnMouseDownEvent
    {
        public int button, shift, x, y;
        public ITOCControlEvents_OnMouseDownEvent(int button, int shift, int x, int y)
        {
            this.button = button; this.shift = shift; this.x = x; this.y = y;
        }
    }

    public delegate void ITOCControlEvents_Ax_OnDoubleClickEventHandler(object sender, ITOCControlEvents_OnDoubleClickEvent e);
    public delegate void ITOCControlEvents_Ax_OnMouseDownEventHandler(object sender, ITOCControlEvents_OnMouseDownEvent e);

    public class AxTOCControl : Control
    {
        public AxTOCControl()
        {
            base.MouseDown += (s, e) => OnMouseDown?.Invoke(this, new ITOCControlEvents_OnMouseDownEvent(Button(e), 0, e.X, e.Y));
            base.MouseDoubleClick += (s, e) => OnDoubleClick?.Invoke(this, new ITOCControlEvents_OnDoubleClickEvent(Button(e), 0, e.X, e.Y));
        }

        public object Buddy { get; private set; }
        public bool EnableLayerDragDrop { get; set; }
        public IActiveView ActiveView => (Buddy as IHookControl)?.ActiveView;

        public void SetBuddyControl(object buddy) => Buddy = buddy;

        /// <summary>Nothing is drawn, so no point hits an entry.</summary>
        public void HitTest(int x, int y, ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data)
        {
            itemType = esriTOCControlItem.esriTOCControlItemNone;
            basicMap = null; layer = null; unk = null; data = null;
        }

        public void GetSelectedItem(ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data)
        {
            HitTest(0, 0, ref itemType, ref basicMap, ref layer, ref unk, ref data);
        }

        public new void Update() => Invalidate();

        public new event ITOCControlEvents_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public new event ITOCControlEvents_Ax_OnMouseDownEventHandler OnMouseDown;

        private static int Button(MouseEventArgs e) => e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0;
    }
}
