using DevExpress.Xpf.Core;
using WelleNo.Controls.Models;
using WelleNo.Plugin;
using WelleNo.Plugin.Models;
using System;
using System.Windows;

namespace WelleNo.Controls
{
    public static class WaitWindowExtensions
    {
        /// <summary>
        /// 使用等待动画
        /// </summary>
        /// <param name="app"></param>
        /// <param name="imageFile">支持png,svg,gif</param>
        /// <returns></returns>
        public static IAppHostBuilder UseWaitWindow(this IAppHostBuilder app, string imageFile)
        {
            return app.UseWaitWindow(op =>
            {
                op.ImageFile = imageFile;
            });
        }

        /// <summary>
        /// 使用等待动画
        /// </summary>
        /// <param name="app"></param>
        /// <param name="option"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseWaitWindow(this IAppHostBuilder app, Action<WaitWindowOption> option)
        {
            // The option object is built and checked here. The only check is that neither image
            // side exceeds 160, so a 200×100 size throws and 160×160 passes.
            var op = new WaitWindowOption();
            option.Invoke(op);

            if (op.ImageSize.Width > 160 || op.ImageSize.Height > 160)
            {
                throw new ArgumentException("图片宽高最大值不能超过160");
            }
            return app;
        }

        /// <summary>
        /// 等待窗口健康检查：窗体创建失败或关闭时，关闭仍在显示的等待窗口
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseWaitWindowHealthCheck(this IAppHostBuilder app)
        {
            // CloseWaiting does nothing when no wait window is active, so these handlers can fire
            // after every creation error or close.
            return app.UseControlAutoGenerator(option =>
            {
                option.CreateError += (s, e) => WaitHelper.CloseWaiting();
                option.Closed += (s, e) => WaitHelper.CloseWaiting();
            });
        }

        /// <summary>
        /// 使用窗体加载进度条组件
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static IAppHostBuilder UseWindowLoadingProgress(this IAppHostBuilder app)
        {
            return app.UseControlAutoGenerator(option =>
            {
                option.UseWindowLoadingProgress();
            });
        }

        /// <summary>
        /// 使用窗体加载进度条组件
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static ControlAutoGeneratorOption UseWindowLoadingProgress(this ControlAutoGeneratorOption option)
        {
            // One indicator instance is created per option and shared by every window creation. It
            // opens on Creating and closes on either CreateError or OnShow, so every creation path
            // that ends in one of these two events closes it.
            SplashScreenManager splashScreen = SplashScreenManager.CreateWaitIndicator();
            option.Creating += (s, e) =>
            {
                // The indicator is placed centred on the screen, with the application's main
                // window passed as owner.
                splashScreen.Show((System.Windows.Application.Current.MainWindow), WindowStartupLocation.CenterScreen, true, InputBlockMode.None, 700);
            };
            option.CreateError += (s, e) =>
            {
                splashScreen.Close();
            };

            option.OnShow += (s, e) =>
            {
                splashScreen.Close();
            };
            return option;
        }
    }
}
