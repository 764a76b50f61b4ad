/*
 * Names four geometry shapes as enum members numbered from 0.
 */
using ESRI.ArcGIS.Geometry;

namespace WelleNo.Arcgis.Core.Geometry
{
    public enum GeoType { Polygon, Rectangle, Point, Line }
}
