/*
 * Returns the first feature in a layer that matches a SQL where clause, or null when the search
 * yields no cursor or no match.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Geodatabase;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class FeatureUtil
    {
        /// <summary>
        /// 获取符合条件的ESRI要素。
        /// </summary>
        /// <param name="layer"></param>
        /// <param name="expression">SQL查询条件</param>
        /// <returns></returns>
        public static IFeature GetFeature(IFeatureLayer layer, string expression)
        {
            IQueryFilter queryFilter = new QueryFilterClass();
            queryFilter.WhereClause = expression;
            // A non-recycling cursor hands out a separate feature object for each row, so the
            // feature read here stays usable after the cursor is released.
            IFeatureCursor ifeatureCursor = layer.Search(queryFilter, false);
            if (ifeatureCursor == null)
                return null;
            IFeature feature = ifeatureCursor.NextFeature();
            System.Runtime.InteropServices.Marshal.ReleaseComObject(ifeatureCursor);
            System.Runtime.InteropServices.Marshal.ReleaseComObject(queryFilter);
            return feature;
        }
    }
}
