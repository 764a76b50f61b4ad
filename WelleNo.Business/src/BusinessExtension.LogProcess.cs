/*
 * Registers the data source and system log pages as transient plugins, and can restart the program
 * with elevated rights. UseAdministrator checks whether the current Windows user is in the
 * Administrators role. If not, it starts a second copy of the same executable with the runas verb,
 * which requests elevation, and then exits this one.
 */
using WelleNo.DbModels;
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System.Security.Principal;
using System.Windows;

namespace WelleNo.Business
{
    /// <summary>
    /// IPluginCollection的扩展类
    /// <para>日志处理</para>
    /// </summary>
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 添加数据源库注册模块
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddDataSourceManagement(this IPluginCollection plugins)
        {
            plugins.AddTransient<RegisterDataSource>();

            return plugins;
        }



        /// <summary>
        /// 添加日志模块
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddSystemLog(this IPluginCollection plugins)
        {
            plugins.AddTransient<SystemLogPage>();

            return plugins;
        }

        #region 程序管理员权限

        /// <summary>
        /// 使用管理员权限启动程序
        /// </summary>
        /// <param name="a"></param>
        public static IAppHostBuilder UseAdministrator(this IAppHostBuilder a)
        {
            //获取当前用户的 Windows 用户标识。
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            //WindowsPrincipal 类允许代码检查 Windows 用户组成员身份。
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            //检查当前 Windows 用户是否属于管理员角色。
            if (!principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo();
                ///获取可执行文件的路径，包括文件名。
                psi.FileName = System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName;
                /// 使用ShellExecute来启动进程,可以提升权限。
                //未设置该属性，则意味着以游客身份登录。
                psi.Verb = "runas";
                try
                {
                    // If the elevation prompt is declined, Start throws; the empty catch swallows
                    // the exception and the program keeps running without administrator rights.
                    System.Diagnostics.Process.Start(psi);
                    System.Threading.Thread.Sleep(100); //避免循环启动。
                    // Exit is only reached after the elevated copy has started, so a single
                    // instance keeps running.
                    System.Environment.Exit(0);//关闭进程自己。
                }
                catch
                {// 做个空异常处理，用户取消UAC的时候会发生异常
                }
            }

            return a;
        }

        #endregion
    }


}
