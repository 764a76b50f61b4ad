/*
 * Collects the vertices of a geometry as points, and gives each point the geometry's spatial
 * reference. A point yields itself and an envelope yields its four corners. Any other geometry
 * that implements IPointCollection yields its points in index order, and any other type yields an
 * empty list. Exceptions are logged, and the points gathered so far are returned.
 */
using ESRI.ArcGIS.Geometry;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;

namespace WelleNo.Arcgis.Core.Utility
{
    public static class GeometryUtility
    {
        /// <summary>
        /// 获取一个几何要素的所有节点，如果几何要素是Envelope，范围本身是没有点的，这时候返回4角点
        /// </summary>
        /// <param name="geo"></param>
        /// <returns></returns>
        public static IReadOnlyList<IPoint> GetVertex(IGeometry geo)
        {
            List<IPoint> points = new List<IPoint>();
            IPointCollection pc;
            try
            {
                //判断是否为点类型
                if (geo is IPoint)
                {
                    // The input point object itself goes into the list, so later changes to it
                    // also affect the caller's geometry.
                    var temv = geo as IPoint;
                    temv.SpatialReference = geo.SpatialReference;
                    points.Add(temv);
                    return points;
                }

                //判断是否为范围类型
                if (geo.GeometryType == esriGeometryType.esriGeometryEnvelope)
                {
                    pc = new MultipointClass();

                    // Corners are listed clockwise from the lower left: (xmin,ymin), (xmin,ymax),
                    // (xmax,ymax), (xmax,ymin). For example, an envelope spanning 0..10 by 0..5
                    // gives (0,0), (0,5), (10,5), (10,0).
                    double xmin = geo.Envelope.XMin, ymin = geo.Envelope.YMin, xmax = geo.Envelope.XMax, ymax = geo.Envelope.YMax;
                    //当前最小X、最小Y
                    IPoint point1 = new ESRI.ArcGIS.Geometry.PointClass();
                    point1.X = xmin;
                    point1.Y = ymin;

                    //当前最小X、最大Y
                    IPoint point2 = new ESRI.ArcGIS.Geometry.PointClass();
                    point2.X = xmin;
                    point2.Y = ymax;

                    //当前最大X、最大Y
                    IPoint point3 = new ESRI.ArcGIS.Geometry.PointClass();
                    point3.X = xmax;
                    point3.Y = ymax;

                    //当前最大X、最小Y
                    IPoint point4 = new ESRI.ArcGIS.Geometry.PointClass();
                    point4.X = xmax;
                    point4.Y = ymin;

                    point1.SpatialReference = geo.SpatialReference;
                    point2.SpatialReference = geo.SpatialReference;
                    point3.SpatialReference = geo.SpatialReference;
                    point4.SpatialReference = geo.SpatialReference;
                    points.Add(point1);
                    points.Add(point2);
                    points.Add(point3);
                    points.Add(point4);
                    return points;
                }

                //判断IPoint所在的组件是否被实例化，面、线、点
                pc = geo as IPointCollection;
                if (pc != null)
                {
                    // Points are read by index from 0 to PointCount-1, so their order follows the
                    // geometry's own point order.
                    for (int i = 0; i < pc.PointCount; i++)
                    {
                        IPoint ipoint = pc.get_Point(i);
                        ipoint.SpatialReference = geo.SpatialReference;
                        points.Add(ipoint);
                    }
                }
            }
            catch (Exception e)
            {
                // A null geometry also ends up here, because reading geo.GeometryType throws; the
                // result is then an empty list.
                LogHelper.Error(e.Message, e);
            }


            return points;
        }
    }
}
