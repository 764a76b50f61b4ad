/*
 * Builds and shows a popup tree of organisations for picking one or several of them. The tree is
 * loaded from the user-management service, and each organ is nested under its parent. Organs whose
 * Id matches FilterOrgan are left out, and organs listed in CheckOrganItems start out ticked.
 * Ticking a box in the node template calls SetNodeCheck. In Single mode that clears every other
 * tick; in Multiple mode it gathers every ticked organ. The result is stored in SelectedItems and
 * reported through SelectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Plugin.Extension;

namespace WelleNo.Business.View
{
    /// <summary>
    /// UserControlOrgan.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlOrgan : Popup
    {
        public UserControlOrgan()
        {
            InitializeComponent();

            // The tree loads in the background, and the continuation runs on the UI context so it
            // can touch ItemsSource; if the load faulted, reading r.Result throws an
            // AggregateException there.
            this.GetOrganTreeNodesAsync()
                .ContinueWith(r =>
                {
                    this.UserControlTreeView.ItemsSource = r.Result;
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Holds the latest selection as a de-duplicated list; it is written only by SetNodeCheck.
        /// </summary>
        internal static readonly DependencyProperty SelectedItemsProperty =
                    DependencyProperty.Register("SelectedItems", typeof(IReadOnlyList<OrganModel>), typeof(UserControlOrgan),
                                              new PropertyMetadata(new List<OrganModel>()));

        /// <summary>
        ///  选择模式
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty =
          DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(UserControlOrgan), new PropertyMetadata(SelectionMode.Single));
        /// <summary>
        /// 选择机构集合
        /// </summary>
        internal static readonly DependencyProperty CheckOrganItemsProperty =
                    DependencyProperty.Register("CheckOrganItems", typeof(IEnumerable<OrganModel>), typeof(UserControlOrgan),
                                              new PropertyMetadata(null, async (s, e) =>
                                              {
                                                  // Setting a new set of checked organs rebuilds the
                                                  // whole tree, because tick states are copied into
                                                  // fresh OrganModel objects only while the tree is
                                                  // built.
                                                  var sender = s as UserControlOrgan;

                                                  sender.UserControlTreeView.ItemsSource = await sender.GetOrganTreeNodesAsync();
                                              }));

        public static readonly DependencyProperty FilterOrganProperty =
                    DependencyProperty.Register("FilterOrgan", typeof(OrganModel), typeof(UserControlOrgan),
                                              new PropertyMetadata(null, (s, e) =>
                                              {
                                                  // A null value removes nothing; the filter also
                                                  // applies to later rebuilds, since
                                                  // GetOrganTreeNodesAsync skips the same Id.
                                                  OrganModel model = e.NewValue as OrganModel;
                                                  if (model != null)
                                                  {
                                                      // Nothing is pruned until the tree has loaded and
                                                      // ItemsSource holds an ObservableCollection.
                                                      if (((UserControlOrgan)s).UserControlTreeView.ItemsSource is ObservableCollection<OrganNode>)
                                                      {
                                                          var itemSource = ((UserControlOrgan)s).UserControlTreeView.ItemsSource as ObservableCollection<OrganNode>;

                                                          // The delegate is declared as null first so the
                                                          // lambda can call itself to recurse into child
                                                          // collections.
                                                          Action<ObservableCollection<OrganNode>, string> nodesRemove = null;
                                                          nodesRemove = new Action<ObservableCollection<OrganNode>, string>((list, targetId) =>
                                                          {
                                                              // Walking backwards keeps the indexes still to be
                                                              // visited valid after a Remove; a removed node takes
                                                              // its whole subtree with it.
                                                              for (int i = list.Count - 1; i > -1; i--)
                                                              {
                                                                  var node = list[i];
                                                                  if (node.Organ.Id == targetId)
                                                                  {
                                                                      list.Remove(node);
                                                                  }
                                                                  else if (node.Nodes.Count > 0)
                                                                  {
                                                                      nodesRemove(node.Nodes, targetId);
                                                                  }
                                                              }
                                                          });

                                                          nodesRemove(itemSource, model.Id);
                                                      }
                                                  }
                                              }));

        public OrganModel FilterOrgan
        {
            set { SetValue(FilterOrganProperty, value); }
            get { return (OrganModel)GetValue(FilterOrganProperty); }
        }

        internal IReadOnlyList<OrganModel> SelectedItems
        {
            get { return (IReadOnlyList<OrganModel>)GetValue(SelectedItemsProperty); }
            set { SetValue(SelectedItemsProperty, value); }
        }

        public SelectionMode SelectionMode
        {
            get { return (SelectionMode)GetValue(SelectionModeProperty); }
            set { SetValue(SelectionModeProperty, value); }
        }

        internal IEnumerable<OrganModel> CheckOrganItems
        {
            get { return (IEnumerable<OrganModel>)GetValue(CheckOrganItemsProperty); }
            set { SetValue(CheckOrganItemsProperty, value); }
        }

        internal event EventHandler<IReadOnlyList<OrganModel>> SelectionChanged;

        #region 操作方法

        /// <summary>
        /// Takes the first service row as the root and places the rest level by level, using Id
        /// length in steps of 4. Example: Ids of length 4, 8 and 12 give deep = 12 / 4 = 3. The
        /// loop places every length-4 organ, then length 8, then length 12, so each parent is in
        /// the tree before its children are searched for. If the service returns no rows,
        /// organinfo[0] throws.
        /// </summary>
        internal async System.Threading.Tasks.Task<ObservableCollection<OrganNode>> GetOrganTreeNodesAsync()
        {
            List<SysOrganinfo> organinfo =
               (await Service.UserManagement.GetOrganinfoAsync()).ToList();

            ObservableCollection<OrganNode> nodes = new ObservableCollection<OrganNode>();
            var rootNode = new OrganNode
            {
                Organ = organinfo[0]
            };

            nodes.Add(rootNode);
            // The root is removed so the depth pass below does not add it a second time.
            organinfo.RemoveAt(0);

            if (organinfo.Count > 0)
            {
                // An Id length that is not a multiple of 4 is floored here; Ids of such lengths
                // match no i * 4 and are never placed.
                int deep = organinfo.Max(p => p.Id.Length) / 4;
                for (int i = 1; i <= deep; i++)
                {
                    organinfo.Where(p => p.Id.Length == i * 4).ForEach(p =>
                    {
                        if (FilterOrgan?.Id != p.Id)
                        {
                            var selectOrgan = CheckOrganItems?.FirstOrDefault(o => o.Id == p.Id);
                            // When no parent node is found, the organ is attached directly under
                            // the root instead.
                            var parent = this.FindParentNode(nodes, p);
                            if (parent != null)
                                parent.Add(new OrganNode
                                {
                                    Organ = new OrganModel
                                    {
                                        OrganInfo = p,
                                        IsChecked = selectOrgan != null,
                                    }
                                });
                            else
                                nodes.First().Nodes.Add(new OrganNode
                                {
                                    Organ = new OrganModel
                                    {
                                        OrganInfo = p,
                                        IsChecked = selectOrgan != null,
                                    }
                                });
                        }
                    });
                }
            }


            // The root is built without the CheckOrganItems lookup, so its tick state is set here
            // once the tree is complete.
            rootNode.Organ.IsChecked = CheckOrganItems?.FirstOrDefault(o => o.Id == rootNode.Organ.Id) != null;
            return nodes;
        }

        #region 查找对应的机构节点
        /// <summary>
        /// Searches depth-first and returns the child collection of the first node that qualifies
        /// as the parent, or null if none does. A node qualifies by the Id length-and-prefix test
        /// or when the child's Parentid equals the node's Id.
        /// </summary>
        private ObservableCollection<OrganNode> FindParentNode(ObservableCollection<OrganNode> nodes, SysOrganinfo child)
        {
            ObservableCollection<OrganNode> findnode = null;
            foreach (OrganNode node in nodes)
            {
                if ((child.Id.Length == node.Organ.OrganInfo.Id.Length - 4 && child.Id.StartsWith(node.Organ.OrganInfo.Id))
                    || child.Parentid == node.Organ.OrganInfo.Id)
                    findnode = node.Nodes;
                else if (node.Nodes.Count > 0)
                    findnode = FindParentNode(node.Nodes, child);

                // Stops at the first match, so a recursive hit found deeper in one branch ends the
                // search of the remaining siblings.
                if (findnode != null) break;
            }
            return findnode;
        }
        #endregion

        /// <summary>
        /// 设置节点选中状态
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="target"></param>
        internal void SetNodeCheck(ObservableCollection<OrganNode> nodes, OrganModel target)
        {
            List<OrganModel> selectionOrgans = new List<OrganModel>();
            if (SelectionMode == SelectionMode.Single)
            {
                selectionOrgans.Add(target);
                foreach (var node in nodes)
                {
                    if (node.Organ != target)
                        node.Organ.IsChecked = false;
                    // The recursive call also reaches the lines that set SelectedItems and raise
                    // SelectionChanged, so in Single mode these run once per visited level with
                    // the same single-item list.
                    if (node.Nodes.Count > 0)
                        SetNodeCheck(node.Nodes, target);
                }
            }
            else
            {
                var itemSource = this.UserControlTreeView.ItemsSource as ObservableCollection<OrganNode>;
                selectionOrgans.AddRange(this.FindSelectionOrgans(itemSource));
            }

            // SelectedItems receives the de-duplicated copy, while the event handlers receive
            // selectionOrgans itself.
            this.SelectedItems = selectionOrgans.Distinct(p => p).ToList();
            this.SelectionChanged?.Invoke(this, selectionOrgans);
        }

        /// <summary>
        /// 勾选机构节点（节点模板中复选框的点击事件）
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // The checkbox's Tag must carry the row's OrganModel; any other Tag is ignored.
            if ((sender as FrameworkElement)?.Tag is OrganModel organ)
                SetNodeCheck(this.UserControlTreeView.ItemsSource as ObservableCollection<OrganNode>, organ);
        }

        /// <summary>
        /// Unticks every node in the tree recursively, and only in Single mode; in Multiple mode it
        /// does nothing.
        /// </summary>
        private void SetNodeCheckFalse(ObservableCollection<OrganNode> nodes)
        {
            if (SelectionMode == SelectionMode.Single)
            {
                foreach (var node in nodes)
                {
                    node.Organ.IsChecked = false;
                    if (node.Nodes.Count > 0)
                        SetNodeCheckFalse(node.Nodes);
                }
            }
        }


        /// <summary>
        /// 查找选择结果（ 只在多选择器情况下查找 ）
        /// </summary>
        /// <param name="nodes"></param>
        /// <returns></returns>
        private List<OrganModel> FindSelectionOrgans(ObservableCollection<OrganNode> nodes)
        {
            // Collects in pre-order: a parent comes before its descendants in the result.
            List<OrganModel> selects = new List<OrganModel>();

            foreach (var node in nodes)
            {
                if (node.Organ.IsChecked) selects.Add(node.Organ);
                if (node.Nodes.Count > 0)
                    selects.AddRange(this.FindSelectionOrgans(node.Nodes));
            }

            return selects;
        }
        #endregion
    }

    /// <summary>
    /// A tree row: one organ plus its children. Nodes is created once and has no setter, so
    /// children are added and removed in place and the bound tree sees the change.
    /// </summary>
    class OrganNode
    {
        public OrganNode()
        {
            this.Nodes = new ObservableCollection<OrganNode>();
        }

        public OrganModel Organ { get; set; }

        public ObservableCollection<OrganNode> Nodes { get; }
    }

    #region 类型转图标转换器

    class OrganTypeToIconConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a DivisionType makes this cast throw.
            switch (((DivisionType)value))
            {
                // 村级 and 其他 share one glyph, while 县级, 乡级 and any unlisted value fall through to
                // the default glyph.
                case DivisionType.省级:
                    return "\ue125";
                case DivisionType.市级:
                    return "\ue12a";
                case DivisionType.村级:
                    return "\uebd2";
                case DivisionType.其他:
                    return "\uebd2";
                case DivisionType.县级:
                case DivisionType.乡级:
                default:
                    return "\ue13d";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The conversion is one-way; binding back to the source is not supported.
            throw new NotSupportedException();
        }
    }

    class OrganDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataTemplate
        {
            get;
            set;
        }

        /// <summary>
        /// Every item gets the same template, whatever its type.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return this.DataTemplate;
        }
    }

    #endregion
}
