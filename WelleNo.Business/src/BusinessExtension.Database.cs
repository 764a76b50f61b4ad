/*
 * Runs the caller's configuration delegate on a new DatabaseOption, then returns the same plugin
 * collection so registration calls can be chained.
 */
using WelleNo.Business.Service;
using WelleNo.Business.View;
using WelleNo.Plugin;
using WelleNo.Plugin.Models;
using WelleNo.Utility.Common;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System;
using WelleNo.Business.Model;

namespace WelleNo.Business
{
    /// <summary>
    /// 当前类主要用于配置默认数据库连接
    /// </summary>
    public static partial class BusinessExtension
    {
        /// <summary>
        /// 添加默认数据库
        /// </summary>
        /// <param name="plugins"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public static IPluginCollection AddDefaultDatabase(this IPluginCollection plugins, Action<DatabaseOption> action)
        {
            DatabaseOption option = new DatabaseOption();
            // The delegate is invoked immediately and once, so a null action throws here rather
            // than later.
            action(option);
            
            return plugins;
        }

       

    }


}
