// Stand-in for rows, features, cursors and filters of ESRI.ArcGIS.Geodatabase. A feature class keeps
// its rows in memory; where clauses are evaluated with System.Data's expression syntax (=, <>, <, >,
// LIKE, IN, AND, OR, NOT, IS NULL), spatial filters by the stand-in's planar geometry relations.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IRowBuffer
    {
        IFields Fields { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
        IndexedProperty<object> Value { get; }
    }

    public interface IRow : IRowBuffer
    {
        int OID { get; }
        ITable Table { get; }
        void Store();
        void Delete();
    }

    public interface IObject : IRow
    {
        IObjectClass Class { get; }
    }

    public interface IFeatureBuffer : IRowBuffer
    {
        IGeometry Shape { get; set; }
    }

    public interface IFeature : IObject, IFeatureBuffer
    {
        IEnvelope Extent { get; }
        esriFeatureType FeatureType { get; }
    }

    /// <summary>A row of a feature class: values by field index; the shape sits in the geometry field.</summary>
    public class Feature : IFeature
    {
        internal readonly FeatureClass Owner;
        internal object[] Values;
        internal Feature(FeatureClass owner, int oid)
        {
            Owner = owner;
            OID = oid;
            Values = new object[owner.Fields.FieldCount];
            int oidIndex = owner.Fields.FindField(owner.OIDFieldName);
            if (oidIndex >= 0 && oid >= 0) Values[oidIndex] = oid;
        }

        public int OID { get; internal set; }
        public IFields Fields => Owner.Fields;
        public ITable Table => Owner;
        public IObjectClass Class => Owner;
        public esriFeatureType FeatureType => Owner.FeatureType;
        public object get_Value(int index) => Values[index] ?? DBNull.Value;
        public void set_Value(int index, object value)
        {
            if (index < 0 || index >= Values.Length) throw new ArgumentOutOfRangeException(nameof(index));
            Values[index] = value;
        }
        public IndexedProperty<object> Value => new IndexedProperty<object>(get_Value, set_Value);

        public IGeometry Shape
        {
            get { int i = Owner.ShapeIndex; return i < 0 ? null : Values[i] as IGeometry; }
            set { int i = Owner.ShapeIndex; if (i >= 0) Values[i] = value; }
        }
        public IEnvelope Extent => Shape?.Envelope;

        /// <summary>Writes the row into its feature class (adds it when new).</summary>
        public void Store() => Owner.StoreRow(this);
        public void Delete() => Owner.DeleteRow(this);
    }

    public class FeatureBuffer : Feature
    {
        internal FeatureBuffer(FeatureClass owner) : base(owner, -1) { }
    }

    public interface ICursor
    {
        IRow NextRow();
        IFields Fields { get; }
        int FindField(string name);
        object InsertRow(IRowBuffer buffer);
        void UpdateRow(IRow row);
        void DeleteRow();
        void Flush();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
        IFields Fields { get; }
        int FindField(string name);
        object InsertFeature(IFeatureBuffer buffer);
        void UpdateFeature(IFeature feature);
        void DeleteFeature();
        void Flush();
    }

    /// <summary>Walks a snapshot of the matching rows; inserts go straight into the feature class.</summary>
    public class FeatureCursor : IFeatureCursor, ICursor
    {
        private readonly FeatureClass owner;
        private readonly List<Feature> rows;
        private int position = -1;

        internal FeatureCursor(FeatureClass owner, IEnumerable<Feature> rows)
        {
            this.owner = owner;
            this.rows = rows.ToList();
        }

        public IFeature NextFeature() => ++position < rows.Count ? rows[position] : null;
        public IRow NextRow() => NextFeature();
        public IFields Fields => owner.Fields;
        public int FindField(string name) => owner.FindField(name);
        public object InsertFeature(IFeatureBuffer buffer) => owner.InsertBuffer((Feature)buffer);
        public object InsertRow(IRowBuffer buffer) => owner.InsertBuffer((Feature)buffer);
        public void UpdateFeature(IFeature feature) => feature.Store();
        public void UpdateRow(IRow row) => row.Store();
        public void DeleteFeature() { if (position >= 0 && position < rows.Count) rows[position].Delete(); }
        public void DeleteRow() => DeleteFeature();
        /// <summary>
        /// Does nothing here, since InsertBuffer adds each row to the feature class at once; in
        /// ArcGIS, Flush writes out the rows an insert cursor has buffered.
        /// </summary>
        public void Flush() { }
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
        string SubFields { get; set; }
        ISpatialReference OutputSpatialReference { get; set; }
    }

    public interface ISpatialFilter : IQueryFilter
    {
        IGeometry Geometry { get; set; }
        string GeometryField { get; set; }
        esriSpatialRelEnum SpatialRel { get; set; }
    }

    public class QueryFilter : IQueryFilter
    {
        public string WhereClause { get; set; } = "";
        public string SubFields { get; set; } = "*";
        public ISpatialReference OutputSpatialReference { get; set; }
    }
    public class QueryFilterClass : QueryFilter { }

    public class SpatialFilter : QueryFilter, ISpatialFilter
    {
        public IGeometry Geometry { get; set; }
        public string GeometryField { get; set; }
        public esriSpatialRelEnum SpatialRel { get; set; } = esriSpatialRelEnum.esriSpatialRelIntersects;

        /// <summary>Whether a feature's shape stands in the filter's relation to the filter geometry.</summary>
        internal bool Matches(IGeometry shape)
        {
            if (Geometry == null) return true;
            if (shape == null || shape.IsEmpty) return false;
            var filterRel = Geometry as IRelationalOperator;
            var shapeRel = shape as IRelationalOperator;
            switch (SpatialRel)
            {
                case esriSpatialRelEnum.esriSpatialRelContains:
                    return filterRel != null && filterRel.Contains(shape);
                case esriSpatialRelEnum.esriSpatialRelWithin:
                    return shapeRel != null && shapeRel.Contains(Geometry);
                case esriSpatialRelEnum.esriSpatialRelEnvelopeIntersects:
                case esriSpatialRelEnum.esriSpatialRelIndexIntersects:
                    return !((IRelationalOperator)Geometry.Envelope).Disjoint(shape.Envelope);
                // Touches, overlaps, crosses, relation and undefined all fall through to here and
                // are tested as a plain intersection, a planar distance of zero. ArcGIS applies
                // each of those relations as named.
                default:
                    return !Geometry.IsEmpty && GeometryMath.Distance(Geometry, shape) == 0;
            }
        }
    }
    public class SpatialFilterClass : SpatialFilter { }

    internal static class WhereClause
    {
        /// <summary>Evaluates a where clause over the rows through a DataTable holding their attribute values.</summary>
        public static IEnumerable<Feature> Filter(IFields fields, IEnumerable<Feature> rows, string where)
        {
            var list = rows.ToList();
            if (string.IsNullOrWhiteSpace(where)) return list;
            var table = new DataTable();
            var columns = new List<int>();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = fields.get_Field(i);
                if (f.Type == esriFieldType.esriFieldTypeGeometry || f.Type == esriFieldType.esriFieldTypeBlob) continue;
                table.Columns.Add(f.Name, ClrType(f.Type));
                columns.Add(i);
            }
            table.Columns.Add("__row", typeof(int));
            for (int r = 0; r < list.Count; r++)
            {
                var values = columns.Select(i => list[r].Values[i] ?? DBNull.Value).Concat(new object[] { r }).ToArray();
                table.Rows.Add(values);
            }
            // Double quotes are stripped so that a field name written as a quoted identifier
            // matches its DataTable column. The clause is then read in System.Data's expression
            // syntax rather than in the SQL of a workspace.
            return table.Select(where.Replace("\"", "")).Select(dr => list[(int)dr["__row"]]).ToList();
        }

        private static Type ClrType(esriFieldType type)
        {
            switch (type)
            {
                case esriFieldType.esriFieldTypeSmallInteger:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeOID: return typeof(int);
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeDouble: return typeof(double);
                case esriFieldType.esriFieldTypeDate: return typeof(DateTime);
                default: return typeof(string);
            }
        }
    }
}
