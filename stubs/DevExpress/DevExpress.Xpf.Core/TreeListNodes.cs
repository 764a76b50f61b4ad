// Stand-in for the DevExpress WPF tree list's nodes and columns (DevExpress.Xpf.Grid TreeListNode,
// TreeListColumn): the node tree is built from the items by their key and parent-key properties, or, where
// the view names no key fields, from each item's own Nodes collection.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using DevExpress.Xpf.Grid.TreeList;

namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn : ColumnBase
    {
        public object Header { get; set; }
    }

    public class TreeListNode : INotifyPropertyChanged
    {
        private bool isSelected, isExpanded;

        /// <summary>The item the node shows.</summary>
        public object Content { get; set; }

        public TreeListNode ParentNode { get; internal set; }

        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        /// <summary>The item's own Nodes list the children were built from (without key fields).</summary>
        internal IEnumerable ChildList { get; private set; }

        /// <summary>The DataContext of the node's drawn row (public for the row's binding, as are IsSelected and IsExpanded).</summary>
        public TreeListRowData RowData { get; private set; }

        public bool IsSelected { get => isSelected; set { isSelected = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelected))); } }

        public bool IsExpanded { get => isExpanded; set { isExpanded = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsExpanded))); } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// One node per item; an item whose parent key matches another item's key is that item's
        /// child, the others are roots, in item order. Without key fields, every item is a root and
        /// the items of its Nodes property (if any) are its children.
        /// </summary>
        internal static IList<TreeListNode> Build(IEnumerable items, string keyField, string parentField)
        {
            var nodes = (items ?? new object[0]).Cast<object>().Select(p => new TreeListNode { Content = p, RowData = new TreeListRowData { Row = p } }).ToList();
            if (string.IsNullOrEmpty(keyField) || string.IsNullOrEmpty(parentField))
            {
                foreach (var node in nodes)
                    foreach (var child in Build(node.ChildList = ColumnBase.GetFieldValue(node.Content, nameof(Nodes)) as IEnumerable, null, null))
                    {
                        child.ParentNode = node;
                        node.Nodes.Add(child);
                    }
                return nodes;
            }
            var roots = new List<TreeListNode>();
            foreach (var node in nodes)
            {
                var parentKey = ColumnBase.GetFieldValue(node.Content, parentField);
                var parent = nodes.FirstOrDefault(p => p != node && Equals(ColumnBase.GetFieldValue(p.Content, keyField), parentKey));
                if (parent == null)
                {
                    roots.Add(node);
                    continue;
                }
                node.ParentNode = parent;
                parent.Nodes.Add(node);
            }
            return roots;
        }

        /// <summary>Every node of the trees, parents before children.</summary>
        internal static IEnumerable<TreeListNode> All(IEnumerable<TreeListNode> nodes) => (nodes ?? new TreeListNode[0]).SelectMany(p => new[] { p }.Concat(All(p.Nodes)));
    }
}
