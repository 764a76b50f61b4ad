/*
 * Checks the file-system filters and the item readers against items made from a temporary folder
 * of empty files and one subfolder "sub". Both tests build items the same way, with ItemsOf, and
 * each deletes its folder in a finally block, even when an assertion fails.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.Model.Filter;
using WelleNo.Arcgis.Controls.Model.Reader;
using Xunit;

namespace WelleNo.Tests.ArcgisControls
{
    /// <summary>
    /// The file-system reader itself loads shell icons through WPF (its icon manager's type
    /// initializer), which does not exist under Mono; the items here are built as it builds them.
    /// </summary>
    public class StorageReaderTests
    {
        /// <summary>
        /// Lists folders first, then files. A folder gets SourceType "文件夹". A file gets its
        /// extension without the dot plus " 文件", so "b.TIF" gives "TIF 文件". Source holds the
        /// DirectoryInfo or FileInfo itself.
        /// </summary>
        private static List<StorageItem> ItemsOf(DirectoryInfo dir) =>
            dir.GetDirectories().Select(p => new StorageItem { Name = p.Name, Source = p, SourceType = "文件夹" })
                .Concat(dir.GetFiles().Select(p => new StorageItem { Name = p.Name, Source = p, SourceType = p.Extension.Replace(".", "") + " 文件" }))
                .ToList();

        /// <summary>
        /// The GUID in the name keeps each run's folder apart. Every folder gets the subfolder
        /// "sub", so each filter can be checked to keep folders; the files are empty because only
        /// their names and extensions matter.
        /// </summary>
        private static DirectoryInfo TempFolder(params string[] files)
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "welleno-" + Guid.NewGuid().ToString("N")));
            dir.CreateSubdirectory("sub");
            foreach (var f in files) File.WriteAllText(Path.Combine(dir.FullName, f), "");
            return dir;
        }

        /// <summary>
        /// Each file-system filter keeps the folders and its own file kinds, in any letter case.
        /// </summary>
        [Fact]
        public void FiltersKeepFoldersAndTheirFileKinds()
        {
            // One file per filter kind, plus "h.txt" that no specific filter takes. The upper-case
            // "b.TIF" checks that matching ignores letter case.
            string[] files = { "a.shp", "b.TIF", "c.grd", "d.mdb", "e.dwg", "f.mxd", "g.lyr", "h.txt" };
            var dir = TempFolder(files);
            try
            {
                var items = ItemsOf(dir);
                Func<StorageItemFilter, string[]> kept = f => items.Where(f.Filter).Select(p => p.Name).OrderBy(p => p).ToArray();
                // The all-file filter keeps every item, "h.txt" and "sub" included, so its
                // expected list is all names sorted.
                Assert.Equal(files.Concat(new[] { "sub" }).OrderBy(p => p), kept(new WindowFileSystemAllFileFilter()));
                Assert.Equal(new[] { "a.shp", "sub" }, kept(new WindowFileSystemShpFilter()));
                Assert.Equal(new[] { "b.TIF", "c.grd", "sub" }, kept(new WindowFileSystemRasterFilter()));
                // No folder here ends in .gdb, so the gdb filter keeps only the plain folder
                // "sub".
                Assert.Equal(new[] { "sub" }, kept(new WindowFileSystemGdbFilter()));
                Assert.Equal(new[] { "d.mdb", "sub" }, kept(new WindowFileSystemMdbFilter()));
                Assert.Equal(new[] { "e.dwg", "sub" }, kept(new WindowFileSystemCadFilter()));
                Assert.Equal(new[] { "f.mxd", "sub" }, kept(new WindowFileSystemMxdFilter()));
                Assert.Equal(new[] { "g.lyr", "sub" }, kept(new WindowFileSystemLayoutFilter()));
                // Here GeoDatabaseFilter keeps the same items as the mdb filter: the .mdb file and
                // the folder.
                Assert.Equal(new[] { "d.mdb", "sub" }, kept(new GeoDatabaseFilter()));
            }
            finally
            {
                dir.Delete(true);
            }
        }

        /// <summary>
        /// The readers the picker asks for an item answer CanRead with high priority only for their
        /// own kind (gdb folder, mdb file, dwg file, service root and service connections).
        /// </summary>
        [Fact]
        public void ReadersClaimOnlyTheirOwnItems()
        {
            var dir = TempFolder("d.mdb", "e.dwg", "a.shp");
            try
            {
                // The upper-case ".GDB" name checks that GdbReader recognises a gdb folder
                // whatever its letter case.
                dir.CreateSubdirectory("x.GDB");
                var item = ItemsOf(dir).ToDictionary(p => p.Name);
                var readers = new IStorageItemReader[] { new GdbReader(), new MdbFileReader(), new CadFileReader() };
                // Returns the first reader whose CanRead answers true with High priority, or null
                // when none does. A reader that can read at a lower priority does not count as
                // claiming the item.
                Func<StorageItem, IStorageItemReader> claimedBy = i => readers.FirstOrDefault(r => r.CanRead(i).CanRead && r.CanRead(i).Priority == StorageItemReadPriority.High);

                Assert.IsType<GdbReader>(claimedBy(item["x.GDB"]));
                Assert.IsType<MdbFileReader>(claimedBy(item["d.mdb"]));
                Assert.IsType<CadFileReader>(claimedBy(item["e.dwg"]));
                Assert.Null(claimedBy(item["a.shp"]));
                // A plain folder is claimed by none of the three readers; the next lines check
                // that GdbReader gives it Low priority.
                Assert.Null(claimedBy(item["sub"]));
                var miss = new GdbReader().CanRead(item["sub"]);
                Assert.Equal(StorageItemReadPriority.Low, miss.Priority);

                // The service reader claims its own root item and a stored WMTS connection, but
                // not a file-system file.
                var services = new ServiceDataReader();
                Assert.True(services.CanRead(services.RootItem).CanRead);
                Assert.True(services.CanRead(new StorageItem { Name = "s", SourceType = "WMTS", Source = "layer http://127.0.0.1/wmts" }).CanRead);
                Assert.False(services.CanRead(item["a.shp"]).CanRead);
            }
            finally
            {
                dir.Delete(true);
            }
        }
    }
}
