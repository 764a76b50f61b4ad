/*
 * Shows a login dialog when the host reaches Initialized, then decides from the outcome whether
 * the program may continue. The dialog is styled from the shared UserLoginWindowOption.Current:
 * logo, title, optional extra button, background and welcome text. The caller may adjust it
 * through WindowAction before it is shown. After the dialog closes, SystemLoader.CurrentUser is
 * compared with the value held beforehand, and the new user's Status decides the next step.
 * UseUserLoginWindow only runs the caller's delegate on a new option object.
 */
using DevExpress.Mvvm;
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
using System.IO;
using System.Linq;
using System.Windows;

namespace WelleNo.Business
{
    /// <summary>
    /// IPluginCollection的扩展类
    /// <para>登录功能</para>
    /// </summary>
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 添加用户登录
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddUserLoginWindow(this IPluginCollection plugins)
        {

            var descriptor = plugins.FirstOrDefault(p => p.ImplementationInstance != null && typeof(AppHostBuilder).IsAssignableFrom(p.ImplementationType));
            if (descriptor != null)
            {
                var instance = descriptor.ImplementationInstance as AppHostBuilder;
                instance.ConfigHost(HostRunStatus.Initialized, (s, e) =>
                {
                    var userinfo = SystemLoader.CurrentUser;
                    // A logo path is passed on only when the file exists; otherwise the dialog
                    // gets null.
                    var iconPath = File.Exists(UserLoginWindowOption.Current.LogoFile) ? UserLoginWindowOption.Current.LogoFile : null;
                    UserloginPage w = new UserloginPage()
                    {
                        LoginIcon = iconPath,
                        LoginTitle = UserLoginWindowOption.Current.Title
                    };
                    if (UserLoginWindowOption.Current.ExtraButtonContent != null)
                    {
                        w.ExtraButtonContent = UserLoginWindowOption.Current.ExtraButtonContent;
                        w.ExtraButtonCommand = new DelegateCommand(UserLoginWindowOption.Current.ExtraButtonClick);
                    }

                    if (UserLoginWindowOption.Current.BitmapSource != null)
                        w.BackgroundImage = UserLoginWindowOption.Current.BitmapSource;
                    w.ShowWelcomeText = UserLoginWindowOption.Current.ShowWelcome;

                    UserLoginWindowOption.Current.WindowAction?.Invoke(w);

                    w.ShowDialog();

                    // This is a reference comparison: if the dialog closed without a different
                    // user being set, the login counts as abandoned and the process exits.
                    if (SystemLoader.CurrentUser != userinfo)
                    {
                        if (SystemLoader.CurrentUser.Status == 1)
                        {
                            // Status 1 is moved to 2 and saved before the password dialog opens,
                            // so the first-login prompt appears only once even if the change is
                            // skipped.
                            SystemLoader.CurrentUser.Status = 2;
                            MessageService.ShowMessage("首次登陆需要修改密码");
                            DbHelper.Update(SystemLoader.CurrentUser);
                            new ChangePasswordPage(SystemLoader.CurrentUser).ShowDialog();
                        }
                        else if (SystemLoader.CurrentUser.Status == 3 || SystemLoader.CurrentUser.Status == 4)
                        {
                            // Status 3 or 4 ends the program after the message; any other status
                            // lets startup continue.
                            MessageService.ShowMessage("该账号已被管理员禁用，若继续使用该账户，需要修改使用状态！");
                            Environment.Exit(0);
                        }
                    }
                    else 
                    {
                        Environment.Exit(0);
                    }
                });

            }
            return plugins;
        }

        public static IAppHostBuilder UseUserLoginWindow(this IAppHostBuilder appHostBuilder, Action<UserLoginWindowOption> option)
        {
            var _option = new UserLoginWindowOption();
            option(_option);

            return appHostBuilder;
        }
    }


}
