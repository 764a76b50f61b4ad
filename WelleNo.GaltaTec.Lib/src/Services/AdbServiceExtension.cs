/*
 * Registers cleanup that terminates every running process named adb, both when the plugin host
 * enters its Stopping state and when the main WPF window is closing. Kill failures are swallowed
 * so the remaining processes are still tried.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <summary>
    /// adb插件启动终止扩展
    /// </summary>
    internal static class AdbServiceExtension
    {
        /// <summary>
        /// 加入adb进程守护扩展
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddAdbProcessCheck(this IPluginCollection plugins)
        {
            (plugins.FirstOrDefault(p => p.ImplementationInstance != null && p.InterfaceType.IsAssignableFrom(typeof(AppHostBuilder)))?.ImplementationInstance as AppHostBuilder)?.ConfigHost(HostRunStatus.Stopping, delegate (object s, EventArgs e)
            {
                // Runs only if the collection holds an AppHostBuilder instance. Otherwise the
                // null-conditional chain registers nothing, and only the window hook remains.
                KillAdbProcess();
            });
            // Application.Current.MainWindow must already exist when this is called, or a
            // NullReferenceException is thrown.
            Application.Current.MainWindow.Closing += delegate (object s, System.ComponentModel.CancelEventArgs e)
            {
                KillAdbProcess();
            };
            return plugins;
        }

        /// <summary>
        /// 关闭当前系统adb进程
        /// </summary>
        public static void KillAdbProcess()
        {
            // Matches by process name alone, so adb processes started by other programs are killed
            // as well.
            Process[] processesByName = Process.GetProcessesByName("adb");
            if (processesByName == null)
            {
                return;
            }
            processesByName.ForEach(delegate (Process p)
            {
                // Win32Exception and InvalidOperationException, such as for a process that has
                // already exited, are ignored per process so the loop continues.
                try
                {
                    p.Kill();
                }
                catch (System.ComponentModel.Win32Exception)
                {
                }
                catch (InvalidOperationException)
                {
                }
            });
        }
    }
}
