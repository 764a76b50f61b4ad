// Stand-in for the multi-layer marker symbol of ESRI.ArcGIS.Display: a marker made of marker layers,
// the first added drawn on top; nothing is drawn.
using System.Collections.Generic;

namespace ESRI.ArcGIS.Display
{
    public interface IMultiLayerMarkerSymbol : IMarkerSymbol
    {
        int LayerCount { get; }
        void AddLayer(IMarkerSymbol layer);
        IMarkerSymbol get_Layer(int index);
    }

    public class MultiLayerMarkerSymbol : SymbolBase, IMultiLayerMarkerSymbol
    {
        private List<IMarkerSymbol> layers = new List<IMarkerSymbol>();

        /// <summary>The layers as one list, so an object copy of the symbol carries them.</summary>
        public List<IMarkerSymbol> Layers { get => layers; set => layers = new List<IMarkerSymbol>(value); }
        public int LayerCount => layers.Count;
        public void AddLayer(IMarkerSymbol layer) => layers.Insert(0, layer);
        public IMarkerSymbol get_Layer(int index) => layers[index];

        /// <summary>The colour of the top layer; setting it colours every layer.</summary>
        public IColor Color
        {
            get => layers.Count > 0 ? layers[0].Color : null;
            set { foreach (var l in layers) l.Color = value; }
        }

        /// <summary>The largest layer's size; setting it sets every layer's size.</summary>
        public double Size
        {
            get { double size = 0; foreach (var l in layers) if (l.Size > size) size = l.Size; return size; }
            set { foreach (var l in layers) l.Size = value; }
        }

        public double Angle { get; set; }
    }

    public class MultiLayerMarkerSymbolClass : MultiLayerMarkerSymbol { }
}
