/*
 * Checks an FTP server for a newer installer when the host reaches its Initialized state. If one
 * is found and accepted, the installer is downloaded, launched, and the running process is ended.
 * AddAutoUpdataService attaches this check to the registered AppHostBuilder, and the check reads
 * its settings through FtpUpdataServiceOption.Current, which UseAutoUpdataService validates.
 * Listing and download go through FTPConnectionHelper. Progress is pushed to a
 * DownloadProgressPage that runs on its own STA thread and is reached through the shared
 * StartupPageGenericWarpper slot. Any failure after the settings check is logged, and startup
 * carries on.
 */
using WelleNo.Business.Model;
using WelleNo.Business.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using WelleNo.Utility.Common;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;

namespace WelleNo.Business
{
    /// <summary>
    /// IPluginCollection的扩展类
    /// <para>自动更新服务</para>
    /// </summary>
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 添加自动更新服务
        /// </summary>
        /// <param name="plugins"></param>
        /// <returns></returns>
        public static IPluginCollection AddAutoUpdataService(this IPluginCollection plugins)
        {
            // The hook can only be attached through a registered AppHostBuilder instance; without
            // one, nothing is hooked and the collection is returned as it was.
            var descriptor = plugins.FirstOrDefault(p => p.ImplementationInstance != null && typeof(AppHostBuilder).IsAssignableFrom(p.ImplementationType));

            if (descriptor != null)
            {
                var instance = descriptor.ImplementationInstance as AppHostBuilder;
                instance.ConfigHost(HostRunStatus.Initialized, (s, e) =>
                {
                    // This check sits outside the try, so missing settings stop startup with an
                    // exception instead of being logged.
                    if (FtpUpdataServiceOption.Current == null)
                        throw new InvalidOperationException("在使用自动更新模块前，请先对IAppHostBuilder调用UseAutoUpdataService方法进行FTP更新模块配置");

                    try
                    {
                        // Installers left over from an earlier run are deleted first, so the
                        // folder only holds the download about to be made.
                        string TempPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Temp\\Update");
                        if (Directory.Exists(TempPath))
                        {
                            Directory.GetFiles(TempPath).Where(p => Path.GetExtension(p).EndsWith("exe", StringComparison.OrdinalIgnoreCase))
                                .ForEach(p => File.Delete(p));
                        }

                        // Only names whose extension ends in exe (any case) are kept. GetFtpFiles
                        // returns full URIs ordered by descending listing line, so FirstOrDefault
                        // below takes the first entry in that order that UpdataRule accepts.
                        var FtpFiles = FTPConnectionHelper.GetFtpFiles(FtpUpdataServiceOption.Current.FtpUpdataServiceUri, FtpUpdataServiceOption.Current.UserName, FtpUpdataServiceOption.Current.Password).Where(p => Path.GetExtension(p).EndsWith("exe", StringComparison.OrdinalIgnoreCase)).ToList();

                        var FtpSetupFile = FtpFiles.FirstOrDefault(p => FtpUpdataServiceOption.Current.UpdataRule(p));
                        if (FtpSetupFile != null)
                        {
                            // Takes the first version-like run in the name: an optional v followed
                            // by digits and dot-separated digit groups. For example, Setup_v1.2.3
                            // gives v1.2.3.
                            var match = Regex.Match(Path.GetFileNameWithoutExtension(FtpSetupFile), @"[Vv]{0,1}[0-9]{1,}([.]{0,1}[0-9]{1,}){0,}");

                            FtpUpdataCancelEventArgs ftpUpdataEventArgs = new FtpUpdataCancelEventArgs(match.Value, FtpSetupFile);
                            // A handler can set Cancel to skip the update, leaving the temp folder
                            // cleaned but nothing downloaded.
                            FtpUpdataServiceOption.Current.OnNewVersionFound(ftpUpdataEventArgs);

                            if (ftpUpdataEventArgs.Cancel == true)
                            {
                                return;
                            }

                            var saveFileName = Path.GetFileName(FtpSetupFile);
                            var savePath = Path.Combine(TempPath, saveFileName);
                            if (File.Exists(savePath)) File.Delete(savePath);

                            // The dialog needs its own STA thread because ShowDialog blocks; that
                            // thread ends once the dialog is closed in the finally block.
                            Thread thread = new Thread(() =>
                            {
                                StartupPageGenericWarpper<DownloadProgressPage>.Window = new DownloadProgressPage();
                                StartupPageGenericWarpper<DownloadProgressPage>.Window.ShowDialog();
                            });
                            thread.SetApartmentState(ApartmentState.STA);
                            thread.Start();
                            // Gives the thread time to create the window and store it in the slot;
                            // progress updates arriving before then are dropped by the
                            // null-conditional call.
                            Thread.Sleep(250);

                            try
                            {
                                // Each callback (bytes so far, total bytes) is marshalled onto the
                                // dialog's own dispatcher, because the download runs on the thread
                                // that fired the hook.
                                FTPConnectionHelper.DownloadFtpFile(FtpSetupFile, savePath, FtpUpdataServiceOption.Current.UserName, FtpUpdataServiceOption.Current.Password, (d, t) =>
                                     StartupPageGenericWarpper<DownloadProgressPage>.Window?.Dispatcher.Invoke(() =>
                                    {
                                        StartupPageGenericWarpper<DownloadProgressPage>.Window.TotalValue = t;
                                        StartupPageGenericWarpper<DownloadProgressPage>.Window.Value = d;
                                    }));
                            }
                            finally
                            {
                                // This runs even when the download throws, so the dialog thread is
                                // not left waiting, and clearing the slot shows later readers
                                // there is no window.
                                StartupPageGenericWarpper<DownloadProgressPage>.Window?.Dispatcher.Invoke(() =>
                                {
                                    StartupPageGenericWarpper<DownloadProgressPage>.Window?.Close();
                                    StartupPageGenericWarpper<DownloadProgressPage>.Window = null;
                                });
                            }

                            if (File.Exists(savePath))
                            {
                                Process.Start(savePath);

                                // The version is stored without its leading v, so v1.2.3 is saved
                                // as 1.2.3 before UpdateVersion is called.
                                FtpUpdataServiceOption.Current.CurrentVersion = match.Value.StartsWith("v", StringComparison.OrdinalIgnoreCase) ? match.Value.Substring(1) : match.Value;

                                FtpUpdataServiceOption.Current.UpdateVersion();
                                Thread.Sleep(250);
                                // The process is killed right after the installer starts, so
                                // startup does not continue alongside it.
                                Process.GetCurrentProcess().Kill();
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors from listing, downloading or launching are only written to debug
                        // output and the log; the program then continues on its current version.
                        var message = $"[{DateTime.Now}][Business.AutoUpdateService] {ex.Message}{Environment.NewLine}{ex.StackTrace}";
                        System.Diagnostics.Debug.WriteLine(message);
                        LogHelper.Debug(message);
                    }


                });
            }
            return plugins;
        }
        /// <summary>
        /// 使用自动更新服务
        /// </summary>
        /// <param name="app"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static IAppHostBuilder UseAutoUpdataService(this IAppHostBuilder app, Action<FtpUpdataServiceOption> option)
        {
            var _option = new FtpUpdataServiceOption();
            option(_option);

            if (string.IsNullOrWhiteSpace(_option.FtpUpdataServiceUri) || !(_option.FtpUpdataServiceUri.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase)))
                throw new ArgumentNullException("必须设置有效的FTP服务器地址");

            if (string.IsNullOrWhiteSpace(_option.AppSetupName))
                throw new ArgumentNullException("必须设置有效的安装包匹配名称");

            // Unlike the two checks above, this one reads the shared
            // FtpUpdataServiceOption.Current, so a current version must already be set there.
            if (string.IsNullOrEmpty(FtpUpdataServiceOption.Current.CurrentVersion))
                throw new InvalidOperationException("必须设置程序版本号");


            return app;
        }
    }


}
