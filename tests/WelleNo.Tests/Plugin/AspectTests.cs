/*
 * The AOP proxy builds a subclass of a public type and overrides its virtual members to run
 * interceptors. The first test picks the interceptors by the attributes on the members and
 * resolves the service through the plugin container, with log messages collected from the host
 * options. The second test asks AopProxy.Of for one interceptor type on a class that carries no
 * attributes. It also checks that only one assembly is generated for that interceptor.
 */
using System;
using System.Collections.Generic;
using WelleNo.Plugin;
using WelleNo.Plugin.Aspect;
using WelleNo.Plugin.Aspect.Attributes;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    /// <summary>Top-level and public: the proxy only subclasses public types.</summary>
    public class AopSampleService
    {
        /// <summary>
        /// Loads counts real runs of LoadDictionary, so a cached call leaves it unchanged.
        /// </summary>
        public int Loads { get; private set; }

        /// <summary>
        /// Under TryCatch the thrown exception is logged and the call returns null.
        /// </summary>
        [TryCatch]
        public virtual string Broken() => throw new InvalidOperationException("broken");

        [Cache(Expire = 60000)]
        public virtual string LoadDictionary() => "entries " + (++Loads);

        [Diagnosis]
        public virtual int Add(int a, int b) => a + b;
    }

    /// <summary>No interceptor attributes: only an interceptor asked for by type proxies it.</summary>
    public class AopPlainService
    {
        public virtual string Name() => "plain";
    }

    [Collection("WelleNo.Plugin")]
    public class AspectTests
    {
        [Fact]
        public void InterceptsVirtualMembersByTheirAttributes()
        {
            var builder = PluginTestHost.CreateBuilder(out var plugins);
            plugins.AddAspectIntercept();
            plugins.AddTransient<AopSampleService>();
            var log = new List<string>();
            EventHandler<string> received = (s, e) => log.Add(e);
            // The log handler is attached through the host options and detached in finally.
            builder.UseHostOptions(o => o.ReceivedLog += received);
            try
            {
                var provider = new PluginProvider(plugins).Get<IPluginProvider>();
                var service = provider.Get<AopSampleService>();

                // The container hands back the generated subclass, not the declared type.
                Assert.NotEqual(typeof(AopSampleService), service.GetType());
                Assert.Null(service.Broken());
                Assert.Contains(log, l => l.Contains("[AOP]") && l.Contains("broken"));
                Assert.Equal("entries 1", service.LoadDictionary());
                // The second call within the 60000 expiry is served from the cache, so the body
                // does not run and Loads stays at 1.
                Assert.Equal("entries 1", service.LoadDictionary());
                Assert.Equal(5, service.Add(2, 3));
                // Diagnosis logs each call with its arguments, here Add(2,3).
                Assert.Contains(log, l => l.Contains("[AOP][性能诊断]") && l.Contains("Add(2,3)"));
            }
            finally
            {
                builder.UseHostOptions(o => o.ReceivedLog -= received);
            }
        }

        [Fact]
        public void OfWithAnInterceptorTypeProxiesAnUnmarkedClass()
        {
            // The interceptor is chosen by its type, since AopPlainService carries no attributes.
            var service = AopProxy.Of<AopPlainService, TryCatchAttribute>();

            Assert.NotEqual(typeof(AopPlainService), service.GetType());
            Assert.Equal("plain", service.Name());

            // The interceptor's adapter type is built once, however many proxies use it.
            AopProxy.Of<AopPlainService, TryCatchAttribute>();
            // After two proxies there is still exactly one assembly generated for
            // TryCatchAttribute.
            Assert.Single(AppDomain.CurrentDomain.GetAssemblies(), a => a.GetName().Name == "TryCatchAttributeProxyAssembly");
        }
    }
}
