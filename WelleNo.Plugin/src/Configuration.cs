/*
 * Loads and stores the plugin configuration as an XML file at ConfigPath, mapping it to a
 * PluginConfig object tree and back. Read loads the root element and passes it to ProtectedRead,
 * which fills each section: assemblies, quick toolbar, ribbon menus with their groups, both status
 * bar sides, start menu, toolbars, dock panels and menu flyouts. CreateControlConfigFromXml reads
 * the nested ControlItems lists recursively. Save takes the reverse path: ProtectedSave builds the
 * tree with CreateControlsXmlNode, the bytes are rendered in memory, and then the file is
 * replaced. Items read without an Id get one from the DefaultId counter, which every section
 * shares and which keeps counting across repeated Read calls on the same instance.
 */
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml.Linq;

namespace WelleNo.Plugin
{
    /// <summary>
    /// 插件配置
    /// </summary>
    class Configuration : IConfiguration
    {
        public IPluginProvider PluginProvider { get; }
        /// <summary>
        /// Only stores the path and provider. No file is touched until Read or Save is called, so
        /// the path may name a file that does not exist yet.
        /// </summary>
        public Configuration(string path, IPluginProvider pluginProvider)
        {
            ConfigPath = path;
            this.PluginProvider = pluginProvider;
        }

        /// <summary>
        /// 默认添加
        /// </summary>
        protected int DefaultId { get; set; }
        /// <summary>
        /// 配置文件路径
        /// </summary>
        public string ConfigPath { get; set; }

        /// <summary>
        /// Returns null only when ConfigPath is null, empty or whitespace. In every other case it
        /// returns a PluginConfig, which stays empty when the file is missing or is not well-formed
        /// XML, because XElement.Load throws and the catch below handles it.
        /// </summary>
        public PluginConfig Read()
        {

            if (System.String.IsNullOrWhiteSpace(ConfigPath))
                return null;
            PluginConfig config = new PluginConfig();

            try
            {
                XElement xml = XElement.Load(ConfigPath);
                // ProtectedRead adds to config as it goes. If it throws midway, for example when
                // int.Parse rejects a non-numeric Index, the catch returns the sections and items
                // parsed up to that point instead of discarding them.
                ProtectedRead(xml, config);
            }
            catch (Exception)
            {
                return config;
            }
            return config;
        }

