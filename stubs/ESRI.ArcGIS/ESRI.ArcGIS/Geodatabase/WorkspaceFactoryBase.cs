// Stand-in for the workspace factories' shared behaviour: workspaces are kept in memory per factory
// kind and full path for the life of the process. There are no .mdb, .gdb or shapefile readers: such
// data on disk that was not written in this run is refused; a folder without it opens as an empty
// workspace. Creating a file or folder workspace also makes the folder or an empty file, so existence
// checks see it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geodatabase
{
    public abstract class WorkspaceFactoryBase : IWorkspaceFactory2, IWorkspaceFactoryLockControl
    {
        private static readonly Dictionary<string, Workspace> workspaces = new Dictionary<string, Workspace>(StringComparer.OrdinalIgnoreCase);

        public abstract esriWorkspaceType WorkspaceType { get; }
        /// <summary>The extension of the workspace path ("" for folders); null where the workspace is the folder itself.</summary>
        protected virtual string Extension => null;
        /// <summary>Whether the workspace on disk is a folder (true) or a file.</summary>
        protected virtual bool IsFolder => true;
        /// <summary>The pattern of the files in a folder workspace that the factory cannot read (e.g. "*.shp"); null where there are none.</summary>
        protected virtual string UnreadableFiles => null;

        /// <summary>The factory kind (XxxFactory and XxxFactoryClass are one kind) and the full path without a closing separator.</summary>
        private string Key(string path) => GetType().Name.Replace("FactoryClass", "Factory") + "|" + Path.GetFullPath(path).TrimEnd('\\', '/');

        public virtual IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (string.IsNullOrEmpty(fileName)) throw new COMException("No workspace path was given.");
            lock (workspaces)
            {
                if (workspaces.TryGetValue(Key(fileName), out var ws)) return ws;
                if (!(IsFolder ? Directory.Exists(fileName) : File.Exists(fileName)))
                    throw new COMException("The workspace does not exist: " + fileName);
                if (Extension != null || (UnreadableFiles != null && Directory.EnumerateFiles(fileName, UnreadableFiles).Any()))
                    throw new COMException("The ArcGIS stand-in has no reader for " + (Extension ?? UnreadableFiles) + " data it did not write in this run: " + fileName);
                ws = new Workspace(this, fileName, WorkspaceType);
                workspaces[Key(fileName)] = ws;
                return ws;
            }
        }

        public virtual IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            var path = connectionProperties?.GetProperty("DATABASE") as string;
            return OpenFromFile(path, hWnd);
        }

        public virtual IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            if (Extension != null && !name.EndsWith(Extension, StringComparison.OrdinalIgnoreCase)) name += Extension;
            string path = Path.Combine(parentDirectory, name);
            lock (workspaces)
            {
                if (workspaces.ContainsKey(Key(path)) || Directory.Exists(path) || File.Exists(path))
                    throw new COMException("The workspace already exists: " + path);
                if (IsFolder) Directory.CreateDirectory(path);
                else File.WriteAllBytes(path, new byte[0]);
                workspaces[Key(path)] = new Workspace(this, path, WorkspaceType);
            }
            return new WorkspaceName { PathName = path, BrowseName = name, Factory = this };
        }

        public bool SchemaLockingEnabled { get; private set; } = true;
        public void DisableSchemaLocking() => SchemaLockingEnabled = false;
        public void EnableSchemaLocking() => SchemaLockingEnabled = true;
    }
}
