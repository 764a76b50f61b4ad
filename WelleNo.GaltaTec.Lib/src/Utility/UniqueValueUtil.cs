using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using System.Collections.Generic;
using System.Linq;

namespace WelleNo.GaltaTec.Lib.Utility
{
    /// <summary>
    /// Draws a point layer by the combination of its field values, one symbol class per
    /// combination.
    /// </summary>
    class UniqueValueUtil
    {
        /// <summary>
        /// Field values "," joined give the value of a class: for fields {team, status} a class with
        /// colorsign "3" and symbolsign "Completed" matches the features whose value is "3,Completed",
        /// and one with an empty colorsign matches the unassigned points (",Completed").
        /// Each class draws a copy of its symbol in its colour; a class without colour keeps the
        /// symbol's own. Only classes whose symbolsign is one of <paramref name="values"/> and that
        /// have a symbol are drawn.
        /// </summary>
        public void UniqueValueRenderer(IFeatureLayer layer, string[] fields, string[] values, List<symbolClass> list)
        {
            if (!(layer is IGeoFeatureLayer geoFeatureLayer) || fields == null || list == null)
            {
                return;
            }
            IUniqueValueRenderer renderer = new UniqueValueRendererClass();
            renderer.FieldCount = fields.Length;
            renderer.FieldDelimiter = ",";
            for (int i = 0; i < fields.Length; i++)
            {
                renderer.set_Field(i, fields[i]);
            }
            IObjectCopy objectCopy = new ObjectCopyClass();
            foreach (var item in list.Where(p => p.symbol != null && (values == null || values.Contains(p.symbolsign))))
            {
                var symbol = objectCopy.Copy(item.symbol) as ISymbol;
                if (item.color != null && symbol is IMarkerSymbol marker)
                {
                    marker.Color = item.color;
                }
                renderer.AddValue(item.colorsign + renderer.FieldDelimiter + item.symbolsign, item.colorsign, symbol);
            }
            geoFeatureLayer.Renderer = renderer;
        }
    }
}