        /// <summary>
        /// Each section is looked up by element name, so the order of sections in the file does not
        /// matter. An absent section leaves its collection as PluginConfig initialised it. Being
        /// virtual, a derived configuration can read further sections from the same root.
        /// </summary>
        protected virtual void ProtectedRead(XElement xelement, PluginConfig config)
        {
            #region 插件配置 
            // Every child of PluginAssemblys is taken, whatever its element name. A missing Name
            // or Path attribute becomes null.
            xelement.Element("PluginAssemblys")?.Elements()?.ForEach(p => config.PluginAssemblies.Add(new PluginAssembly { Name = p.Attribute("Name")?.Value, Path = p.Attribute("Path")?.Value }));
            #endregion

            #region 快捷面板
            // QuickToolBar may hold several ControlItems wrappers, and the items of all of them
            // are appended to the one QuickToolBar collection in document order.
            xelement.Element("QuickToolBar")?.Elements("ControlItems")?.ForEach(p => CreateControlConfigFromXml(p, config.QuickToolBar));
            #endregion

            #region 智能菜单 
            xelement.Element("RibbonMenus")?.Elements("RibbonMenu")?.ForEach(m =>
            {
                // Index defaults to 0 when the attribute is absent. IsEnabled and IsVisible are
                // false only for the exact text "False", which is what bool.ToString writes in
                // Save. A missing attribute, "false" or "0" all read as true.
                var menu = new RibbonMenu
                {
                    Id = m.Attribute("Id")?.Value,
                    Index = int.Parse(m.Attribute("Index")?.Value ?? "0"),
                    DataContext = m.Attribute("DataContext")?.Value,
                    Description = m.Attribute("Description")?.Value,
                    IsEnabled = m.Attribute("IsEnabled")?.Value != "False",
                    IsVisible = m.Attribute("IsVisible")?.Value != "False",
                    Tag = m.Attribute("Tag")?.Value,
                };
                // An absent or empty Id is replaced by the current counter value, which is then
                // incremented. For example, on a fresh instance where one id-less quick toolbar
                // item already took "0", the first id-less menu gets "1" and its first id-less
                // group gets "2". Nothing compares generated ids with Ids already written in the
                // file.
                if (string.IsNullOrEmpty(menu.Id))
                {
                    menu.Id = (DefaultId++).ToString();
                }
                // The menu is added before its properties, events and groups are parsed, so an
                // exception inside them still leaves the menu in the result with whatever was read
                // up to that point.
                config.RibbonMenus.Add(menu);

                m.Element("ControlProperties")?.Elements()?.ForEach(cp => { menu.ControlProperties.Add(new ControlProperty { Property = cp.Attribute("Property")?.Value, Value = cp.Attribute("Value")?.Value }); });
                m.Element("ControlEvents")?.Elements()?.ForEach(cp => { menu.ControlEvents.Add(new ControlEvent { Handler = cp.Attribute("Handler")?.Value, Event = cp.Attribute("Event")?.Value }); });

                // Only direct RibbonMenuGroup children become groups. Each group is added to the
                // menu before its own properties and controls are parsed.
                m.Elements("RibbonMenuGroup")?.ForEach(p =>
                {
                    RibbonMenuGroups group = new RibbonMenuGroups
                    {
                        Id = p.Attribute("Id")?.Value,
                        Index = int.Parse(p.Attribute("Index")?.Value ?? "0"),
                        DataContext = p.Attribute("DataContext")?.Value,
                        Description = p.Attribute("Description")?.Value,
                        IsEnabled = p.Attribute("IsEnabled")?.Value != "False",
                        IsVisible = p.Attribute("IsVisible")?.Value != "False",
                        Tag = p.Attribute("Tag")?.Value,
                    };
                    if (string.IsNullOrEmpty(group.Id))
                    {
                        group.Id = (DefaultId++).ToString();
                    }
                    menu.SubControls.Add(group);

                    p.Element("ControlProperties")?.Elements()?.ForEach(cp => { group.ControlProperties.Add(new ControlProperty { Property = cp.Attribute("Property")?.Value, Value = cp.Attribute("Value")?.Value }); });
                    p.Element("ControlEvents")?.Elements()?.ForEach(cp => { group.ControlEvents.Add(new ControlEvent { Handler = cp.Attribute("Handler")?.Value, Event = cp.Attribute("Event")?.Value }); });

                    // When the group has no ControlItems child, Element returns null and
                    // CreateControlConfigFromXml adds nothing.
                    CreateControlConfigFromXml(p.Element("ControlItems"), group.SubControls);
                });
            });
            #endregion

            #region 状态栏配置
            // The left and right sides are read independently into separate collections, so a
            // StatusBar with only one side leaves the other collection unchanged.
            xelement.Element("StatusBar")?.Element("LeftItems")?.Elements("ControlItems")?.ForEach(p => CreateControlConfigFromXml(p, config.StatusBar.LeftItems));
            xelement.Element("StatusBar")?.Element("RightItems")?.Elements("ControlItems")?.ForEach(p => CreateControlConfigFromXml(p, config.StatusBar.RightItems));
            #endregion

            #region 开始菜单配置
            xelement.Element("StartMenu")?.Elements("ControlItems")?.ForEach(p => CreateControlConfigFromXml(p, config.StartMenu));
            #endregion

            #region 工具面板配置
            // Toolbars are built as plain ControlItem objects, and no ControlType attribute is
            // read for them.
            xelement.Element("ToolBars")?.Elements("ToolBar")?.ForEach(p =>
            {
                ControlItem group = new ControlItem
                {
                    Id = p.Attribute("Id")?.Value,
                    Index = int.Parse(p.Attribute("Index")?.Value ?? "0"),
                    DataContext = p.Attribute("DataContext")?.Value,
                    Description = p.Attribute("Description")?.Value,
                    IsEnabled = p.Attribute("IsEnabled")?.Value != "False",
                    IsVisible = p.Attribute("IsVisible")?.Value != "False",
                    Tag = p.Attribute("Tag")?.Value
                };
                if (string.IsNullOrEmpty(group.Id))
                {
                    group.Id = (DefaultId++).ToString();
                }

                p.Element("ControlProperties")?.Elements()?.ForEach(cp => { group.ControlProperties.Add(new ControlProperty { Property = cp.Attribute("Property")?.Value, Value = cp.Attribute("Value")?.Value }); });
                p.Element("ControlEvents")?.Elements()?.ForEach(cp => { group.ControlEvents.Add(new ControlEvent { Handler = cp.Attribute("Handler")?.Value, Event = cp.Attribute("Event")?.Value }); });

                CreateControlConfigFromXml(p.Element("ControlItems"), group.SubControls);

                // Unlike ribbon menus, a toolbar is added only after its whole subtree has been
                // read. An exception inside a toolbar's children therefore leaves that toolbar out
                // of the result entirely.
                config.ToolBars.Add(group);
            });
            #endregion

            #region 停靠面板配置
            xelement.Element("DockPanels")?.Elements("ControlItems")?.ForEach(p => CreateControlConfigFromXml(p, config.DockPanels));
            #endregion

            #region 菜单项
            xelement.Element("MenuFlyouts")?.Elements("MenuFlyout")?.ForEach(p =>
            {
                // LinkID is kept as raw attribute text and is null when the attribute is absent.
                MenuFlyout control = new MenuFlyout
                {
                    Id = p.Attribute("Id")?.Value,
                    Index = int.Parse(p.Attribute("Index")?.Value ?? "0"),
                    DataContext = p.Attribute("DataContext")?.Value,
                    LinkID = p.Attribute("LinkID")?.Value,
                    Description = p.Attribute("Description")?.Value,
                    IsEnabled = p.Attribute("IsEnabled")?.Value != "False",
                    IsVisible = p.Attribute("IsVisible")?.Value != "False",
                    Tag = p.Attribute("Tag")?.Value
                };
                if (string.IsNullOrEmpty(control.Id))
                {
                    control.Id = (DefaultId++).ToString();
                }
                config.MenuFlyouts.Add(control);

                // The flyout was already added at this point, so its entries land in a collection
                // the result already holds.
                CreateControlConfigFromXml(p.Element("ControlItems"), control.SubControls);
            });
            #endregion
        }

