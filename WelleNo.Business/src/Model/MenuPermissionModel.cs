/*
 * Pairs a menu ControlItem with a bindable permission flag. Only Permission raises change
 * notifications; Control is a plain auto-property that bindings will not see change.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin.Models;

namespace WelleNo.Business.Model
{
    /// <summary>
    /// UI菜单可操作权限模型
    /// </summary>
    internal class MenuPermissionModel : BindableBase
    {
        private bool permission;
        /// <summary>
        /// UI菜单可操作项
        /// </summary>
        public ControlItem Control { get; set; }
        /// <summary>
        /// UI菜单可操作项的权限
        /// </summary>
        public bool Permission { get => permission; set => SetProperty(ref permission, value, nameof(Permission), RaisePermissionChanged); }

        /// <summary>
        /// Runs as SetProperty's callback, so it fires only when Permission actually changes value.
        /// </summary>
        private void RaisePermissionChanged() => RaisePropertiesChanged(nameof(Permission));
    }
}
