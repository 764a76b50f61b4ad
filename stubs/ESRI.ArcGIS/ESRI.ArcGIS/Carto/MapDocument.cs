// Stand-in for MapDocument of ESRI.ArcGIS.Carto: map documents (.mxd) are a binary format the stand-in
// cannot read, so opening one fails.
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.Carto
{
    public interface IMapDocument
    {
        void Open(string path, string password);
        IMap get_Map(int index);
        int MapCount { get; }
        IPageLayout PageLayout { get; }
        void Close();
    }

    public class MapDocument : IMapDocument
    {
        public void Open(string path, string password) => throw new COMException("Map documents cannot be read by the ArcGIS stand-in: " + path);
        public IMap get_Map(int index) => throw new COMException("No map document is open.");
        public int MapCount => 0;
        public IPageLayout PageLayout => null;
        public void Close() { }
    }
    public class MapDocumentClass : MapDocument { }
}