        /// <summary>
        /// Does nothing when either the path or the config is null. Otherwise it writes the file
        /// from scratch, so anything in the old file that ProtectedSave does not emit is lost.
        /// </summary>
        public void Save(PluginConfig pluginConfig)
        {
            if (ConfigPath is null || pluginConfig is null)
                return;

            // The new content is built in memory before the existing file is removed.
            XElement xml = new XElement("PluginConfig");
            // XAttribute rejects a null value, and Id is passed without a fallback, so every item
            // must have an Id before saving. Read assigns one to every item it creates, but items
            // built in code must set it themselves. A failure here happens before the file is
            // touched.
            ProtectedSave(xml, pluginConfig);
            byte[] data;
            using (MemoryStream ms = new MemoryStream())
            {
                // Writes the tree with an XML declaration into the buffer. ToArray copies the
                // bytes so they remain available after the stream is disposed.
                xml.Save(ms);
                data = ms.ToArray();
            }

            // The old file is removed and a fresh one is created with FileMode.Create, so the
            // result holds exactly the bytes in data.
            if (File.Exists(ConfigPath))
            {
                File.Delete(ConfigPath);
            }

            // The stream is disposed explicitly after the write rather than by a using block, so an
            // exception in Write skips the Dispose call.
            FileStream sw = new FileStream(ConfigPath, FileMode.Create, FileAccess.ReadWrite);
            sw.Write(data, 0, data.Length);
            sw.Flush();
            sw.Dispose();
        }

