/*
 * Provides two startup steps. UseSystem checks that a system name and code were given and loads
 * them through SystemLoader, blocking until done. AddArcgisCodeLicense loads an optional license
 * assembly from the program folder and invokes its static LoadLicense method by reflection.
 */
using WelleNo.DbModels;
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
using System.Reflection;
using System.Security.Principal;
using System.Windows;
using System.Windows.Shell;
using System.Windows.Threading;
using WelleNo.Business.Model;

namespace WelleNo.Business
{
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 使用系统服务
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        public static IAppHostBuilder UseSystem(this IAppHostBuilder a, string systemName, string systemCode)
        {
            if (string.IsNullOrEmpty(systemName))
                throw new ArgumentNullException(nameof(systemName));
            if (string.IsNullOrEmpty(systemCode))
                throw new ArgumentNullException(nameof(systemCode));

            // Wait makes the load finish before the builder chain continues, and any load failure
            // surfaces here as an AggregateException.
            SystemLoader.LoadAsync(systemName, systemCode).Wait();
            return a;
        }

        public static IPluginCollection AddArcgisCodeLicense(this IPluginCollection plugins)
        {
            FileInfo extensionFile = new FileInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WelleNo.Arcgis.License.dll"));
            // Without the DLL beside the executable this step does nothing; if the type or method
            // cannot be found, the reflective call throws.
            if (extensionFile.Exists)
            {
                var dll = Assembly.LoadFrom(extensionFile.FullName);
                dll.GetType("WelleNo.Arcgis.License.ArcgisCodeLicense").GetMethod("LoadLicense", BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { });
            }
            return plugins;
        }

    }

}
