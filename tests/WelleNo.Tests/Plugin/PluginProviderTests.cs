/*
 * Checks how PluginProvider resolves registrations. It covers singleton and transient lifetimes,
 * and constructor arguments filled from other registrations. Open generic registrations must be
 * closed for each requested type argument. For several registrations of one service, Get gives the
 * newest and Gets gives all. An assembly scan can be narrowed by a filter and an exclusion.
 */
using System.Linq;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class PluginProviderTests
    {
        public interface IClock { string Name { get; } }
        public class SystemClock : IClock { public string Name => "system"; }
        public class FixedClock : IClock { public string Name => "fixed"; }
        public interface IRepo<T> { }
        public class Repo<T> : IRepo<T> { }
        public class Report
        {
            public Report(IClock clock) { Clock = clock; }
            public IClock Clock { get; }
        }

        [Fact]
        public void ResolvesLifetimesOpenGenericsAndConstructorArguments()
        {
            var provider = PluginProvider.Build(p =>
            {
                p.AddSingleton<IClock, SystemClock>();
                p.AddTransient<Report>();
                p.AddTransient(typeof(IRepo<>), typeof(Repo<>));
            });

            Assert.Same(provider.Get<IClock>(), provider.Get<IClock>());
            var first = provider.Get<Report>();
            Assert.NotSame(first, provider.Get<Report>());
            // Report is transient, yet its IClock argument is the singleton instance, so
            // constructor parameters go through the same lifetimes as direct Get calls.
            Assert.Same(provider.Get<IClock>(), first.Clock);
            Assert.IsType<Repo<int>>(provider.Get<IRepo<int>>());
        }

        [Fact]
        public void SingletonOpenGenericIsBuiltForEachTypeArgument()
        {
            // With a singleton open generic, asking for IRepo<int> and then IRepo<string> must
            // give an instance of each closed type, not reuse the first one built.
            var provider = PluginProvider.Build(p => p.AddSingleton(typeof(IRepo<>), typeof(Repo<>)));

            Assert.IsType<Repo<int>>(provider.Get<IRepo<int>>());
            Assert.IsType<Repo<string>>(provider.Get<IRepo<string>>());
        }

        [Fact]
        public void LastRegistrationWinsAndGetsReturnsAllNewestFirst()
        {
            var provider = PluginProvider.Build(p =>
            {
                p.AddSingleton<IClock, SystemClock>();
                p.AddSingleton<IClock, FixedClock>();
            });

            Assert.Equal("fixed", provider.Get<IClock>().Name);
            // Gets lists in reverse order of registration: FixedClock, added second, comes first,
            // and it is also what Get returns.
            Assert.Equal(new[] { "fixed", "system" }, provider.Gets<IClock>().Select(c => c.Name).ToArray());
        }

        [Fact]
        public void AssemblyScanExceptAfterAsImplementedInterfacesDropsTheExcludedType()
        {
            // The predicate limits the scan of the test assembly to the two clock types.
            // AsImplementedInterfaces registers them under IClock, and Except<FixedClock> then
            // removes FixedClock, so Gets finds only SystemClock.
            var provider = PluginProvider.Build(p => p.AddTransient(typeof(SystemClock).Assembly, t => t == typeof(SystemClock) || t == typeof(FixedClock))
                .AsImplementedInterfaces().Except<FixedClock>());

            Assert.Equal(new[] { "system" }, provider.Gets<IClock>().Select(c => c.Name).ToArray());
        }
    }
}
