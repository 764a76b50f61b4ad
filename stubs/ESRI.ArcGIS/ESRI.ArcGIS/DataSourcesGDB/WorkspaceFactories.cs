// Stand-in for the geodatabase workspace factories of ESRI.ArcGIS.DataSourcesGDB (personal .mdb, file
// .gdb, in-memory, SDE). SDE needs a geodatabase server, which is not available: opening one fails.
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    public class AccessWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriLocalDatabaseWorkspace;
        protected override string Extension => ".mdb";
        protected override bool IsFolder => false;
    }
    public class AccessWorkspaceFactoryClass : AccessWorkspaceFactory { }

    public class FileGDBWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriLocalDatabaseWorkspace;
        protected override string Extension => ".gdb";
    }
    public class FileGDBWorkspaceFactoryClass : FileGDBWorkspaceFactory { }

    /// <summary>In-memory workspaces have no path on disk; each Create makes a new one.</summary>
    public class InMemoryWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriLocalDatabaseWorkspace;

        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            var ws = new Workspace(this, name, WorkspaceType);
            return new InMemoryWorkspaceName(ws) { PathName = name, BrowseName = name };
        }

        public override IWorkspace OpenFromFile(string fileName, int hWnd) =>
            throw new COMException("An in-memory workspace is opened through the name Create returns.");

        private class InMemoryWorkspaceName : IWorkspaceName, IName
        {
            private readonly Workspace workspace;
            public InMemoryWorkspaceName(Workspace workspace) { this.workspace = workspace; }
            public string PathName { get; set; }
            public string BrowseName { get; set; }
            public string WorkspaceFactoryProgID { get; set; } = "esriDataSourcesGDB.InMemoryWorkspaceFactory";
            public IPropertySet ConnectionProperties { get; set; }
            public string NameString { get => PathName; set => PathName = value; }
            public object Open() => workspace;
        }
    }
    public class InMemoryWorkspaceFactoryClass : InMemoryWorkspaceFactory { }

    public class SdeWorkspaceFactory : WorkspaceFactoryBase
    {
        public override esriWorkspaceType WorkspaceType => esriWorkspaceType.esriRemoteDatabaseWorkspace;

        public override IWorkspace Open(IPropertySet connectionProperties, int hWnd) =>
            throw new COMException("No geodatabase server is available to the stand-in: " + connectionProperties?.GetProperty("INSTANCE"));

        public override IWorkspace OpenFromFile(string fileName, int hWnd) =>
            throw new COMException("No geodatabase server is available to the stand-in: " + fileName);

        /// <summary>
        /// Create throws here just as Open does, while ArcObjects' SdeWorkspaceFactory.Create
        /// writes a connection file named by name into parentDirectory and returns its workspace
        /// name.
        /// </summary>
        public override IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd) =>
            throw new COMException("No geodatabase server is available to the stand-in.");
    }
    public class SdeWorkspaceFactoryClass : SdeWorkspaceFactory { }
}
