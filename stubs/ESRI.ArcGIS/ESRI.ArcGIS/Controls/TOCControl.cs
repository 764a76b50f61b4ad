// Stand-in for the ArcGIS table-of-contents control (ESRI.ArcGIS.Controls AxTOCControl): a WinForms
// control bound to a buddy map control, forwarding its mouse events. It lists the buddy's map, its
// layers (group members indented) and the legend classes of their renderers as rows of text, scrolling
// when they outgrow it; a hit test answers the row under the point, and the last clicked row is the
// selected item.
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;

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

    public class AxTOCControl : ScrollableControl
    {
        private const int RowHeight = 18;
        private Row selected = new Row();

        /// <summary>One line of the list: what it shows and what a hit on it answers.</summary>
        private class Row
        {
            public esriTOCControlItem Type;
            public IBasicMap Map;
            public ILayer Layer;
            public object Unk, Data;
            public int Indent;
            public string Text;
        }

        public AxTOCControl()
        {
            base.MouseDown += (s, e) =>
            {
                selected = RowAt(e.Y);
                Invalidate();
                OnMouseDown?.Invoke(this, new ITOCControlEvents_OnMouseDownEvent(Button(e), 0, e.X, e.Y));
            };
            base.MouseDoubleClick += (s, e) => OnDoubleClick?.Invoke(this, new ITOCControlEvents_OnDoubleClickEvent(Button(e), 0, e.X, e.Y));
            // The map raises no change events here, so the list is redrawn twice a second.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint, true);
            AutoScroll = true;
            var timer = new Timer { Interval = 500 };
            timer.Tick += (s, e) => Invalidate();
            timer.Start();
            Disposed += (s, e) => timer.Dispose();
        }

        public object Buddy { get; private set; }
        public bool EnableLayerDragDrop { get; set; }
        public IActiveView ActiveView => (Buddy as IHookControl)?.ActiveView;

        public void SetBuddyControl(object buddy) { Buddy = buddy; Invalidate(); }

        public void HitTest(int x, int y, ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data) =>
            Answer(RowAt(y), ref itemType, ref basicMap, ref layer, ref unk, ref data);

        /// <summary>The row last clicked.</summary>
        public void GetSelectedItem(ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data) =>
            Answer(selected, ref itemType, ref basicMap, ref layer, ref unk, ref data);

        public new void Update() => Invalidate();

        public new event ITOCControlEvents_Ax_OnDoubleClickEventHandler OnDoubleClick;
        public new event ITOCControlEvents_Ax_OnMouseDownEventHandler OnMouseDown;

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var rows = Rows();
            AutoScrollMinSize = new Size(0, rows.Count * RowHeight);
            int top = AutoScrollPosition.Y;
            for (int i = 0; i < rows.Count; i++)
            {
                var bounds = new Rectangle(0, top + i * RowHeight, Width, RowHeight);
                if (ReferenceEquals(rows[i].Layer, selected.Layer) && rows[i].Type == selected.Type && Equals(rows[i].Data, selected.Data) && rows[i].Type != esriTOCControlItem.esriTOCControlItemNone)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, bounds);
                TextRenderer.DrawText(e.Graphics, rows[i].Text, Font, new Point(4 + rows[i].Indent * 16, top + i * RowHeight + 2), ForeColor);
            }
        }

        private static void Answer(Row row, ref esriTOCControlItem itemType, ref IBasicMap basicMap, ref ILayer layer, ref object unk, ref object data)
        {
            itemType = row.Type; basicMap = row.Map; layer = row.Layer; unk = row.Unk; data = row.Data;
        }

        /// <summary>The row under a point of the window, the rows scrolled up by the scroll position.</summary>
        private Row RowAt(int y)
        {
            y -= AutoScrollPosition.Y;
            var rows = Rows();
            return y >= 0 && y / RowHeight < rows.Count ? rows[y / RowHeight] : new Row();
        }

        /// <summary>The map, then each layer from the top with the members of groups below it and the legend classes of its renderer.</summary>
        private List<Row> Rows()
        {
            var rows = new List<Row>();
            if (!(ActiveView?.FocusMap is IBasicMap map)) return rows;
            rows.Add(new Row { Type = esriTOCControlItem.esriTOCControlItemMap, Map = map, Text = map.Name });
            for (int i = 0; i < map.LayerCount; i++) AddLayer(rows, map, map.get_Layer(i), 1);
            return rows;
        }

        private static void AddLayer(List<Row> rows, IBasicMap map, ILayer layer, int indent)
        {
            rows.Add(new Row { Type = esriTOCControlItem.esriTOCControlItemLayer, Map = map, Layer = layer, Indent = indent, Text = layer.Name });
            if (layer is ICompositeLayer group)
                for (int i = 0; i < group.Count; i++) AddLayer(rows, map, group.get_Layer(i), indent + 1);
            if (layer is IGeoFeatureLayer g && g.Renderer != null)
            {
                var legend = new RendererLegendGroup(g.Renderer, layer.Name);
                for (int i = 0; i < legend.ClassCount; i++)
                    rows.Add(new Row { Type = esriTOCControlItem.esriTOCControlItemLegendClass, Map = map, Layer = layer, Unk = legend, Data = i, Indent = indent + 1, Text = legend.get_Class(i).Label });
            }
        }

        private static int Button(MouseEventArgs e) => e.Button == MouseButtons.Left ? 1 : e.Button == MouseButtons.Right ? 2 : e.Button == MouseButtons.Middle ? 4 : 0;
    }

    /// <summary>The legend of a renderer: one class for a simple renderer, one per value for a unique value
    /// renderer; a class's symbol is the one the renderer draws with, so setting it changes the renderer.</summary>
    internal class RendererLegendGroup : ILegendGroup
    {
        private readonly object renderer;
        public RendererLegendGroup(object renderer, string heading) { this.renderer = renderer; Heading = heading; }
        public string Heading { get; set; }
        public int ClassCount => renderer is IUniqueValueRenderer u ? u.ValueCount : renderer is ISimpleRenderer ? 1 : 0;
        public ILegendClass get_Class(int index) =>
            renderer is IUniqueValueRenderer u ? new RendererLegendClass(renderer, u.get_Value(index)) { Label = u.get_Value(index) } : new RendererLegendClass(renderer, null) { Label = Heading };
    }

    internal class RendererLegendClass : ILegendClass
    {
        private readonly object renderer;
        private readonly string key;
        public RendererLegendClass(object renderer, string key) { this.renderer = renderer; this.key = key; }
        public string Label { get; set; }
        public string Description { get; set; }
        public ISymbol Symbol
        {
            get => renderer is IUniqueValueRenderer u ? u.get_Symbol(key) : ((ISimpleRenderer)renderer).Symbol;
            set
            {
                if (renderer is IUniqueValueRenderer u) u.AddValue(key, Label, value);
                else ((ISimpleRenderer)renderer).Symbol = value;
            }
        }
    }
}
