// Stand-in helper for the indexed COM properties of the ArcGIS interop (written as obj.Value[i] or
// fields.Field[i] by the code): an object with an indexer over the owner's get_/set_ methods.
using System;

namespace ESRI.ArcGIS.esriSystem
{
    public class IndexedProperty<T>
    {
        private readonly Func<int, T> get;
        private readonly Action<int, T> set;

        public IndexedProperty(Func<int, T> get, Action<int, T> set = null)
        {
            this.get = get;
            this.set = set;
        }

        public T this[int index]
        {
            get => get(index);
            set
            {
                if (set == null) throw new NotSupportedException("The property is read-only.");
                set(index, value);
            }
        }
    }
}
