// Stand-in for the map, its active view and its graphics container (ESRI.ArcGIS.Carto Map): keeps
// layers, the extent with a back/forward history, elements, the feature selection and the map units;
// the scale follows from the extent and the window's width. Nothing is drawn: refreshes only record
// that they were asked for, and drawing into a device context (Output) is refused.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Carto
{
    public interface IActiveView
    {
        IEnvelope Extent { get; set; }
        IEnvelope FullExtent { get; set; }
        IMap FocusMap { get; set; }
        IScreenDisplay ScreenDisplay { get; }
        IExtentStack ExtentStack { get; }
        tagRECT ExportFrame { get; }
        IGraphicsContainer GraphicsContainer { get; }
        void Refresh();
        void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope);
        void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel);
    }

    public interface IExtentStack
    {
        bool CanUndo();
        bool CanRedo();
        void Undo();
        void Redo();
        void Do(IEnvelope extent);
    }

    public interface IGraphicsContainer
    {
        void AddElement(IElement element, int zorder);
        void DeleteElement(IElement element);
        void DeleteAllElements();
        void Reset();
        IElement Next();
        IFrameElement FindFrame(object frameObject);
        IEnumElement LocateElements(IPoint point, double tolerance);
        void UpdateElement(IElement element);
    }

    public interface IGraphicsContainerSelect
    {
        int ElementSelectionCount { get; }
        void SelectElement(IElement element);
        void UnselectAllElements();
        IEnumElement SelectedElements { get; }
    }

    public interface IEnumElement
    {
        void Reset();
        IElement Next();
    }

    public interface IEnumLayer
    {
        void Reset();
        ILayer Next();
    }

    public interface IMap
    {
        string Name { get; set; }
        int LayerCount { get; }
        ILayer get_Layer(int index);
        IEnumLayer get_Layers(UID uid, bool recursive);
        LayersProperty Layers { get; }
        void AddLayer(ILayer layer);
        void AddLayers(IEnumLayer layers, bool autoArrange);
        void DeleteLayer(ILayer layer);
        void ClearLayers();
        void MoveLayer(ILayer layer, int toIndex);
        ISpatialReference SpatialReference { get; set; }
        esriUnits MapUnits { get; set; }
        esriUnits DistanceUnits { get; set; }
        double MapScale { get; set; }
        ISelection FeatureSelection { get; }
        int SelectionCount { get; }
        void SelectByShape(IGeometry shape, ISelectionEnvironment env, bool justOne);
        void SelectFeature(ILayer layer, IFeature feature);
        void ClearSelection();
    }

    public interface ISelection { }
    public interface ISelectionEnvironment { }
    public interface IBasicMap : IMap { }

    public class EnumList<T> : IEnumLayer, IEnumElement where T : class
    {
        private readonly List<T> items;
        private int cursor;
        public EnumList(IEnumerable<T> items) { this.items = items.ToList(); }
        public void Reset() => cursor = 0;
        public T NextItem() => cursor < items.Count ? items[cursor++] : null;
        ILayer IEnumLayer.Next() => NextItem() as ILayer;
        IElement IEnumElement.Next() => NextItem() as IElement;
    }

    /// <summary>Extent history: Do pushes a new extent and drops the redo part.</summary>
    public class ExtentStack : IExtentStack
    {
        private readonly List<IEnvelope> history = new List<IEnvelope>();
        private int current = -1;
        private readonly Action<IEnvelope> apply;
        public ExtentStack(Action<IEnvelope> apply) { this.apply = apply; }
        public bool CanUndo() => current > 0;
        public bool CanRedo() => current < history.Count - 1;
        public void Undo() { if (CanUndo()) apply(history[--current]); }
        public void Redo() { if (CanRedo()) apply(history[++current]); }
        public void Do(IEnvelope extent)
        {
            if (current < history.Count - 1) history.RemoveRange(current + 1, history.Count - current - 1);
            history.Add(extent);
            current = history.Count - 1;
        }
    }

    /// <summary>The active view, graphics container and element selection shared by the map and the page layout.</summary>
    public abstract class ViewBase : IActiveView, IGraphicsContainer, IGraphicsContainerSelect
    {
        protected readonly List<IElement> elements = new List<IElement>();
        private readonly List<IElement> selectedElements = new List<IElement>();
        private readonly DisplayTransformation transformation;
        private int cursor;
        private IEnvelope fullExtent;

        protected ViewBase()
        {
            transformation = new DisplayTransformation(() => DeviceFrame);
            ScreenDisplay = new ScreenDisplay(transformation);
            ExtentStack = new ExtentStack(e => transformation.VisibleBounds = Copy(e));
        }

        /// <summary>The pixel frame of the window showing the view; set by the control that hosts it.</summary>
        public tagRECT DeviceFrame { get; set; } = new tagRECT { right = 800, bottom = 600 };

        public IEnvelope Extent
        {
            get => Copy(transformation.VisibleBounds);
            set
            {
                if (value == null || value.IsEmpty) return;
                var e = Copy(value);
                transformation.VisibleBounds = e;
                ExtentStack.Do(Copy(e));
            }
        }

        public IEnvelope FullExtent
        {
            get => Copy(fullExtent ?? DefaultFullExtent() ?? transformation.VisibleBounds);
            set => fullExtent = Copy(value);
        }

        protected virtual IEnvelope DefaultFullExtent() => null;
        public abstract IMap FocusMap { get; set; }
        public IScreenDisplay ScreenDisplay { get; }
        public IExtentStack ExtentStack { get; }
        public tagRECT ExportFrame => DeviceFrame;
        public IGraphicsContainer GraphicsContainer => this;
        /// <summary>
        /// Both refresh calls have empty bodies in this stub, so nothing is redrawn. In ArcGIS,
        /// Refresh redraws the whole view and PartialRefresh redraws the given draw phase within
        /// the envelope.
        /// </summary>
        public void Refresh() { }
        public void PartialRefresh(esriViewDrawPhase phase, object data, IEnvelope envelope) { }
        /// <summary>No renderer: drawing into a device context (printing, exporting) is refused.</summary>
        public void Output(int hDC, int dpi, ref tagRECT pixelBounds, IEnvelope visibleBounds, ITrackCancel trackCancel) =>
            throw new System.Runtime.InteropServices.COMException("Drawing the view for printing or export needs the map renderer, which the ArcGIS stand-in does not have.");

        public void AddElement(IElement element, int zorder) { if (element != null) elements.Add(element); }
        public void DeleteElement(IElement element) { elements.Remove(element); selectedElements.Remove(element); }
        public virtual void DeleteAllElements() { elements.Clear(); selectedElements.Clear(); }
        public void Reset() => cursor = 0;
        public IElement Next() => cursor < elements.Count ? elements[cursor++] : null;
        public void UpdateElement(IElement element) { }
        public virtual IFrameElement FindFrame(object frameObject) =>
            elements.OfType<IMapFrame>().FirstOrDefault(f => f.Map == frameObject);
        public IEnumElement LocateElements(IPoint point, double tolerance)
        {
            var found = elements.Where(e => e.Geometry != null && !e.Geometry.IsEmpty && Near(e.Geometry.Envelope, point, tolerance)).ToList();
            return found.Count == 0 ? null : new EnumList<IElement>(found);
        }
        public IReadOnlyList<IElement> Elements => elements;

        public int ElementSelectionCount => selectedElements.Count;
        public void SelectElement(IElement element) { if (!selectedElements.Contains(element)) selectedElements.Add(element); }
        public void UnselectAllElements() => selectedElements.Clear();
        public IEnumElement SelectedElements => new EnumList<IElement>(selectedElements);

        private static bool Near(IEnvelope e, IPoint p, double tol) =>
            p.X >= e.XMin - tol && p.X <= e.XMax + tol && p.Y >= e.YMin - tol && p.Y <= e.YMax + tol;

        internal static IEnvelope Copy(IEnvelope e) =>
            e == null ? null : new EnvelopeClass(e.XMin, e.YMin, e.XMax, e.YMax) { SpatialReference = e.SpatialReference };
    }

    public interface IMapLayers : IMap
    {
        void InsertLayerInGroup(IGroupLayer group, ILayer layer, bool unspatial, int index);
    }

    public class Map : ViewBase, IMap, IBasicMap, IViewRefresh, IMxdContents, IMapLayers
    {
        /// <summary>The layer goes into the group at the index; a group other than GroupLayer gets it at its end.</summary>
        public void InsertLayerInGroup(IGroupLayer group, ILayer layer, bool unspatial, int index)
        {
            if (group is GroupLayer g) g.Insert(index, layer);
            else group.Add(layer);
        }

        public bool ProgressiveDrawing { get; set; }
        public void RefreshItem(object item) => PartialRefresh(esriViewDrawPhase.esriViewGeography, item, null);
        private readonly List<ILayer> layers = new List<ILayer>();

        public string Name { get; set; } = "Layers";
        public override IMap FocusMap { get => this; set { } }
        public int LayerCount => layers.Count;
        public ILayer get_Layer(int index) => layers[index];

        /// <summary>Every layer (group members too when recursive); the uid is not read, as every caller passes null.</summary>
        public LayersProperty Layers => new LayersProperty(get_Layers);
        /// <summary>
        /// In ArcGIS, a non-null uid limits the result to layers that implement the interface it
        /// names. Here, any uid gives all layers.
        /// </summary>
        public IEnumLayer get_Layers(UID uid, bool recursive)
        {
            return new EnumList<ILayer>(recursive ? layers.SelectMany(Flatten) : layers);
        }

        private static IEnumerable<ILayer> Flatten(ILayer layer)
        {
            yield return layer;
            if (layer is ICompositeLayer c)
                for (int i = 0; i < c.Count; i++)
                    foreach (var l in Flatten(c.get_Layer(i))) yield return l;
        }

        /// <summary>A new layer goes on top; the first layer gives the map its spatial reference and extent.</summary>
        public void AddLayer(ILayer layer)
        {
            layers.Insert(0, layer);
            if (layers.Count == 1)
            {
                if (SpatialReference == null && layer is IGeoDataset g) SpatialReference = g.SpatialReference;
                var area = layer.AreaOfInterest;
                if (area != null && !area.IsEmpty) Extent = area;
            }
        }

        /// <summary>
        /// In this stub, autoArrange is not read, so the layers are not arranged by type as ArcGIS
        /// arranges them. Each layer goes through AddLayer and so lands on top, which means the
        /// last one enumerated ends up first.
        /// </summary>
        public void AddLayers(IEnumLayer layers, bool autoArrange)
        {
            layers.Reset();
            for (var l = layers.Next(); l != null; l = layers.Next()) AddLayer(l);
        }

        public void DeleteLayer(ILayer layer) => layers.Remove(layer);
        public void ClearLayers() => layers.Clear();
        public void MoveLayer(ILayer layer, int toIndex)
        {
            if (!layers.Remove(layer)) return;
            layers.Insert(Math.Max(0, Math.Min(toIndex, layers.Count)), layer);
        }

        public ISpatialReference SpatialReference { get; set; }
        private esriUnits mapUnits = esriUnits.esriMeters;
        /// <summary>Decimal degrees on a geographic map, otherwise the units set.</summary>
        public esriUnits MapUnits { get => SpatialReference is IGeographicCoordinateSystem ? esriUnits.esriDecimalDegrees : mapUnits; set => mapUnits = value; }
        public esriUnits DistanceUnits { get; set; } = esriUnits.esriMeters;
        /// <summary>Ground width of the visible extent (in degrees on a geographic map) over the width of the window
        /// on screen (pixels at the display's resolution, 0.0254 m an inch); setting it rescales the extent about its centre.</summary>
        public double MapScale
        {
            get
            {
                var e = Extent;
                var frame = DeviceFrame;
                return e.Width * MetresPer(MapUnits) / ((frame.right - frame.left) / ScreenDisplay.DisplayTransformation.Resolution * 0.0254);
            }
            set
            {
                double now = MapScale;
                if (value <= 0 || now <= 0) return;
                var e = Extent;
                e.Expand(value / now, value / now, true);
                Extent = e;
            }
        }

        /// <summary>Metres in one map unit; a degree is taken along the equator.</summary>
        private static double MetresPer(esriUnits units)
        {
            switch (units)
            {
                case esriUnits.esriInches: return 0.0254;
                case esriUnits.esriPoints: return 0.0254 / 72;
                case esriUnits.esriFeet: return 0.3048;
                case esriUnits.esriYards: return 0.9144;
                case esriUnits.esriMiles: return 1609.344;
                case esriUnits.esriNauticalMiles: return 1852;
                case esriUnits.esriMillimeters: return 0.001;
                case esriUnits.esriCentimeters: return 0.01;
                case esriUnits.esriKilometers: return 1000;
                case esriUnits.esriDecimalDegrees: return Math.PI * 6378137 / 180;
                case esriUnits.esriDecimeters: return 0.1;
                default: return 1;
            }
        }

        /// <summary>Walks the selected features of the map's feature layers.</summary>
        public ISelection FeatureSelection
        {
            get => new MapSelection(layers.SelectMany(Flatten).OfType<IFeatureLayer>());
        }

        /// <summary>How many features the layers' selection sets hold.</summary>
        public int SelectionCount => layers.SelectMany(Flatten).OfType<IFeatureSelection>().Sum(l => l.SelectionSet?.Count ?? 0);

        /// <summary>Selects the features of the visible, selectable feature layers that the shape touches.</summary>
        public void SelectByShape(IGeometry shape, ISelectionEnvironment env, bool justOne)
        {
            ClearSelection();
            foreach (var layer in layers.SelectMany(Flatten).OfType<IFeatureLayer>().Where(l => l.Visible && l.Selectable && l.FeatureClass != null))
            {
                var filter = new SpatialFilterClass { Geometry = shape, SpatialRel = esriSpatialRelEnum.esriSpatialRelIntersects };
                var cursor = layer.FeatureClass.Search(filter, false);
                for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature())
                {
                    SelectFeature(layer, f);
                    if (justOne) return;
                }
            }
        }

        /// <summary>The feature joins its layer's selection set.</summary>
        public void SelectFeature(ILayer layer, IFeature feature) => (layer as IFeatureSelection)?.Add(feature);
        public void ClearSelection()
        {
            foreach (var l in layers.SelectMany(Flatten).OfType<IFeatureSelection>()) l.Clear();
        }

        /// <summary>The union of the layers' extents.</summary>
        protected override IEnvelope DefaultFullExtent()
        {
            IEnvelope full = null;
            foreach (var l in layers)
            {
                var a = l.AreaOfInterest;
                if (a == null || a.IsEmpty) continue;
                if (full == null) full = Copy(a); else full.Union(a);
            }
            return full;
        }
    }

    /// <summary>The map's feature selection: the features in the selection sets of its feature layers, layer by layer.</summary>
    public class MapSelection : ISelection, IEnumFeature, IEnumFeatureSetup
    {
        private readonly List<IFeature> features;
        private int cursor;
        public MapSelection(IEnumerable<IFeatureLayer> layers)
        {
            features = new List<IFeature>();
            foreach (var l in layers.Where(l => l.FeatureClass != null && (l as IFeatureSelection)?.SelectionSet is SelectionSet))
            {
                var cursor = l.FeatureClass.GetFeatures(((SelectionSet)((IFeatureSelection)l).SelectionSet).Ids, false);
                for (var f = cursor.NextFeature(); f != null; f = cursor.NextFeature()) features.Add(f);
            }
        }
        public bool AllFields { get; set; }
        public void Reset() => cursor = 0;
        public IFeature Next() => cursor < features.Count ? features[cursor++] : null;
    }

    /// <summary>The indexed COM property map.Layers[uid, recursive], over get_Layers.</summary>
    public class LayersProperty
    {
        private readonly System.Func<UID, bool, IEnumLayer> get;
        public LayersProperty(System.Func<UID, bool, IEnumLayer> get) { this.get = get; }
        public IEnumLayer this[UID uid, bool recursive] => get(uid, recursive);
    }
}
