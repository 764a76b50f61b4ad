// Stand-in for fields and geometry definitions of ESRI.ArcGIS.Geodatabase (Field, Fields, GeometryDef,
// FieldChecker, FeatureClassDescription): they keep what the code sets.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
        bool HasZ { get; }
        bool HasM { get; }
        int GridCount { get; }
        int AvgNumPoints { get; }
    }

    /// <summary>The "_2" members are the setters.</summary>
    public interface IGeometryDefEdit : IGeometryDef
    {
        esriGeometryType GeometryType_2 { set; }
        ISpatialReference SpatialReference_2 { set; }
        bool HasZ_2 { set; }
        bool HasM_2 { set; }
        int GridCount_2 { set; }
        GridSizes GridSize_2 { get; }
        int AvgNumPoints_2 { set; }
    }

    /// <summary>Indexed setter target for GridSize_2[i] = size.</summary>
    public class GridSizes
    {
        private readonly Dictionary<int, double> sizes = new Dictionary<int, double>();
        public double this[int index] { get => sizes.TryGetValue(index, out var v) ? v : 0; set => sizes[index] = value; }
    }

    public class GeometryDef : IGeometryDefEdit, IClone
    {
        /// <summary>A copy with the same settings (009 clones a shape field's definition for a new file).</summary>
        public IClone Clone() => (IClone)MemberwiseClone();

        public esriGeometryType GeometryType { get; private set; }
        public ISpatialReference SpatialReference { get; private set; }
        public bool HasZ { get; private set; }
        public bool HasM { get; private set; }
        public int GridCount { get; private set; }
        public int AvgNumPoints { get; private set; }
        public esriGeometryType GeometryType_2 { set => GeometryType = value; }
        public ISpatialReference SpatialReference_2 { set => SpatialReference = value; }
        public bool HasZ_2 { set => HasZ = value; }
        public bool HasM_2 { set => HasM = value; }
        public int GridCount_2 { set => GridCount = value; }
        /// <summary>
        /// MemberwiseClone gives a clone that shares this GridSizes object with its source, so grid
        /// sizes set through either one show on both; a Clone in ArcGIS gives an independent copy.
        /// </summary>
        public GridSizes GridSize_2 { get; } = new GridSizes();
        public int AvgNumPoints_2 { set => AvgNumPoints = value; }
    }
    public class GeometryDefClass : GeometryDef { }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        bool IsNullable { get; }
        bool Required { get; }
        bool Editable { get; }
        object DefaultValue { get; }
        IGeometryDef GeometryDef { get; }
    }

    /// <summary>The code also sets Name, Type, IsNullable and Required directly besides the "_2" setters.</summary>
    public interface IFieldEdit : IField
    {
        new string Name { get; set; }
        new esriFieldType Type { get; set; }
        new bool IsNullable { get; set; }
        new bool Required { get; set; }
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        bool IsNullable_2 { set; }
        bool Required_2 { set; }
        bool Editable_2 { set; }
        object DefaultValue_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        int Precision_2 { set; }
        int Scale_2 { set; }
    }
    public interface IFieldEdit2 : IFieldEdit { }

    public class Field : IFieldEdit2
    {
        private string alias;
        private esriFieldType type;
        public string Name { get; set; }
        public string AliasName => alias ?? Name;
        public esriFieldType Type { get => type; set => Type_2 = value; }
        public int Length { get; private set; }
        public bool IsNullable { get; set; } = true;
        public bool Required { get; set; }
        public bool Editable { get; private set; } = true;
        public object DefaultValue { get; private set; }
        public IGeometryDef GeometryDef { get; private set; }
        public int Precision { get; private set; }
        public int Scale { get; private set; }
        public string Name_2 { set => Name = value; }
        public string AliasName_2 { set => alias = value; }
        public esriFieldType Type_2
        {
            set
            {
                type = value;
                if (value == esriFieldType.esriFieldTypeOID) { Editable = false; IsNullable = false; Required = true; }
            }
        }
        public int Length_2 { set => Length = value; }
        public bool IsNullable_2 { set => IsNullable = value; }
        public bool Required_2 { set => Required = value; }
        public bool Editable_2 { set => Editable = value; }
        public object DefaultValue_2 { set => DefaultValue = value; }
        public IGeometryDef GeometryDef_2 { set => GeometryDef = value; }
        public int Precision_2 { set => Precision = value; }
        public int Scale_2 { set => Scale = value; }
    }
    public class FieldClass : Field { }

    public interface IFields
    {
        int FieldCount { get; }
        IField get_Field(int index);
        IndexedProperty<IField> Field { get; }
        int FindField(string name);
        int FindFieldByAliasName(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
        void DeleteField(IField field);
        int FieldCount_2 { set; }
        void set_Field(int index, IField field);
    }

    public class Fields : IFieldsEdit
    {
        private readonly List<IField> fields = new List<IField>();
        public Fields() { }
        public Fields(IEnumerable<IField> fields) { this.fields.AddRange(fields); }
        public int FieldCount => fields.Count;
        public IField get_Field(int index) => fields[index];
        public IndexedProperty<IField> Field => new IndexedProperty<IField>(get_Field);
        /// <summary>Names match case-insensitively; -1 when absent.</summary>
        public int FindField(string name) => fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        public int FindFieldByAliasName(string name) => fields.FindIndex(f => string.Equals(f.AliasName, name, StringComparison.OrdinalIgnoreCase));
        public void AddField(IField field)
        {
            if (FindField(field.Name) >= 0) throw new ArgumentException("The field already exists: " + field.Name);
            fields.Add(field);
        }
        public void DeleteField(IField field) => fields.Remove(field);
        public int FieldCount_2 { set { while (fields.Count < value) fields.Add(null); } }
        public void set_Field(int index, IField field) => fields[index] = field;
        internal IEnumerable<IField> All => fields;
    }
    public class FieldsClass : Fields { }

    public interface IFieldError
    {
        int FieldIndex { get; }
    }

    public interface IEnumFieldError
    {
        void Reset();
        IFieldError Next();
    }

    public interface IFieldChecker
    {
        IWorkspace InputWorkspace { get; set; }
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
    }

    /// <summary>Names are made valid for the workspace: letters, digits and underscores, not starting with a digit.</summary>
    public class FieldChecker : IFieldChecker
    {
        public IWorkspace InputWorkspace { get; set; }
        public IWorkspace ValidateWorkspace { get; set; }
        /// <summary>
        /// In this stub, error is always null and the workspace properties are never read. Names
        /// only get each character that is not a letter or digit replaced by an underscore, and an
        /// F put in front of an empty name or a leading digit. ArcGIS's FieldChecker also checks
        /// names against the validate workspace, such as its reserved words, and reports each field
        /// it changed as a field error.
        /// </summary>
        public void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields)
        {
            error = null;
            var result = new Fields();
            for (int i = 0; i < fields.FieldCount; i++)
            {
                var f = fields.get_Field(i);
                var name = new string(f.Name.Select(c => char.IsLetterOrDigit(c) ? c : '_').ToArray());
                if (name.Length == 0 || char.IsDigit(name[0])) name = "F" + name;
                if (name == f.Name) { result.AddField(f); continue; }
                var copy = new Field { Name_2 = name, AliasName_2 = f.AliasName, Type_2 = f.Type, Length_2 = f.Length, IsNullable_2 = f.IsNullable, Required_2 = f.Required, GeometryDef_2 = f.GeometryDef };
                result.AddField(copy);
            }
            fixedFields = result;
        }
    }
    public class FieldCheckerClass : FieldChecker { }

    public interface IObjectClassDescription
    {
        IFields RequiredFields { get; }
        UID InstanceCLSID { get; }
        UID ClassExtensionCLSID { get; }
    }

    public interface IFeatureClassDescription : IObjectClassDescription
    {
        string ShapeFieldName { get; }
    }

    /// <summary>The required fields of a feature class: OBJECTID and a polygon Shape field.</summary>
    public class FeatureClassDescription : IFeatureClassDescription
    {
        public IFields RequiredFields
        {
            get
            {
                var fields = new Fields();
                fields.AddField(new Field { Name_2 = "OBJECTID", Type_2 = esriFieldType.esriFieldTypeOID });
                var def = new GeometryDef { GeometryType_2 = esriGeometryType.esriGeometryPolygon };
                fields.AddField(new Field { Name_2 = ShapeFieldName, Type_2 = esriFieldType.esriFieldTypeGeometry, GeometryDef_2 = def });
                return fields;
            }
        }
        public UID InstanceCLSID => new UID { Value = "esriGeoDatabase.Feature" };
        public UID ClassExtensionCLSID => null;
        public string ShapeFieldName => "Shape";
    }
    public class FeatureClassDescriptionClass : FeatureClassDescription { }
}
