/*
 * Runs AdbService with no phone attached, using an adb.exe copied where the program expects it.
 * Connect reports failure, a remote address is refused and left unset, listings give only the root
 * entry, and a download writes nothing.
 */
using System;
using System.IO;
using WelleNo.GaltaTec.Lib.Services;
using Xunit;

namespace WelleNo.Tests.GaltaTec
{
    public class AdbServiceTests
    {
        [Fact]
        public void NoPhoneAttached_ConnectFails_RemoteAddressRefused_NothingTransferred()
        {
            // The program runs adb from <app>\adb\adb.exe; the stand-in is built next to the tests.
            var adbFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb");
            Directory.CreateDirectory(adbFolder);
            // The third argument overwrites an adb.exe left by an earlier run.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb.exe"), Path.Combine(adbFolder, "adb.exe"), true);
            // Its unique folder is never created by the test, so the existence check below sees
            // only what DownloadFile writes.
            var target = Path.Combine(Path.GetTempPath(), "welleno009_" + Guid.NewGuid().ToString("N"), "a.txt");
            try
            {
                var adb = new AdbService();
                Assert.False(adb.Connect());

                // Setting the address throws, names the address in the message, and leaves
                // RemoteIp null.
                var refused = Assert.Throws<InvalidOperationException>(() => adb.RemoteIp = "127.0.0.1");
                Assert.Contains("127.0.0.1", refused.Message);
                Assert.Null(adb.RemoteIp);

                Assert.Empty(adb.GetFiles("\\sdcard"));
                // With no device, listing the root still gives the single "\sdcard" entry.
                Assert.Equal(new[] { "\\sdcard" }, adb.GetDirectories("\\"));
                adb.DownloadFile("\\sdcard\\a.txt", target);
                Assert.False(File.Exists(target));
            }
            finally
            {
                // Removes the copied adb folder and any folder the download may have created.
                Directory.Delete(adbFolder, true);
                if (Directory.Exists(Path.GetDirectoryName(target)))
                    Directory.Delete(Path.GetDirectoryName(target), true);
            }
        }
    }
}
