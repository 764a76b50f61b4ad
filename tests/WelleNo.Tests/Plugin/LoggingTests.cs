using System;
using System.IO;
using WelleNo.Plugin;
using Xunit;

namespace WelleNo.Tests.Plugin
{
    [Collection("WelleNo.Plugin")]
    public class LoggingTests
    {
        [Fact]
        public void SimpleFileLoggerWritesADailyFile()
        {
            PluginTestHost.CreateBuilder(out var plugins);
            var dir = PluginTestHost.TempFolder();
            plugins.AddSimpleFileLogger(dir);
            var provider = new PluginProvider(plugins);

            provider.Get<ILogger>().Warn("sample 17 has no GPS fix");
            provider.Get<ILogger<LoggingTests>>().Error(new InvalidOperationException("upload failed"));

            // The logger writes to a file named after today's date, yyyy-MM-dd.txt, in the folder
            // it was given.
            var text = File.ReadAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
            Assert.Contains("[Warn] sample 17 has no GPS fix", text);
            // The typed logger puts the type's full name in brackets after the level.
            Assert.Contains("[Error][" + typeof(LoggingTests) + "] upload failed", text);
        }
    }
}
