/*
 * Turns a GPX file into a flat list of point models, and builds in-memory ArcGIS feature layers
 * from such lists or from ready-made points. GpxToList walks the root's children once. It gives
 * waypoints and track points one shared running Id and passes back the file's creator attribute
 * through an out parameter. CreateShpByList and CreateShpByPointList each open a fresh in-memory
 * workspace and define the same three-field schema through CreateFields. They then store either
 * one point feature per item or a single polyline through all items in list order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.DataSourcesGDB;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using WelleNo.GaltaTec.Lib.Models;

namespace WelleNo.GaltaTec.Lib.Utility
{
    class DocumentUtility
    {
        /// <summary>
        /// Loads the whole file with XDocument, so a malformed file, a bad number or a bad time
        /// element throws instead of being skipped. Items come back in document order, with Id
        /// counting from 1 across waypoints and track points together: two waypoints and then one
        /// track with three points give Ids 1, 2, 3, 4, 5.
        /// </summary>
        public static List<GpxModel> GpxToList(string targetGpx, out string code)
        {
            long id = 1;
            List<GpxModel> items = new List<GpxModel>();
            XElement element = XDocument.Load(targetGpx).Root;
            code = "";
            string name = "";
            // Scans the root's attributes in order until one named creator is found. The code
            // stays empty when there is none, and the loop ends once the last attribute's name has
            // been read.
            var att = element.FirstAttribute;
            while (string.IsNullOrEmpty(code) && name != element.LastAttribute.Name.LocalName)
            {
                name = att.Name.LocalName;
                if (name == "creator")
                {
                    code = att.Value;
                    break;
                }
                att = att.NextAttribute;
            }
            foreach (var ev in element.Elements())
            {
                var type = ev.Name.LocalName;
                if (type == "wpt")
                {
                    //航点
                    GpxModel model = new GpxModel();
                    // Latitude comes from the first attribute and longitude from the last, so this
                    // relies on lat being written before lon on the element; their names are not
                    // checked.
                    model.Lat = Convert.ToDouble(ev.FirstAttribute.Value);
                    model.Lon = Convert.ToDouble(ev.LastAttribute.Value);
                    // Waypoints are flagged as samples and keep their name element as SampleId,
                    // while track points below get false and no SampleId.
                    model.IfSample = true;
                    foreach (var item in ev.Elements())
                    {
                        name = item.Name.LocalName;
                        if (name == "ele")
                        {
                            model.Ele = Convert.ToDouble(item.Value);
                            continue;
                        }
                        if (name == "name")
                        {
                            model.SampleId = item.Value;
                            continue;
                        }
                        if (name == "cmt")
                        {
                            // A comment is used as the time only while Time still equals
                            // DateTime.MinValue and only if it parses. A time element read before
                            // it therefore wins, and a time element after it overwrites it.
                            if (model.Time == DateTime.MinValue)
                            {
                                DateTime cmtTime;
                                if (DateTime.TryParse(item.Value, out cmtTime))
                                {
                                    model.Time = cmtTime;
                                }
                            }
                            continue;
                        }
                        if (name == "time")
                        {
                            // Unlike cmt, a time value that does not parse throws. The offset is
                            // converted to local clock time and then dropped: 08:00Z on a machine
                            // at UTC+8 becomes 16:00.
                            DateTimeOffset dateTime = DateTimeOffset.Parse(item.Value);
                            model.Time = dateTime.ToLocalTime().DateTime;
                            continue;
                        }
                    }
                    model.Id = id;
                    id++;
                    items.Add(model);
                    continue;
                }
                if (type == "trk")
                {
                    //航迹
                    foreach (var item in ev.Elements())
                    {
                        if (item.Name.LocalName == "trkseg")
                        {
                            // Every child element of a trkseg is read as a point, in order,
                            // without checking its element name.
                            foreach (var ptl in item.Elements())
                            {
                                GpxModel model = new GpxModel();
                                model.Lat = Convert.ToDouble(ptl.FirstAttribute.Value);
                                model.Lon = Convert.ToDouble(ptl.LastAttribute.Value);
                                model.IfSample = false;
                                foreach (var p in ptl.Elements())
                                {
                                    name = p.Name.LocalName;
                                    if (name == "ele")
                                    {
                                        model.Ele = Convert.ToDouble(p.Value);
                                        continue;
                                    }
                                    if (name == "cmt")
                                    {
                                        if (model.Time == DateTime.MinValue)
                                        {
                                            DateTime cmtTime;
                                            if (DateTime.TryParse(p.Value, out cmtTime))
                                            {
                                                model.Time = cmtTime;
                                            }
                                        }
                                        continue;
                                    }
                                    if (name == "time")
                                    {
                                        DateTimeOffset dateTime = DateTimeOffset.Parse(p.Value);
                                        model.Time = dateTime.ToLocalTime().DateTime;
                                        continue;
                                    }
                                }
                                model.Id = id;
                                id++;
                                items.Add(model);
                            }
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Each call creates its own in-memory workspace, so layers from separate calls never share
        /// a feature class. Point mode writes one feature per item; any other type value writes one
        /// feature whose polyline runs through every item in list order.
        /// </summary>
        public static IFeatureLayer CreateShpByList(List<GpxModel> list, string layerName, ISpatialReference reference, esriGeometryType type = esriGeometryType.esriGeometryPoint, bool showStartLabel = true)
        {
            IWorkspace workspace = (IWorkspace)((IName)new InMemoryWorkspaceFactoryClass().Create("", "Temp", null, 0)).Open();
            IFields fail = CreateFields(type, reference);
            IFeatureClass fc = ((IFeatureWorkspace)workspace).CreateFeatureClass(layerName, fail, null, null, esriFeatureType.esriFTSimple, "SHAPE", null);
            if (type == esriGeometryType.esriGeometryPoint)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    GpxModel model = list[i];
                    IFeature ft = fc.CreateFeature();
                    IPoint shape = new PointClass();
                    shape.X = model.Lon;
                    shape.Y = model.Lat;
                    shape.Z = model.Ele;
                    shape.SpatialReference = reference;
                    ft.Shape = shape;
                    // Field index 2 is Sid because CreateFields adds OBJECTID, SHAPE and Sid in
                    // that order. With showStartLabel the first item is labelled Start and the
                    // last End. A one-item list takes the Start label because i == 0 is tested
                    // first, and with showStartLabel false every item gets its plain SampleId.
                    ft.set_Value(2, showStartLabel ? i == 0 ? $"起点(Start):{model.SampleId}" : i == list.Count - 1 ? $"终点(End):{model.SampleId}" : model.SampleId : model.SampleId);
                    ft.Store();
                }
            }
            else
            {
                // Polyline mode stores a single feature and writes no Sid value; its vertices are
                // given no spatial reference of their own.
                IFeature ft = fc.CreateFeature();
                IPointCollection shape = new PolylineClass();
                foreach (var model in list)
                {
                    IPoint p = new PointClass();
                    p.X = model.Lon;
                    p.Y = model.Lat;
                    p.Z = model.Ele;
                    shape.AddPoint(p);
                }

                ft.Shape = shape as PolylineClass;
                ft.Store();
            }
            return new FeatureLayerClass() { FeatureClass = fc, Name = layerName };
        }

        /// <summary>
        /// Expects at least one point, since the feature class's spatial reference is read from the
        /// first point. The given point objects themselves become the feature shapes or the
        /// polyline vertices, and no Sid value is written.
        /// </summary>
        public static IFeatureLayer CreateShpByPointList(List<PointClass> list, string layerName, esriGeometryType type = esriGeometryType.esriGeometryPoint)
        {
            IWorkspace workspace = (IWorkspace)((IName)new InMemoryWorkspaceFactoryClass().Create("", "Temp", null, 0)).Open();
            IFields fail = CreateFields(type, list.FirstOrDefault().SpatialReference);
            IFeatureClass fc = ((IFeatureWorkspace)workspace).CreateFeatureClass(layerName, fail, null, null, esriFeatureType.esriFTSimple, "SHAPE", "");
            if (type == esriGeometryType.esriGeometryPoint)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    PointClass model = list[i];
                    IFeature ft = fc.CreateFeature();
                    ft.Shape = model;
                    ft.Store();
                }
            }
            else
            {
                IFeature ft = fc.CreateFeature();
                IPointCollection shape = new PolylineClass();
                foreach (var model in list)
                {
                    shape.AddPoint(model);
                }

                ft.Shape = shape as PolylineClass;
                ft.Store();
            }
            return new FeatureLayerClass() { FeatureClass = fc, Name = layerName };
        }

        /// <summary>
        /// Builds the schema in the fixed order OBJECTID, SHAPE, Sid, which CreateShpByList relies
        /// on when it writes Sid by index 2. The geometry field takes the requested type and
        /// spatial reference and is declared without Z or M values.
        /// </summary>
        private static IFields CreateFields(esriGeometryType type, ISpatialReference reference)
        {
            IFields fs = new FieldsClass();
            IFieldsEdit fes = fs as IFieldsEdit;

            IField fOID = new FieldClass();
            IFieldEdit feOID = fOID as IFieldEdit;
            feOID.Name_2 = "OBJECTID";
            feOID.Type_2 = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeOID;
            feOID.IsNullable_2 = false;
            feOID.Required_2 = false;
            fes.AddField(fOID);

            IField fShp = new FieldClass();
            IFieldEdit feShp = fShp as IFieldEdit;
            IGeometryDef geoDef = new GeometryDefClass();
            IGeometryDefEdit geoDefEdit = geoDef as IGeometryDefEdit;
            geoDefEdit.GeometryType_2 = type;
            geoDefEdit.GridCount_2 = 1;
            geoDefEdit.HasM_2 = false;
            geoDefEdit.HasZ_2 = false;
            geoDefEdit.SpatialReference_2 = reference;
            feShp.Name_2 = "SHAPE";
            feShp.Type_2 = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeGeometry;
            feShp.GeometryDef_2 = geoDef;
            feShp.IsNullable_2 = true;
            feShp.Required_2 = true;
            fes.AddField(fShp);


            IField fSid = new FieldClass();
            IFieldEdit feSid = fSid as IFieldEdit;
            feSid.Name_2 = "Sid";
            feSid.Type_2 = ESRI.ArcGIS.Geodatabase.esriFieldType.esriFieldTypeString;
            feSid.IsNullable_2 = true;
            feSid.Required_2 = false;
            fes.AddField(fSid);
            return fs;
        }
    }
}
