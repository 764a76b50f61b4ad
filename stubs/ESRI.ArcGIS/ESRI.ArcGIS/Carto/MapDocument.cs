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
        void New(string path);
        void ReplaceContents(IMxdContents contents);
        void Save(bool useRelativePaths, bool createThumbnail);
        bool UsesRelativePaths { get; }
        IActiveView ActiveView { get; }
    }

    /// <summary>What a map document can take its contents from (a map or a page layout).</summary>
    public interface IMxdContents
    {
    }

    public class MapDocument : IMapDocument
    {
        public void Open(string path, string password) => throw new COMException("Map documents cannot be read by the ArcGIS stand-in: " + path);
        public IMap get_Map(int index) => throw new COMException("No map document is open.");
        public int MapCount => 0;
        public IPageLayout PageLayout => null;
        public void Close() { }
        public void New(string path) => DocumentFilename = path;
        public string DocumentFilename { get; private set; }
        public void ReplaceContents(IMxdContents contents) { }
        public void Save(bool useRelativePaths, bool createThumbnail) => throw new COMException("Map documents cannot be written by the ArcGIS stand-in: " + DocumentFilename);
        public bool UsesRelativePaths => true;
        public IActiveView ActiveView => null;
    }
    public class MapDocumentClass : MapDocument { }
}
