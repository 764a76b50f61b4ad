/*
 * Builds a WPF and DevExpress user interface from a PluginConfig: Run resolves the ribbon, bar
 * container, status bar and dock manager from the plugin provider, creates each configured item
 * through an IControlBuilder or the provider, and attaches it to its container while reporting
 * percentage progress. Each created element is recorded under its config Id, so context menus can
 * link to it and "Id.Event" references can be wired once all elements exist. Property and event
 * entries go to the first IPropertyHandler or IEventHandler that accepts them, and data contexts
 * come from the provider, optionally shared by key. Hosts are kept per managed thread, and
 * lifecycle events fire around the build.
 */
namespace WelleNo.Plugin
{
    using DevExpress.Xpf.Bars;
    using DevExpress.Xpf.Docking;
    using DevExpress.Xpf.Layout.Core;
    using DevExpress.Xpf.Ribbon;
    using Extension;
    using Microsoft.CSharp.RuntimeBinder;
    using Models;
    using WelleNo.Plugin.DataBinding;
    using WelleNo.Plugin.Middleware;
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    public sealed class AppHost : IHost
    {
        /// <summary>
        /// One host per managed thread id; entries are added by SetInstance and removed when the
        /// hosting window closes, and Current reads from here.
        /// </summary>
        private static readonly ConcurrentDictionary<int, AppHost> mutilThreadInstanses = new ConcurrentDictionary<int, AppHost>();
        /// <summary>
        /// Deferred "Id.Event" event references collected by SetControlEvent during the build and
        /// wired by SetReferenceEventBinding once every element exists.
        /// </summary>
        private IList<BindingEntity> bindingEntities;
        /// <summary>
        /// Cache of shared data contexts keyed by the part before '#' in a "key#TypeName"
        /// expression; it is recreated on each Run, so sharing never spans two runs.
        /// </summary>
        private IDictionary<string, List<object>> dataContexts;
        /// <summary>
        /// Next row to assign when children are added to a Grid; it restarts at 0 whenever the
        /// target grid differs from the one stored in panel.
        /// </summary>
        private int gridRowIndex;
        /// <summary>
        /// The Grid that gridRowIndex currently counts rows for.
        /// </summary>
        private object panel;
        /// <summary>
        /// Every built element, keyed by its config Id, with several elements allowed under one Id;
        /// used for context menu links, event references and data context autowiring, and set to
        /// null at the end of Run.
        /// </summary>
        private IDictionary<string, List<object>> uiElements;
        private IEnumerable<IPropertyHandler> propertyHandlers;
        private IEnumerable<IEventHandler> eventHandlers;
        /// <summary>
        /// Expected element total for progress reporting, set at the start of each Run.
        /// </summary>
        private int elementCount = 0;
        /// <summary>
        /// Elements counted so far; progress is reported as loadedElementCount * 100 /
        /// elementCount, clamped to 100.
        /// </summary>
        private int loadedElementCount = 0;

        /// <summary>
        /// Resolves the logger and the current property and event handlers from the provider; Run
        /// fetches the handlers again because it sets them to null when it finishes.
        /// </summary>
        public AppHost(IPluginProvider pluginProvider)
        {
            this.PluginProvider = pluginProvider;
            this.Logger = pluginProvider.Get<Logger>();
            this.propertyHandlers = this.PluginProvider.Gets<IPropertyHandler>();
            this.eventHandlers = this.PluginProvider.Gets<IEventHandler>();
        }

        public event EventHandler Loading;
        public event EventHandler Loaded;
        public event EventHandler<int> ProgressChanged;
        public event EventHandler Initialized;
        public event EventHandler Inited;
        public event EventHandler Running;
        public event EventHandler AppStarted;
        public event EventHandler Stopping;

        /// <summary>
        /// Returns the only registered host when there is one; with several, returns the calling
        /// thread's host, falling back to the last entry the dictionary enumerates. Returns null
        /// when no Run has registered a host or all hosts have been removed.
        /// </summary>
        public static AppHost Current
        {
            get
            {
                if (mutilThreadInstanses.Count == 1)
                {
                    return mutilThreadInstanses.Last().Value;
                }
                if (mutilThreadInstanses.Count > 1)
                {
                    int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    if (mutilThreadInstanses.TryGetValue(threadId, out AppHost host))
                    {
                        return host;
                    }
                    return mutilThreadInstanses.Last().Value;
                }
                return null;
            }
        }

        public Logger Logger { get; set; }

        public IPluginProvider PluginProvider { get; }

        public PluginConfig PluginConfig { get; set; }

        /// <summary>
        /// Builds the whole UI from the config and raises the lifecycle events in this order:
        /// Initialized, Inited, Loading, then the build, then Running, Loaded and AppStarted. A
        /// null config does nothing and raises no event.
        /// </summary>
        public void Run(PluginConfig uiConfig)
        {
            if (uiConfig == null)
                return;
            // Fresh collections per run, so elements, shared data contexts and event references
            // from an earlier run are never reused.
            uiElements = new Dictionary<string, List<object>>();
            dataContexts = new Dictionary<string, List<object>>();
            bindingEntities = new List<BindingEntity>();
            this.propertyHandlers = this.PluginProvider.Gets<IPropertyHandler>();
            this.eventHandlers = this.PluginProvider.Gets<IEventHandler>();
            PluginConfig = uiConfig;
            // Registers this host for the calling thread before Initialized fires, so handlers can
            // already reach it through Current.
            SetInstance();

            PrintHostInfo();
            Initialized?.Invoke(this, EventArgs.Empty);
            // Initialized handlers may replace PluginConfig (e.g. filtered by the user's rights);
            // the build below uses that config.
            uiConfig = PluginConfig;
            Inited?.Invoke(this, EventArgs.Empty);
            Loading?.Invoke(this, EventArgs.Empty);

            var startTimer = new Stopwatch();
            startTimer.Start();
            // The builders are read once and passed down, so every control in this run sees the
            // same builder set.
            var controlBuilders = this.PluginProvider.Gets<IControlBuilder>().ToList();
            var pluginCollection = this.PluginProvider.Get<IPluginCollection>();
            // The expected total is the sum of the children of the top items in these seven
            // collections; for example, dock panels with 3 and 5 children plus one ribbon menu
            // with 2 give 10. Toolbars, ribbon pages and groups also advance loadedElementCount,
            // and the clamp keeps reported progress at or below 100.
            int totalControlCount = PluginConfig.DockPanels.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.MenuFlyouts.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.QuickToolBar.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.RibbonMenus.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.StartMenu.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.StatusBar.LeftItems.Sum(p => PluginConfig.GetChildren(p).Count) +
                            PluginConfig.StatusBar.RightItems.Sum(p => PluginConfig.GetChildren(p).Count);

            elementCount = totalControlCount;
            loadedElementCount = 0;

            // Menu flyouts are built last because they attach to elements already recorded in
            // uiElements through their LinkID.
            this.CreateQuickBar(uiConfig, controlBuilders);
            this.CreateStartMenu(uiConfig, controlBuilders);
            this.CreateRibbonMenu(uiConfig, controlBuilders);
            this.CreateToolBar(uiConfig, controlBuilders);
            this.CreateStatusBar(uiConfig, controlBuilders);
            this.CreateDockPanels(uiConfig, controlBuilders);
            this.CreateMenuFlyouts(uiConfig, controlBuilders);

            // Registers every built element as a singleton in the plugin collection so other code
            // can resolve the controls.
            this.uiElements.Values.ForEach(p =>
            {
                p.ForEach(i => pluginCollection.AddSingleton(i));
            });

            // Event references run only after all containers are built, because an "Id.Event"
            // reference may point at an element created later in the order above.
            this.SetReferenceEventBinding();
            // Autowiring reads uiElements, so it must run before the collections are set to null
            // below.
            this.AutowiredDataContextToProvider();
            // From here on, the build helpers that use these collections cannot be called without
            // a new Run.
            this.dataContexts = null;
            this.uiElements = null;
            this.bindingEntities = null;
            this.propertyHandlers = null;
            this.eventHandlers = null;
            startTimer.Stop();
            this.Running?.Invoke(this, EventArgs.Empty);
            this.Loaded?.Invoke(this, EventArgs.Empty);
            // Forces a final 100 when fewer elements were counted than expected, for example when
            // a Create method returned early because its host control was missing.
            if (loadedElementCount < elementCount)
            {
                loadedElementCount = elementCount;
                ProgressChanged?.Invoke(this, 100);
            }
            if (HostOptions.Current.IsReceivedHostLog)
            {
                HostOptions.Current.Log($"[{DateTime.Now}][AppHost][Run] Completed in {startTimer.ElapsedMilliseconds} ms");
            }
            this.AppStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// For each recorded element that has a DataContext property, reads the current value. If
        /// it is null and autowiring is enabled, it maps the element's type name through
        /// TypeNameToDataContext and uses the first descriptor whose interface or implementation
        /// type has that name. With AutoSaveDataContext on, every non-null context is collected
        /// into a set, so a context shared by several elements is registered once as a singleton.
        /// </summary>
        private void AutowiredDataContextToProvider()
        {
            HashSet<object> dataContext = new HashSet<object>();
            foreach (var item in uiElements)
            {
                foreach (var element in item.Value)
                {
                    var elementType = element.GetType();
                    if (elementType.GetProperty("DataContext") == null)
                    {
                        continue;
                    }
                    var dataContextInstance = ExpressionAccessor.GetValue(element, "DataContext");
                    if (dataContextInstance == null && ControlAutoGeneratorOption.Current.AutowiredDataContextIfNotExists)
                    {
                        var implementationTypeName = ControlAutoGeneratorOption.Current.TypeNameToDataContext(elementType.Name);
                        foreach (var implementationItem in this.PluginProvider.PluginDescriptors)
                        {
                            if (implementationItem.InterfaceType.Name == implementationTypeName ||
                                implementationItem.ImplementationType.Name == implementationTypeName)
                            {
                                // The resolved instance is assigned to the element and also added
                                // to the saved set below when that option is on.
                                dataContextInstance = this.PluginProvider.Get(implementationItem.ImplementationType);
                                ExpressionAccessor.SetValue(element, "DataContext", dataContextInstance);
                                break;
                            }
                        }
                    }
                    if (dataContextInstance != null && ControlAutoGeneratorOption.Current.AutoSaveDataContext)
                    {
                        dataContext.Add(dataContextInstance);
                    }
                }
            }
            dataContext.ForEach(p => this.PluginProvider.PluginDescriptors.AddSingleton(p));
        }

        /// <summary>
        /// Keys the host by the calling thread id, overwriting any earlier host on that thread. It
        /// then hooks the Closed event of the window holding the first of the ribbon, dock manager
        /// or status bar that is found and already in a window; only one window is hooked. If none
        /// is found, the entry stays registered.
        /// </summary>
        private void SetInstance()
        {
            int threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
            mutilThreadInstanses[threadId] = this;
            var ribbon = this.PluginProvider.Get<RibbonControl>();
            if (ribbon != null)
            {
                var window = Window.GetWindow(ribbon);
                if (window != null)
                {
                    // On close, Stopping is raised before the entry is removed, so Stopping
                    // handlers can still reach this host through Current.
                    window.Closed += (s, e) =>
                    {
                        Stopping?.Invoke(this, EventArgs.Empty);
                        mutilThreadInstanses.TryRemove(threadId, out AppHost value);
                    };
                    return;
                }
            }
            var dock = this.PluginProvider.Get<DockLayoutManager>();
            if (dock != null)
            {
                var window = Window.GetWindow(dock);
                if (window != null)
                {
                    window.Closed += (s, e) =>
                    {
                        Stopping?.Invoke(this, EventArgs.Empty);
                        mutilThreadInstanses.TryRemove(threadId, out AppHost value);
                    };
                    return;
                }
            }
            var statusBar = this.PluginProvider.Get<RibbonStatusBarControl>();
            if (statusBar != null)
            {
                var window = Window.GetWindow(statusBar);
                if (window != null)
                {
                    window.Closed += (s, e) =>
                    {
                        Stopping?.Invoke(this, EventArgs.Empty);
                        mutilThreadInstanses.TryRemove(threadId, out AppHost value);
                    };
                    return;
                }
            }
        }



        /// <summary>
        /// Writes a diagnostic dump of the host setup to the host log. It returns at once when host
        /// logging is off.
        /// </summary>
        private void PrintHostInfo()
        {
            if (!HostOptions.Current.IsReceivedHostLog)
            {
                return;
            }
            HostOptions.Current.Log("[AppHost] " + typeof(AppHost).Assembly.FullName);
            HostOptions.Current.Log($"[AppHost] IPluginCollection:{this.PluginProvider.PluginDescriptors}");
            GetPluginTypes<IPluginCollection>().ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p}");
            });

