/*
 * Copies segmdl2.ttf from the application folder into C:\Windows\Fonts when no file with that name
 * exists there. A failed copy is only logged at debug level and never stops the plugin chain.
 */
using WelleNo.Plugin;
using System;
using System.IO;

namespace WelleNo.GaltaTec.Lib.Extensions
{
    internal static class FontExtension
    {
        public static IPluginCollection AddSegoeMDL2AssetsFont(this IPluginCollection plugins)
        {
            var superFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "segmdl2.ttf");
            var font = @"C:\Windows\Fonts\segmdl2.ttf";
            if (!File.Exists(font))
            {
                #region  将额外的字体库拷贝到系统的字体库中
                // Writing into the system fonts folder usually needs elevated rights, so the copy
                // may fail; the exception is caught and its message logged.
                try
                {
                    File.Copy(superFile!, font);
                    AppHost.Current.Logger?.Debug("复制字体文件成功");
                }
                catch (Exception ex)
                {
                    AppHost.Current.Logger?.Debug("复制字体文件出错：" + ex.Message);
                } 
                #endregion
            }
            return plugins;
        }
    }
}
