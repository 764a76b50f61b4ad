using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.Services;
using WelleNo.Plugin;
using WelleNo.Tests.Business;

namespace WelleNo.Tests.GaltaTec
{
    /// <summary>
    /// BusinessDb's default database (made from the shipped schema, as GeoChemMaster.db is), and the host
    /// joined as 009's Startup joins it: AddMvvm's scan of the part (its services under their interfaces),
    /// the generic services and tables, and the AOP proxy; made the current host as AppHost.Run makes it. Tests using it join the "DbHelper.DbInfo" collection, since DbHelper.DbInfo is process-wide.
    /// </summary>
    internal sealed class GaltaTecHost : IDisposable
    {
        private readonly BusinessDb db = new BusinessDb();

        public string Folder => db.Folder;

        public string DbFile => db.DbFile;

        public IPluginProvider Provider { get; }

        public GaltaTecHost()
        {
            IPluginCollection plugins = null;
            AppHost.CreateDefaultBuilder().ConfigPlugin(p => plugins = p);
            AddServicesAsAddMvvm(plugins);
            plugins.AddTransient(typeof(IService<>), typeof(ServiceBase<>));
            plugins.AddTransient(typeof(IDatabaseTable<>), typeof(DatabaseTable<>));
            plugins.AddAspectIntercept();
            Provider = new PluginProvider(plugins).Get<IPluginProvider>();
            Hosts[Thread.CurrentThread.ManagedThreadId] = new AppHost(Provider);
        }

        /// <summary>
        /// What AddMvvm(assembly) registers from this part: each class of a ".Service" namespace under the
        /// interfaces it implements (a generic one over T as its open form). AddMvvm itself scans every type,
        /// and this part's converters implement WPF's IValueConverter, which Mono lacks.
        /// </summary>
        private static void AddServicesAsAddMvvm(IPluginCollection plugins)
        {
            Type[] types;
            try { types = typeof(ServiceBase<>).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
            foreach (var type in types.Where(t => t.IsClass && !t.Name.StartsWith("<") && t.FullName.Contains(".Service")))
            {
                foreach (var i in type.GetInterfaces().Where(i => i != typeof(IDisposable)))
                {
                    var open = i.IsGenericType && i.GenericTypeArguments.Length == 1 && i.GenericTypeArguments[0].Name == "T";
                    plugins.AddTransient(open ? i.GetGenericTypeDefinition() : i, type);
                }
            }
        }

        /// <summary>The hosts AppHost.Current reads, one per thread (set by AppHost.Run in the program).</summary>
        internal static ConcurrentDictionary<int, AppHost> Hosts =>
            (ConcurrentDictionary<int, AppHost>)typeof(AppHost).GetField("mutilThreadInstanses", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        public T Get<T>() => (T)Provider.Get(typeof(T));

        public void Dispose()
        {
            Hosts.TryRemove(Thread.CurrentThread.ManagedThreadId, out _);
            db.Dispose();
        }
    }
}
