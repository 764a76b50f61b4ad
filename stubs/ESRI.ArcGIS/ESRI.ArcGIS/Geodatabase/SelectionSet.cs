// Stand-in for ISelectionSet of ESRI.ArcGIS.Geodatabase: the object ids selected in a feature class.
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface ISelectionSet
    {
        int Count { get; }
        IEnumIDs IDs { get; }
        void Search(IQueryFilter filter, bool recycling, out ICursor cursor);
    }

    public interface IEnumIDs
    {
        void Reset();
        int Next();
    }

    public class SelectionSet : ISelectionSet, IEnumIDs
    {
        private readonly IFeatureClass featureClass;
        internal readonly List<int> Ids;
        private int cursor;

        public SelectionSet(IFeatureClass featureClass, IEnumerable<int> ids)
        {
            this.featureClass = featureClass;
            Ids = ids.Distinct().ToList();
        }

        public int Count => Ids.Count;
        public IEnumIDs IDs => new SelectionSet(featureClass, Ids);
        public void Reset() => cursor = 0;
        /// <summary>-1 after the last id.</summary>
        public int Next() => cursor < Ids.Count ? Ids[cursor++] : -1;

        public void Search(IQueryFilter filter, bool recycling, out ICursor cursor)
        {
            var fc = (FeatureClass)featureClass;
            var matching = new HashSet<int>(Ids);
            var rows = new List<Feature>();
            var all = fc.Search(filter, recycling);
            for (var f = all.NextFeature(); f != null; f = all.NextFeature())
                if (matching.Contains(f.OID)) rows.Add((Feature)f);
            cursor = new FeatureCursor(fc, rows);
        }
    }
}
