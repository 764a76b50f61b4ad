/*
 * Builds a two-step middleware pipeline on the default builder and checks, through the
 * MiddlewareEngine the provider resolves, that the steps run in the order Use added them before
 * the handler, and that an interruption thrown by a step leaves Invoke, skipping the later steps
 * and the handler.
 */
using System.Collections.Generic;
using WelleNo.Plugin;
using WelleNo.Plugin.Middleware;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class MiddlewareTests
    {
        [Fact]
        public void RunsInAddedOrderAndStopsOnInterruption()
        {
            var builder = PluginTestHost.CreateBuilder(out var plugins);
            var calls = new List<string>();
            builder.Use(next => control => { calls.Add("first"); next(control); })
                   .Use(next => control =>
                   {
                       if ("denied".Equals(control))
                           throw new MiddlewareInterruptException("no permission");
                       calls.Add("second");
                       next(control);
                   });
            var engine = new PluginProvider(plugins).Get<MiddlewareEngine>();

            engine.Build(control => calls.Add("handler " + control)).Invoke("open");
            Assert.Equal(new[] { "first", "second", "handler open" }, calls);

            calls.Clear();
            // With "denied" the second step throws before recording anything, so only "first" is
            // left and the handler never runs.
            var ex = Assert.Throws<MiddlewareInterruptException>(() => engine.Build(control => calls.Add("handler")).Invoke("denied"));
            Assert.Equal("no permission", ex.Message);
            Assert.Equal(new[] { "first" }, calls);
        }
    }
}
