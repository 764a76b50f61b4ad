// Stand-in for the helper objects of ESRI.ArcGIS.esriSystem (UID, PropertySet, arrays, names,
// cancel tracker, object copy, JSON reader/writer): plain containers holding what the code puts in.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    public enum esriJobStatus
    {
        esriJobNew = 0,
        esriJobSubmitted = 1,
        esriJobWaiting = 2,
        esriJobExecuting = 3,
        esriJobSucceeded = 4,
        esriJobFailed = 5,
        esriJobTimedOut = 6,
        esriJobCancelling = 7,
        esriJobCancelled = 8
    }

    public interface IUID
    {
        object Value { get; set; }
    }

    public class UID : IUID
    {
        public object Value { get; set; }
    }
    public class UIDClass : UID { }

    public interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string name, object value);
        object GetProperty(string name);
        void GetAllProperties(out object names, out object values);
    }

    /// <summary>Property names are case-insensitive.</summary>
    public class PropertySet : IPropertySet
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public int Count => values.Count;
        public void SetProperty(string name, object value) => values[name] = value;
        /// <summary>
        /// A name that is not held gives null in this stub, whereas the ArcObjects PropertySet
        /// raises an error for it.
        /// </summary>
        public object GetProperty(string name) => values.TryGetValue(name, out var v) ? v : null;
        public void GetAllProperties(out object names, out object values)
        {
            names = this.values.Keys.ToArray();
            values = this.values.Values.ToArray();
        }
    }
    public class PropertySetClass : PropertySet { }

    public interface IName
    {
        string NameString { get; set; }
        object Open();
    }

    public interface IArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object item);
        void RemoveAll();
    }

    public class Array : IArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object item) => items.Add(item);
        public void RemoveAll() => items.Clear();
    }
    public class ArrayClass : Array { }

    public interface IVariantArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object item);
        void RemoveAll();
    }

    public class VarArray : IVariantArray
    {
        private readonly List<object> items = new List<object>();
        public int Count => items.Count;
        public object get_Element(int index) => items[index];
        public void Add(object item) => items.Add(item);
        public void RemoveAll() => items.Clear();
    }
    public class VarArrayClass : VarArray { }

    public interface ITrackCancel
    {
        void Cancel();
        bool Continue();
        void Reset();
        bool CancelOnClick { get; set; }
    }

    public class CancelTracker : ITrackCancel
    {
        private bool cancelled;
        public void Cancel() => cancelled = true;
        public bool Continue() => !cancelled;
        public void Reset() => cancelled = false;
        /// <summary>
        /// CancelOnClick is only stored here, and Continue reports only the flag that Cancel and
        /// Reset set. In ArcObjects, a tracker with CancelOnClick set also cancels when the user
        /// clicks.
        /// </summary>
        public bool CancelOnClick { get; set; }
    }
    public class CancelTrackerClass : CancelTracker { }

    public interface IObjectCopy
    {
        object Copy(object inObject);
        void Overwrite(object inObject, ref object overwriteObject);
    }

    /// <summary>
    /// Copies by value through the objects' public settable properties (one level deep, so layers and
    /// elements are shared); for a map the layers are added to the target map.
    /// </summary>
    public class ObjectCopy : IObjectCopy
    {
        /// <summary>
        /// ArcObjects copies an object through its persistence stream into an independent object.
        /// Here the type needs a public parameterless constructor, since Activator.CreateInstance
        /// throws without one, and Overwrite then fills the new instance.
        /// </summary>
        public object Copy(object inObject)
        {
            if (inObject == null) return null;
            var copy = Activator.CreateInstance(inObject.GetType());
            object target = copy;
            Overwrite(inObject, ref target);
            return copy;
        }

        public void Overwrite(object inObject, ref object overwriteObject)
        {
            if (inObject == null || overwriteObject == null) return;
            if (inObject is Carto.IMap src && overwriteObject is Carto.IMap dst)
            {
                dst.ClearLayers();
                for (int i = src.LayerCount - 1; i >= 0; i--) dst.AddLayer(src.get_Layer(i));
                dst.SpatialReference = src.SpatialReference;
                dst.MapUnits = src.MapUnits;
                if (src is Carto.IActiveView sv && dst is Carto.IActiveView dv) dv.Extent = sv.Extent;
                return;
            }
            foreach (var p in inObject.GetType().GetProperties().Where(p => p.CanRead && p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var target = overwriteObject.GetType().GetProperty(p.Name);
                if (target != null && target.CanWrite && target.PropertyType.IsAssignableFrom(p.PropertyType))
                    target.SetValue(overwriteObject, p.GetValue(inObject));
            }
        }
    }
    public class ObjectCopyClass : ObjectCopy { }

    public interface IJSONWriter
    {
        void WriteToString();
        byte[] GetStringBuffer();
        void WriteRaw(string text);
    }

    public class JSONWriter : IJSONWriter
    {
        private readonly System.Text.StringBuilder buffer = new System.Text.StringBuilder();
        public void WriteToString() => buffer.Clear();
        public void WriteRaw(string text) => buffer.Append(text);
        public byte[] GetStringBuffer() => System.Text.Encoding.UTF8.GetBytes(buffer.ToString());
    }
    public class JSONWriterClass : JSONWriter { }

    public interface IJSONReader
    {
        void ReadFromString(string json);
        string Text { get; }
    }

    public class JSONReader : IJSONReader
    {
        public string Text { get; private set; }
        public void ReadFromString(string json) => Text = json;
    }
    public class JSONReaderClass : JSONReader { }
}
