// Stand-in for the simple renderer of ESRI.ArcGIS.Carto: it keeps the one symbol every feature is drawn
// with; nothing is drawn.
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Carto
{
    public interface IFeatureRenderer
    {
    }

    public interface ISimpleRenderer
    {
        ISymbol Symbol { get; set; }
    }

    public class SimpleRenderer : ISimpleRenderer, IFeatureRenderer
    {
        public ISymbol Symbol { get; set; }
    }
    public class SimpleRendererClass : SimpleRenderer { }
}
