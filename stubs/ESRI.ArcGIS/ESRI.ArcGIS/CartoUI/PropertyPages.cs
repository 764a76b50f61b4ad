// Stand-in for the layer property pages of ESRI.ArcGIS.CartoUI: pages a property sheet holds; none is
// drawn.
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.CartoUI
{
    public class GeneralLayerPropPageClass : IPropertyPage { }
    public class FeatureLayerSourcePropertyPageClass : IPropertyPage { }
    public class LayerDrawingPropertyPageClass : IPropertyPage { }
    public class LayerFieldsPropertyPageClass : IPropertyPage { }
    public class LayerLabelsPropertyPageClass : IPropertyPage { }
}
