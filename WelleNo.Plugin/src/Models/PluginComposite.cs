/*
 * PluginConfig gathers a plugin's UI description: assembly entries plus ControlItem trees for the
 * quick toolbar, start menu, ribbon, toolbars, dock panels, status bar and context menus. Clone
 * builds a deep copy of these trees. The + operator merges two configurations by cloning both and
 * appending the right-hand collections to the left. GetChildren flattens one item's descendants.
 * The collection classes are named ObservableCollection subtypes, and StatusBar keeps separate
 * left and right lists.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Docking;
using DevExpress.Xpf.Layout.Core;
using DevExpress.Xpf.Ribbon;
using WelleNo.Plugin.Extension;

namespace WelleNo.Plugin.Models
{
    /// <summary>
    /// 插件集合对象
    /// </summary>
    public sealed class PluginConfig : ICloneable
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public PluginConfig()
        {
            // Every collection starts empty rather than null; Clone and the + operator rely on
            // this when appending into a new instance.
            PluginAssemblies = new ObservableCollection<PluginAssembly>();
            QuickToolBar = new QuickToolBarCollection();
            MenuFlyouts = new MenuFlyoutsCollection();
            RibbonMenus = new RibbonMenusCollection();
            DockPanels = new DockPanelsCollection();
            StartMenu = new StartMenuCollection();
            ToolBars = new ToolBarCollection();
            StatusBar = new Models.StatusBar();
        }

        #region 属性

        /// <summary>
        /// 插件程序集
        /// </summary>
        public ObservableCollection<PluginAssembly> PluginAssemblies
        {
            get;
            set;
        }

        /// <summary>
        /// 快速工具栏
        /// </summary>
        public QuickToolBarCollection QuickToolBar
        {
            get;
            set;
        }

        /// <summary>
        /// 开始菜单
        /// </summary>
        public StartMenuCollection StartMenu
        {
            get;
            set;
        }

        /// <summary>
        /// Ribbon菜单
        /// </summary>
        public RibbonMenusCollection RibbonMenus
        {
            get;
            set;
        }

        /// <summary>
        /// 工具栏菜单
        /// </summary>
        public ToolBarCollection ToolBars
        {
            get;
            set;
        }

        /// <summary>
        /// 面板菜单
        /// </summary>
        public DockPanelsCollection DockPanels
        {
            get;
            set;
        }

        /// <summary>
        /// 状态栏菜单
        /// </summary>
        public Models.StatusBar StatusBar
        {
            get;
            set;
        }

        /// <summary>
        /// 上下文菜单
        /// </summary>
        public MenuFlyoutsCollection MenuFlyouts
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Copies are rebuilt item by item, so the result shares no collections, events or
            // properties with this instance. Strings are copied as they are and Tag by reference.
            var target = new PluginConfig();
            // Assemblies become new PluginAssembly objects with the same Name and Path.
            target.PluginAssemblies.AddRange(PluginAssemblies.Select(p => new PluginAssembly
            {
                Name = p.Name,
                Path = p.Path
            }));

            // CloneControlItem always creates a plain ControlItem, so items of derived types such
            // as SubItem come back as ControlItem with their ControlType string kept.
            target.QuickToolBar.AddRange(QuickToolBar.Select(p => CloneControlItem(p)));
            target.StartMenu.AddRange(StartMenu.Select(p => CloneControlItem(p)));
            target.ToolBars.AddRange(ToolBars.Select(p => CloneControlItem(p)));
            target.DockPanels.AddRange(DockPanels.Select(p => CloneControlItem(p)));
            // The target's StatusBar already exists from its constructor, so only its two lists
            // are filled.
            target.StatusBar.LeftItems.AddRange(StatusBar.LeftItems.Select(p => CloneControlItem(p)));
            target.StatusBar.RightItems.AddRange(StatusBar.RightItems.Select(p => CloneControlItem(p)));
            // Context menus go through CloneMenuFlyout, so they stay MenuFlyout and keep LinkID.
            target.MenuFlyouts.AddRange(MenuFlyouts.Select(p => CloneMenuFlyout(p)));

            // Ribbon menus are copied by hand to keep the RibbonMenu and RibbonMenuGroups types.
            // The items inside each group go through CloneControlItem.
            foreach (RibbonMenu mItem in RibbonMenus)
            {
                // Copies the same scalar fields as CloneControlItem, then makes fresh ControlEvent
                // and ControlProperty objects.
                var mRibbonMenu = new RibbonMenu
                {
                    ControlType = mItem.ControlType,
                    DataContext = mItem.DataContext,
                    Description = mItem.Description,
                    Id = mItem.Id,
                    Index = mItem.Index,
                    IsEnabled = mItem.IsEnabled,
                    IsVisible = mItem.IsVisible,
                    Tag = mItem.Tag
                };

                mRibbonMenu.ControlEvents.AddRange(mItem.ControlEvents.Select(p => new ControlEvent
                {
                    Event = p.Event,
                    Handler = p.Handler
                }));

                mRibbonMenu.ControlProperties.AddRange(mItem.ControlProperties.Select(p => new ControlProperty
                {
                    Property = p.Property,
                    Value = p.Value
                }));

                // Adding the menu before its groups are built is fine, since the groups are
                // attached through the same mRibbonMenu reference.
                target.RibbonMenus.Add(mRibbonMenu);

                // Cast requires every sub control of a ribbon menu to be a RibbonMenuGroups. Any
                // other item makes the enumeration throw InvalidCastException.
                foreach (RibbonMenuGroups gItem in mItem.SubControls.Cast<RibbonMenuGroups>())
                {
                    var ribbonMenuGroup = new RibbonMenuGroups
                    {
                        ControlType = gItem.ControlType,
                        DataContext = gItem.DataContext,
                        Description = gItem.Description,
                        Id = gItem.Id,
                        Index = gItem.Index,
                        IsEnabled = gItem.IsEnabled,
                        IsVisible = gItem.IsVisible,
                        Tag = gItem.Tag
                    };

                    ribbonMenuGroup.ControlEvents.AddRange(gItem.ControlEvents.Select(p => new ControlEvent
                    {
                        Event = p.Event,
                        Handler = p.Handler
                    }));

                    ribbonMenuGroup.ControlProperties.AddRange(gItem.ControlProperties.Select(p => new ControlProperty
                    {
                        Property = p.Property,
                        Value = p.Value
                    }));

                    mRibbonMenu.SubControls.Add(ribbonMenuGroup);

                    ribbonMenuGroup.SubControls.AddRange(gItem.SubControls.Select(p => CloneControlItem(p)));
                }
            }

            return target;
        }

        /// <summary>
        /// 获取对象下所有子对象
        /// </summary>
        /// <param name="source"></param>
        public IReadOnlyList<ControlItem> GetChildren(ControlItem source)
        {
            // Returns descendants in depth-first pre-order, without source itself. For children A
            // (with child A1) and B, the result is A, A1, B. The Count check only skips an empty
            // recursive call.
            List<ControlItem> dataList = new List<ControlItem>();
            foreach (var item in source.SubControls)
            {
                dataList.Add(item);
                if (item.SubControls.Count > 0)
                {
                    dataList.AddRange(GetChildren(item));
                }
            }
            return dataList;
        }

        #region 私有方法

        /// <summary>
        /// 复制插件组件
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private ControlItem CloneControlItem(ControlItem source)
        {
            // The Id set here replaces the one the constructor just generated, so the copy carries
            // the source's Id.
            ControlItem item = new ControlItem
            {
                ControlType = source.ControlType,
                DataContext = source.DataContext,
                Description = source.Description,
                Id = source.Id,
                Index = source.Index,
                IsEnabled = source.IsEnabled,
                IsVisible = source.IsVisible,
                Tag = source.Tag
            };

            item.ControlEvents.AddRange(source.ControlEvents.Select(p => new ControlEvent
            {
                Event = p.Event,
                Handler = p.Handler
            }));

            item.ControlProperties.AddRange(source.ControlProperties.Select(p => new ControlProperty
            {
                Property = p.Property,
                Value = p.Value
            }));

            // Sub controls are cloned recursively as plain ControlItems, copying the whole
            // subtree.
            if (source.SubControls.Count > 0)
            {
                foreach (var subitem in source.SubControls)
                {
                    item.SubControls.Add(CloneControlItem(subitem));
                }
            }

            return item;
        }

        /// <summary>
        /// 复制上下文菜单
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        private MenuFlyout CloneMenuFlyout(MenuFlyout source)
        {
            // Same copy as CloneControlItem plus LinkID. The flyout's own sub controls are cloned
            // as plain ControlItems.
            MenuFlyout item = new MenuFlyout
            {
                ControlType = source.ControlType,
                DataContext = source.DataContext,
                Description = source.Description,
                Id = source.Id,
                Index = source.Index,
                IsEnabled = source.IsEnabled,
                IsVisible = source.IsVisible,
                Tag = source.Tag,
                LinkID = source.LinkID
            };

            item.ControlEvents.AddRange(source.ControlEvents.Select(p => new ControlEvent
            {
                Event = p.Event,
                Handler = p.Handler
            }));

            item.ControlProperties.AddRange(source.ControlProperties.Select(p => new ControlProperty
            {
                Property = p.Property,
                Value = p.Value
            }));

            if (source.SubControls.Count > 0)
            {
                foreach (var subitem in source.SubControls)
                {
                    item.SubControls.Add(CloneControlItem(subitem));
                }
            }

            return item;
        }

        #endregion

        public static PluginConfig operator +(PluginConfig x, PluginConfig y)
        {
            // If either operand is null, the other is returned as it is, without cloning. Two
            // nulls give null.
            if (x == null || y == null)
            {
                return x ?? y;
            }
            // Both sides are cloned first, so neither operand changes. The result holds copies of
            // the right-hand items appended after the left-hand ones, in order. Entries are not
            // de-duplicated, so merging configurations with the same items or Ids keeps both.
            x = x.Clone() as PluginConfig;
            y = y.Clone() as PluginConfig;
            x.DockPanels.AddRange(y.DockPanels);
            x.MenuFlyouts.AddRange(y.MenuFlyouts);
            x.PluginAssemblies.AddRange(y.PluginAssemblies);
            x.QuickToolBar.AddRange(y.QuickToolBar);
            x.RibbonMenus.AddRange(y.RibbonMenus);
            x.StartMenu.AddRange(y.StartMenu);
            x.ToolBars.AddRange(y.ToolBars);
            x.StatusBar.LeftItems.AddRange(y.StatusBar.LeftItems);
            x.StatusBar.RightItems.AddRange(y.StatusBar.RightItems);
            return x;
        }
    }

    /// <summary>
    /// 快速工具栏
    /// </summary>
    public class QuickToolBarCollection : ObservableCollection<ControlItem>
    {
        public QuickToolBarCollection()
        {
        }
    }

    /// <summary>
    /// 上下文菜单
    /// </summary>
    public class MenuFlyoutsCollection : ObservableCollection<MenuFlyout>
    {
        public MenuFlyoutsCollection()
        {
        }
    }

    /// <summary>
    /// Ribbon菜单
    /// </summary>
    public class RibbonMenusCollection : ObservableCollection<RibbonMenu>
    {
        public RibbonMenusCollection()
        {
        }
    }

    /// <summary>
    /// 开始菜单
    /// </summary>
    public class StartMenuCollection : ObservableCollection<ControlItem>
    {
        public StartMenuCollection()
        {
        }
    }

    /// <summary>
    /// 工具栏
    /// </summary>
    public class ToolBarCollection : ObservableCollection<ControlItem>
    {
        public ToolBarCollection()
        {
        }
    }

    /// <summary>
    /// 面板效果
    /// </summary>
    public class DockPanelsCollection : ObservableCollection<ControlItem>
    {
        public DockPanelsCollection()
        {
        }
    }

    /// <summary>
    /// 状态栏
    /// </summary>
    public class StatusBar
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public StatusBar()
        {
            // Both lists are created once and exposed without setters, so callers add to and clear
            // them in place.
            LeftItems = new ObservableCollection<ControlItem>();
            RightItems = new ObservableCollection<ControlItem>();
        }

        /// <summary>
        /// 左侧菜单
        /// </summary>
        public ObservableCollection<ControlItem> LeftItems
        {
            get;
        }

        /// <summary>
        /// 右侧菜单
        /// </summary>
        public ObservableCollection<ControlItem> RightItems
        {
            get;
        }
    }
}
