/*
 * Sets up the application host in two steps that share one Setting object. ConfigPlugins registers
 * plugins, the default SQLite database, login and ribbon generators, and the dependency-injection
 * services. ConfigAppSettings tunes login validation, messaging, dependency injection,
 * localization, the wait window and the theme. Both read keys such as ELK:IsEnabled and the App
 * values from Setting, which the constructor extends with Configs\appsettings.json.
 */
using WelleNo.Arcgis.License;
using WelleNo.Business;
using WelleNo.Business.Model;
using WelleNo.Controls;
using WelleNo.Controls.Models;
using WelleNo.Document;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Plugin.Models;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Extensions;
using WelleNo.GaltaTec.Lib.Services;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.GaltaTec.Lib.Views;
using System;
using System.Windows;

namespace WelleNo.GaltaTec.Lib
{
    public class Startup
    {
        private ISetting Setting { get; }

        public Startup(ISetting setting)
        {
            // Setting keeps the object that AddJsonFile returns, not the argument, and every later
            // Setting.Get in this class reads from that returned object.
            Setting = setting.AddJsonFile("Configs\\appsettings.json");
        }

        /// <summary>
        /// 配置和注册插件
        /// </summary>
        /// <param name="plugins"></param>
        public void ConfigPlugins(IPluginCollection plugins)
        {
            // 添加未处理异常插件UnhandledException
            plugins.AddUnhandledException();

            // 添加MVVM 插件
            plugins.AddMvvm();

            // 添加日志插件Log4Net
            plugins.AddLog4Net();
            plugins.AddAsyncHighPerformanceLoggerWrapper();

            // 添加ELK日志收集插件
            if (Setting.Get<bool>("ELK:IsEnabled"))
                plugins.AddElkLogger();

            // 添加快速退出插件
            plugins.AddQuickShutdown();

            // 添加本地化插件
            plugins.AddLocalization(Application.Current.Resources.MergedDictionaries);

            //激活arcgis
            ArcgisCodeLicense.InitializeApplication();

            //注册文档插件
            plugins.AddDocumentProcessor(p => p.AddDevExpressDocumentProcessor()
                                                .AddGlobalOptions(op => op.AddMathRound(6)
                                                                          .AddExcelAutoFit())
                                                .AddSaveErrorHandler());

            //添加默认数据库
            plugins.AddDefaultDatabase(p =>
            {
                // The path comes from a single GetDbConnectionInfo call and is reused by the
                // SQLite provider, the data-source page entry and the health checker, so all three
                // point at the same database file.
                var info = DefaultSqliteDbSourceExtension.GetDbConnectionInfo();
                p.UseSqlite(info.DbPath);
                p.AddSqliteConfigInDataSourcePage(info.DbPath)
                 .AddSqliteHealthChecker(info.DbPath);
            });

            //读取授权文件
            plugins.AddKeyFileProtection(p => p.AddProtectionInfo().AddKeyInputWindow());

            //添加登录窗口（以UserInfo表验证）与用户权限
            plugins.AddUserLoginWindow();
            plugins.AddUserIdentity(Setting.Get("App:SystemName"), Setting.Get("App:SystemCode"));
            plugins.AddRibbonUserUiGenerator();

            //添加启动界面
            plugins.AddStartupPage<StartupPage>();

            plugins.AddWin32Compatibility();

            //添加关于信息
            plugins.AddRibbonAboutUiGenerator();

            //添加帮助文档
            plugins.AddRibbonHelpUiGenerator(Setting.Get("App:HelpDocumentFile"), Setting.Get("App:HelpDocumentFileEn"));

            plugins.AddRibbonCloseUiGenerator();
            plugins.AddMxdAutoSave();

            plugins.AddAdbProcessCheck();

            plugins.AddSegoeMDL2AssetsFont();

            // These are open generic registrations: one line covers every entity type T, so for
            // example IService<BaseMapInfo> resolves to ServiceBase<BaseMapInfo>, and
            // IDatabaseTable<T> likewise maps to DatabaseTable<T>.
            plugins.AddTransient(typeof(IService<>), typeof(ServiceBase<>));
            plugins.AddTransient(typeof(IDatabaseTable<>), typeof(DatabaseTable<>));
            plugins.AddSingleton<DataEditMenuViewModel>();
            plugins.AddSingleton<ProjectManagementViewModel>();
            plugins.AddSingleton<DataQueryViewModel>();

            plugins.AddAspectIntercept();

            plugins.AddTransient<SystemLogPage>();

            plugins.AddPropertyWindowTranslator();
        }

        /// <summary>
        /// 配置应用程序
        /// </summary>
        /// <param name="app"></param>
        public void ConfigAppSettings(IAppHostBuilder app)
        {
            //设置管理员用户
            app.UseAdministrator();

            // The lambda resolves IUserLogin from the plugin provider each time a login is
            // validated, not while the host is being configured. The provider therefore only has
            // to supply IUserLogin by the time a user signs in.
            app.UseUserLoginWindow(p => p.UseLoginValidation((name, passwd) => AppHost.Current.PluginProvider.Get<IUserLogin>().LoginValidation(name, passwd)));


            //配置消息服务
            app.UseMessageService(p =>
            {
                // The chained assignment sets both ShowContentBorder and ShowWindowBorder to
                // false.
                p.ShowContentBorder = p.ShowWindowBorder = false;
            });
            //配置依赖注入
            app.UseDependencyInjection(option =>
            {
                option.ThrowExceptionIfCreateInstanceFailed = true;
            });

            // Paths are built from AppDomain.CurrentDomain.BaseDirectory, so they follow the
            // application folder rather than the process working directory.
            app.UseConfigPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs"));

            app.UseStartupPage(options =>
            {
                options.IsWindowOnTopEnabled = Setting.Get<bool>("App:IsStartupPageTopmost");
            });

            //启用多语言
            app.UseLocalization(p => p.DefaultLanguageCode = Setting.Get("App:Language"));

            //显示进度条
            app.UseWaitWindow(options =>
            {
                // The loading image is an SVG in the images folder under the base directory. It is
                // shown at 80 by 80 and kept topmost.
                options.ImageFile = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images\\icn_loading.svg");
                options.ImageSize = new Size(80, 80);
                options.IsTopmostEnabled = true;
            });

            //配置页面大小改变允许中间件
            app.UsePageSizeChangeMiddleware();

            app.UseWaitWindowHealthCheck();
            app.UseDataSourceSqliteSync();
            //进度条
            app.UseWindowLoadingProgress();


            app.UseTheme(DefaultTheme.VisualStudio2013Light, true);
        }
    }
}
