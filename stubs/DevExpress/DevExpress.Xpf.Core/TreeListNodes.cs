// Stand-in for the DevExpress WPF tree list's nodes and columns (DevExpress.Xpf.Grid TreeListNode,
// TreeListColumn): the node tree is built from the items by their key and parent-key properties.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.Xpf.Grid
{
    public class TreeListColumn : ColumnBase
    {
        public object Header { get; set; }
    }

    public class TreeListNode
    {
        /// <summary>The item the node shows.</summary>
        public object Content { get; set; }

        public TreeListNode ParentNode { get; internal set; }

        public List<TreeListNode> Nodes { get; } = new List<TreeListNode>();

        /// <summary>
        /// One node per item; an item whose parent key matches another item's key is that item's
        /// child, the others are roots, in item order.
        /// </summary>
        internal static IList<TreeListNode> Build(IEnumerable items, string keyField, string parentField)
        {
            var nodes = (items ?? new object[0]).Cast<object>().Select(p => new TreeListNode { Content = p }).ToList();
            if (string.IsNullOrEmpty(keyField) || string.IsNullOrEmpty(parentField))
                return nodes;
            object Value(object item, string name) => item?.GetType().GetProperty(name)?.GetValue(item);
            var roots = new List<TreeListNode>();
            foreach (var node in nodes)
            {
                var parentKey = Value(node.Content, parentField);
                var parent = nodes.FirstOrDefault(p => p != node && Equals(Value(p.Content, keyField), parentKey));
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
    }
}
