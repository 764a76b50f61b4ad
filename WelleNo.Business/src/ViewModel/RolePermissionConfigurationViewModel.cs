/*
 * Reads the one plugin configuration found under the config path, makes each control item's Id
 * unique and fills in missing descriptions. It then tags every item with a permission name taken
 * from the enabled authorize records passed in. If any Id or description changed, a copy with all
 * items enabled, visible and untagged is written back, and the module table is then replaced in
 * the background by rows built from the same items. SaveCommand turns every enabled item into a
 * new authorize record and raises PermissionCheCked. ConvertToModuleinfo continues the defaultRid
 * counter from where SetControlItemDisplayName left it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Windows;
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Plugin.Models;
using WelleNo.Plugin.Extension;
using WelleNo.DbModels;
using WelleNo.Business.Service;
using WelleNo.Utility.Db;
using System.Diagnostics;

namespace WelleNo.Business.ViewModel
{
    internal class RolePermissionConfigurationViewModel : ViewModelBase
    {
        public RolePermissionConfigurationViewModel() : this(null) { }

        /// <summary>
        /// Every Id seen so far across all sections and depths. A failed Add means the Id is a
        /// duplicate and must be replaced.
        /// </summary>
        private readonly HashSet<string> idList = new HashSet<string>();

        /// <summary>
        /// Counter shared by Id repair and by ConvertToModuleinfo, which starts from the value left
        /// after repair and also uses it as Sortvalue.
        /// </summary>
        int defaultRid = 0;

        public RolePermissionConfigurationViewModel(IReadOnlyList<SysAuthorizeinfo> enabledAuthorizeinfoes)
        {
            // An item without a description takes the value of its first control property named
            // any of these.
            this.ContentPropertyNames = new string[] { "Content", "Header", "Caption" };
            this.Permissions = new string[] { "只读", "操作", "管理" };

            // Falls back to the application's base directory when the host has no ConfigPath.
            var cpath = AppHost.Current.PluginProvider.Get<AppHostBuilder>().ConfigPath ?? AppDomain.CurrentDomain.BaseDirectory;
            var cd = AppHost.Current.PluginProvider.Get<IConfigDiscoverer>();
            cd.ConfigPath = cpath;
            var controls = cd.Find().ToList();
            // Configs whose sections are all empty are ignored, so only files that define some UI
            // item count.
            var pcs = controls.Select(p => new { Sender = p, Config = p.Read() })
                .Where(p => p.Config.DockPanels.Count > 0 || p.Config.MenuFlyouts.Count > 0 ||
                p.Config.PluginAssemblies.Count > 0 || p.Config.QuickToolBar.Count > 0 || p.Config.RibbonMenus.Count > 0
                || p.Config.StartMenu.Count > 0 || p.Config.StatusBar.LeftItems.Count > 0 || p.Config.StatusBar.RightItems.Count > 0)
                .ToList();

            // The permission system needs exactly one such config. When several are found, only an
            // error is shown and Config stays null, which leaves Save disabled.
            if (pcs.Count > 1)
            {
                MessageService.ShowError($"查找到{cpath}路径下存在多个配置文件，权限系统要求只能存在一个配置文件，请手动合并配置文件");
            }
            else
            {
                Config = pcs.First().Config;

                // When no list is given, the dictionary stays null and every item gets the last
                // permission name. When an Authrelid repeats, the last record wins.
                if (enabledAuthorizeinfoes != null)
                {
                    this.EnabledAuthorizeinfoKeyHash = new Dictionary<string, SysAuthorizeinfo>();

                    enabledAuthorizeinfoes.ForEach(p => EnabledAuthorizeinfoKeyHash[p.Authrelid] = p);
                }

                // Each call reports its own change flag, and children are included through
                // recursion.
                SetControlItemDisplayName(Config.DockPanels, out bool hasDockPanelUpdate);
                SetControlItemDisplayName(Config.MenuFlyouts, out bool hasMenuFlyoutUpdate);
                SetControlItemDisplayName(Config.QuickToolBar, out bool hasQuickToolBar);
                SetControlItemDisplayName(Config.StartMenu, out bool hasStartMenu);
                SetControlItemDisplayName(Config.StatusBar.LeftItems, out bool hasLeftItems);
                SetControlItemDisplayName(Config.StatusBar.RightItems, out bool hasRightItems);
                SetControlItemDisplayName(Config.RibbonMenus, out bool hasRibbonMenu);

                if (hasDockPanelUpdate || hasMenuFlyoutUpdate || hasQuickToolBar || hasStartMenu || hasLeftItems || hasRightItems || hasRibbonMenu)
                {
                    // The discovered control that read this config, used to write the copy back.
                    var cc = pcs.First().Sender;
                    // The copy has every item, and the children GetChildren returns, enabled,
                    // visible and untagged. As a result, the IsEnabled and Tag values set above
                    // for this view are not written to the file, while Config itself keeps them.
                    var cloneConfig = this.Config.Clone() as PluginConfig;
                    Action<ControlItem> action = p =>
                      {
                          p.IsEnabled = true;
                          p.IsVisible = true;
                          p.Tag = null;

                          cloneConfig.GetChildren(p).ForEach(c =>
                          {
                              c.IsEnabled = true;
                              c.IsVisible = true;
                              c.Tag = null;
                          });
                      };
                    cloneConfig.DockPanels.ForEach(action);
                    cloneConfig.MenuFlyouts.ForEach(action);
                    cloneConfig.QuickToolBar.ForEach(action);
                    cloneConfig.RibbonMenus.ForEach(action);
                    cloneConfig.StartMenu.ForEach(action);
                    cloneConfig.StatusBar.LeftItems.ForEach(action);
                    cloneConfig.StatusBar.RightItems.ForEach(action);


                    cc.Save(cloneConfig);

                    Trace.WriteLine($"[{DateTime.Now}][WelleNo.Business.ViewModel.RolePermissionConfigurationViewModel] 发现配置文件中存在重复ID，系统已自动修改并重新保存配置文件");
                }

                //修改保存后覆盖模块信息表
                PrivilegeManagement.GetModulesInfoAsync().ContinueWith(r =>
                {
                    DbHelper.Delete(r.Result.ToList());

                    var DelmodList = ConvertToModuleinfo(Config.DockPanels, null)
                    .Union(ConvertToModuleinfo(Config.MenuFlyouts, null))
                    .Union(ConvertToModuleinfo(Config.QuickToolBar, null))
                    .Union(ConvertToModuleinfo(Config.StartMenu, null))
                    .Union(ConvertToModuleinfo(Config.StatusBar.LeftItems, null))
                    .Union(ConvertToModuleinfo(Config.StatusBar.RightItems, null))
                    .Union(ConvertToModuleinfo(Config.RibbonMenus, null)).ToList();
                    DbHelper.Insert(DelmodList);
                });
            }
            ExitCommand = new DelegateCommand<Window>(p => p.Hide());
            SaveCommand = new DelegateCommand<Window>(p =>
            {
                // Only items left enabled produce records, parents before their children. The
                // command can run only when a config was loaded.
                List<SysAuthorizeinfo> dt = GetCheckPermission(Config.DockPanels)
                .Union(GetCheckPermission(Config.MenuFlyouts))
                .Union(GetCheckPermission(Config.QuickToolBar))
                .Union(GetCheckPermission(Config.StartMenu))
                .Union(GetCheckPermission(Config.StatusBar.LeftItems))
                .Union(GetCheckPermission(Config.StatusBar.RightItems))
                .Union(GetCheckPermission(Config.RibbonMenus)).ToList();
                // Here the view model is the sender. The window is hidden, not closed, as
                // ExitCommand also does.
                PermissionCheCked?.Invoke(this, dt);
                p.Hide();
            }, p => Config != null);
        }

        /// <summary>
        /// Walks the tree depth first and visits children even when their parent is disabled. Each
        /// record gets a fresh Guid and Authtype "2".
        /// </summary>
        private List<SysAuthorizeinfo> GetCheckPermission(IEnumerable<ControlItem> source)
        {
            var ls = new List<SysAuthorizeinfo>();

            foreach (var p in source)
            {
                if (p.IsEnabled)
                {
                    // The access key is "Id#Description", cut to stay under a 36-unit budget. A
                    // character above 128 counts as 3 and any other as 1. For example, "ab#"
                    // followed by 11 such characters reaches 36 at the 11th, and the string is cut
                    // just before it. SetControlItemDisplayName looks the key up cut the same way.
                    var authrId = p.Id + "#" + (p.Description ?? string.Empty);
                    var len = 0;
                    var len_index = -1;
                    for (int i = 0; i < authrId.Length; i++)
                    {
                        if (authrId[i] > System.Convert.ToChar(128))
                            len += 3;
                        else
                            len++;
                        if (len >= 36)
                        {
                            len_index = i;
                            break;
                        }
                    }
                    if (len_index != -1)
                    {
                        authrId = authrId.Substring(0, len_index);
                    }

                    // An untagged item is stored as the last permission name with code "8".
                    ls.Add(new SysAuthorizeinfo() { Id = Guid.NewGuid().ToString(), Authcode = GetAuthCodeByTag(p.Tag?.ToString()), Authname = (string)p.Tag ?? "管理", Authtype = "2", Authrelid = authrId });
                }
                if (p.SubControls.Count > 0)
                    ls.AddRange(GetCheckPermission(p.SubControls));
            }

            return ls;
        }

        /// <summary>
        /// Maps the first two permission names to "2" and "4". Any other text, null included, gives
        /// "8".
        /// </summary>
        private string GetAuthCodeByTag(string tag)
        {
            switch (tag)
            {
                case "只读": return "2";
                case "操作": return "4";
                default: return "8";
            }
        }

        /// <summary>
        /// Flattens the tree into module rows depth first, each child pointing at its parent's Id.
        /// An empty Id takes defaultRid values until one is unused in this call's list. For
        /// example, with defaultRid 5 and "5" already present, the row gets "6" and the counter
        /// ends at 7. The check sees only rows already in this call's list, not other sections or
        /// the caller's rows.
        /// </summary>
        private List<Moduleinfo> ConvertToModuleinfo(IEnumerable<ControlItem> controls, ControlItem parentControl)
        {
            var ls = new List<Moduleinfo>();

            foreach (var p in controls)
            {
                var obj = new Moduleinfo { Rid = p.Id, Parentid = parentControl?.Id, Mname = p.ControlType, Mposition = 0, Moduletype = 1, Mright = 3, Sortvalue = defaultRid, Systemid=SystemLoader.CurrentSystem.Rid };
                // A non-empty Id is kept but still advances the counter, so Sortvalue rises in
                // visiting order.
                if (string.IsNullOrEmpty(obj.Rid))
                {
                    do
                    {
                        obj.Rid = this.defaultRid.ToString();
                        obj.Sortvalue = defaultRid;
                        this.defaultRid++;
                    } while (ls.FirstOrDefault(i => i.Rid == obj.Rid) != null);
                }
                else
                    this.defaultRid++;

                ls.Add(obj);

                if (p.SubControls.Count > 0)
                    ls.AddRange(ConvertToModuleinfo(p.SubControls, p));
            }

            return ls;
        }

        private string[] ContentPropertyNames { get; }

        public PluginConfig Config { get; }

        private Dictionary<string, SysAuthorizeinfo> EnabledAuthorizeinfoKeyHash { get; }

        /// <summary>
        /// Repairs Ids and descriptions and sets IsEnabled and Tag for every item at every depth.
        /// needUpdateConfig is true when any Id or description here or below changed.
        /// </summary>
        private void SetControlItemDisplayName(IEnumerable<ControlItem> items, out bool needUpdateConfig)
        {
            needUpdateConfig = false;
            foreach (var item in items)
            {
                // An empty Id takes the current counter without advancing it, and the loop below
                // advances it only on a collision. With defaultRid 0, two items lacking Ids get
                // "0" and then "1".
                if (string.IsNullOrEmpty(item.Id))
                {
                    item.Id = defaultRid.ToString();
                    needUpdateConfig = true;
                }

                while (!idList.Add(item.Id))
                {
                    this.defaultRid++;

                    item.Id = defaultRid.ToString();
                    needUpdateConfig = true;
                }

                if (string.IsNullOrEmpty(item.Description))
                {
                    var cp = item.ControlProperties.FirstOrDefault(p => this.ContentPropertyNames.Contains(p.Property));

                    if (cp != null && !string.IsNullOrEmpty(cp.Value))
                    {
                        item.Description = cp.Value;
                        needUpdateConfig = true;
                    }
                }

                if (this.EnabledAuthorizeinfoKeyHash != null)
                {
                    var weight = 0;
                    // Same cut key as in GetCheckPermission, so a record saved from an item is
                    // found again here.
                    var key = new string((item.Id + "#" + item.Description).TakeWhile(c => (weight += c <= 128 ? 1 : 3) < 36).ToArray());
                    // Without a record the item is disabled and marked with the first permission
                    // name. With one, it takes the stored Authname.
                    if (!EnabledAuthorizeinfoKeyHash.TryGetValue(key, out SysAuthorizeinfo t))
                    {
                        item.IsEnabled = false;
                        item.Tag = this.Permissions[0];
                    }
                    else
                    {
                        item.Tag = t.Authname;
                    }
                }
                else
                {
                    // No enabled list was given, so every item gets the last permission name and
                    // keeps its IsEnabled.
                    item.Tag = this.Permissions[2];
                }

                if (item.SubControls.Count > 0)
                {
                    SetControlItemDisplayName(item.SubControls, out bool childNeed);

                    if (childNeed)
                    {
                        needUpdateConfig = true;
                    }
                }
            }
        }

        /// <summary>
        /// Carries the new authorize records built on save.
        /// </summary>
        public event EventHandler<IReadOnlyList<SysAuthorizeinfo>> PermissionCheCked;

        public DelegateCommand<Window> ExitCommand { get; }

        public DelegateCommand<Window> SaveCommand { get; }

        /// <summary>
        /// Tag values in rising order, which GetAuthCodeByTag maps to codes.
        /// </summary>
        public string[] Permissions { get; }
    }
}
