/*
 * Adds local user and permission checks to the host. On Initialized it loads the system and the
 * current user, blocking until done, and narrows the plugin configuration to what that user may
 * use. It also adds middleware that every control passes through before running. The middleware
 * rejects a missing user, lets a super user (Qua 99) through, and for controls tagged with a
 * ControlItem looks up the user's authorization by a length-limited code built from the item's Id
 * and Description. UseUserIdentity only runs the caller's delegate on a new UserIdentityOption.
 */
using WelleNo.DbModels;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Middleware;
using WelleNo.Plugin.Models;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System;
using System.Linq;
using System.Security.Principal;
using System.Windows;

namespace WelleNo.Business
{
    /// <summary>
    /// IPluginCollection的扩展类
    /// <para>身份验证相关功能</para>
    /// </summary>
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 为系统的用户和权限管理提供服务（该版本只能本机登录， 不具有分布式服务的功能）
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddUserIdentity(this IPluginCollection plugins,string systemName,string systemCode)
        {
            var descriptor = plugins.FirstOrDefault(p => p.ImplementationInstance != null && typeof(AppHostBuilder).IsAssignableFrom(p.ImplementationType));

            if (descriptor != null)
            {
                var instance = descriptor.ImplementationInstance as AppHostBuilder;

                plugins.AddTransient<UserManagementPage>();
                plugins.AddTransient<PrivilegeManagementPage>();

                instance.ConfigHost(HostRunStatus.Initialized, (s, e) =>
                {
                    // Wait blocks startup until loading finishes, so CurrentUser and the
                    // authorization list are in place before the config is filtered and before the
                    // middleware sees any control.
                    SystemLoader.LoadAsync(systemName, systemCode).Wait();
                    var app = s as AppHost;

                    var result = SystemLoader.EditConfigByUserAuthAsync(app.PluginConfig, SystemLoader.CurrentUser);
                    result.Wait();
                    app.PluginConfig = result.Result;
                });

                // Calling next passes the control down the pipeline; throwing
                // MiddlewareInterruptException stops it and carries the configured refusal
                // message.
                instance.Use((next) => (control) =>
                {
                    if (SystemLoader.CurrentUser == null)//当前用户没有登录或者没有权限时
                        throw new MiddlewareInterruptException(UserIdentityOption.Current.Authorizeinfo ?? "用户没有权限");

                    if (SystemLoader.CurrentUser.Qua == 99)//设置为超管时
                    {
                        next(control);
                        return;
                    }


                    // The ControlItem is read by reflection from any public Tag property, so a
                    // null control, or one without such a Tag, simply passes through below.
                    var controlItem = control?.GetType().GetProperty("Tag")?.GetValue(control) as ControlItem;

                    if (controlItem != null)
                    {
                        // Cut as the role-permission page stores it and SystemLoader.EditControlItem
                        // finds it: the characters before the one that brings the weight (3 above 128,
                        // else 1) to 36.
                        var weight = 0;
                        // Example: Id 0101010001 plus # weighs 11, and each following Chinese
                        // character adds 3. So the code keeps 8 of them (11 + 24 = 35) and stops
                        // before the ninth, which would reach 38.
                        var code = new string((controlItem.Id + "#" + controlItem.Description).TakeWhile(c => (weight += c <= 128 ? 1 : 3) < 36).ToArray());
                        //#1 查询该模块下有没有该控件权限分配设置

                        var value = SystemLoader.CurrentUserAuthorizeinfo.FirstOrDefault(prop => prop.Authrelid == code);

                        // A matching entry whose Authname is 只读 (read-only) is treated as no
                        // permission, the same as a missing entry.
                        if (value != null && value?.Authname != "只读")
                        {
                            next(control);
                            return;
                        }
                        if (UserIdentityOption.Current.ShowMessageBoxIfNotAuthorized)
                            MessageService.ShowMessage(UserIdentityOption.Current.Authorizeinfo ?? "用户没有权限");
                        throw new MiddlewareInterruptException(UserIdentityOption.Current.Authorizeinfo ?? "用户没有权限");
                    }
                    //不是配置中的控件（没有ControlItem）时不做权限限制
                    next(control);
                });


            }

            return plugins;
        }

        public static IAppHostBuilder UseUserIdentity(this IAppHostBuilder appHostBuilder, Action<UserIdentityOption> option)
        {
            var _option = new UserIdentityOption();

            option(_option);

            return appHostBuilder;
        }
    }


}
