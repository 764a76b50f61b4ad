/*
 * Adds the signed-in user's real name to the ribbon's page header, as a clickable button and a
 * static item, once the app host reports that the app has started. Clicking the button loads that
 * user's record and opens a profile dialog. The dialog's change handler updates both header items,
 * hashes a changed password and saves the record.
 */
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Ribbon;
using System;
using System.IO;
using System.Linq;
using WelleNo.Utility.Common;
using WelleNo.Business.Service;
using WelleNo.Controls;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.GaltaTec.Lib.DbModels;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class UserLoginExtensions
    {
        /// <summary>
        /// Returns the same collection so registrations can be chained; the ribbon is looked up
        /// only inside the AppStarted callback.
        /// </summary>
        public static IPluginCollection AddRibbonUserUiGenerator(this IPluginCollection plugins)
        {
            (plugins.FirstOrDefault(p => p.ImplementationInstance is IAppHostBuilder).ImplementationInstance as IAppHostBuilder)
              .ConfigHost(HostRunStatus.AppStarted, (s, p) =>
              {
                  var items = AppHost.Current.FindControl<RibbonControl>().PageHeaderItems;
                  var staticBar = new BarStaticItem()
                  {
                      Content = SystemLoader.CurrentUser.Realname,
                  };
                  var barButton = new BarButtonItem()
                  {
                      Content = SystemLoader.CurrentUser.Realname,
                  };
                  SvgImageSource.SetSvgSource(barButton, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"images\用户.svg"));
                  barButton.ItemClick += (sender, args) =>
                  {
                      // The record is fetched again on each click, matched by the current user's
                      // Id.
                      var user = AppHost.Current.PluginProvider.Get<IUserManagement>().Get(u => u.UserId == SystemLoader.CurrentUser.Id).FirstOrDefault();
                      var page = new UserInfoPage(user);
                      (page.DataContext as UserInfoViewModel).UserInfoChanged += (a, e) =>
                      {
                          if (e.UserName != user.UserName)
                          {
                              barButton.Content = e.UserName;
                              staticBar.Content = e.UserName;
                          }
                          if (e.Password != user.Password)
                          {
                              // The new password is hashed before the duplicate check, because the
                              // other users' Password values are compared as hashes.
                              var temp = SecurityHelper.Md5Sum(e.Password);
                              // Rejects the change when another user has the same user name and
                              // the same hashed password; returning false skips Update.
                              if (AppHost.Current.PluginProvider.Get<IUserManagement>().GetAll().Where(U => U.UserId != e.UserId).FirstOrDefault(u => u.UserName == e.UserName && u.Password == temp) != null)
                              {
                                  MessageService.ShowError(AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PasswordCannotBeDuplicatedWithOthersString"));
                                  return false;
                              }
                              // The hash replaces the plain text, so Update stores only the hash.
                              e.Password = temp;
                          }
                          AppHost.Current.PluginProvider.Get<IUserManagement>().Update(e);
                          return true;
                      };
                      page.ShowDialog();
                  };
                  items.Add(barButton);
                  items.Add(staticBar);
              });
            return plugins;
        }
    }
}
