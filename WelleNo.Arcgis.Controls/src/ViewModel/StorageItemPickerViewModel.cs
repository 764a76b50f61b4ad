using DevExpress.Mvvm;
using WelleNo.Arcgis.Controls.Model;
using WelleNo.Arcgis.Controls.Model.Reader;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;

namespace WelleNo.Arcgis.Controls.ViewModel
{
    /// <summary>
    /// Backs the storage browser: the open item's children come from the reader that answers
    /// CanRead with the highest priority, the current filter narrows them, and the path from the
    /// reader's root to the open item is kept for the breadcrumb and the picked path.
    /// </summary>
    internal class StorageItemPickerViewModel : ViewModelBase
    {
        /// <summary>
        /// Readers without a root of their own; they open the items the main readers list (gdb
        /// folders, mdb and dwg files, datasets, SDE connections). They are asked first, so among
        /// equal priorities they win over the plain file-system reader.
        /// </summary>
        private readonly List<IStorageItemReader> itemReaders = new List<IStorageItemReader>
        {
            new GdbReader(), new MdbFileReader(), new CadFileReader(), new DatasetReader(), new SdeReader()
        };

        /// <summary>
        /// The open item last; the first entry is the current reader's root.
        /// </summary>
        private readonly List<StorageItem> path = new List<StorageItem>();

        private IStorageItemReader currentReader;

        public StorageItemPickerViewModel(string initialPath)
        {
            StorageItemReaders = new ObservableCollection<IStorageItemReader>
            {
                new WindowFileSystemReader(), new GeoDatabaseReader(), new ServiceDataReader()
            };
            CurrentReader = StorageItemReaders[0];
            if (!string.IsNullOrEmpty(initialPath))
            {
                OpenPath(initialPath);
            }
        }

        /// <summary>
        /// 可用的读取器
        /// </summary>
        public ObservableCollection<IStorageItemReader> StorageItemReaders { get; }

        /// <summary>
        /// 当前读取器，切换时回到其根节点并使用其第一个过滤器
        /// </summary>
        public IStorageItemReader CurrentReader
        {
            get { return currentReader; }
            set
            {
                if (value == null || value == currentReader) return;
                currentReader = value;
                RaisePropertyChanged(nameof(CurrentReader));
                RaisePropertyChanged(nameof(Filters));
                RaisePropertyChanged(nameof(Commands));
                currentFilter = value.Filters?.FirstOrDefault();
                RaisePropertyChanged(nameof(CurrentFilter));
                path.Clear();
                path.Add(value.RootItem);
                Refresh();
            }
        }

        public ObservableCollection<StorageItemFilter> Filters => CurrentReader?.Filters;

        public ObservableCollection<StorageItemCommand> Commands => CurrentReader?.Commands;

        private StorageItemFilter currentFilter;
        public StorageItemFilter CurrentFilter
        {
            get { return currentFilter; }
            set
            {
                currentFilter = value;
                RaisePropertyChanged(nameof(CurrentFilter));
                Refresh();
            }
        }

        /// <summary>
        /// Only containers (items a reader can open) are listed when picking folders.
        /// </summary>
        public bool FoldersOnly { get; set; }

        /// <summary>
        /// 当前打开的节点
        /// </summary>
        public StorageItem CurrentItem => path.LastOrDefault();

        /// <summary>
        /// The path below the root, or the root alone while it is open.
        /// </summary>
        public IReadOnlyList<StorageItem> HistoryDisplaySource => path.Count > 1 ? path.Skip(1).ToList() : path.ToList();

        public ObservableCollection<StorageItem> Items { get; } = new ObservableCollection<StorageItem>();

        /// <summary>
        /// Selects the current reader's filter whose Type is given.
        /// </summary>
        public void UseFilter(string type)
        {
            var filter = CurrentReader.Filters.FirstOrDefault(p => p.Type == type);
            if (filter == null)
            {
                throw new InvalidOperationException("当前读取器中不存在过滤器：" + type);
            }
            CurrentFilter = filter;
        }

        /// <summary>
        /// The reader that opens the item: of those answering CanRead, the highest priority, the
        /// first asked among equals. Null when the item is a leaf.
        /// </summary>
        public IStorageItemReader FindReader(StorageItem item)
        {
            if (item == null) return null;
            var readers = itemReaders.Concat(new[] { CurrentReader }).Concat(StorageItemReaders.Where(p => p != CurrentReader));
            return readers.Select(p => new { Reader = p, Result = p.CanRead(item) })
                .Where(p => p.Result.CanRead)
                .OrderByDescending(p => p.Result.Priority)
                .Select(p => p.Result.Reader ?? p.Reader)
                .FirstOrDefault();
        }

        /// <summary>
        /// Opens a container below the current item; returns false for a leaf.
        /// </summary>
        public bool Open(StorageItem item)
        {
            if (FindReader(item) == null) return false;
            path.Add(item);
            Refresh();
            return true;
        }

        /// <summary>
        /// Goes back to the given entry of the path (or one level up when null).
        /// </summary>
        public void GoBack(StorageItem item = null)
        {
            int index = item == null ? path.Count - 2 : path.IndexOf(item);
            if (index < 0) return;
            path.RemoveRange(index + 1, path.Count - index - 1);
            Refresh();
        }

        /// <summary>
        /// Lists the open item again through its reader and the current filter.
        /// </summary>
        public void Refresh()
        {
            Items.Clear();
            var reader = FindReader(CurrentItem);
            if (reader != null)
            {
                foreach (var item in reader.ReadStorageItems(CurrentItem) ?? new List<StorageItem>())
                {
                    if ((CurrentFilter == null || CurrentFilter.Filter(item)) && (!FoldersOnly || FindReader(item) != null))
                    {
                        Items.Add(item);
                    }
                }
            }
            RaisePropertyChanged(nameof(CurrentItem));
            RaisePropertyChanged(nameof(HistoryDisplaySource));
        }

        /// <summary>
        /// Runs a reader command on the item its parameter source names, then lists again.
        /// </summary>
        public void RunCommand(StorageItemCommand command, StorageItem selected)
        {
            switch (command.ParameterSource)
            {
                case StorageItemCommandParameterSource.FromSelected:
                    command.Run(selected);
                    break;
                case StorageItemCommandParameterSource.FromParent:
                    command.Run(CurrentItem);
                    break;
                default:
                    command.Run(null);
                    break;
            }
            Refresh();
        }

        /// <summary>
        /// Opens a folder path (or the folder of a file) of the file-system reader, drive first.
        /// </summary>
        private void OpenPath(string initialPath)
        {
            DirectoryInfo directory = Directory.Exists(initialPath) ? new DirectoryInfo(initialPath)
                : File.Exists(initialPath) ? new FileInfo(initialPath).Directory : null;
            if (directory == null) return;
            var chain = new List<DirectoryInfo>();
            for (var d = directory; d != null; d = d.Parent)
            {
                chain.Insert(0, d);
            }
            var drive = CurrentReader.RootItem?.Items?.FirstOrDefault(p => p.Source is DriveInfo di &&
                string.Equals(di.RootDirectory.FullName, chain[0].FullName, StringComparison.OrdinalIgnoreCase));
            path.Add(drive ?? new StorageItem { Name = chain[0].FullName, Source = chain[0], SourceType = "磁盘" });
            foreach (var d in chain.Skip(1))
            {
                path.Add(new StorageItem { Name = d.Name, Source = d, SourceType = "文件夹", ModifyDate = d.LastWriteTime });
            }
            Refresh();
        }
    }
}
