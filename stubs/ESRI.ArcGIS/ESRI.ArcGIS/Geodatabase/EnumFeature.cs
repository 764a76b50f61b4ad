// Stand-in for ESRI.ArcGIS.Geodatabase IEnumFeature/IEnumFeatureSetup: walking the selected features
// of a map.
namespace ESRI.ArcGIS.Geodatabase
{
    public interface IEnumFeature
    {
        void Reset();
        IFeature Next();
    }

    public interface IEnumFeatureSetup
    {
        bool AllFields { get; set; }
    }
}