            HostOptions.Current.Log($"[AppHost] IPluginProvider:{this.PluginProvider}");
            GetPluginTypes<IPluginProvider>().ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p}");
            });

            HostOptions.Current.Log($"[AppHost] ControlPropertyBinder:{typeof(ControlPropertyBinding)}");

            HostOptions.Current.Log("[AppHost] ISetting:");
            this.PluginProvider.Get<ISetting>().Sources.ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p}");
            });

            HostOptions.Current.Log("[AppHost] Middleware:");
            this.PluginProvider.Get<MiddlewareEngine>().Middlewares.ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p.Method}");
            });

            HostOptions.Current.Log("[AppHost] IEventHandler:");
            GetPluginTypes<IEventHandler>().ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p}");
            });

            HostOptions.Current.Log("[AppHost] IConfigDiscoverer:");
            GetPluginTypes<IConfigDiscoverer>().ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p}");
            });

            HostOptions.Current.Log("[AppHost] IControlBuilder:");
            this.PluginProvider.Gets<IControlBuilder>().ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p} CreateControlType:{p.CanCreateControlType}");
            });

            HostOptions.Current.Log("[AppHost] Dependency Injection:");
            this.PluginProvider.PluginDescriptors.ForEach(p =>
            {
                HostOptions.Current.Log($"\t |——{p.ImplementationType} : {p.InterfaceType}");
            });
            HostOptions.Current.Log($"[{DateTime.Now}][AppHost][Run] Started");
        }

        /// <summary>
        /// Implementation types of all registered descriptors that can be assigned to T, including
        /// subclasses and implementations of T.
        /// </summary>
        private IEnumerable<Type> GetPluginTypes<T>()
        {
            var t = typeof(T);
            return this.PluginProvider.PluginDescriptors.Where(p => t.IsAssignableFrom(p.ImplementationType)).Select(p => p.ImplementationType);
        }

        /// <summary>
        /// Entry points that return a builder over the given plugin collection, which may be null.
        /// </summary>
        public static AppHostBuilder CreateDefaultBuilder(IPluginCollection plugins = null)
        {
            return new AppHostBuilder(plugins);
        }

        public static WebHostBuilder CreateDefaultWebBuilder(IPluginCollection plugins = null)
        {
            return new WebHostBuilder(plugins);
        }

        /// <summary>
        /// Builds start menu items into the ribbon's application menu, creating that menu if the
        /// ribbon has none. Nothing happens without a ribbon or when the config has no start menu
        /// items.
        /// </summary>
        private void CreateStartMenu(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var ribbon = this.PluginProvider.Get<RibbonControl>();
            if (ribbon == null || config.StartMenu.Count == 0)
                return;
            if (ribbon.ApplicationMenu == null)
            {
                ribbon.ApplicationMenu = new ApplicationMenu();
            }
            config.StartMenu.ForEach(p =>
            {
                this.BuildControl(p, controlBuilders, ribbon.ApplicationMenu, ribbon.DataContext);
            });
        }

        /// <summary>
        /// Creates one locked-down ToolBarControl per configured toolbar, so users cannot
        /// customize, collapse, remove or hide it, and then builds its items. Events are bound
        /// before the bar is added, and properties are applied after its children are built.
        /// </summary>
        private void CreateToolBar(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var barControl = this.PluginProvider.Get<BarContainerControl>();
            if (barControl == null)
                return;
            config.ToolBars.ForEach(p =>
            {
                var toolBar = new ToolBarControl()
                {
                    AllowQuickCustomization = false,
                    AllowCollapse = false,
                    AllowRemove = false,
                    AllowHide = false,
                    AllowCustomizationMenu = false,
                    DataContext = barControl.DataContext,
                    Tag = p,
                };
                // The toolbar starts with the bar container's DataContext; it is replaced only
                // when that is null or overriding is enabled, and it falls back to the container's
                // context when the expression resolves to null.
                if (toolBar.DataContext == null || DependencyInjectionOption.Current.IsOverrideInjectionIfMemberInstanceExists)
                {
                    toolBar.DataContext = CreateDataContextInstance(p.DataContext) ?? barControl.DataContext;
                }
                p.ControlEvents.ForEach(cp =>
                {
                    this.SetControlEvent(toolBar, cp);
                });
                barControl.Bars.Add(toolBar);
                AddElement(p.Id, toolBar, this.uiElements);
                
                loadedElementCount++;
                // Worked example: with elementCount 20 and 5 loaded, this reports 5 * 100 / 20 =
                // 25. The >= test also covers elementCount 0, which would otherwise divide by
                // zero.
                this.ProgressChanged?.Invoke(this, loadedElementCount >= elementCount ? 100 : (loadedElementCount * 100 / elementCount));

                p.SubControls.ForEach(s => this.BuildControl(s, controlBuilders, toolBar.Items, toolBar.DataContext));

                p.ControlProperties.ForEach(cp =>
                {
                    this.SetControlProperty(toolBar, cp);
                });
                // Set after the property entries, so the config's IsEnabled and IsVisible flags
                // win over any IsEnabled or Visibility entry.
                toolBar.IsEnabled = p.IsEnabled;
                toolBar.Visibility = p.IsVisible ? Visibility.Visible : Visibility.Collapsed;
            });
        }

        /// <summary>
        /// Creates a ContextMenu per flyout, with its DataContext resolved directly by name;
        /// "key#TypeName" sharing is not applied here. Menus are registered as singletons but not
        /// recorded in uiElements, so "Id.Event" references and autowiring do not reach them.
        /// </summary>
        private void CreateMenuFlyouts(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            config.MenuFlyouts.ForEach(p =>
            {
                var menu = new ContextMenu()
                {
                    Tag = p,
                    DataContext = this.PluginProvider.Get(p.DataContext)
                };
                p.ControlEvents.ForEach(ev => this.SetControlEvent(menu, ev));
                p.SubControls.ForEach(m => this.BuildControl(m, controlBuilders, menu, menu.DataContext));
                p.ControlProperties.ForEach(prop => this.SetControlProperty(menu, prop));
                menu.IsEnabled = p.IsEnabled;
                menu.Visibility = p.IsVisible ? Visibility.Visible : Visibility.Collapsed;

                // Attaches the menu to every element recorded under LinkID through its ContextMenu
                // property; elements without such a property are skipped. A LinkID that matches no
                // element leaves the menu unattached.
                if (p.LinkID != null && this.uiElements.TryGetValue(p.LinkID, out List<object> targetObjects))
                {
                    targetObjects.ForEach(c => c.GetType().GetProperty("ContextMenu")?.SetValue(c, menu));
                }

                this.PluginProvider.Get<IPluginCollection>().AddSingleton(menu);
            });
        }

        /// <summary>
        /// Builds each top-level dock panel into the manager's layout root, creating the root if
        /// missing. A panel whose build throws is skipped and the others are still built.
        /// </summary>
        private void CreateDockPanels(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var dockManager = this.PluginProvider.Get<DockLayoutManager>();
            if (dockManager == null)
                return;
            if (dockManager.LayoutRoot == null)
            {
                dockManager.LayoutRoot = new LayoutGroup();
            }
            config.DockPanels.ForEach(p =>
            {
                try
                {
                    this.BuildDockPanel(p, dockManager.LayoutRoot, dockManager, controlBuilders);
                }
                catch (Exception)
                {
                }
            });
        }

        /// <summary>
        /// Recursive dock builder. Layout items are docked into parentNode and their children are
        /// built as further dock items. Any other control gets its children through BuildControl,
        /// and when the parent is a LayoutPanel it becomes that panel's content. Properties and
        /// visibility are applied last, after the children.
        /// </summary>
        private void BuildDockPanel(ControlItem item, BaseLayoutItem parentNode, DockLayoutManager manager, List<IControlBuilder> controlBuilders)
        {
            var control = this.CreateControlFromType(item, controlBuilders);
            if (control != null)
            {
                if (HostOptions.Current.IsReceivedHostLog)
                {
                    HostOptions.Current.Log($"[{DateTime.Now}][AppHost][BuildControl][Completed]：{Environment.NewLine}\t ID:{item.Id}{Environment.NewLine}\t ControlType:{item.ControlType}{Environment.NewLine}\t ControlIntance:{control}");
                }

                control.SetValue("Tag", item);
                if (control.GetValue("DataContext") == null || DependencyInjectionOption.Current.IsOverrideInjectionIfMemberInstanceExists)
                {
                    // Falls back to the parent layout node's DataContext when the item has no
                    // expression or it resolves to null.
                    control.SetValue("DataContext", CreateDataContextInstance(item.DataContext) ?? parentNode.DataContext);
                }
                AddElement(item.Id, control, this.uiElements);
                item.ControlEvents.ForEach(ev => this.SetControlEvent(control, ev));
            }
            else if (HostOptions.Current.IsReceivedHostLog)
            {
                HostOptions.Current.Log($"[{DateTime.Now}][AppHost][BuildControl][Failed]：{Environment.NewLine}\t Unknown ControlItem ID:{item.Id}{Environment.NewLine}\t ControlType:{item.ControlType}");
            }
            BaseLayoutItem layout = control as BaseLayoutItem;
            if (layout != null)
            {
                layout.Tag = item;
                // Reads the DockType entry, defaulting to "Fill"; for example a value of "Left"
                // docks the item to the left of its parent. Enum.Parse throws on an unknown name,
                // which aborts this top-level panel in CreateDockPanels.
                DockType dockType = (DockType)Enum.Parse(typeof(DockType), item.ControlProperties.FirstOrDefault(p => p.Property == "DockType")?.Value ?? "Fill");
                manager.DockController.Dock(layout, parentNode, dockType);

                // Context menus and dragging are turned off unless the config lists these
                // properties; when listed, the property handlers set them later in this method.
                if (item.ControlProperties.FirstOrDefault(p => p.Property == "AllowContextMenu") == null)
                {
                    layout.AllowContextMenu = false;
                }
                if (item.ControlProperties.FirstOrDefault(p => p.Property == "AllowDrag") == null)
                {
                    layout.AllowDrag = false;
                }
                item.SubControls.ForEach(p => BuildDockPanel(p, layout, manager, controlBuilders));
            }
            else if (control != null)
            {
                // Uses the control's current DataContext through dynamic dispatch; this throws
                // RuntimeBinderException if the control has no DataContext member.
                item.SubControls.ForEach(p => BuildControl(p, controlBuilders, control, ((dynamic)control).DataContext));
            }
            LayoutPanel panel = parentNode as LayoutPanel;
            if (panel != null)
            {
                // A LayoutPanel parent takes this item as its content; when creation failed,
                // control is null and the content is set to null.
                panel.Content = control;
            }
            if (control != null)
            {
                item.ControlProperties.ForEach(cp =>
                {
                    this.SetControlProperty(control, cp);
                });
                SetControlVisibilityAndEnabled(control, item);
            }
        }

        /// <summary>
        /// Builds the status bar's left items and then its right items, using the status bar's
        /// DataContext as the fallback.
        /// </summary>
        private void CreateStatusBar(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var statusBar = this.PluginProvider.Get<RibbonStatusBarControl>();
            if (statusBar == null)
                return;
            config.StatusBar.LeftItems.ForEach(p =>
            {
                this.BuildControl(p, controlBuilders, statusBar.LeftItems, statusBar.DataContext);
            });
            config.StatusBar.RightItems.ForEach(p =>
            {
                this.BuildControl(p, controlBuilders, statusBar.RightItems, statusBar.DataContext);
            });
        }

        /// <summary>
        /// Builds quick-access toolbar items into the ribbon's ToolbarItems; nothing happens
        /// without a ribbon.
        /// </summary>
        private void CreateQuickBar(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var ribbon = this.PluginProvider.Get<RibbonControl>();
            if (ribbon == null)
                return;
            config.QuickToolBar.ForEach(p =>
            {
                this.BuildControl(p, controlBuilders, ribbon.ToolbarItems, ribbon.DataContext);
            });
        }

        /// <summary>
        /// Creates ribbon pages in ascending Index order and, inside each page, groups in Index
        /// order; OrderBy is stable, so equal indexes keep config order. Each page and group
        /// advances progress, and each group's items are built before the group is added to its
        /// page.
        /// </summary>
        private void CreateRibbonMenu(PluginConfig config, List<IControlBuilder> controlBuilders)
        {
            var ribbon = this.PluginProvider.Get<RibbonControl>();
            if (ribbon == null)
                return;
            config.RibbonMenus.OrderBy(p => p.Index).ForEach(m =>
            {
                var menu = new RibbonPage()
                {
                    Tag = m,
                };
                if (menu.DataContext == null || DependencyInjectionOption.Current.IsOverrideInjectionIfMemberInstanceExists)
                {
                    menu.DataContext = CreateDataContextInstance(m.DataContext) ?? ribbon.DataContext;
                }
                m.ControlEvents.ForEach(cp =>
                {
                    this.SetControlEvent(menu, cp);
                });
                ribbon.Items.Add(menu);
                AddElement(m.Id, menu, this.uiElements);

                loadedElementCount++;
                this.ProgressChanged?.Invoke(this, loadedElementCount >= elementCount ? 100 : (loadedElementCount * 100 / elementCount));

                m.SubControls.OrderBy(p => p.Index).ForEach(p =>
                {
                    var group = new RibbonPageGroup()
                    {
                        Tag = p,
                    };
                    if (group.DataContext == null || DependencyInjectionOption.Current.IsOverrideInjectionIfMemberInstanceExists)
                    {
                        // A group falls back to its page's DataContext, which in turn fell back to
                        // the ribbon's, so contexts inherit down the tree.
                        group.DataContext = CreateDataContextInstance(p.DataContext) ?? menu.DataContext;
                    }
                    p.ControlEvents.ForEach(cp =>
                    {
                        this.SetControlEvent(group, cp);
                    });
                    loadedElementCount++;
                    this.ProgressChanged?.Invoke(this, loadedElementCount >= elementCount ? 100 : (loadedElementCount * 100 / elementCount));
                    p.SubControls.ForEach(c =>
                    {
                        this.BuildControl(c, controlBuilders, group, group.DataContext);
                    });
                    p.ControlProperties.ForEach(cp =>
                    {
                        this.SetControlProperty(group, cp);
                    });
                    group.IsEnabled = p.IsEnabled;
                    group.IsVisible = p.IsVisible;
                    // Groups are added to the page after their items are built and their
                    // properties applied.
                    menu.Groups.Add(group);
                    AddElement(p.Id, group, this.uiElements);
                });

                m.ControlProperties.ForEach(cp =>
                {
                    this.SetControlProperty(menu, cp);
                });
                menu.IsEnabled = m.IsEnabled;
                menu.IsVisible = m.IsVisible;
            });
        }

        /// <summary>
        /// Chooses the last builder whose CanCreateControlType equals the item's ControlType, so a
        /// builder registered later overrides an earlier one. If that builder throws, the result is
        /// null with no fallback. Without a builder, the provider is asked by name and then by the
        /// last descriptor whose full type name ends with ControlType.
        /// </summary>
        private object CreateControlFromType(ControlItem c, List<IControlBuilder> controlBuilders)
        {
            var builder = controlBuilders.LastOrDefault(sb => sb.CanCreateControlType == c.ControlType);

            // Progress advances even when creation later fails, and it stops counting once
            // elementCount is reached, which also keeps the division away from zero.
            if (loadedElementCount < elementCount)
            {
                loadedElementCount++;
                ProgressChanged?.Invoke(this, (loadedElementCount * 100 / elementCount));
            }
            if (builder != null)
            {
                try
                {
                    return builder.CreateControl();
                }
                catch (Exception)
                {
                }
                return null;
            }
            try
            {
                var instance = this.PluginProvider.Get(c.ControlType);
                if (instance == null)
                {
                    // A suffix match; for example "Views.MainView" matches "App.Views.MainView",
                    // and when several types match, the last registered one wins.
                    var type = this.PluginProvider.PluginDescriptors.LastOrDefault(p => p.ImplementationType.FullName.EndsWith(c.ControlType));
                    if (type != null)
                    {
                        instance = this.PluginProvider.Get(type.ImplementationType);
                    }
                }
                return instance;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Builds one config item and its subtree, then attaches it to the container group. Items
        /// with an empty ControlType are ignored without logging. Children are built and attached
        /// before this control is added to group, so a whole subtree is complete when it is
        /// attached.
        /// </summary>
        private void BuildControl(ControlItem c, List<IControlBuilder> controlBuilders, object group, object dataContext)
        {
            if (c.ControlType.IsNullOrEmpty())
            {
                return;
            }
            var control = this.CreateControlFromType(c, controlBuilders);
            if (control != null)
            {
                if (HostOptions.Current.IsReceivedHostLog)
                {
                    HostOptions.Current.Log($"[{DateTime.Now}][AppHost][BuildControl][Completed]：{Environment.NewLine}\t ID:{c.Id}{Environment.NewLine}\t ControlType:{c.ControlType}{Environment.NewLine}\t ControlIntance:{control}");
                }

                // Recorded before being attached, so it stays in uiElements and is still
                // registered even if the attach step below fails.
                AddElement(c.Id, control, this.uiElements);
                control.SetValue("Tag", c);
                if (control.GetValue("DataContext") == null || DependencyInjectionOption.Current.IsOverrideInjectionIfMemberInstanceExists)
                {
                    // Falls back to the DataContext passed by the caller, which is the parent's
                    // context.
                    control.SetValue("DataContext", CreateDataContextInstance(c.DataContext) ?? dataContext);
                }
                c.ControlEvents.ForEach(ev => this.SetControlEvent(control, ev));

                c.SubControls.ForEach(sub => this.BuildControl(sub, controlBuilders, control, ((dynamic)control).DataContext));
#pragma warning disable RCS1080

                c.ControlProperties.ForEach(cp =>
                {
                    this.SetControlProperty(control, cp);
                });

                SetControlVisibilityAndEnabled(control, c);

                try
                {
                    // Containers are tried in order: a links holder takes bar items through Items,
                    // a collection of bar items takes them directly, then any Items property, then
                    // Children, then Content. A container that matches none of these leaves the
                    // control unattached without an error.
                    if (group is ILinksHolder && control is IBarItem linkItem)
                    {
                        ((dynamic)group).Items.Add(linkItem);
                    }
                    else if (typeof(ICollection<IBarItem>).IsAssignableFrom(group.GetType()) && control is IBarItem barItem)
                    {
                        ((dynamic)group).Add(barItem);
                    }
                    else if (group.GetType().GetProperty("Items") != null)
                    {
                        ((dynamic)group).Items.Add(control);
                    }
                    else if (group.GetType().GetProperty("Children") != null)
                    {
                        ((dynamic)group).Children.Add(control as UIElement);
                        // Inside a Grid, children are stacked into successive rows; for example
                        // three items added to the same grid one after another get rows 0, 1 and
                        // 2.
                        Grid grid = group as Grid;
                        if (grid != null)
                        {
                            if (this.panel != grid)
                            {
                                this.panel = grid;
                                this.gridRowIndex = 0;
                            }
                            Grid.SetRow(control as UIElement, this.gridRowIndex);
                            this.gridRowIndex++;
                        }
                    }
                    else if (group.GetType().GetProperty("Content") != null)
                    {
                        ((dynamic)group).Content = control;
                    }
                }
                catch (Exception ex)
                {
                    // Attach failures are only logged; the control stays built and registered.
                    if (HostOptions.Current.IsReceivedHostLog)
                    {
                        HostOptions.Current.Log($"[{DateTime.Now}][AppHost][BuildControl][Error]：{Environment.NewLine}\t ID:{c.Id}{Environment.NewLine}\t ControlType:{c.ControlType}{Environment.NewLine}\t {ex.Message + Environment.NewLine + ex.StackTrace}");
                    }
                }
            }
            else if (HostOptions.Current.IsReceivedHostLog)
            {
                HostOptions.Current.Log($"[{DateTime.Now}][AppHost][BuildControl][Failed]：{Environment.NewLine}\t Unknown ControlItem ID:{c.Id}{Environment.NewLine}\t ControlType:{c.ControlType}");
            }
        }

        /// <summary>
        /// Applies the config's enabled and visible flags only where the config has no explicit
        /// entry for them, since such an entry was already applied by a property handler. A control
        /// with a Visibility property gets Visible or Collapsed; otherwise a Visible or IsVisible
        /// boolean is set. ArgumentException from these setters is ignored.
        /// </summary>
        private static void SetControlVisibilityAndEnabled(object control, ControlItem c)
        {
            try
            {
                if (c.ControlProperties.FirstOrDefault(p => p.Property == "IsEnabled") == null)
                {
                    control.SetValue("IsEnabled", c.IsEnabled);
                }
                if (c.ControlProperties.FirstOrDefault(p => p.Property == "Visibility") == null && control.GetType().GetProperty("Visibility") != null)
                {
                    control.SetValue("Visibility", c.IsVisible ? Visibility.Visible : Visibility.Collapsed);
                }
                else if (c.ControlProperties.FirstOrDefault(p => p.Property == "Visible" || p.Property == "IsVisible") == null)
                {
                    if (control.GetType().GetProperty("Visible") != null)
                    {
                        control.SetValue("Visible", c.IsVisible);
                    }
                    else
                    {
                        control.SetValue("IsVisible", c.IsVisible);
                    }
                }
            }
            catch (ArgumentException)
            {
            }
        }

        /// <summary>
        /// Resolves a DataContext expression. Null or whitespace returns null so callers fall back
        /// to the parent's context. For "key#TypeName", the first use resolves TypeName and caches
        /// the result under key, and later uses of the same key return that object even if they
        /// name another type; for example two controls with "main#MainViewModel" share one
        /// instance. More than one '#' returns null. A plain name is resolved from the provider on
        /// every call.
        /// </summary>
        private object CreateDataContextInstance(string dataContextExpression)
        {
            if (string.IsNullOrWhiteSpace(dataContextExpression))
            {
                return null;
            }
            object dataContext = null;
            if (dataContextExpression.Contains("#"))
            {
                var splits = dataContextExpression.Split('#');
                if (splits.Length == 2)
                {
                    if (this.dataContexts.TryGetValue(splits[0], out List<object> value))
                    {
                        dataContext = value.FirstOrDefault();
                    }
                    else
                    {
                        dataContext = this.PluginProvider.Get(splits[1]);
                        this.dataContexts[splits[0]] = new List<object>(1) { dataContext };
                    }
                }
            }
            else
            {
                dataContext = this.PluginProvider.Get(dataContextExpression);
            }
            return dataContext;
        }

        /// <summary>
        /// Offers the property to each handler in turn; the first that returns true ends the
        /// search. A handler that throws is logged and the next one is tried. If no handler
        /// accepts, the entry is dropped without notice.
        /// </summary>
        private void SetControlProperty(object control, ControlProperty controlProperty)
        {
            if (string.IsNullOrWhiteSpace(controlProperty.Property))
            {
                return;
            }
            foreach (var handler in this.propertyHandlers)
            {
                try
                {
                    if (handler.SetProperty(control, controlProperty))
                    {
                        if (HostOptions.Current.IsReceivedHostLog)
                        {
                            HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetControlProperty][Completed]：{Environment.NewLine}\t ControlInstance:{control}{Environment.NewLine}\t Property:{controlProperty.Property}{Environment.NewLine}\t Value:{controlProperty.Value}{Environment.NewLine}\t Binder:{handler}");
                        }
                        return;
                    }
                }
                catch (Exception)
                {
                    if (HostOptions.Current.IsReceivedHostLog)
                    {
                        HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetControlProperty][Error]：{Environment.NewLine}\t ControlInstance:{control}{Environment.NewLine}\t EvPropertyent:{controlProperty.Property}{Environment.NewLine}\t Value:{controlProperty.Value}{Environment.NewLine}\t Binder:{handler}");
                    }
                }
            }
        }

        private void SetControlEvent(object control, ControlEvent controlEvent)
        {
            if (string.IsNullOrWhiteSpace(controlEvent.Event))
            {
                return;
            }
            // A dotted event such as "Id.Event" refers to another element's event, which may not
            // exist yet, so it is queued for SetReferenceEventBinding instead of going to the
            // handlers.
            if (controlEvent.Event.Contains("."))
            {
                bindingEntities.Add(new BindingEntity(control, controlEvent.Event, controlEvent.Handler));
                return;
            }
            // Plain event names go to the first handler that accepts them, with the same
            // try-next-on-exception rule as properties.
            foreach (var handler in this.eventHandlers)
            {
                try
                {
                    if (handler.SetEvent(control, controlEvent.Event, controlEvent.Handler))
                    {
                        if (HostOptions.Current.IsReceivedHostLog)
                        {
                            HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetControlEvent][Completed]：{Environment.NewLine}\t ControlInstance:{control}{Environment.NewLine}\t Event:{controlEvent.Event}{Environment.NewLine}\t Handler:{controlEvent.Handler}{Environment.NewLine}\t Binder:{handler}");
                        }
                        return;
                    }
                }
                catch (Exception)
                {
                    if (HostOptions.Current.IsReceivedHostLog)
                    {
                        HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetControlEvent][Error]：{Environment.NewLine}\t ControlInstance:{control}{Environment.NewLine}\t Event:{controlEvent.Event}{Environment.NewLine}\t Handler:{controlEvent.Handler}{Environment.NewLine}\t Binder:{handler}");
                    }
                }
            }
        }

        /// <summary>
        /// For each queued "Id.Event" reference, finds every element recorded under Id that has
        /// that event and binds it to the member named BindingValue on the declaring control's
        /// DataContext. References whose event, DataContext or member is missing are skipped
        /// without logging. Only the first two dot-separated parts are used.
        /// </summary>
        private void SetReferenceEventBinding()
        {
            foreach (var entity in this.bindingEntities)
            {
                var sources = entity.BindingSourceExpression.Split('.');
                if (this.uiElements.TryGetValue(sources[0], out List<object> targetObjects))
                {
                    foreach (var targetObject in targetObjects)
                    {
                        var targetEvent = targetObject.GetType().GetEvent(sources[1]);
                        if (targetEvent == null || entity.BindingTargetControl.GetType().GetProperty("DataContext") == null)
                        {
                            continue;
                        }
                        // The DataContext is captured now; assigning a new context to the control
                        // later does not change what these handlers call.
                        var targetDataContext = entity.BindingTargetControl.GetValue("DataContext");
                        var datacontext = targetDataContext != null
                            ? targetDataContext.GetType().GetMember(entity.BindingValue).FirstOrDefault()
                            : null;
                        if (datacontext == null)
                        {
                            continue;
                        }
                        try
                        {
                            if (datacontext.MemberType == MemberTypes.Property)
                            {
                                // A property member is treated as an ICommand that is read when
                                // the event fires, so replacing the command afterwards takes
                                // effect. It runs with a null parameter through the middleware
                                // pipeline, with the event sender as input.
                                Action<object, object> handler = (s, e) =>
                                {
                                    var dobj = targetDataContext;
                                    var command = dobj.GetValue(entity.BindingValue) as ICommand;
                                    // Uses the host from Current at event time, not this instance.
                                    var middleware = AppHost.Current.PluginProvider.Get<MiddlewareEngine>();
                                    middleware.Build(_ => command?.Execute(null)).Invoke(s);
                                };
                                // Adapts the two-object Action to the event's own handler type; if
                                // the types cannot be matched, CreateDelegate throws and the
                                // failure is logged below.
                                var eh = Delegate.CreateDelegate(targetEvent.EventHandlerType, handler.Target, handler.Method);
                                targetEvent.AddEventHandler(targetObject, eh);

                                if (HostOptions.Current.IsReceivedHostLog)
                                {
                                    HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetReferenceEventBinding][Completed] ControlInstance:{targetObject} Event:{entity.BindingSourceExpression} Handler:{entity.BindingValue}");
                                }
                            }
                            else if (datacontext.MemberType == MemberTypes.Method)
                            {
                                // For a method member, two handlers are added: first a delegate
                                // that runs the middleware pipeline with an empty final step, then
                                // the method itself bound to the DataContext. Multicast delegates
                                // run in the order they are added, so the middleware always runs
                                // before the method.
                                var method = targetDataContext.GetType().GetMethod(entity.BindingValue);
                                Action<object, object> placeholder = (s, e) =>
                                {
                                    var middleware = AppHost.Current.PluginProvider.Get<MiddlewareEngine>();
                                    middleware.Build(_ => { }).Invoke(s);
                                };
                                var eh = Delegate.CreateDelegate(targetEvent.EventHandlerType, null, placeholder.Method);
                                targetEvent.AddEventHandler(targetObject, eh);
                                // The method's signature must fit the event's handler type, or
                                // CreateDelegate throws and only the middleware delegate stays
                                // attached.
                                eh = Delegate.CreateDelegate(targetEvent.EventHandlerType, targetDataContext, method);
                                targetEvent.AddEventHandler(targetObject, eh);

                                if (HostOptions.Current.IsReceivedHostLog)
                                {
                                    HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetReferenceEventBinding][Completed] ControlInstance:{targetObject} Event:{entity.BindingSourceExpression} Handler:{entity.BindingValue}");
                                }
                            }
                        }
                        catch (Exception)
                        {
                            if (HostOptions.Current.IsReceivedHostLog)
                            {
                                HostOptions.Current.Log($"[{DateTime.Now}][AppHost][SetReferenceEventBinding][Failed] ControlInstance:{targetObject} Event:{entity.BindingSourceExpression} Handler:{entity.BindingValue}");
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Adds a control under its Id, creating the list on first use; null or empty Ids are
        /// stored under the empty string, and duplicate Ids keep every control.
        /// </summary>
        private static void AddElement(string id, object control, IDictionary<string, List<object>> dic)
        {
            if (string.IsNullOrEmpty(id))
            {
                id = string.Empty;
            }

            if (!dic.TryGetValue(id, out List<object> value))
            {
                dic[id] = new List<object>() { control };
            }
            else value.Add(control);
        }

        /// <summary>
        /// Removes all Loading subscribers by setting the event to null.
        /// </summary>
        private void ClearLoadingEvent()
        {
            this.Loading = null;
        }

        /// <summary>
        /// Removes all Loaded subscribers in the same way.
        /// </summary>
        private void ClearLoadedEvent()
        {
            this.Loaded = null;
        }

        /// <summary>
        /// One deferred event reference: the control that declared it, whose DataContext provides
        /// the target member; the "Id.Event" source expression; and the member name to bind.
        /// </summary>
        struct BindingEntity
        {
            public BindingEntity(object control, string source, string value)
            {
                this.BindingTargetControl = control;
                this.BindingSourceExpression = source;
                this.BindingValue = value;
            }

            public object BindingTargetControl { get; }
            public string BindingSourceExpression { get; }
            public string BindingValue { get; }
        }
    }
}