        /// <summary>
        /// Writes dock panels before the start menu and toolbars after it, an order that differs
        /// from ProtectedRead. Because Read finds sections by name, the file still reads back the
        /// same way. Being virtual, a derived class can append further sections to the same root.
        /// </summary>
        protected virtual void ProtectedSave(XElement xml, PluginConfig pluginConfig)
        {
            XElement pluginAssemblysXml = new XElement("PluginAssemblys");
            // A null Name or Path is written as an empty attribute, which Read later returns as an
            // empty string rather than null.
            pluginConfig.PluginAssemblies.ForEach(p =>
            {
                XElement node = new XElement("PluginAssembly");
                node.Add(new XAttribute("Path", p.Path ?? ""));
                node.Add(new XAttribute("Name", p.Name ?? ""));
                pluginAssemblysXml.Add(node);
            });
            xml.Add(pluginAssemblysXml);

            XElement quickToolBar = new XElement("QuickToolBar");
            quickToolBar.Add(CreateControlsXmlNode(pluginConfig.QuickToolBar));
            xml.Add(quickToolBar);

            XElement ribbonXml = new XElement("RibbonMenus");
            pluginConfig.RibbonMenus.ForEach(m =>
            {
                XElement menuitem = new XElement("RibbonMenu");
                // Booleans go through ToString as "True" or "False", the exact text Read tests
                // against. Index is written as its decimal text, which int.Parse reads back.
                menuitem.Add(new XAttribute("Id", m.Id));
                menuitem.Add(new XAttribute("Index", m.Index));
                menuitem.Add(new XAttribute("DataContext", m.DataContext ?? ""));
                menuitem.Add(new XAttribute("Description", m.Description ?? ""));
                menuitem.Add(new XAttribute("IsEnabled", m.IsEnabled.ToString()));
                menuitem.Add(new XAttribute("IsVisible", m.IsVisible.ToString()));
                // Only the ToString text of Tag is saved, and Read restores it as that string.
                menuitem.Add(new XAttribute("Tag", m.Tag?.ToString() ?? ""));
                ribbonXml.Add(menuitem);

                XElement properties = new XElement("ControlProperties");
                m.ControlProperties.ForEach(cp => { XElement node = new XElement("ControlProperty"); node.Add(new XAttribute("Property", cp.Property ?? "")); node.Add(new XAttribute("Value", cp.Value ?? "")); properties.Add(node); });
                menuitem.Add(properties);
                XElement events = new XElement("ControlEvents");
                m.ControlEvents.ForEach(cp => { XElement node = new XElement("ControlEvent"); node.Add(new XAttribute("Event", cp.Event ?? "")); node.Add(new XAttribute("Handler", cp.Handler ?? "")); events.Add(node); });
                menuitem.Add(events);

                // Groups are appended after the menu's ControlProperties and ControlEvents, and
                // Read finds them by the RibbonMenuGroup name regardless of position.
                m.SubControls.ForEach(p =>
                {
                    XElement group = new XElement("RibbonMenuGroup");
                    group.Add(new XAttribute("Id", p.Id));
                    group.Add(new XAttribute("Index", p.Index));
                    group.Add(new XAttribute("DataContext", p.DataContext ?? ""));
                    group.Add(new XAttribute("Description", p.Description ?? ""));
                    group.Add(new XAttribute("IsEnabled", p.IsEnabled.ToString()));
                    group.Add(new XAttribute("IsVisible", p.IsVisible.ToString()));
                    group.Add(new XAttribute("Tag", p.Tag?.ToString() ?? ""));

                    // properties and events are the menu-level variables reassigned. The menu's
                    // own elements were already added to menuitem, so the reassignment does not
                    // change them.
                    properties = new XElement("ControlProperties");
                    p.ControlProperties.ForEach(cp => { XElement node = new XElement("ControlProperty"); node.Add(new XAttribute("Property", cp.Property ?? "")); node.Add(new XAttribute("Value", cp.Value ?? "")); properties.Add(node); });
                    group.Add(properties);
                    events = new XElement("ControlEvents");
                    p.ControlEvents.ForEach(cp => { XElement node = new XElement("ControlEvent"); node.Add(new XAttribute("Event", cp.Event ?? "")); node.Add(new XAttribute("Handler", cp.Handler ?? "")); events.Add(node); });
                    group.Add(events);

                    // A ControlItems element is added even when the group has no controls, so a
                    // saved group always carries this wrapper.
                    group.Add(CreateControlsXmlNode(p.SubControls));

                    menuitem.Add(group);
                });
            });
            xml.Add(ribbonXml);

            XElement statusBar = new XElement("StatusBar");
            XElement leftXml = new XElement("LeftItems");
            // Each side gets its own ControlItems wrapper inside its LeftItems or RightItems
            // element, matching the path Read follows.
            leftXml.Add(CreateControlsXmlNode(pluginConfig.StatusBar.LeftItems));
            statusBar.Add(leftXml);

            XElement rightXml = new XElement("RightItems");
            rightXml.Add(CreateControlsXmlNode(pluginConfig.StatusBar.RightItems));
            statusBar.Add(rightXml);

            xml.Add(statusBar);

            XElement dockPanels = new XElement("DockPanels");
            dockPanels.Add(CreateControlsXmlNode(pluginConfig.DockPanels));
            xml.Add(dockPanels);

            XElement startMenu = new XElement("StartMenu");
            startMenu.Add(CreateControlsXmlNode(pluginConfig.StartMenu));
            xml.Add(startMenu);

            //工具面板
            XElement toolBars = new XElement("ToolBars");
            // Toolbars are written with the same attributes as ribbon groups and no ControlType,
            // mirroring how Read builds them.
            pluginConfig.ToolBars.ForEach(m =>
            {
                XElement group = new XElement("ToolBar");
                group.Add(new XAttribute("Id", m.Id));
                group.Add(new XAttribute("Index", m.Index));
                group.Add(new XAttribute("DataContext", m.DataContext ?? ""));
                group.Add(new XAttribute("Description", m.Description ?? ""));
                group.Add(new XAttribute("IsEnabled", m.IsEnabled.ToString()));
                group.Add(new XAttribute("IsVisible", m.IsVisible.ToString()));
                group.Add(new XAttribute("Tag", m.Tag?.ToString() ?? ""));

                XElement properties = new XElement("ControlProperties");
                m.ControlProperties.ForEach(cp => { XElement node = new XElement("ControlProperty"); node.Add(new XAttribute("Property", cp.Property ?? "")); node.Add(new XAttribute("Value", cp.Value ?? "")); properties.Add(node); });
                group.Add(properties);
                XElement events = new XElement("ControlEvents");
                m.ControlEvents.ForEach(cp => { XElement node = new XElement("ControlEvent"); node.Add(new XAttribute("Event", cp.Event ?? "")); node.Add(new XAttribute("Handler", cp.Handler ?? "")); events.Add(node); });
                group.Add(events);

                group.Add(CreateControlsXmlNode(m.SubControls));

                toolBars.Add(group);
            });
            xml.Add(toolBars);

            //菜单项列表
            //菜单项
            XElement menuflyouts = new XElement("MenuFlyouts");
            pluginConfig.MenuFlyouts.ForEach(m =>
            {
                XElement group = new XElement("MenuFlyout");
                group.Add(new XAttribute("Id", m.Id));
                group.Add(new XAttribute("Index", m.Index));
                group.Add(new XAttribute("DataContext", m.DataContext ?? ""));
                group.Add(new XAttribute("Description", m.Description ?? ""));
                group.Add(new XAttribute("IsEnabled", m.IsEnabled.ToString()));
                group.Add(new XAttribute("IsVisible", m.IsVisible.ToString()));
                // LinkID is written as text, or as an empty string when it is null.
                group.Add(new XAttribute("LinkID", m.LinkID?.ToString() ?? ""));
                group.Add(new XAttribute("Tag", m.Tag?.ToString() ?? ""));

                XElement properties = new XElement("ControlProperties");
                m.ControlProperties.ForEach(cp => { XElement node = new XElement("ControlProperty"); node.Add(new XAttribute("Property", cp.Property ?? "")); node.Add(new XAttribute("Value", cp.Value ?? "")); properties.Add(node); });
                group.Add(properties);
                XElement events = new XElement("ControlEvents");
                m.ControlEvents.ForEach(cp => { XElement node = new XElement("ControlEvent"); node.Add(new XAttribute("Event", cp.Event ?? "")); node.Add(new XAttribute("Handler", cp.Handler ?? "")); events.Add(node); });
                group.Add(events);

                group.Add(CreateControlsXmlNode(m.SubControls));

                menuflyouts.Add(group);
            });
            xml.Add(menuflyouts);
        }

