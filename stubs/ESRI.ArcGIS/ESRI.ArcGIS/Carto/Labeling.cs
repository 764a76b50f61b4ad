// Stand-in for the labelling of ESRI.ArcGIS.Carto (annotate layer properties, the label engine and the
// basic overposter): a feature layer keeps the label classes, expressions and symbols the code sets;
// nothing is placed or drawn.
using System.Collections.Generic;
using ESRI.ArcGIS.Display;

namespace ESRI.ArcGIS.Carto
{
    public enum esriBasicOverposterFeatureType
    {
        esriOverposterPoint = 1,
        esriOverposterPolyline = 2,
        esriOverposterPolygon = 3
    }

    public enum esriOverposterPointPlacementMethod
    {
        esriAroundPoint = 0,
        esriSpecifiedAngles = 1,
        esriOnTopPoint = 2,
        esriCenteredOnPoint = 3
    }

    public interface IAnnotateLayerProperties
    {
    }

    public interface IAnnotateLayerPropertiesCollection
    {
        int Count { get; }
        void Add(IAnnotateLayerProperties item);
        void Clear();
    }

    public interface IBasicOverposterLayerProperties
    {
        esriBasicOverposterFeatureType FeatureType { get; set; }
    }

    public interface IBasicOverposterLayerProperties4 : IBasicOverposterLayerProperties
    {
        esriOverposterPointPlacementMethod PointPlacementMethod { get; set; }
    }

    public interface ILabelEngineLayerProperties
    {
        string Expression { get; set; }
        ITextSymbol Symbol { get; set; }
        IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; }
    }

    public class AnnotateLayerPropertiesCollection : IAnnotateLayerPropertiesCollection
    {
        private readonly List<IAnnotateLayerProperties> items = new List<IAnnotateLayerProperties>();

        public int Count => items.Count;
        public void Add(IAnnotateLayerProperties item) => items.Add(item);
        public void Clear() => items.Clear();
    }

    public class BasicOverposterLayerProperties : IBasicOverposterLayerProperties4
    {
        public esriBasicOverposterFeatureType FeatureType { get; set; } = esriBasicOverposterFeatureType.esriOverposterPoint;
        public esriOverposterPointPlacementMethod PointPlacementMethod { get; set; }
    }
    public class BasicOverposterLayerPropertiesClass : BasicOverposterLayerProperties { }

    /// <summary>
    /// This stub only holds the expression, symbol and placement settings, so no label is ever
    /// placed; the ArcObjects label engine places labels when the layer displays annotation.
    /// </summary>
    public class LabelEngineLayerProperties : ILabelEngineLayerProperties, IAnnotateLayerProperties
    {
        public string Expression { get; set; }
        public ITextSymbol Symbol { get; set; } = new TextSymbol();
        public IBasicOverposterLayerProperties BasicOverposterLayerProperties { get; set; } = new BasicOverposterLayerProperties();
    }
    public class LabelEngineLayerPropertiesClass : LabelEngineLayerProperties { }
}
