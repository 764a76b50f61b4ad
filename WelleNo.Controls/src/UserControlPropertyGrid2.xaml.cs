/*
 * Builds a two-column WPF editing grid for the object held in Value. Source supplies a type or an
 * instance, and ShowTypeProperties reflects over its properties, filters them, and adds a label
 * Border and an editor Border for each one. Each editor is picked from the property or data-source
 * type and the control type that PropertyGridOptions returns, and its Tag holds a (key,
 * apply-action) pair that ChangeDataSource and ChangeDataSourceEnabled find by key. Edits go
 * through SetModelValue, which raises the cancellable ValueChanged before writing, and then
 * UpdateValueValidStatus recomputes IsValid. Data sources given before the control loads wait in a
 * dictionary until the editors are built.
 */
using DevExpress.Xpf.Editors;
using Microsoft.Win32;
using WelleNo.Controls.Models;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelleNo.Controls.DataVerification;
using System.Diagnostics;
using DevExpress.Xpf.Grid;
using DevExpress.Diagram.Core;

namespace WelleNo.Controls
{
    /// <summary>
    /// UserControlPropertyGrid2.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlPropertyGrid2 : UserControl
    {
        /// <summary>
        /// Used in place of BorderBrush whenever ShowBorder is false, so the cell Borders keep
        /// their thickness and layout but draw nothing.
        /// </summary>
        readonly SolidColorBrush transparentBrush = new SolidColorBrush(Colors.Transparent);
        /// <summary>
        /// Resolved once per control instance: the first IPropertyHandler from a plugin provider
        /// built with the default config. SetModelValue falls back to it when a new value's runtime
        /// type does not match the property type. If no handler is registered, First throws while
        /// the control is being constructed.
        /// </summary>
        readonly IPropertyHandler propertyHandler = PluginProvider.Build(c => c.AddDefaultConfig())
            .Gets<IPropertyHandler>().First();
        /// <summary>
        /// Maps a data-source key to a data source that ChangeDataSource received before the
        /// control was loaded. The editor factories read it while building. The combobox factories
        /// remove the entry after applying it, but the others leave it, so it is applied again on
        /// every rebuild. The Source callback clears it only when the Value type changes before
        /// load.
        /// </summary>
        readonly Dictionary<string, object> changeDataSourceLazyDic = new Dictionary<string, object>();

        /// <summary>
        /// Raised before each model write with old and new values. A handler can set Cancel to stop
        /// the write, or replace NewValue to change what is written. The constructor always
        /// attaches one tracing handler.
        /// </summary>
        public event EventHandler<WelleNo.Controls.Models.PropertyGridValueChangedEventArgs> ValueChanged;
        /// <summary>
        /// Receives exceptions and refused conversions from model writes, so a failed edit is
        /// reported here rather than thrown out of the editor's event handler.
        /// </summary>
        public event EventHandler<Exception> ValueChangedError;
        /// <summary>
        /// 批量设置属性
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
                DependencyProperty.Register("Value", typeof(object), typeof(UserControlPropertyGrid2), new PropertyMetadata(null));
        /// <summary>
        /// 实体或者类型
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(object), typeof(UserControlPropertyGrid2), new PropertyMetadata(default(object), (s, e) =>
            {
                //每次设置都需要重新渲染控件
                if (e.NewValue == null)
                {
                    (s as UserControlPropertyGrid2).GridRoot.Children.Clear();
                    (s as UserControlPropertyGrid2).GridRoot.RowDefinitions.Clear();
                    (s as UserControlPropertyGrid2).Value = null;
                }
                else
                {
                    // Value becomes a new instance when Source is a Type. When Source is an
                    // instance and IsUseSourceInstanceDirectly is true (the default), Value is
                    // that same object, so edits write straight into the caller's object. When it
                    // is false, Value is a fresh default instance of the same type, so the
                    // source's values are not shown. Only MissingMethodException is caught, which
                    // Activator.CreateInstance throws when there is no parameterless constructor;
                    // Value then keeps its previous object.
                    try
                    {
                        // Holds the previous Value; its type is compared below to decide whether
                        // queued data sources still apply.
                        var oldValue = (s as UserControlPropertyGrid2).Value;
                        //设置value
                        (s as UserControlPropertyGrid2).Value =
                        e.NewValue is System.Type t ?
                        Activator.CreateInstance(t) :
                        ((s as UserControlPropertyGrid2).IsUseSourceInstanceDirectly ? e.NewValue : Activator.CreateInstance(e.NewValue.GetType()));

                        // When the control is already in the visual tree, the grid is rebuilt at
                        // once. Otherwise the Loaded handler from the constructor builds it later,
                        // so setting Source early only prepares Value.
                        if ((s as UserControlPropertyGrid2).IsLoaded)
                        {
                            (s as UserControlPropertyGrid2).ShowTypeProperties((s as UserControlPropertyGrid2).Value.GetType());
                        }
                        else
                        {
                            // Queued data sources are keyed by property or DataSourceKey names of
                            // the old type. When the type changes before load they no longer apply
                            // and are dropped. Setting the same type again keeps them.
                            if (oldValue?.GetType() != (s as UserControlPropertyGrid2).Value.GetType()) //类型改变，清空Lazy缓存
                            {
                                (s as UserControlPropertyGrid2).changeDataSourceLazyDic.Clear();
                            }
                        }
                    }
                    catch (System.MissingMethodException ex)
                    {
                        // Only traces the failure. The grid is left as it was and no exception
                        // reaches the binding that set Source.
                        Trace.WriteLine($"[UserControlPropertyGrid2] Value:{e.NewValue} {ex}");
                    }
                }
            }));
        /// <summary>
        /// Defaults to true, so binding an instance edits that instance in place unless this is
        /// turned off before Source is set.
        /// </summary>
        public static readonly DependencyProperty IsUseSourceInstanceDirectlyProperty = DependencyProperty.Register("IsUseSourceInstanceDirectly", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(true));
        /// <summary>
        /// 是否整体属性都是合规
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.Register("IsValid", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(false));
        /// <summary>
        /// 根据属性名排列属性
        /// </summary>
        public static readonly DependencyProperty IsOrderByPropertyNameProperty =
            DependencyProperty.Register("IsOrderByPropertyName", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(false, (s, e) =>
            {
                // Rebuilding only when loaded avoids building the grid twice, because Loaded
                // builds it anyway. A null Value passes a null type, which makes
                // ShowTypeProperties clear the grid.
                if ((s as UserControlPropertyGrid2).IsLoaded)
                {
                    (s as UserControlPropertyGrid2).ShowTypeProperties((s as UserControlPropertyGrid2).Value?.GetType());
                }
            }));
        /// <summary>
        /// 属性边演色
        /// </summary>
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(UserControlPropertyGrid2), new PropertyMetadata(new SolidColorBrush(Colors.Gray), (s, e) =>
            {
                // Recolors existing cells without a rebuild. If ShowBorder is false, the
                // transparent brush is kept, so the new brush is only remembered until borders are
                // shown again.
                var root = s as UserControlPropertyGrid2;
                Brush brush = (s as UserControlPropertyGrid2).ShowBorder ? e.NewValue as Brush : root.transparentBrush;
                root.GetChildren<Border>()
                    .ForEach(p => p.BorderBrush = brush);
            }));
        /// <summary>
        /// Toggling this swaps every cell Border between BorderBrush and the transparent brush.
        /// Newly built cells read the same two properties in ShowTypeProperties.
        /// </summary>
        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.Register("ShowBorder", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(true, (s, e) =>
            {
                var root = s as UserControlPropertyGrid2;
                var newValue = (bool)e.NewValue;
                Brush brush = newValue ? root.BorderBrush : root.transparentBrush;
                root.GetChildren<Border>()
                    .ForEach(p => p.BorderBrush = brush);
            }));
        /// <summary>
        /// 是否呈现非公共属性
        /// </summary>
        public static readonly DependencyProperty ShowNonPublicPropertyProperty =
            DependencyProperty.Register("ShowNonPublicProperty", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(false));
        /// <summary>
        /// 是否呈现只读属性
        /// </summary>
        public static readonly DependencyProperty ShowReadOnlyPropertyProperty =
            DependencyProperty.Register("ShowReadOnlyProperty", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(false));
        /// <summary>
        /// 集合数据成员格式化为字符串的分隔符
        /// </summary>
        public static readonly DependencyProperty SplitTextProperty =
            DependencyProperty.Register("SplitText", typeof(string), typeof(UserControlPropertyGrid2), new PropertyMetadata(";"));
        /// <summary>
        /// 是否过滤没有PropertyGridAttribute配置的属性
        /// </summary>
        public static readonly DependencyProperty ShowPropertyWithoutPropertyGridAttributeProperty =
            DependencyProperty.Register("ShowPropertyWithoutPropertyGridAttribute", typeof(bool), typeof(UserControlPropertyGrid2), new PropertyMetadata(false));

        public UserControlPropertyGrid2()
        {
            // InitializeComponent must run first, because GridRoot, used by every build and lookup
            // below, comes from the XAML.
            this.InitializeComponent();
            // Always-attached tracing handler. Because it is added here, ValueChanged always has
            // at least one subscriber.
            this.ValueChanged += (s, e) => { 
                Trace.WriteLine($"[UserControlPropertyGrid2][ValueChanged] {this.Source}.{e.PropertyName}"); 
            };
            // WPF can raise Loaded more than once, for example when the control is removed and
            // added again, and each time the whole grid and every editor are rebuilt from the
            // current Value.
            this.Loaded += (s, e) =>
            {
                ShowTypeProperties(this.Value?.GetType());
            };
        }
        /// <summary>
        /// 批量设置属性
        /// </summary>
        public object Value
        {
            get
            {
                return this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }
        /// <summary>
        /// 实体或者类型
        /// </summary>
        public object Source
        {
            get
            {
                return this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }
        /// <summary>
        /// 是否直接使用传入的实例，不创建新的实例
        /// </summary>
        public bool IsUseSourceInstanceDirectly
        {
            get
            {
                return (bool)GetValue(IsUseSourceInstanceDirectlyProperty);
            }
            set
            {
                SetValue(IsUseSourceInstanceDirectlyProperty, value);
            }
        }
        /// <summary>
        /// 是否整体属性都是合规
        /// </summary>
        public bool IsValid
        {
            get
            {
                return (bool)this.GetValue(IsValidProperty);
            }
            set
            {
                this.SetValue(IsValidProperty, value);
            }
        }
        /// <summary>
        /// 根据属性名排列属性
        /// </summary>
        public bool IsOrderByPropertyName
        {
            get
            {
                return (bool)this.GetValue(IsOrderByPropertyNameProperty);
            }
            set
            {
                this.SetValue(IsOrderByPropertyNameProperty, value);
            }
        }
        /// <summary>
        /// 属性边演色
        /// </summary>
        public Brush BorderBrush
        {
            get
            {
                return (Brush)this.GetValue(BorderBrushProperty);
            }
            set
            {
                this.SetValue(BorderBrushProperty, value);
            }
        }
        public bool ShowBorder
        {
            get
            {
                return (bool)this.GetValue(ShowBorderProperty);
            }
            set
            {
                this.SetValue(ShowBorderProperty, value);
            }
        }
        /// <summary>
        /// 是否呈现非公共属性
        /// </summary>
        public bool ShowNonPublicProperty
        {
            get
            {
                return (bool)this.GetValue(ShowNonPublicPropertyProperty);
            }
            set
            {
                this.SetValue(ShowNonPublicPropertyProperty, value);
            }
        }
        /// <summary>
        /// 是否呈现只读属性
        /// </summary>
        public bool ShowReadOnlyProperty
        {
            get
            {
                return (bool)this.GetValue(ShowReadOnlyPropertyProperty);
            }
            set
            {
                this.SetValue(ShowReadOnlyPropertyProperty, value);
            }
        }
        /// <summary>
        /// 集合数据成员格式化为字符串的分隔符
        /// </summary>
        public string SplitText
        {
            get
            {
                return (string)this.GetValue(SplitTextProperty);
            }
            set
            {
                this.SetValue(SplitTextProperty, value);
            }
        }
        /// <summary>
        /// 是否过滤没有PropertyGridAttribute配置的属性
        /// </summary>
        public bool ShowPropertyWithoutPropertyGridAttribute
        {
            get
            {
                return (bool)this.GetValue(ShowPropertyWithoutPropertyGridAttributeProperty);
            }
            set
            {
                this.SetValue(ShowPropertyWithoutPropertyGridAttributeProperty, value);
            }
        }
        /// <summary>
        /// 更改指定属性的数据使用是否启用
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSourceKey">指定了DataSourceKey 的属性名</param>
        /// <param name="isEnabled"></param>
        /// <returns></returns>
        public bool ChangeDataSourceEnabled<T>(Expression<Func<T, object>> dataSourceKey, bool isEnabled)
        {
            // Both generic overloads need a loaded Value, and T must be exactly Value's runtime
            // type; a base or derived type is rejected with ArgumentException.
            if (this.Value == null)
            {
                throw new InvalidOperationException($"控件{nameof(Value)}属性为null，无法更改数据源，请先设置Source属性加载对象");
            }
            if (typeof(T) != this.Value?.GetType())
            {
                throw new ArgumentException($"{typeof(T)}不等于当前控件的{nameof(Value)}属性所指定的类型");
            }
            // The lambda body must be a direct member access such as x => x.Name. The member's
            // PropertyGridAttribute DataSourceKey is used if it is set, otherwise the member name.
            // For example, a property Roots with DataSourceKey "R" resolves to the key "R".
            var expMemberName = (dataSourceKey.Body as MemberExpression).Member.Name;
            var dataSourceKeyValue = (this.Value.GetType().GetProperty(expMemberName).GetCustomAttribute(typeof(PropertyGridAttribute)) as PropertyGridAttribute)?.DataSourceKey;
            return ChangeDataSourceEnabled(dataSourceKeyValue ?? expMemberName, isEnabled);
        }
        /// <summary>
        /// 更改指定属性的数据使用是否启用
        /// </summary>
        /// <param name="dataSourceKey">指定了DataSourceKey 的属性名</param>
        /// <param name="isEnabled"></param>
        /// <returns></returns>
        public bool ChangeDataSourceEnabled(string dataSourceKey, bool isEnabled)
        {
            if (this.Value == null)
            {
                throw new InvalidOperationException($"控件{nameof(Value)}属性为null，无法更改数据源，请先设置Source属性加载对象");
            }
            // Before load there are no editors yet, so a Loaded handler is attached that repeats
            // the call. That handler is never removed, so the state is applied again on every
            // later Loaded event. The loop below then still runs and usually finds nothing and
            // returns false.
            if (!this.IsLoaded)
            {
                this.Loaded += (s, e) =>
                {
                    this.ChangeDataSourceEnabled(dataSourceKey, isEnabled);
                };
            }
            // Relies on the build order in ShowTypeProperties: children alternate label Border
            // (even index) and editor Border (odd index), so starting at 1 and stepping by 2
            // visits only editors. Each editor's Tag is a ValueTuple whose Item1 is the key. Only
            // the first editor with a matching key is changed.
            for (int i = 1; i < this.GridRoot.Children.Count; i += 2)
            {
                var border = this.GridRoot.Children[i] as Border;
                dynamic controlName = (border.Child as FrameworkElement).Tag;
                if (controlName.Item1 == dataSourceKey)
                {
                    border.Child.IsEnabled = isEnabled;
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 更改指定属性的数据源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dataSourceKey">指定了DataSourceKey 的属性名</param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        public bool ChangeDataSource<T>(Expression<Func<T, object>> dataSourceKey, object dataSource)
        {
            if (this.Value == null)
            {
                throw new InvalidOperationException($"控件{nameof(Value)}属性为null，无法更改数据源，请先设置Source属性加载对象");
            }
            if (typeof(T) != this.Value?.GetType())
            {
                throw new ArgumentException($"{typeof(T)}不等于当前控件的{nameof(Value)}属性所指定的类型");
            }
            var expMemberName = (dataSourceKey.Body as MemberExpression).Member.Name;
            var dataSourceKeyValue = (this.Value.GetType().GetProperty(expMemberName).GetCustomAttribute(typeof(PropertyGridAttribute)) as PropertyGridAttribute)?.DataSourceKey;
            return ChangeDataSource(dataSourceKeyValue ?? expMemberName, dataSource);
        }
        /// <summary>
        /// 更改指定属性的数据源
        /// </summary>
        /// <param name="dataSourceKey">指定了DataSourceKey 的属性名</param>
        /// <param name="dataSource"></param>
        /// <returns></returns>
        /// <exception cref="InvalidOperationException"></exception>
        public bool ChangeDataSource(string dataSourceKey, object dataSource)
        {
            if (this.Value == null)
            {
                throw new InvalidOperationException($"控件{nameof(Value)}属性为null，无法更改数据源，请先设置Source属性加载对象");
            }
            // An empty key or a null data source is rejected outright, so a source can never be
            // cleared through this method.
            if (string.IsNullOrEmpty(dataSourceKey) || dataSource == null)
            {
                throw new ArgumentNullException();
            }
            // Before load the source is only queued, and a later call with the same key overwrites
            // it. The return value is false even though the source will be applied when the
            // editors are built.
            if (!this.IsLoaded)
            {
                this.changeDataSourceLazyDic[dataSourceKey] = dataSource;
                return false;
            }
            for (int i = 1; i < this.GridRoot.Children.Count; i += 2)
            {
                var border = this.GridRoot.Children[i] as Border;
                dynamic controlName = (border.Child as FrameworkElement).Tag;
                if (controlName.Item1 == dataSourceKey)
                {
                    // Item2 is the editor's own apply action, called with the editor as sender.
                    // Each factory decides how the source is shown, for example as text, a checked
                    // state or combobox items.
                    controlName.Item2.Invoke(border.Child, dataSource);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 获取Value实例的"属性名=属性值",每个数据成员以分号连接，
        /// 集合类型则拆分成每个成员，使用中括号包含
        /// 如果为null则返回null
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="splitText">数据成员拼接分隔符</param>
        /// <param name="showNonPublicProperty">是否呈现非公共属性</param>
        /// <param name="showReadOnlyProperty">是否呈现只读属性</param>
        /// <param name="showPropertyWithoutPropertyGridAttribute">是否过滤没有PropertyGridAttribute配置的属性</param>
        /// <returns></returns>
        public static string GetObjectKeyValueString(object obj, string splitText, bool showNonPublicProperty, bool showReadOnlyProperty, bool showPropertyWithoutPropertyGridAttribute)
        {
            // A null object gives null, while an object with no property that passes the filters
            // gives an empty string.
            if (obj == null)
            {
                return null;
            }
            // Uses the same three filters as ShowTypeProperties, so the text matches what the grid
            // would show. Example: with splitText ";" and writable attributed properties Name="a"
            // and Tags=["x","y"], the result is "Name=a;Tags=[x,y]".
            var pgs = obj.GetType().GetProperties(showNonPublicProperty ?
                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance :
                             BindingFlags.Public | BindingFlags.Instance)
                .Where(p => showReadOnlyProperty || p.CanWrite)
                .Where(p => showPropertyWithoutPropertyGridAttribute || p.GetCustomAttribute<PropertyGridAttribute>() != null)
                .Select(p =>
                {
                    // A null property value leaves value as "", giving "Name=" with nothing after
                    // the equals sign.
                    var listValue = p.GetValue(obj);
                    var name = p.GetCustomAttribute<PropertyGridAttribute>()?.Name ?? p.Name;
                    string value = "";
                    if (listValue != null)
                    {
                        // Only non-empty lists are bracketed, and their items are always joined
                        // with a comma whatever splitText is. An empty list falls through to
                        // ToString, which for List<T> prints the type name.
                        if (listValue is System.Collections.IList list && list.Count > 0)
                        {
                            value = "[" + list.Cast<object>().Select(o => o.ToString()).Aggregate((x, y) => x + "," + y) + "]";
                        }
                        else if (listValue is IDictionary dics && dics.Count > 0)
                        {
                            // Enumerating an IDictionary yields entries that expose Key and Value
                            // properties, which are read by name here. Two entries k1→v1 and k2→v2
                            // become "[{k1:v1}{k2:v2}]" with no separator between entries.
                            value = dics.Cast<dynamic>().Select(item => "{" + item.GetType().GetProperty(nameof(KeyValuePair<object, object>.Key))?.GetValue(item)?.ToString() +
                                                                       ":" + item.GetType().GetProperty(nameof(KeyValuePair<object, object>.Value))?.GetValue(item)?.ToString() + "}")
                                                         .Aggregate((x, y) => x + y);
                            value = $"[{value}]";
                        }
                        else
                        {
                            value = listValue.ToString();
                        }
                    }
                    return name + "=" + value;
                });
            // Yields an empty string when no property passes the filters.
            return string.Join(splitText, pgs);
        }
        /// <summary>
        /// 获取Value实例的"属性名=属性值",每个数据成员以分号连接
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="splitText"></param>
        /// <returns></returns>
        public static string GetObjectKeyValueString(object obj, string splitText)
        {
            // Defaults: public, writable properties that carry PropertyGridAttribute only.
            return GetObjectKeyValueString(obj, splitText, false, false, false);
        }
        public static string GetObjectKeyValueString(object obj)
        {
            // Semicolon-separated form of the two-argument overload.
            return GetObjectKeyValueString(obj, ";");
        }
        /// <summary>
        /// 以指定的方式来获取Value实例的"属性名=属性值",每个数据成员以指定的分隔符连接
        /// </summary>
        /// <returns></returns>
        public string GetCurrentObjectKeyValueString()
        {
            // Formats the live Value with the control's current settings. Editor changes are
            // written into Value, so this reflects edits made so far.
            return GetObjectKeyValueString(this.Value, this.SplitText, this.ShowNonPublicProperty, this.ShowReadOnlyProperty, this.ShowPropertyWithoutPropertyGridAttribute);
        }

        /// <summary>
        /// 展示指定类型的属性
        /// </summary>
        private void ShowTypeProperties(Type type)
        {
            // A null type resets the control completely, including Value, the same way a null
            // Source does.
            if (type == null)
            {
                this.GridRoot.Children.Clear();
                this.GridRoot.RowDefinitions.Clear();
                this.Value = null;
                return;
            }
            // Guards against BorderBrush having been set to null, since every new Border reads it.
            if (this.BorderBrush == null)
            {
                this.BorderBrush = new SolidColorBrush(Colors.Gray);
            }
            // Covers a load with no Value yet. The editors below read current values from this
            // instance.
            if (this.Value == null)
            {
                this.Value = Activator.CreateInstance(type);
            }
            // The grid is emptied first because the alternating child layout that ChangeDataSource
            // relies on only holds for a grid built in one pass.
            this.GridRoot.Children.Clear();
            this.GridRoot.RowDefinitions.Clear();
            // Read-only properties are dropped unless ShowReadOnlyProperty is set, and properties
            // without PropertyGridAttribute (inherited attributes count) are dropped unless
            // ShowPropertyWithoutPropertyGridAttribute is set. Without sorting, rows follow the
            // order reflection returns, which .NET does not guarantee.
            var ps = type.GetProperties(this.ShowNonPublicProperty ?
                             BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance :
                             BindingFlags.Public | BindingFlags.Instance)
                .Where(p => this.ShowReadOnlyProperty || p.CanWrite)
                .Where(p => this.ShowPropertyWithoutPropertyGridAttribute || p.GetCustomAttribute(typeof(PropertyGridAttribute), true) != null)
                .ToList();
            // Sorting uses the CLR property name, not the attribute display name shown in the
            // label.
            if (this.IsOrderByPropertyName)
            {
                ps = ps.OrderBy(p => p.Name).ToList();
            }
            // One auto-height row per property, created before any cell is placed.
            Enumerable.Range(0, ps.Count).ForEach(p => this.GridRoot.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto }));

            // Row i gets a top edge only when i is 0, so neighbouring rows share one line instead
            // of doubling it. For example row 0's label gets thickness (1,1,1,1) and row 1's gets
            // (1,0,1,1).
            ps.ForEach((p, i) =>
            {
                FrameworkElement control = this.CreateControlText(p);
                var border = new Border()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Child = control,
                    BorderThickness = new Thickness(1, i == 0 ? 1 : 0, 1, 1),
                    Padding = new Thickness(4, 2, 4, 2),
                    BorderBrush = this.ShowBorder ? this.BorderBrush : this.transparentBrush
                };
                Grid.SetRow(border, i);
                // The label Border is added before the editor Border on every row, which keeps
                // labels at even and editors at odd child indexes.
                this.GridRoot.Children.Add(border);
                // Editors read from the control's Value. When the property cannot be written, the
                // editor is disabled just below, so read-only properties show as disabled values.
                control = this.CreateControlByTypeInstance(p, this.Value);
                control.IsEnabled = p.CanWrite;
                // The editor cell has no left edge because the label cell's right edge already
                // draws the divider between the columns.
                border = new Border()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Child = control,
                    BorderThickness = new Thickness(0, i == 0 ? 1 : 0, 1, 1),
                    BorderBrush = this.ShowBorder ? this.BorderBrush : this.transparentBrush,
                    MinWidth = 100
                };
                Grid.SetColumn(border, 1);
                Grid.SetRow(border, i);
                this.GridRoot.Children.Add(border);
            });
            // IsValid is recomputed once the grid is built, because editors do so only when they
            // change.
            this.UpdateValueValidStatus();
        }

        private void UpdateValueValidStatus()
        {
            // With no Value, IsValid is false.
            var isValid = false;
            if (this.Value != null)
            {
                // Checks every public and non-public instance property, even ones hidden from the
                // grid, and ignores those without attributes. With no checked property at all, All
                // over an empty sequence gives true.
                isValid = this.Value.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .ToDictionary(k => k, v => v.GetCustomAttributes().ToList())
                .Where(kv => kv.Value != null && kv.Value.Count > 0)
                .Select(kv =>
                {
                    var result = true;
                    // Attribute types must match exactly, so a subclass of NumericalRangeAttribute
                    // or NotNullAttribute is not checked.
                    var rangeVerification = kv.Value.FirstOrDefault(p => p.GetType() == typeof(NumericalRangeAttribute)) as NumericalRangeAttribute;
                    if (rangeVerification != null)
                    {
                        // The value's text is parsed as a double using the current culture. Null
                        // or non-numeric text skips the range test and counts as valid. Example:
                        // MinValue 0, MaxValue 10 and a value of 12 give false, while 10 gives
                        // true because both bounds are inclusive.
                        if (double.TryParse(kv.Key.GetValue(this.Value)?.ToString(), out double value))
                        {
                            result = value <= rangeVerification.MaxValue && value >= rangeVerification.MinValue;
                        }
                    }
                    var notNullVerification = kv.Value.FirstOrDefault(p => p.GetType() == typeof(NotNullAttribute)) as NotNullAttribute;
                    if (notNullVerification != null)
                    {
                        // NotNull is applied after the range check and combined with its result,
                        // so a property carrying both rules must pass both.
                        result = result && kv.Key.GetValue(this.Value) != null;
                    }
                    return result;
                })
                .All(p => p);
            }
            this.IsValid = isValid;
        }
        /// <summary>
        /// 根据类型创建控件
        /// </summary>
        /// <param name="typeInstance">类型实例</param>
        private FrameworkElement CreateControlByTypeInstance(PropertyInfo property, object typeInstance)
        {
            // The typeInstance null check throws before any lookup. Note that the data-source
            // lookup below is keyed on Value's type, not on typeInstance.
            if (typeInstance == null)
            {
                throw new ArgumentNullException(nameof(typeInstance));
            }
            // The key comes from PropertyGridAttribute (inherited attributes count) or the
            // property name, and it must match what ChangeDataSource is given for this editor to
            // be found.
            var dataSourceKey = (property.GetCustomAttribute(typeof(PropertyGridAttribute), true) as PropertyGridAttribute)?.DataSourceKey;
            dataSourceKey = dataSourceKey ?? property.Name;
            // A new PropertyGridOptions is made for every property. It returns any registered data
            // source plus, through out parameters, the control type and the formatter the editors
            // apply to values before writing.
            var dataSource = new PropertyGridOptions().GetDataSource(Value.GetType(), dataSourceKey, out PropertyGridControlType controlType, out Func<object, object> formatter);
            // The data source's runtime type takes precedence over the property type. For example,
            // a string property with a List<string> data source has valueType List<string>, so the
            // Default branch makes a combobox instead of a TextBox.
            var valueType = dataSource?.GetType() ?? property.PropertyType;

            // Default picks an editor from the type alone, in the order listed, so bool wins over
            // Enum and Enum over any data source. An explicit control type is honoured only when
            // the type fits; otherwise break falls through to the TextBox at the end. The path
            // selectors and PasswordBox ignore the type.
            switch (controlType)
            {
                case PropertyGridControlType.Default:
                    {
                        // Both bool and bool? properties get a CheckBox. A null bool? is shown
                        // unchecked.
                        if (typeof(bool).IsAssignableFrom(valueType) || typeof(bool?).IsAssignableFrom(valueType))
                        {
                            return this.CreateCheckBox(property, typeInstance, formatter);
                        }
                        else if (typeof(Enum).IsAssignableFrom(valueType))
                        {
                            return this.CreateEnumCombobox(valueType, property, typeInstance);
                        }
                        else if (dataSource is IEnumerable ie)
                        {
                            return this.CreateEnumerableCombobox(ie, property, typeInstance, formatter, controlType);
                        }
                        else if (typeof(IList).IsAssignableFrom(valueType))
                        {
                            // With no data source, list and dictionary properties offer their own
                            // current items as choices.
                            return this.CreateEnumerableCombobox(property.GetValue(typeInstance) as IEnumerable, property, typeInstance, formatter, controlType);
                        }
                        else if (typeof(IDictionary).IsAssignableFrom(valueType))
                        {
                            return this.CreateEnumerableCombobox(property.GetValue(typeInstance) as IEnumerable, property, typeInstance, formatter, controlType);
                        }
                        else if (IsNumberValueType(valueType))
                        {
                            // Numeric types, plain or nullable, get a SpinEdit, which writes its
                            // text back through SetModelValue.
                            return CreateSpinEdit(property, typeInstance);
                        }
                        else if (typeof(Brush).IsAssignableFrom(valueType) || typeof(Color).IsAssignableFrom(valueType))
                        {
                            return this.CreateColorEdit(valueType, property, typeInstance);
                        }
                        else if (typeof(DateTime).IsAssignableFrom(valueType))
                        {
                            return CreateDateEdit(property, typeInstance, formatter);
                        }
                        else if (typeof(FontFamily).IsAssignableFrom(valueType))
                        {
                            return CreateFontEdit(valueType, property, typeInstance);
                        }
                        else
                        {
                            // Anything not matched above, including strings, gets a plain TextBox.
                            return this.CreateTextBox(property, typeInstance, formatter);
                        }
                    }
                case PropertyGridControlType.CheckBox:
                    if (typeof(bool).IsAssignableFrom(valueType) || typeof(bool?).IsAssignableFrom(valueType))
                    {
                        return this.CreateCheckBox(property, typeInstance, formatter);
                    }
                    break;
                case PropertyGridControlType.SingleSelectComboBox:
                    if (typeof(Enum).IsAssignableFrom(valueType))
                    {
                        return this.CreateEnumCombobox(valueType, property, typeInstance);
                    }
                    else if (dataSource is IEnumerable ie1)
                    {
                        return this.CreateEnumerableCombobox(ie1, property, typeInstance, formatter, controlType);
                    }
                    break;
                case PropertyGridControlType.MultiSelectCombobox:
                    if (dataSource is IEnumerable ie2)
                    {
                        return this.CreateEnumerableCombobox(ie2, property, typeInstance, formatter, controlType);
                    }
                    break;
                case PropertyGridControlType.SpinEdit:
                    if (IsNumberValueType(valueType))
                    {
                        return CreateSpinEdit(property, typeInstance);
                    }
                    break;
                case PropertyGridControlType.PopupColorEdit:
                    if (typeof(Brush).IsAssignableFrom(valueType) || typeof(Color).IsAssignableFrom(valueType))
                    {
                        return this.CreateColorEdit(valueType, property, typeInstance);
                    }
                    break;
                case PropertyGridControlType.DateEdit:
                    if (typeof(DateTime).IsAssignableFrom(valueType))
                    {
                        return CreateDateEdit(property, typeInstance, formatter);
                    }
                    break;
                case PropertyGridControlType.SingleFilePathSelector:
                case PropertyGridControlType.SingleFolderPathSelector:
                case PropertyGridControlType.MultiFilePathSelector:
                case PropertyGridControlType.MultiFolderPathSelector:
                    // All four path kinds share one builder. Which dialog opens is decided from
                    // the control type when the button is clicked.
                    return CreatePathSelector(property, typeInstance, dataSource, formatter, controlType);
                case PropertyGridControlType.PasswordBox:
                    return CreatePasswordBox(property, typeInstance, formatter);
                case PropertyGridControlType.FontEdit:
                    if (typeof(FontFamily).IsAssignableFrom(valueType) || typeof(string).IsAssignableFrom(valueType))
                    {
                        return CreateFontEdit(valueType, property, typeInstance);
                    }
                    break;
            }
            // Fallback for explicit control types whose value type did not fit their editor.
            return CreateTextBox(property, typeInstance, formatter);
        }

        /// <summary>
        /// For value types, IsAssignableFrom is true only for the same type, or for Nullable of
        /// that type when testing its plain form, so this matches the listed integral and floating
        /// types and their nullable forms only.
        /// </summary>
        private bool IsNumberValueType(Type propertyType)
        {
            return typeof(int).IsAssignableFrom(propertyType) || typeof(int?).IsAssignableFrom(propertyType)
                || typeof(double).IsAssignableFrom(propertyType) || typeof(double?).IsAssignableFrom(propertyType)
                 || typeof(float).IsAssignableFrom(propertyType) || typeof(float?).IsAssignableFrom(propertyType)
                || typeof(decimal).IsAssignableFrom(propertyType) || typeof(decimal?).IsAssignableFrom(propertyType)
                 || typeof(short).IsAssignableFrom(propertyType) || typeof(short?).IsAssignableFrom(propertyType)
                || typeof(sbyte).IsAssignableFrom(propertyType) || typeof(sbyte?).IsAssignableFrom(propertyType)
                 || typeof(byte).IsAssignableFrom(propertyType) || typeof(byte?).IsAssignableFrom(propertyType)
                || typeof(long).IsAssignableFrom(propertyType) || typeof(long?).IsAssignableFrom(propertyType)
                 || typeof(uint).IsAssignableFrom(propertyType) || typeof(uint?).IsAssignableFrom(propertyType)
                || typeof(ulong).IsAssignableFrom(propertyType) || typeof(ulong?).IsAssignableFrom(propertyType)
                 || typeof(ushort).IsAssignableFrom(propertyType) || typeof(ushort?).IsAssignableFrom(propertyType);
        }

        private FrameworkElement CreatePathSelector(PropertyInfo property, object typeInstance, object dataSource, Func<object, object> formatter, PropertyGridControlType customControlTypeEnum)
        {
            // The editor Tag and the queued-source lookup use the same key, so ChangeDataSource
            // can reach this selector.
            var dataSourceKey = property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name;
            // The apply action writes into Children[0] cast as TextBox, so the TextBox must stay
            // the first child added to this container.
            var container = new Grid()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Tag = new ValueTuple<string, Action<object, object>>(dataSourceKey, (sender, newDataSource) =>
                {
                    (((sender as Grid).Children[0]) as TextBox).Text = newDataSource?.ToString();
                })
            };
            // The text column takes the remaining width, and the button column sizes to its
            // content.
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            container.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Auto) });
            var textBox = new TextBox()
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0, 0, 1, 0),
            };
            container.Children.Add(textBox);
            // Text is filled before the TextChanged handler is attached, so showing the initial
            // value never writes back to the model or raises ValueChanged.
            if (changeDataSourceLazyDic.TryGetValue(dataSourceKey, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)container.Tag).Item2.Invoke(container, results);
            }
            else
            {
                // An empty or missing data source falls back to the property's current value. For
                // example, a data source of "" and a property value of "x" shows "x".
                textBox.Text = String.IsNullOrEmpty(dataSource?.ToString()) ? property.GetValue(typeInstance)?.ToString() : dataSource?.ToString();
            }
            textBox.TextChanged += (s, e) =>
            {
                // List properties are edited in place: the existing list, created if it was null,
                // is cleared and refilled. This path raises no ValueChanged and does not go
                // through SetModelValue.
                if (typeof(IList).IsAssignableFrom(property.PropertyType) &&
                    CheckModelInstanceListPropertyValid(property.Name, out object templist))
                {
                    var list = templist as IList;
                    var texts = (s as TextBox).Text;
                    if (texts == null)
                    {
                        return;
                    }
                    // Each edit replaces the list's contents with the split strings. Example:
                    // with SplitText "," the text "a,b" gives "a" and "b".
                    list.Clear();
                    // Semicolons split too, because SplitText is first turned into ';'. With
                    // SplitText "," the text "a;b,c" gives "a", "b", "c", and empty text gives one
                    // empty string.
                    texts.Replace(SplitText, ";").Split(';').ForEach(str => list.Add(str));
                }
                else
                {
                    // Non-list properties receive the raw text without the formatter, so
                    // SetModelValue decides between a direct set and the property handler.
                    this.SetModelValue(property, (s as TextBox).Text);
                }
                this.UpdateValueValidStatus();
            };
            // The button shows one glyph from a symbol font for the file kinds and another for the
            // folder kinds, chosen by whether the enum name contains "File".
            var button = new Button()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                Background = this.transparentBrush,
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                Content = Enum.GetName(typeof(PropertyGridControlType), customControlTypeEnum).Contains("File") ? "\uE160" : "\uE838",
                Margin = new Thickness(-9, 0, -9, 0),
            };
            Grid.SetColumn(button, 1);
            container.Children.Add(button);
            button.Click += (s, e) =>
            {
                // The picker assembly is optional. It is loaded by file path from the application
                // base directory only when present, and its types are used through reflection and
                // dynamic calls.
                var dllName = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Arcgis.Controls.dll");

                if (System.IO.File.Exists(dllName))
                {
                    var assembly = Assembly.LoadFrom(dllName);
                    Type type = assembly.GetType("WelleNo.Arcgis.Controls.StorageItemPicker");
                    // Text containing '#' is the folder#name form that GetPickedItemPath builds,
                    // which is not a plain path, so the picker starts with null instead.
                    object picker = Activator.CreateInstance(type, textBox.Text.Contains("#") ? null : textBox.Text);
                    dynamic pickResults = null;
                    // Single-item results are wrapped in a one-item list so every case ends as a
                    // sequence for the join below.
                    switch (customControlTypeEnum)
                    {
                        case PropertyGridControlType.SingleFilePathSelector:
                            var templistfile = new List<object>(1);
                            templistfile.Add(((dynamic)picker).PickItem());
                            pickResults = templistfile;
                            break;
                        case PropertyGridControlType.SingleFolderPathSelector:
                            var templistfolder = new List<object>(1);
                            templistfolder.Add(((dynamic)picker).PickFolder());
                            pickResults = templistfolder;
                            break;
                        case PropertyGridControlType.MultiFilePathSelector:
                            pickResults = ((dynamic)picker).PickItems();
                            break;
                        case PropertyGridControlType.MultiFolderPathSelector:
                            pickResults = ((dynamic)picker).PickFolders();
                            break;
                    }

                    // Null picks are dropped and the rest are joined with SplitText. For example,
                    // paths "a" and "b" with ";" become "a;b". Setting Text raises TextChanged,
                    // which writes the model.
                    if (pickResults != null && (pickResults as IEnumerable<object>).Any(p => p != null))
                    {
                        textBox.Text = (pickResults as IEnumerable<object>)
                            .Where(p => p != null)
                            .Select(p => GetPickedItemPath(picker, p, formatter))
                            .Aggregate((x, y) => x + this.SplitText + y);
                    }
                }
                else
                {
                    // Without the picker assembly, the standard dialogs are used. A cancelled
                    // dialog leaves the text unchanged.
                    Microsoft.Win32.OpenFileDialog dialog1 = null;
                    switch (customControlTypeEnum)
                    {
                        default:
                            break;
                        case PropertyGridControlType.SingleFilePathSelector:
                            dialog1 = new Microsoft.Win32.OpenFileDialog();
                            if (dialog1.ShowDialog().GetValueOrDefault())
                            {
                                textBox.Text = dialog1.FileName;
                            }
                            break;
                        case PropertyGridControlType.SingleFolderPathSelector:
                            // The folder picker is the WinForms FolderBrowserDialog, so this WPF
                            // control depends on System.Windows.Forms for single-folder selection.
                            System.Windows.Forms.FolderBrowserDialog dialog2 = new System.Windows.Forms.FolderBrowserDialog();
                            if (dialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                textBox.Text = dialog2.SelectedPath;
                            }
                            break;
                        case PropertyGridControlType.MultiFilePathSelector:
                            dialog1 = new Microsoft.Win32.OpenFileDialog();
                            dialog1.Multiselect = true;
                            if (dialog1.ShowDialog().GetValueOrDefault())
                            {
                                // Multiple files are joined with SplitText, and TextChanged splits
                                // them again for list properties.
                                textBox.Text = dialog1.FileNames.Aggregate((x, y) => x + this.SplitText + y);
                            }
                            break;
                        case PropertyGridControlType.MultiFolderPathSelector:
                            // Multi-folder selection is available only through the picker
                            // assembly; without it, clicking the button throws.
                            throw new NotImplementedException("默认控件不支持文件夹多选，请再项目中添加WelleNo.Arcgis.Controls的Nuget引用");
                    }
                }
            };
            return container;
        }
        /// <summary>
        /// 获取选择器返回项的路径文本
        /// </summary>
        private static string GetPickedItemPath(object picker, object item, Func<object, object> formatter)
        {
            // Items whose Source is a COM object, or whose type name has the checked prefix, get
            // their path from the formatter or the picker's history. Other items use their
            // source's FullName property when present.
            object source = ((dynamic)item).Source;
            var typeName = source?.GetType().ToString() ?? "";
            if (typeName == "System.__ComObject" || typeName.StartsWith("ESRI."))
            {
                var formatted = formatter(item);
                string path;
                // When the formatter hands back the item itself, that is taken to mean no path was
                // produced, so one is built from the picker's history folders joined with
                // backslashes, followed by "#" and the item name.
                if ((dynamic)formatted == (dynamic)item)
                {
                    var folders = ((IEnumerable<object>)((dynamic)picker).HistoryDisplaySource)
                        .Select((folder, index) => GetHistoryFolderName(folder, index))
                        .Where(name => !string.IsNullOrEmpty(name))
                        .Aggregate((x, y) => x + "\\" + y);
                    path = (folders + "#" + ((dynamic)item).Name) as string;
                }
                else
                {
                    path = formatted?.ToString();
                }
                // When the text has more than one ':', everything up to two characters past the
                // first ':' is cut off. For example "A:\B:\c" becomes "B:\c".
                if (path.Count(c => c == ':') > 1)
                {
                    return path.Substring(path.IndexOf(':') + 2);
                }
                return path;
            }
            var sourceType = source?.GetType();
            // Falls back to the formatter's text and then to "", so a result is never null.
            return sourceType?.GetProperty("FullName")?.GetValue(source)?.ToString() ?? formatter(item)?.ToString() ?? "";
        }
        /// <summary>
        /// 获取选择器浏览历史中的目录名
        /// </summary>
        private static string GetHistoryFolderName(object folder, int index)
        {
            // Names ending in a backslash are drive-like and have it removed, for example "C:\"
            // becomes "C:". The caller's backslash join then turns "C:" and "data" into "C:\data".
            var name = ((dynamic)folder).Name as string;
            if (!name.EndsWith("\\"))
            {
                // These two special names are recognised only as the first history entry: one maps
                // to "", which the caller filters out, and the other to the current user's desktop
                // folder path.
                if (name == "计算机文件" && index == 0)
                {
                    return "";
                }
                if (name == "桌面" && index == 0)
                {
                    return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                }
                return name;
            }
            return name.Replace("\\", "");
        }
        private DateEdit CreateDateEdit(PropertyInfo property, object typeInstance, Func<object, object> formatter)
        {
            var edit = new DateEdit()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ShowBorder = false,
                BorderThickness = new Thickness(0),
                StyleSettings = new DateEditPickerStyleSettings(),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as DateEdit).EditValue = newDataSource;
                })
            };
            // The property value must unbox to DateTime. A default DateTime (year 1) is displayed
            // as the current time, but since the handler is attached later, the model keeps its
            // default until the user edits the date.
            var value = (DateTime)property.GetValue(typeInstance);
            edit.EditValue = value.Year == 1 ? DateTime.Now : value;
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)edit.Tag).Item2.Invoke(edit, results);
            }
            // Each change is passed through the formatter before SetModelValue, so the formatter's
            // result type decides whether the value is set directly or through the property
            // handler.
            edit.EditValueChanged += (s, e) =>
            {
                this.SetModelValue(property, formatter((s as DateEdit).EditValue));
                this.UpdateValueValidStatus();
            };
            return edit;
        }
        private PasswordBox CreatePasswordBox(PropertyInfo property, object typeInstance, Func<object, object> formatter)
        {
            var passwordBox = new PasswordBox()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as PasswordBox).Password = newDataSource?.ToString();
                })
            };
            // The initial password comes from the property's ToString and is set before
            // PasswordChanged is attached, so filling it does not write back.
            passwordBox.Password = property.GetValue(typeInstance)?.ToString();
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)passwordBox.Tag).Item2.Invoke(passwordBox, results);
            }
            passwordBox.PasswordChanged += (s, e) =>
            {
                this.SetModelValue(property, formatter((s as PasswordBox).Password));
                this.UpdateValueValidStatus();
            };
            return passwordBox;
        }
        private TextBox CreateTextBox(PropertyInfo property, object typeInstance, Func<object, object> formatter)
        {
            var textBox = new TextBox()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as TextBox).Text = newDataSource?.ToString();
                })
            };
            // Any exception while reading the initial value or applying a queued source is
            // swallowed, leaving the box empty or showing the value only.
            try
            {
                textBox.Text = property.GetValue(typeInstance)?.ToString();
                if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
                {
                    ((dynamic)textBox.Tag).Item2.Invoke(textBox, results);
                }
            }
            catch (Exception)
            {
            }
            // Fires on every keystroke, so the model and IsValid update per character. For an int
            // property the formatted text is a string, which CanSetProperty rejects, so it goes
            // through the property handler.
            textBox.TextChanged += (s, e) =>
            {
                this.SetModelValue(property, formatter((s as TextBox).Text));
                this.UpdateValueValidStatus();
            };
            return textBox;
        }
        private FontEdit CreateFontEdit(Type propertyType, PropertyInfo property, object typeInstance)
        {
            var edit = new FontEdit()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ShowBorder = false,
                BorderThickness = new Thickness(0),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as FontEdit).EditValue = newDataSource;
                })
            };
            // The raw property value is shown, which for a string property is the family name
            // rather than a FontFamily.
            edit.EditValue = property.GetValue(typeInstance);
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)edit.Tag).Item2.Invoke(edit, results);
            }
            // String properties receive the FontFamily's Source name. FontFamily or object
            // properties receive the FontFamily itself, and for any other type nothing is written
            // but IsValid is still recomputed.
            edit.EditValueChanged += (s, e) =>
            {
                var currentValue = (s as FontEdit).EditValue as FontFamily;
                if (typeof(string).IsAssignableFrom(propertyType))
                {
                    this.SetModelValue(property, currentValue?.Source);
                }
                else if (typeof(FontFamily).IsAssignableFrom(propertyType) || propertyType == typeof(object))
                {
                    this.SetModelValue(property, currentValue);
                }
                this.UpdateValueValidStatus();
            };
            return edit;
        }
        private PopupColorEdit CreateColorEdit(Type propertyType, PropertyInfo property, object typeInstance)
        {
            var edit = new PopupColorEdit()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ShowBorder = false,
                BorderThickness = new Thickness(0),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as PopupColorEdit).EditValue = newDataSource;
                })
            };
            // The editor starts from the property's ToString text, and a null property leaves it
            // empty.
            edit.EditValue = property.GetValue(typeInstance)?.ToString();
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)edit.Tag).Item2.Invoke(edit, results);
            }
            // A null EditValue is ignored. Otherwise it is cast to Color: Brush properties get a
            // new SolidColorBrush of that color, Color properties the Color itself, and any other
            // type nothing.
            edit.EditValueChanged += (s, e) =>
            {
                if ((s as PopupColorEdit).EditValue == null)
                {
                    return;
                }
                var currentValue = (Color)(s as PopupColorEdit).EditValue;
                if (typeof(Brush).IsAssignableFrom(propertyType))
                {
                    this.SetModelValue(property, new SolidColorBrush(currentValue));
                }
                else if (typeof(Color).IsAssignableFrom(propertyType))
                {
                    this.SetModelValue(property, currentValue);
                }
                this.UpdateValueValidStatus();
            };
            return edit;
        }
        private SpinEdit CreateSpinEdit(PropertyInfo property, object typeInstance)
        {
            // IsFloatValue is set only for double, float and decimal, plain or nullable, so
            // integral properties edit whole numbers.
            var edit = new SpinEdit()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ShowBorder = false,
                BorderThickness = new Thickness(0),
                HorizontalContentAlignment = HorizontalAlignment.Left,
                IsFloatValue = (property.PropertyType == typeof(double) || property.PropertyType == typeof(double?) ||
                                property.PropertyType == typeof(float) || property.PropertyType == typeof(float?) ||
                                property.PropertyType == typeof(decimal) || property.PropertyType == typeof(decimal?)),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as SpinEdit).Text = newDataSource?.ToString();
                })
            };
            // The range attribute both limits the spinner here and feeds UpdateValueValidStatus. A
            // bound outside decimal's range makes Convert.ToDecimal throw OverflowException.
            var range = property.GetCustomAttribute<NumericalRangeAttribute>();
            if (range != null)
            {
                edit.MaxValue = Convert.ToDecimal(range.MaxValue);
                edit.MinValue = Convert.ToDecimal(range.MinValue);
            }
            edit.Text = property.GetValue(typeInstance)?.ToString();
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)edit.Tag).Item2.Invoke(edit, results);
            }
            // The spinner's text is written, not a number, so SetModelValue finds a string for a
            // numeric property and passes it to the property handler. For example, "5" for an int
            // property goes to the handler as "5".
            edit.EditValueChanged += (s, e) =>
            {
                this.SetModelValue(property, (s as SpinEdit).Text);
                this.UpdateValueValidStatus();
            };
            return edit;
        }
        private FrameworkElement CreateEnumerableCombobox(IEnumerable enumerable, PropertyInfo property, object typeInstance, Func<object, object> formatter, PropertyGridControlType controlType)
        {
            var dataSourceKey = (property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name);
            // Default and SingleSelectComboBox get a single-choice WPF ComboBox. Every other
            // control type, which here is only MultiSelectCombobox, gets the DevExpress
            // checked-token multi-select ComboBoxEdit.
            if (controlType == PropertyGridControlType.Default || controlType == PropertyGridControlType.SingleSelectComboBox)
            {
                var combobox = new ComboBox()
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    BorderThickness = new Thickness(0),
                    ItemsSource = enumerable,
                    Tag = new ValueTuple<string, Action<object, object>>(dataSourceKey, (sender, newDataSource) =>
                    {
                        var ie = newDataSource as IEnumerable;
                        if (ie != null)
                        {
                            var cb = sender as ComboBox;
                            cb.ItemsSource = ie;
                            if (typeof(IDictionary).IsAssignableFrom(ie.GetType()))
                            {
                                cb.DisplayMemberPath = "Value";
                                cb.SelectedValuePath = "Key";
                            }
                            else
                            {
                                cb.DisplayMemberPath = null;
                                cb.SelectedValuePath = null;
                            }
                        }
                    })
                };
                // Dictionary sources show each entry's Value and select by its Key, so
                // SelectedValue is the key.
                if (enumerable != null && typeof(IDictionary).IsAssignableFrom(enumerable.GetType()))
                {
                    combobox.DisplayMemberPath = "Value";
                    combobox.SelectedValuePath = "Key";
                }
                // A queued source is used only when the supplied items are null or empty, and it
                // is then removed so it is consumed once.
                if ((enumerable?.Cast<object>().Count() ?? 0) == 0 && changeDataSourceLazyDic.TryGetValue(dataSourceKey, out var results))
                {
                    ((dynamic)combobox.Tag).Item2.Invoke(combobox, results);
                    changeDataSourceLazyDic.Remove(dataSourceKey);
                }
                // With still no items, a non-empty collection property offers its own items, and a
                // non-null string property offers its current value as the only choice.
                if ((combobox.ItemsSource?.Cast<object>().Count() ?? 0) == 0)
                {
                    if (typeof(ICollection).IsAssignableFrom(property.PropertyType))
                    {
                        if (property.GetValue(typeInstance) is ICollection collection && collection.Count > 0)
                        {
                            combobox.ItemsSource = collection;
                        }
                    }
                    else if (typeof(string).IsAssignableFrom(property.PropertyType))
                    {
                        var value = property.GetValue(typeInstance) as string;
                        if (value != null)
                        {
                            combobox.ItemsSource = new List<string>(1) { value };
                        }
                    }
                }
                // Scalar properties preselect their current value. Collection properties start
                // with nothing selected.
                if (!typeof(ICollection).IsAssignableFrom(property.PropertyType))
                {
                    combobox.SelectedItem = property.GetValue(typeInstance);
                    combobox.Text = property.GetValue(typeInstance)?.ToString();
                }
                // Attached after the initial selection, so preselecting the current value does not
                // write back.
                combobox.SelectionChanged += (s, e) =>
                {
                    var value = (s as ComboBox).SelectedValue;
                    if (value == null || this.Value == null)
                    {
                        return;
                    }
                    // List properties end up holding exactly the chosen item, written into the
                    // existing or newly created list after ValueChanged; a cancel leaves the list
                    // unchanged.
                    if (typeof(IList).IsAssignableFrom(property.PropertyType))
                    {
                        if (this.CheckModelInstanceListPropertyValid(property.Name, out object templist))
                        {
                            var list = templist as IList;
                            var valueChangedArgs = this.CreateValueChangedArgs(property, value);
                            ValueChanged?.Invoke(this, valueChangedArgs);
                            if (valueChangedArgs.Cancel == false)
                            {
                                list.Clear();
                                list.Add(valueChangedArgs.NewValue);
                            }
                        }
                    }
                    else if (typeof(IDictionary).IsAssignableFrom(property.PropertyType))
                    {
                        // The map is cleared before ValueChanged is raised, so if a handler
                        // cancels, the dictionary stays empty. Key and Value are read by name from
                        // NewValue, so a handler may replace it with any object that exposes both.
                        if (this.CheckModelInstanceListPropertyValid(property.Name, out object templist))
                        {
                            var map = templist as IDictionary;
                            map.Clear();
                            value = (s as ComboBox).SelectedItem;
                            var valueType = value.GetType();
                            if (valueType.GetProperty("Key") != null && valueType.GetProperty("Value") != null)
                            {
                                var kv = new KeyValuePair<object, object>(valueType.GetProperty("Key").GetValue(value), valueType.GetProperty("Value").GetValue(value));
                                var valueChangedArgs = this.CreateValueChangedArgs(property, kv);
                                ValueChanged?.Invoke(this, valueChangedArgs);
                                if (valueChangedArgs.Cancel == false)
                                {
                                    map[valueChangedArgs.NewValue?.GetType().GetProperty("Key")?.GetValue(valueChangedArgs.NewValue)] =
                                    valueChangedArgs.NewValue?.GetType().GetProperty("Value")?.GetValue(valueChangedArgs.NewValue);
                                }
                            }
                        }
                    }
                    else
                    {
                        // Other property types get the formatted selected value, or the key for
                        // dictionary sources, through SetModelValue.
                        var newValue = formatter(value);
                        this.SetModelValue(property, newValue);
                    }
                    this.UpdateValueValidStatus();
                };
                return combobox;
            }
            else
            {
                var combobox = new DevExpress.Xpf.Editors.ComboBoxEdit
                {
                    VerticalAlignment = VerticalAlignment.Center,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    ShowBorder = false,
                    BorderThickness = new Thickness(0),
                    ItemsSource = enumerable,
                    ShowCustomItems = true,
                    IsTextEditable = false,
                    StyleSettings = new DevExpress.Xpf.Editors.CheckedTokenComboBoxStyleSettings(),
                    Tag = new ValueTuple<string, Action<object, object>>(dataSourceKey, (sender, newDataSource) =>
                    {
                        var ie = newDataSource as IEnumerable;
                        if (ie != null)
                        {
                            var cb = sender as ComboBoxEdit;
                            cb.ItemsSource = ie;
                            if (typeof(IDictionary).IsAssignableFrom(ie.GetType()))
                            {
                                cb.DisplayMember = "Value";
                                cb.ValueMember = "Key";
                            }
                            else
                            {
                                cb.DisplayMember = null;
                                cb.ValueMember = null;
                            }
                        }
                    })
                };
                // This branch is reached only for MultiSelectCombobox with a non-null data source,
                // so enumerable is non-null here.
                if (typeof(IDictionary).IsAssignableFrom(enumerable.GetType()))
                {
                    combobox.DisplayMember = "Value";
                    combobox.ValueMember = "Key";
                }
                // As in the single-choice branch, a queued source applies only when no items were
                // supplied, and it is used once.
                if ((enumerable?.Cast<object>().Count() ?? 0) == 0 && changeDataSourceLazyDic.TryGetValue(dataSourceKey, out var results))
                {
                    ((dynamic)combobox.Tag).Item2.Invoke(combobox, results);
                    changeDataSourceLazyDic.Remove(dataSourceKey);
                }
                if (((combobox.ItemsSource as IEnumerable)?.Cast<object>().Count() ?? 0) == 0 && typeof(ICollection).IsAssignableFrom(property.PropertyType))
                {
                    if (property.GetValue(typeInstance) is ICollection collection && collection.Count > 0)
                    {
                        combobox.ItemsSource = collection;
                    }
                }
                // A string value containing SplitText is split into several checked items. For
                // example, with ";" the text "a;b" checks "a" and "b", while text without a
                // separator checks one item.
                if (!typeof(ICollection).IsAssignableFrom(property.PropertyType))
                {
                    var value = property.GetValue(typeInstance);
                    if (value is string str)
                    {
                        if (str.Contains(SplitText))
                        {
                            str.Replace(SplitText, ";")
                                .Split(';')
                                .ForEach(s => combobox.SelectedItems.Add(s));
                        }
                        else
                        {
                            combobox.SelectedItem = str;
                            combobox.Text = str;
                        }
                    }
                    else
                    {
                        combobox.SelectedItem = value;
                        combobox.Text = property.GetValue(typeInstance)?.ToString();
                    }
                }
                else
                {
                    // Collection properties check each of their current items.
                    if (property.GetValue(typeInstance) is ICollection collection)
                    {
                        foreach (var item in collection)
                        {
                            combobox.SelectedItems.Add(item);
                        }
                    }
                }
                // Attached after the initial checks, so restoring the current selection does not
                // write back.
                combobox.EditValueChanged += (s, e) =>
                {
                    var selectedValues = (s as DevExpress.Xpf.Editors.ComboBoxEdit).SelectedItems;
                    if (selectedValues == null || this.Value == null)
                    {
                        return;
                    }
                    if (typeof(IList).IsAssignableFrom(property.PropertyType))
                    {
                        // The list is cleared and each checked item is offered through its own
                        // ValueChanged. For example, with x and y checked and y cancelled, the
                        // list becomes [x].
                        if (this.CheckModelInstanceListPropertyValid(property.Name, out object templist))
                        {
                            var list = templist as IList;
                            list.Clear();
                            foreach (var item in selectedValues)
                            {
                                var valueChangedArgs = this.CreateValueChangedArgs(property, item);
                                ValueChanged?.Invoke(this, valueChangedArgs);
                                if (valueChangedArgs.Cancel == false)
                                {
                                    list.Add(valueChangedArgs.NewValue);
                                }
                            }
                        }
                    }
                    else if (typeof(IDictionary).IsAssignableFrom(property.PropertyType))
                    {
                        // Each checked entry is checked and written on its own, so a cancelled
                        // entry is simply left out of the rebuilt map.
                        if (this.CheckModelInstanceListPropertyValid(property.Name, out object templist))
                        {
                            var map = templist as IDictionary;
                            map.Clear();
                            foreach (var item in (s as DevExpress.Xpf.Editors.ComboBoxEdit).SelectedItems)
                            {
                                var valueType = item.GetType();
                                if (valueType.GetProperty("Key") != null && valueType.GetProperty("Value") != null)
                                {
                                    var kv = new KeyValuePair<object, object>(valueType.GetProperty("Key").GetValue(item), valueType.GetProperty("Value").GetValue(item));
                                    var valueChangedArgs = this.CreateValueChangedArgs(property, kv);
                                    ValueChanged?.Invoke(this, valueChangedArgs);
                                    if (valueChangedArgs.Cancel == false)
                                    {
                                        map[valueChangedArgs.NewValue?.GetType().GetProperty("Key")?.GetValue(valueChangedArgs.NewValue)] =
                                        valueChangedArgs.NewValue?.GetType().GetProperty("Value")?.GetValue(valueChangedArgs.NewValue);
                                    }
                                }
                            }
                        }
                    }
                    else if (typeof(string).IsAssignableFrom(property.PropertyType))
                    {
                        // Checked items are joined with SplitText, for example "a" and "b" become
                        // "a;b". When nothing is checked, null is written.
                        string newStrValue = null;
                        if (selectedValues.Count > 0)
                        {
                            newStrValue = selectedValues.Select(p => p.ToString()).Aggregate((x, y) => x + SplitText + y);
                        }
                        this.SetModelValue(property, newStrValue);
                    }
                    else
                    {
                        // Other property types get the formatter's result for the whole list of
                        // checked items.
                        var newValue = formatter(selectedValues.ToList());
                        this.SetModelValue(property, newValue);
                    }
                    this.UpdateValueValidStatus();
                };
                return combobox;
            }
        }
        private ComboBox CreateEnumCombobox(Type propertyType, PropertyInfo property, object typeInstance)
        {
            var dataSourceKey = (property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name);
            var combobox = new ComboBox
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                BorderThickness = new Thickness(0),
                Tag = new ValueTuple<string, Action<object, object>>(dataSourceKey, (sender, newDataSource) =>
                {
                    var results = newDataSource as IEnumerable;
                    if (results != null)
                    {
                        (sender as ComboBox).ItemsSource = results;
                    }
                })
            };
            // The items are display names (the attribute Name, otherwise the field name) in field
            // declaration order. The index lookup below depends on this order.
            var fields = propertyType.GetFields(BindingFlags.Public | BindingFlags.Static);
            var list = new List<string>(fields.Length);
            foreach (var item in fields)
            {
                list.Add(item.GetCustomAttribute<PropertyGridAttribute>()?.Name ?? item.Name);
            }
            list.ForEach(item => combobox.Items.Add(item));

            combobox.SelectionChanged += (s, e) =>
            {
                var value = (s as ComboBox).SelectedItem as string;
                if (value == null || this.Value == null)
                {
                    return;
                }
                // The chosen text is matched against the field name or the display name. On a
                // match the method returns right after writing, so the validity update below runs
                // only when nothing matched.
                foreach (var item in propertyType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (value == item.Name || item.GetCustomAttribute<PropertyGridAttribute>()?.Name == value)
                    {
                        this.SetModelValue(property, Enum.Parse(propertyType, item.Name));
                        return;
                    }
                }
                this.UpdateValueValidStatus();
            };
            // SelectedIndex is set after SelectionChanged is attached, so preselecting the current
            // value writes that same value back and raises ValueChanged during the build. A value
            // whose text matches no field name, such as a combination of flags, gives index -1 and
            // no selection.
            var valueKey = property.GetValue(typeInstance).ToString();
            combobox.SelectedIndex = Array.FindIndex(fields, f => f.Name == valueKey);
            return combobox;
        }
        private CheckBox CreateCheckBox(PropertyInfo property, object typeInstance, Func<object, object> formatter)
        {
            var checkBox = new CheckBox()
            {
                VerticalAlignment = VerticalAlignment.Center,
                HorizontalAlignment = HorizontalAlignment.Left,
                Margin = new Thickness(4, 0, 0, 0),
                Tag = new ValueTuple<string, Action<object, object>>((property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name), (sender, newDataSource) =>
                {
                    (sender as CheckBox).IsChecked = newDataSource is bool ? (bool)newDataSource : false;
                })
            };
            // The property must unbox to bool or bool?. A null value shows as unchecked.
            checkBox.IsChecked = ((bool?)property.GetValue(typeInstance)).GetValueOrDefault();
            if (changeDataSourceLazyDic.TryGetValue(property.GetCustomAttribute<PropertyGridAttribute>()?.DataSourceKey ?? property.Name, out var results)) //Source设置之前先设置了数据源，因此这里去取之前设置的数据源
            {
                ((dynamic)checkBox.Tag).Item2.Invoke(checkBox, results);
            }
            // Click fires only for user clicks, so the initial IsChecked does not write back. The
            // formatter's output is parsed as bool. For example "True" writes true, and output
            // that does not parse writes nothing.
            checkBox.Click += (s, e) =>
            {
                var value = (s as CheckBox).IsChecked.GetValueOrDefault();
                if (bool.TryParse(formatter(value)?.ToString(), out bool newValue))
                {
                    this.SetModelValue(property, newValue);
                }
                this.UpdateValueValidStatus();
            };
            return checkBox;
        }
        private TextBlock CreateControlText(PropertyInfo p)
        {
            // The label shows the attribute Name (inherited attributes count), otherwise the CLR
            // name, and long names are trimmed with an ellipsis.
            var name = (p.GetCustomAttribute(typeof(PropertyGridAttribute), true) as PropertyGridAttribute)?.Name ?? p.Name;
            var text = new TextBlock()
            {
                HorizontalAlignment = this.HorizontalContentAlignment,
                VerticalAlignment = VerticalAlignment.Center,
                Text = name,
                TextTrimming = TextTrimming.CharacterEllipsis
            };
            return text;
        }
        /// <summary>
        /// 检查是否是可写的实体集合类型的属性
        /// </summary>
        /// <param name="propertyName"></param>
        /// <param name="list"></param>
        /// <returns></returns>
        private bool CheckModelInstanceListPropertyValid(string propertyName, out object list)
        {
            // Returns the property's current collection when it has one. Otherwise it creates an
            // empty one and stores it on Value, so later edits change the model's own instance.
            var pro = this.Value.GetType().GetProperty(propertyName);
            list = pro.GetValue(this.Value);
            if (list != null)
            {
                return true;
            }
            else
            {
                // Interface-typed properties cannot be created directly. IList interfaces get a
                // List<> of the same generic arguments or an ArrayList, IDictionary interfaces a
                // Dictionary<,> or a Hashtable, and other interfaces make the method return false.
                if (pro.PropertyType.IsInterface) //泛型来重载构造函数传入接口类型时，会识别不到原型的类型
                {
                    if (typeof(IList).IsAssignableFrom(pro.PropertyType))
                    {
                        if (pro.PropertyType.IsGenericType)
                        {
                            var type = typeof(System.Collections.Generic.List<>).MakeGenericType(pro.PropertyType.GenericTypeArguments);
                            list = Activator.CreateInstance(type);
                            pro.SetValue(this.Value, list);
                            return true;
                        }
                        else
                        {
                            list = new ArrayList();
                            pro.SetValue(this.Value, list);
                            return true;
                        }
                    }
                    else if (typeof(IDictionary).IsAssignableFrom(pro.PropertyType))
                    {
                        if (pro.PropertyType.IsGenericType)
                        {
                            var type = typeof(Dictionary<,>).MakeGenericType(pro.PropertyType.GenericTypeArguments);
                            list = Activator.CreateInstance(type);
                            pro.SetValue(this.Value, list);
                            return true;
                        }
                        else
                        {
                            list = new Hashtable();
                            pro.SetValue(this.Value, list);
                            return true;
                        }
                    }
                }
                else
                {
                    // Concrete types are created with their parameterless constructor. For
                    // example, a null List<string> property becomes an empty List<string>.
                    list = Activator.CreateInstance(pro.PropertyType);
                    pro.SetValue(this.Value, list);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 设置新的属性值到Value实体属性上
        /// </summary>
        /// <param name="property"></param>
        /// <param name="newValue"></param>
        private void SetModelValue(PropertyInfo property, object newValue)
        {
            // OldValue is read before any write, and handlers see and may replace NewValue before
            // the type check below.
            var valueChangedArgs = this.CreateValueChangedArgs(property, newValue);
            ValueChanged?.Invoke(this, valueChangedArgs);
            if (valueChangedArgs.Cancel == false)
            {
                // An exact runtime-type match is set directly. For example, a boxed int for an int
                // property is set directly, while a long 5, or even an int for an int? property,
                // goes to the property handler as the text "5".
                if (this.CanSetProperty(property, valueChangedArgs.NewValue))
                {
                    try
                    {
                        property.SetValue(this.Value, valueChangedArgs.NewValue);
                    }
                    catch (Exception ex)
                    {
                        ValueChangedError?.Invoke(this, ex);
                    }
                }
                else
                {
                    try
                    {
                        // The handler gets only the property name and the value's text. A false
                        // return is reported as an ArgumentException through ValueChangedError.
                        if (!propertyHandler.SetProperty(this.Value, new ControlProperty()
                        {
                            Property = property.Name,
                            Value = valueChangedArgs.NewValue?.ToString()
                        }))
                        {
                            ValueChangedError?.Invoke(this, new ArgumentException($"{this.Value}类型的属性{property.Name}，无法设置为{valueChangedArgs.NewValue?.ToString()}"));
                        }
                    }
                    catch (Exception ex)
                    {
                        ValueChangedError?.Invoke(this, ex);
                    }
                }
            }
        }
        private bool CanSetProperty(PropertyInfo property, object value)
        {
            // True only for an exact runtime-type match, or for null when the property type is a
            // class. A null for a value type goes to the property handler.
            return value?.GetType() == property.PropertyType || (property.PropertyType.IsClass && value == null);
        }
        private WelleNo.Controls.Models.PropertyGridValueChangedEventArgs CreateValueChangedArgs(PropertyInfo property, object newValue)
        {
            // OldValue is read from Value at the moment the event arguments are created, which
            // always happens before the write.
            var valueChangedArgs = new WelleNo.Controls.Models.PropertyGridValueChangedEventArgs
            {
                Model = this.Value,
                PropertyName = property.Name,
                OldValue = property.GetValue(this.Value),
                NewValue = newValue
            };
            return valueChangedArgs;
        }
    }
}
