/*
 * Builds ArcGIS geometries and feature classes, and converts geometry to and from ArcGIS JSON
 * text. UinonConvexHullFeatureClass reads features through a cursor, collects each shape's convex
 * hull in a geometry bag, and unions the bag into one polygon. GeometryToFeatureClass relies on
 * CreateMemoryFeatureClass, whose shape field only takes polygons, so it first turns envelopes and
 * circular arcs into polygons and then stores a single feature. The JSON methods work in opposite
 * directions, and reading needs the geometry type the text was written with.
 */
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System;
using System.Text;

namespace WelleNo.Arcgis.Core.Utility
{
    public class ArcGisUtility
    {
        /// <summary>
        /// feature按外凸图形拓扑后的外凸多边形
        /// </summary>
        /// <param name="featureClass"></param>
        /// <param name="queryFilter"></param>
        /// <returns></returns>
        public static IPolygon UinonConvexHullFeatureClass(IFeatureClass featureClass, ISpatialFilter queryFilter = null)
        {
            // A null feature class yields null rather than an empty polygon, so callers must check
            // the result.
            if (featureClass == null)
            {
                return null;
            }
            // The bag takes the feature class's spatial reference, so the hulls and the union
            // share one coordinate system.
            IGeoDataset pGeoDataset = featureClass as IGeoDataset;
            IGeometry pGeometryBag = new GeometryBagClass();
            pGeometryBag.SpatialReference = pGeoDataset.SpatialReference;
            // A null filter searches every feature. False asks for a non-recycling cursor, so each
            // NextFeature call returns its own feature object.
            IFeatureCursor pFeatureCursor = featureClass.Search(queryFilter, false);
            IGeometryCollection pGeomCollection = pGeometryBag as IGeometryCollection;
            IFeature pFeature = pFeatureCursor.NextFeature();
            while (pFeature != null)
            {
                // Each feature adds its own hull, so the result is a union of hulls per feature.
                // For example, two far-apart features give a two-part polygon, not one hull around
                // both.
                var pConstructConvexHull = (pFeature.Shape as ITopologicalOperator).ConvexHull();

                object missing = Type.Missing;
                // Type.Missing for both position arguments appends the hull at the end of the bag.
                pGeomCollection.AddGeometry(pConstructConvexHull, ref missing, ref missing);
                pFeature = pFeatureCursor.NextFeature();
            }
            // ConstructUnion fills this new polygon with the union of every geometry in the bag,
            // read through the bag's IEnumGeometry view.
            IPolygon pUnionPolygon = new PolygonClass();
            (pUnionPolygon as ITopologicalOperator).ConstructUnion(pGeometryBag as IEnumGeometry);
            return pUnionPolygon;
        }

        /// <summary>
        /// 几何图形转为文本
        /// </summary>
        /// <param name="geometry"></param>
        /// <returns></returns>
        public static string GeometryToJsonString(IGeometry geometry)
        {
            IJSONWriter pJsonWriter = new JSONWriterClass();
            // This must come before WriteGeometry. It makes the writer collect output in a memory
            // buffer, which GetStringBuffer later returns as bytes.
            pJsonWriter.WriteToString();
            JSONConverterGeometryClass jsonConverter = new JSONConverterGeometryClass();
            jsonConverter.WriteGeometry(pJsonWriter, null, geometry, false);
            // The buffer is a byte array and is decoded here as UTF-8 text.
            return (System.Text.Encoding.UTF8.GetString(pJsonWriter.GetStringBuffer()));
        }

        /// <summary>
        /// 文本转换为几何图形
        /// </summary>
        /// <param name="strJson">文本</param>
        /// <param name="type">图形类型</param>
        /// <returns></returns>
        public static IGeometry GeometryFromJsonString(string strJson, esriGeometryType type)
        {
            // Reads without Z or M values. Use the four-argument overload for geometries that
            // carry them.
            return GeometryFromJsonString(strJson, type, false, false);
        }

        /// <summary>
        /// 文本转换为几何图形
        /// </summary>
        /// <param name="strJson">文本</param>
        /// <param name="type">图形类型</param>
        /// <param name="bHasZ">是否带Z</param>
        /// <param name="bHasM">是否带M</param>
        /// <returns></returns>
        public static IGeometry GeometryFromJsonString(string strJson, esriGeometryType type, bool bHasZ, bool bHasM)
        {
            IJSONReader pJsonReader = new JSONReaderClass();
            pJsonReader.ReadFromString(strJson);
            JSONConverterGeometryClass jsonConverter = new JSONConverterGeometryClass();
            // type, bHasZ and bHasM tell the converter what geometry to build, so they should
            // match how the JSON was written.
            return jsonConverter.ReadGeometry(pJsonReader, type, bHasZ, bHasM);
        }

