/*
 * Models a control tree for plugin UI. ControlItem holds a control's Id, flags, string property
 * and event bindings, and child items. The generic ControlItem<TControl, TControlItem,
 * TSubControlItem> adds a fluent, expression-based property setter and an ICollection view over
 * the children, typed to the allowed child kind. Concrete subclasses fix a ControlType string and
 * seed properties such as Caption, Content or DockType. PluginAssembly and ThemeOptions are plain
 * holders for assembly locations and colour settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Ribbon;

namespace WelleNo.Plugin.Models
{
    /// <summary>
    /// TControl only types the property expressions. TControlItem is the subclass itself, so
    /// Property can return it for chaining. TSubControlItem is the child type shown by the
    /// collection members, all of which store into the untyped SubControls.
    /// </summary>
    public class ControlItem<TControl, TControlItem, TSubControlItem> : ControlItem, ICollection<TSubControlItem> where TControl : DependencyObject
        where TControlItem : ControlItem<TControl, TControlItem, TSubControlItem>
        where TSubControlItem : ControlItem
    {
        #region ICollection成员

        /// <summary>
        ///     子级元素数量
        /// </summary>
        public int Count => SubControls.Count;

        public bool IsReadOnly => false;

        #endregion

        /// <summary>
        /// 设置控件属性
        /// </summary>
        /// <typeparam name="TProperty"></typeparam>
        /// <param name="property"></param>
        /// <param name="value"></param>
        public TControlItem Property<TProperty>(Expression<Func<TControl, TProperty>> property, TProperty value)
        {
            // Gets a member name from the lambda. c => c.Member gives a MemberExpression; a body
            // with a conversion gives a UnaryExpression around the member; c => c gives the
            // parameter's type name. Any other shape leaves the name empty and throws
            // ArgumentException.
            var expression = property;
            var name = "";
            if (expression.Body is UnaryExpression unaryExpression)
            {
                // If the converted operand is not a member access, this cast throws
                // InvalidCastException.
                name = ((MemberExpression)unaryExpression.Operand).Member.Name;
            }
            else if (expression.Body is MemberExpression memberExpression)
            {
                name = memberExpression.Member.Name;
            }
            else if (expression.Body is ParameterExpression parameterExpression)
            {
                name = parameterExpression.Type.Name;
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("property");
            }
            // The value is stored as ToString text through SaveProperty, so setting the same
            // member again overwrites its entry, and null stays null. Example: a member named
            // Width with value 120 is saved as Width = "120".
            SaveProperty(name, value != null ? value.ToString() : null);
            return this as TControlItem;
        }

        #region ICollection成员

        /// <summary>
        ///     添加子级元素
        /// </summary>
        /// <param name="item">继任者</param>
        public void Add(TSubControlItem item)
        {
            // Only Add rejects null. The other members pass their argument straight to
            // SubControls.
            SubControls.Add(item ?? throw new ArgumentNullException(nameof(item)));
        }

        /// <summary>
        ///     清除菜单
        /// </summary>
        public void Clear()
        {
            SubControls.Clear();
        }

        /// <summary>
        ///     是否包含项
        /// </summary>
        /// <param name="item"></param>
        public bool Contains(TSubControlItem item)
        {
            return SubControls.Contains(item);
        }

        /// <summary>
        ///     复制数组
        /// </summary>
        /// <param name="array"></param>
        /// <param name="arrayIndex"></param>
        public void CopyTo(TSubControlItem[] array, int arrayIndex)
        {
            // Array covariance lets the typed array pass as ControlItem[]. Copying a child of
            // another type into it throws ArrayTypeMismatchException.
            SubControls.CopyTo(array, arrayIndex);
        }

        /// <summary>
        ///     迭代子级所有的元素
        /// </summary>
        public IEnumerator<TSubControlItem> GetEnumerator()
        {
            // SubControls can hold any ControlItem, so an item that is not a TSubControlItem is
            // yielded as null. The non-generic enumerator below returns the items unchanged.
            foreach (var item in SubControls)
            {
                yield return item as TSubControlItem;
            }
        }

        /// <summary>
        ///     移除项
        /// </summary>
        /// <param name="item"></param>
        public bool Remove(TSubControlItem item)
        {
            return SubControls.Remove(item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return SubControls.GetEnumerator();
        }

        #endregion
    }

    public class ControlItem : INotifyPropertyChanged
    {
        private string dataContext;
        private string description;
        /// <summary>
        /// New items start enabled and visible.
        /// </summary>
        private bool isEnabled = true;
        private bool isVisible = true;
        private string id;
        private int index;
        private object tag;
        /// <summary>
        /// Shared by every ControlItem of every subclass. Each construction increments it and uses
        /// the new value as the default Id, so the first item gets "1", the second "2", and so on.
        /// </summary>
        private static int defaultId = 0;

        /// <summary>
        ///     构造函数
        /// </summary>
        public ControlItem()
        {
            // These setters raise PropertyChanged, but no handler can be attached yet during
            // construction.
            Description = DataContext = string.Empty;
            //初始化绑定上下文
            ControlEvents = new ObservableCollection<ControlEvent>();
            ControlProperties = new ObservableCollection<ControlProperty>();
            SubControls = new ObservableCollection<ControlItem>();
            ControlType = string.Empty;

            defaultId++;
            id = defaultId.ToString();
        }

        #region 属性

        public string Id
        {
            get => id;
            set
            {
                id = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Id)));
            }
        }

        public int Index
        {
            get => index;
            set
            {
                index = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Index)));
            }
        }

        /// <summary>
        ///     绑定上下文
        /// </summary>
        public string DataContext
        {
            get => dataContext;
            set
            {
                dataContext = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(DataContext)));
            }
        }

        /// <summary>
        ///     控件属性
        /// </summary>
        public ObservableCollection<ControlProperty> ControlProperties { get; }

        /// <summary>
        ///     控件事件
        /// </summary>
        public ObservableCollection<ControlEvent> ControlEvents { get; }

        /// <summary>
        ///     控件描述
        /// </summary>
        public string Description
        {
            get => description;
            set
            {
                description = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
            }
        }

        /// <summary>
        ///     是否启用
        /// </summary>
        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                isEnabled = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsEnabled)));
            }
        }

        /// <summary>
        ///     是否可见
        /// </summary>
        public bool IsVisible
        {
            get => isVisible;
            set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsVisible)));
            }
        }

        /// <summary>
        ///     保存任意数据
        /// </summary>
        public object Tag
        {
            get => tag;
            set
            {
                tag = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Tag)));
            }
        }

        /// <summary>
        ///     控件类型
        /// </summary>
        public string ControlType
        {
            // Unlike the other properties, ControlType raises no PropertyChanged.
            get; set;

        }

        /// <summary>
        ///     子级控件
        /// </summary>
        public ObservableCollection<ControlItem> SubControls { get; }

        #endregion

        #region INotifyPropertyChanged接口

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// 更新属性
        /// </summary>
        /// <param name="property">属性名</param>
        /// <param name="value">属性值</param>
        public void SaveProperty(string property, string value)
        {
            // Upserts by exact, case-sensitive name. The first entry with that name gets the new
            // value, otherwise a new entry is appended, so repeated calls with one name update a
            // single entry.
            var cp = ControlProperties.FirstOrDefault(p => p.Property == property);
            if (cp == null)
            {
                ControlProperties.Add(new ControlProperty(property, value));
            }
            else
            {
                cp.Value = value;
            }
        }

        /// <summary>
        /// 更新事件
        /// </summary>
        /// <param name="eventName">事件名</param>
        /// <param name="handler">委托名</param>
        public void SaveEvent(string eventName, string handler)
        {
            // Same upsert rule as SaveProperty, keyed by event name.
            var cp = ControlEvents.FirstOrDefault(p => p.Event == eventName);
            if (cp == null)
            {
                ControlEvents.Add(new ControlEvent(eventName, handler));
            }
            else
            {
                cp.Handler = handler;
            }
        }
    }

    /// <summary>
    ///     菜单
    /// </summary>
    public class RibbonMenu : ControlItem<RibbonPage, RibbonMenu, RibbonMenuGroups>
    {
        public RibbonMenu()
        {
            ControlType = "RibbonMenu";
        }

        public RibbonMenu(string caption) : this()
        {
            // Caption is added directly because a fresh item has no properties yet. Later Caption
            // calls update this same entry through SaveProperty.
            ControlProperties.Add(new ControlProperty("Caption", caption));
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <param name="caption"></param>
        /// <returns></returns>
        public RibbonMenu Caption(string caption)
        {
            SaveProperty("Caption", caption);
            return this;
        }
    }

    /// <summary>
    ///     菜单组
    /// </summary>
    public class RibbonMenuGroups : ControlItem<RibbonPageGroup, RibbonMenuGroups, ControlItem>
    {
        public RibbonMenuGroups()
        {
            ControlType = "RibbonPageGroup";
        }

        public RibbonMenuGroups(string caption) : this()
        {
            ControlProperties.Add(new ControlProperty("Caption", caption));
        }

        /// <summary>
        /// 标题
        /// </summary>
        /// <param name="caption"></param>
        /// <returns></returns>
        public RibbonMenuGroups Caption(string caption)
        {
            SaveProperty("Caption", caption);
            return this;
        }
    }

    /// <summary>
    ///     菜单
    /// </summary>
    public class SubItem : BarBaseItem<BarSubItem, SubItem, ControlItem>
    {
        public SubItem()
        {
            ControlType = "BarButtonItem";
        }

        public SubItem(string content) : this()
        {
            ControlProperties.Add(new ControlProperty("Content", content));
        }

        public SubItem(string content, string imageFile) : this(content)
        {
            // Content is added first, then LargeGlyph holding the image file path as given.
            ControlProperties.Add(new ControlProperty("LargeGlyph", imageFile));
        }
    }

    /// <summary>
    ///     菜单
    /// </summary>
    public class TextItem : BarBaseItem<BarStaticItem, TextItem, ControlItem>
    {
        public TextItem()
        {
            ControlType = "BarStaticItem";
        }

        public TextItem(string content) : this()
        {
            ControlProperties.Add(new ControlProperty("Content", content));
        }
    }

    public class TabbedGroupItem : ControlItem<TabbedGroup, TabbedGroupItem, ControlItem>
    {
        public TabbedGroupItem()
        {
            ControlType = "TabbedGroup";
        }

        public TabbedGroupItem(DockType dockType) : this()
        {
            // Stores the enum member's name, not its number. Enum.GetName returns null for a value
            // that is not a defined member.
            ControlProperties.Add(new ControlProperty("DockType", Enum.GetName(typeof(DockType), dockType)));
        }
    }

    /// <summary>
    ///     上下文菜单
    /// </summary>
    public class MenuFlyout : ControlItem<ContextMenu,MenuFlyout,MenuFlyoutItem>
    {
        public MenuFlyout()
        {
            LinkID = string.Empty;
        }

        /// <summary>
        /// This constructor does not chain to MenuFlyout(), but the base ControlItem constructor
        /// still runs. With either constructor, ControlType stays the empty string.
        /// </summary>
        public MenuFlyout(string linkControlId)
        {
            LinkID = linkControlId;
        }

        /// <summary>
        /// 关联控件的Id
        /// </summary>
        public string LinkID
        {
            get;
            set;
        }
    }

    /// <summary>
    ///     插件程序集
    /// </summary>
    public class PluginAssembly
    {
        /// <summary>
        /// 名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 路径
        /// </summary>
        public string Path
        {
            get;
            set;
        }
    }

    /// <summary>
    ///     外观选项
    /// </summary>
    public class ThemeOptions
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        internal ThemeOptions()
        {
        }

        #region 窗口初始化

        /// <summary>
        /// 当前窗体背景
        /// </summary>
        public Color WindowBackground
        {
            get; set;

        }

        #endregion

        #region 按钮颜色

        /// <summary>
        /// 鼠标悬停
        /// </summary>
        public Color HoverBackground
        {
            get; set;

        }

        /// <summary>
        /// 按钮选中背景
        /// </summary>
        public Color SelectionBackground
        {
            get; set;

        }

        #endregion

        /// <summary>
        /// 是否使用本地外观
        /// </summary>
        public bool IsGlobalWindowEnabled
        {
            get; set;

        }

        /// <summary>
        /// 自定义颜色
        /// </summary>
        public IDictionary<string, Color> CustomColor
        {
            // Each instance gets its own dictionary. The property can be filled but not replaced,
            // and keys compare case-sensitively by default.
            get;
        } = new Dictionary<string, Color>();
    }
}
