// Stand-in for the object set of ESRI.ArcGIS.esriSystem: an ordered set of objects with a cursor.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface ISet
    {
        int Count { get; }
        void Add(object unk);
        void Reset();
        object Next();
    }

    public class Set : ISet
    {
        private readonly List<object> items = new List<object>();
        private int index;
        public int Count => items.Count;
        public void Add(object unk) { if (!items.Contains(unk)) items.Add(unk); }
        public void Reset() => index = 0;
        public object Next() => index < items.Count ? items[index++] : null;
    }

    public class SetClass : Set { }
}