        /// <summary>
        /// Builds one ControlItems wrapper for the list and recurses into each item's SubControls,
        /// so the output depth follows the tree depth and every leaf carries an empty ControlItems
        /// child. A null list yields an empty wrapper rather than null, so callers can add the
        /// result unconditionally.
        /// </summary>
        private XElement CreateControlsXmlNode(ObservableCollection<ControlItem> p)
        {
            XElement controls = new XElement("ControlItems");

            p?.ForEach(cp =>
            {
                XElement control = new XElement("ControlItem");
                // Like the other Id attributes, a null Id here makes XAttribute throw, which
                // aborts the whole Save before the file is changed.
                control.Add(new XAttribute("Id", cp.Id));
                control.Add(new XAttribute("Index", cp.Index));
                control.Add(new XAttribute("DataContext", cp.DataContext ?? ""));
                control.Add(new XAttribute("ControlType", cp.ControlType ?? ""));
                control.Add(new XAttribute("Description", cp.Description ?? ""));
                control.Add(new XAttribute("IsEnabled", cp.IsEnabled.ToString()));
                control.Add(new XAttribute("IsVisible", cp.IsVisible.ToString()));
                control.Add(new XAttribute("Tag", cp.Tag?.ToString() ?? ""));
                controls.Add(control);

                XElement properties = new XElement("ControlProperties");
                cp.ControlProperties.ForEach(gcp => { XElement node = new XElement("ControlProperty"); node.Add(new XAttribute("Property", gcp.Property ?? "")); node.Add(new XAttribute("Value", gcp.Value ?? "")); properties.Add(node); });
                control.Add(properties);
                // The properties variable is reused for the events element after the properties
                // element has already been attached to control.
                properties = new XElement("ControlEvents");
                cp.ControlEvents.ForEach(gcp => { XElement node = new XElement("ControlEvent"); node.Add(new XAttribute("Event", gcp.Event ?? "")); node.Add(new XAttribute("Handler", gcp.Handler ?? "")); properties.Add(node); });
                control.Add(properties);

                control.Add(CreateControlsXmlNode(cp.SubControls));
            });

            return controls;
        }

