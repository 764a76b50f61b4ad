/*
 * Checks that LogHelper, once pointed at a log4net config file, writes a warning at WARN level
 * under a logger named after the calling class and method. The test writes its own config with a
 * file appender into a unique temp folder, logs one message and reads the file back.
 */
using System;
using System.IO;
using WelleNo.Utility.Common;
using Xunit;

namespace WelleNo.Tests.Utility
{
    public class LogHelperTests
    {
        [Fact]
        public void WritesTheMessageUnderTheCallersName()
        {
            var dir = Path.Combine(Path.GetTempPath(), "welleno-log-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var logFile = Path.Combine(dir, "app.log");
            var config = Path.Combine(dir, "log4net.config");
            File.WriteAllText(config, $@"<log4net>
  <appender name=""file"" type=""log4net.Appender.FileAppender"">
    <file value=""{logFile}"" />
    <layout type=""log4net.Layout.PatternLayout""><conversionPattern value=""%level %logger %message%newline"" /></layout>
  </appender>
  <root><level value=""ALL"" /><appender-ref ref=""file"" /></root>
</log4net>");
            LogHelper.RegisterLog(config);
            LogHelper.Warn("disk almost full");
            // Shutdown flushes and closes the file appender, so the file can be read complete.
            log4net.LogManager.Shutdown();

            var text = File.ReadAllText(logFile);
            Assert.Contains("WARN", text);
            Assert.Contains("LogHelperTests.WritesTheMessageUnderTheCallersName disk almost full", text);
        }
    }
}
