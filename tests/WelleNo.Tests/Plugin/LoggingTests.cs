/*
 * Checks the two log sinks a plugin builder can register: a file sink that writes one text file
 * per day into a given folder, and a sink that sends each message as a line over TCP to a
 * collector. In both, a message carries its level in brackets, and the generic logger adds its
 * type argument in a second bracket.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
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

            // The file is named by the local date, so a run that crosses midnight between the
            // writes and this read looks for the wrong day's file.
            var text = File.ReadAllText(Path.Combine(dir, DateTime.Now.ToString("yyyy-MM-dd") + ".txt"));
            Assert.Contains("[Warn] sample 17 has no GPS fix", text);
            // Concatenating the Type gives its full name, the form the generic logger is expected
            // to write.
            Assert.Contains("[Error][" + typeof(LoggingTests) + "] upload failed", text);
        }

        [Fact]
        public void ElkLoggerSendsEachMessageToTheCollectorAsALine()
        {
            // Port 0 lets the system pick a free port; the bound port is then read back from
            // LocalEndpoint for the logger.
            var collector = new TcpListener(IPAddress.Loopback, 0);
            collector.Start();
            try
            {
                PluginTestHost.CreateBuilder(out var plugins);
                plugins.AddElkLogger("127.0.0.1", ((IPEndPoint)collector.LocalEndpoint).Port);
                var logger = new PluginProvider(plugins).Get<ILogger>();
                // AcceptTcpClient blocks until a client connects, so the test relies on the logger
                // connecting when it is built or resolved, before any message is logged.
                using (var connection = collector.AcceptTcpClient())
                using (var reader = new StreamReader(connection.GetStream()))
                {
                    // The timeout bounds each ReadLine, so a message that never arrives fails the
                    // test instead of hanging it.
                    connection.ReceiveTimeout = 5000;
                    logger.Warn("sample 17 has no GPS fix");
                    logger.Info("sample 18 stored");
                    // Only the end of each line is checked, so anything the logger writes before
                    // the level is left open; the lines must arrive in the order they were logged.
                    Assert.EndsWith("[Warn] sample 17 has no GPS fix", reader.ReadLine());
                    Assert.EndsWith("[Info] sample 18 stored", reader.ReadLine());
                }
            }
            finally
            {
                // Stopping in finally frees the port even when an assertion fails.
                collector.Stop();
            }
        }
    }
}