        /// <summary>
        /// config配置文件
        /// </summary>
        private void CreateControlConfigFromXml(XElement p, ObservableCollection<ControlItem> parentControl)
        {
            // Reads every child of the wrapper as a ControlItem, whatever its element name, and
            // appends it to parentControl in document order. A null wrapper adds nothing.
            p?.Elements()?.ForEach(cp =>
            {
                // The object initializer runs int.Parse before the item is added, so a non-numeric
                // Index aborts before this item reaches parentControl.
                ControlItem control = new ControlItem
                {
                    Id = cp.Attribute("Id")?.Value,
                    Index = int.Parse(cp.Attribute("Index")?.Value ?? "0"),
                    DataContext = cp.Attribute("DataContext")?.Value,
                    ControlType = cp.Attribute("ControlType")?.Value,
                    Description = cp.Attribute("Description")?.Value,
                    IsVisible = cp.Attribute("IsVisible")?.Value != "False",
                    IsEnabled = cp.Attribute("IsEnabled")?.Value != "False",
                    Tag = cp.Attribute("Tag")?.Value
                };
                if (string.IsNullOrEmpty(control.Id))
                {
                    control.Id = (DefaultId++).ToString();
                }
                // The item is added before its properties, events and children are read, so a
                // failure further down leaves it in the list with only what was read up to that
                // point.
                parentControl.Add(control);
                cp.Element("ControlProperties")?.Elements()?.ForEach(cpp => { control.ControlProperties.Add(new ControlProperty { Property = cpp.Attribute("Property")?.Value, Value = cpp.Attribute("Value")?.Value }); });
                cp.Element("ControlEvents")?.Elements()?.ForEach(cpp => { control.ControlEvents.Add(new ControlEvent { Handler = cpp.Attribute("Handler")?.Value, Event = cpp.Attribute("Event")?.Value }); });

                // Element returns the first ControlItems child only, so a second ControlItems
                // element under the same item is not read. Recursion descends one level per nested
                // wrapper.
                XElement subControlXml = cp.Element("ControlItems");
                if (subControlXml != null)
                {
                    CreateControlConfigFromXml(subControlXml, control.SubControls);
                }
            });
        }
    }
}