        /// <summary>
        /// 几何转为要素类
        /// </summary>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="pGeometry">几何</param>
        public static IFeatureClass GeometryToFeatureClass(ISpatialReference spatialReference, IGeometry pGeometry)
        {
            //创建内存要素类
            IFeatureClass memoryfeatureclass = CreateMemoryFeatureClass(spatialReference);
            //在内存要素类中创建一个要素
            IFeature pFeature = memoryfeatureclass.CreateFeature();

            // The memory class's shape field only accepts polygons. An envelope is therefore
            // rebuilt as a polygon from its four corners, in order lower left, lower right, upper
            // right, upper left.
            IEnvelope pEnvelope = pGeometry as IEnvelope;
            if (pEnvelope != null)
            {
                IPolygon pPoly = new PolygonClass();
                object missing = Type.Missing;
                (pPoly as IPointCollection).AddPoint(pEnvelope.LowerLeft, ref missing, ref missing);
                (pPoly as IPointCollection).AddPoint(pEnvelope.LowerRight, ref missing, ref missing);
                (pPoly as IPointCollection).AddPoint(pEnvelope.UpperRight, ref missing, ref missing);
                (pPoly as IPointCollection).AddPoint(pEnvelope.UpperLeft, ref missing, ref missing);
                pFeature.Shape = pPoly;
            }
            else
            {
                // A circular arc, such as a full circle, becomes the only segment of a ring. Close
                // adds a closing segment if the arc's ends differ, and the ring becomes the
                // polygon's only part.
                ICircularArc pCircularArc = pGeometry as ICircularArc;
                if (pCircularArc != null)
                {
                    object missing = Type.Missing;
                    ISegmentCollection segmentCollection = new RingClass();
                    segmentCollection.AddSegment((ISegment)pCircularArc, ref missing, ref missing);
                    IRing pRing = segmentCollection as IRing;
                    pRing.Close();
                    IPolygon pPoly = new PolygonClass();
                    (pPoly as IGeometryCollection).AddGeometry(pRing, ref missing, ref missing);
                    pFeature.Shape = pPoly;
                }
                else
                {
                    // Any other geometry is stored unchanged, so it has to be a polygon already.
                    pFeature.Shape = pGeometry;
                }
            }
            // Store writes the feature into the new in-memory class, which then holds exactly this
            // one feature.
            pFeature.Store();
            return memoryfeatureclass;
        }

        /// <summary>
        /// 创建内存要素类
        /// </summary>
        /// <param name="spatialReference">空间参考</param>
        /// <param name="name">临时图层名称 Temp</param>
        /// <returns></returns>
        public static IFeatureClass CreateMemoryFeatureClass(ISpatialReference spatialReference, string name = "Temp")
        {
            //创建工作空间（一个内存工作空间）
            IWorkspaceFactory pWorkspaceFactory = new InMemoryWorkspaceFactoryClass();
            // Each call creates and opens a new in-memory workspace. The name argument only names
            // the feature class inside it.
            IWorkspace pWorkspace = (pWorkspaceFactory.Create("", "Temp", null, 0) as IName).Open() as IWorkspace;

            //创建要素类（一个内存要素类）
            //字段1：固定id字段（不可编辑）
            IField pField = new FieldClass();
            // Two fields are defined: an object-id field, and a polygon shape field without Z or M
            // in the given spatial reference.
            IFields pFields = new FieldsClass();
            IFieldsEdit pFieldsEdit = pFields as IFieldsEdit;

            (pField as IFieldEdit).Name_2 = "OBJECTID";
            (pField as IFieldEdit).Type_2 = esriFieldType.esriFieldTypeOID;
            (pField as IFieldEdit).IsNullable_2 = false;
            (pField as IFieldEdit).Required_2 = false;
            pFieldsEdit.AddField(pField);

            //字段2：形状字段
            pField = new FieldClass();
            IFieldEdit pFieldedit = pField as IFieldEdit;
            IGeometryDef pGeometryDef = new GeometryDefClass();
            IGeometryDefEdit pGeometryDefEdit = pGeometryDef as IGeometryDefEdit;
            pGeometryDefEdit.AvgNumPoints_2 = 5;
            pGeometryDefEdit.GeometryType_2 = esriGeometryType.esriGeometryPolygon;
            pGeometryDefEdit.GridCount_2 = 1;
            pGeometryDefEdit.HasM_2 = false;
            pGeometryDefEdit.HasZ_2 = false;
            pGeometryDefEdit.SpatialReference_2 = spatialReference;
            pFieldedit.Name_2 = "SHAPE";
            pFieldedit.Type_2 = esriFieldType.esriFieldTypeGeometry;
            pFieldedit.GeometryDef_2 = pGeometryDef;
            pFieldedit.IsNullable_2 = true;
            pFieldedit.Required_2 = true;
            pFieldsEdit.AddField(pField);

            IFeatureWorkspace pFeatureWorkspace = pWorkspace as IFeatureWorkspace;
            // The shape field name passed here must equal the field name set above. Null class IDs
            // leave the defaults for a simple feature class.
            return pFeatureWorkspace.CreateFeatureClass(name, pFields, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
        }
    }
}
