/*
 * Runs a pyftpdlib server as a Python child process over a temp folder and walks through the
 * update flow. It checks logins, lists the installers and picks the newer one by name and version.
 * It then downloads that installer with progress and stores the installed version, after which a
 * restarted option finds nothing newer. The program's settings files are deleted before and after,
 * so the version starts from its default.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using WelleNo.Business;
using WelleNo.Business.Model;
using Xunit;

namespace WelleNo.Tests.Business
{
    [Collection("DbHelper.DbInfo")]
    public class FtpUpdateTests
    {
        // A pyftpdlib server on 127.0.0.1 that lists directories in the MS-DOS style of IIS FTP,
        // which FTPConnectionHelper.GetFtpFiles parses, and answers SIZE as IIS does.
        private const string Server = @"
import os, sys, time
from pyftpdlib.authorizers import DummyAuthorizer
from pyftpdlib.filesystems import AbstractedFS
from pyftpdlib.handlers import FTPHandler
from pyftpdlib.servers import FTPServer
class DosFS(AbstractedFS):
    def format_list(self, basedir, listing, ignore_err=True):
        for name in listing:
            st = os.stat(os.path.join(basedir, name))
            size = '<DIR>' if os.path.isdir(os.path.join(basedir, name)) else str(st.st_size)
            yield ('%s %20s %s\r\n' % (time.strftime('%m-%d-%y  %I:%M%p', time.localtime(st.st_mtime)), size, name)).encode('utf8')
class Handler(FTPHandler):
    def ftp_SIZE(self, path):
        # Like IIS, SIZE is answered in either transfer type (Mono's FtpWebRequest asks before TYPE I).
        self._current_type = 'i'
        return FTPHandler.ftp_SIZE(self, path)
authorizer = DummyAuthorizer()
authorizer.add_user('update', 'secret', sys.argv[2], perm='elr')
Handler.authorizer = authorizer
Handler.abstracted_fs = DosFS
server = FTPServer(('127.0.0.1', int(sys.argv[1])), Handler)
print('ready', flush=True)
server.serve_forever()
";

        [Fact]
        public void Update_FindsNewerSetupOnFtp_ListsAndDownloadsIt()
        {
            // The temp root is the FTP user's home. Its "update" folder holds an older and a newer
            // installer, an .exe with another name, and a subfolder.
            var root = Path.Combine(Path.GetTempPath(), "welleno004ftp_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "update", "old"));
            File.WriteAllBytes(Path.Combine(root, "update", "WelleNoSetup_v0.9.exe"), new byte[10]);
            var setup = Enumerable.Range(0, 100000).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Path.Combine(root, "update", "WelleNoSetup_v1.2.5.exe"), setup);
            File.WriteAllBytes(Path.Combine(root, "update", "Other_v9.exe"), new byte[10]);
            var script = Path.Combine(root, "server.py");
            File.WriteAllText(script, Server);

            // Binding port 0 lets the system choose a free port; the listener is stopped so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // Debian's python3-pyftpdlib installs for the system interpreter.
            var interpreter = File.Exists("/usr/bin/python3") ? "/usr/bin/python3" : "python3";
            // The script takes the port and the root folder as its two arguments; stdout is
            // redirected so the ready line can be read.
            var python = Process.Start(new ProcessStartInfo(interpreter, $"\"{script}\" {port} \"{root}\"") { UseShellExecute = false, RedirectStandardOutput = true });
            try
            {
                // Blocks until the server prints its ready line, so no request goes out before it
                // listens.
                Assert.Equal("ready", python.StandardOutput.ReadLine());
                // With no stored AppVersion file, the option starts at version "1.0".
                foreach (var file in BusinessDb.ProgramFiles)
                    File.Delete(file);
                var option = new FtpUpdataServiceOption()
                    .UseFtpUpdatePath($"ftp://127.0.0.1:{port}/update")
                    .UseFtpLoginInfo("update", "secret")
                    .UseAppSetupName("WelleNoSetup");
                Assert.Equal("1.0", option.CurrentVersion);

                // A wrong password must give false rather than throw.
                Assert.True(FTPConnectionHelper.CheckFtp($"127.0.0.1:{port}", "update", "update", "secret"));
                Assert.False(FTPConnectionHelper.CheckFtp($"127.0.0.1:{port}", "update", "update", "wrong"));

                // As AddAutoUpdataService picks the installer: the first .exe newer than the current version.
                var files = FTPConnectionHelper.GetFtpFiles(option.FtpUpdataServiceUri, option.UserName, option.Password)
                    .Where(p => Path.GetExtension(p).EndsWith("exe", StringComparison.OrdinalIgnoreCase)).ToList();
                // Three .exe files remain, because the extension filter drops the subfolder.
                Assert.Equal(3, files.Count);
                // The rule must reject the older v0.9 and the file with another setup name,
                // despite its higher version, which leaves v1.2.5 as the one newer than 1.0.
                var found = files.FirstOrDefault(p => option.UpdataRule(p));
                Assert.Equal($"ftp://127.0.0.1:{port}/update/WelleNoSetup_v1.2.5.exe", found);

                var save = Path.Combine(root, "Temp", "Update", "WelleNoSetup_v1.2.5.exe");
                long last = 0, total = 0;
                // The callback receives downloaded and total bytes, and its last call must report
                // 100 000 for both.
                FTPConnectionHelper.DownloadFtpFile(found, save, option.UserName, option.Password, (d, t) => { last = d; total = t; });
                Assert.Equal(setup, File.ReadAllBytes(save));
                Assert.Equal(setup.Length, last);
                Assert.Equal(setup.Length, total);

                // After installing, the new version is kept in Configs\AppVersion: nothing is newer then.
                option.CurrentVersion = "1.2.5";
                // UpdateVersion stores the version, so an option made afterwards reads 1.2.5; an
                // equal version does not count as newer, so no file matches.
                option.UpdateVersion();
                var restarted = new FtpUpdataServiceOption().UseAppSetupName("WelleNoSetup");
                Assert.Equal("1.2.5", restarted.CurrentVersion);
                Assert.DoesNotContain(files, p => restarted.UpdataRule(p));
            }
            finally
            {
                // The server does not exit by itself, so it is killed and waited on before its
                // folder is deleted.
                if (!python.HasExited)
                    python.Kill();
                python.WaitForExit();
                foreach (var file in BusinessDb.ProgramFiles)
                    File.Delete(file);
                Directory.Delete(root, true);
            }
        }
    }
}
