/*
 * Drives the adb executable shipped in the application folder to work with an Android device,
 * either over USB or over the network, and offers file and folder operations on it. Every
 * operation builds an argument string and passes it to RunAdb, which starts adb, waits for it to
 * finish, and returns its standard output and standard error. Callers judge success only by
 * searching that text for known phrases, and the exit code is never read. Setting RemoteIp
 * connects over the network, and later commands then target that device with -s. Device paths are
 * accepted with backslashes and converted to forward slashes. Arguments for adb get Windows
 * command-line quoting, and paths inside device shell commands get POSIX single quoting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Linq;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

namespace WelleNo.GaltaTec.Lib.Services
{
    /// <summary>
    /// adb 工具类
    /// 该类用于连接移动设备，并提供移动设备的相关操作
    /// </summary>
    internal class AdbService
    {
        /// <summary>
        /// Resolved against the application base directory, not the working directory, so adb is
        /// found however the process was launched.
        /// </summary>
        private readonly string adbFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "adb\\adb.exe");

        /// <summary>
        /// A null or empty value means no -s selector is added, and adb is left to pick the
        /// attached device.
        /// </summary>
        private string remoteIp;

        /// <summary>
        /// 获取/设置远程连接IP
        /// 当设置远程连接IP时，会自动连接远程设备
        /// 值为null或者空字符串时表示本地连接，而不使用远程连接
        /// </summary>
        public string RemoteIp
        {
            get
            {
                return this.remoteIp;
            }
            set
            {
                // The field is assigned before connecting, then reset to null at the failure
                // branch, so a failed connect leaves no target behind.
                this.remoteIp = value;
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }
                var result = RunAdb($"connect {QuoteArg(value)}");
                // adb reports a failed connect as text rather than through an exception, so both
                // streams are searched. Only this phrase counts as failure; other output keeps the
                // address.
                if (result.Item1.Contains("cannot connect") || result.Item2.Contains("cannot connect"))
                {
                    this.remoteIp = null;
                    throw new InvalidOperationException($"无法连接到{value}，请确认Ip地址是否有效，及该移动设备开机后已经使用过数据线进行连接授权");
                }
            }
        }

        /// <summary>
        /// 获取指定的移动设备
        /// </summary>
        /// <returns></returns>
        private string GetConnectedDevice()
        {
            // Returns a fragment with a leading space so it can be prefixed straight onto any adb
            // argument string; RemoteIp "dev" gives ` -s "dev"`, and an empty RemoteIp gives an
            // empty string.
            if (string.IsNullOrEmpty(this.RemoteIp))
            {
                return "";
            }
            return $" -s {QuoteArg(RemoteIp)}";
        }

        /// <summary>
        /// 组装在移动设备上执行shell命令的adb参数
        /// </summary>
        /// <param name="command">设备端shell命令</param>
        /// <returns></returns>
        private string ShellArgs(string command)
        {
            // Passes the whole device command as one Windows-quoted argument, while paths inside
            // it are already single-quoted by ShellQuote. For example, DeleteFile("\sdcard\a
            // b.txt") becomes `shell "rm '/sdcard/a b.txt'"`.
            return $"{GetConnectedDevice()} shell {QuoteArg(command)}";
        }

        /// <summary>
        /// 将参数按Windows命令行规则加引号
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static string QuoteArg(string arg)
        {
            // Follows the Windows argument rules: backslashes are literal unless a quote follows
            // them. A run of n backslashes before a quote becomes 2n+1 so the quote stays literal,
            // and a trailing run is doubled because the closing quote follows. So `a\"b` becomes
            // `"a\\\"b"` and `C:\dir\` becomes `"C:\dir\\"`.
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in arg)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            return sb.Append('"').ToString();
        }

        /// <summary>
        /// 将参数按设备端shell规则加引号
        /// </summary>
        /// <param name="arg"></param>
        /// <returns></returns>
        private static string ShellQuote(string arg)
        {
            // Closes the quote, emits an escaped quote, and reopens, so the device shell sees the
            // text literally; `it's` becomes `'it'\''s'`.
            return "'" + arg.Replace("'", "'\\''") + "'";
        }

        /// <summary>
        /// 直接执行adb命令
        /// </summary>
        /// <param name="arguments">adb参数</param>
        private (string, string) RunAdb(string arguments)
        {
            Process process = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8,
                    FileName = this.adbFile,
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            // Standard input is closed at once so a command such as bare `shell` gets end-of-input
            // instead of waiting. Standard output is read fully, then standard error, then the
            // process is awaited. Item1 is stdout and Item2 is stderr.
            process.Start();
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            process.Close();
            return (output, error);
        }

        /// <summary>
        /// 执行cmd命令
        /// </summary>
        /// <param name="cmd"></param>
        private static(string,string) RunCmd(string cmd)
        {
            Process process = new Process
            {
                StartInfo =
                {
                    StandardOutputEncoding = Encoding.UTF8,
                    StandardErrorEncoding = Encoding.UTF8,
                    FileName = "cmd.exe",
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                }
            };
            // Sends the command line to cmd.exe through standard input, then closes it so cmd
            // exits after running it. The returned output therefore also contains cmd's own banner
            // and prompt text.
            process.Start();
            process.StandardInput.AutoFlush = true;
            process.StandardInput.WriteLine(cmd);
            process.StandardInput.Close();
            string output = process.StandardOutput.ReadToEnd();
            string error = process.StandardError.ReadToEnd();
            process.WaitForExit();
            process.Close();
            return (output, error);
        }

        /// <summary>
        /// 连接通过数据线接入的移动设备，并开启tcpip 5555端口
        /// </summary>
        /// <returns></returns>
        public bool Connect()
        {
            // Connects only when exactly one USB device is present. It returns false when none is
            // present, throws when more than one is present, and returns true only if the device
            // has authorized this computer.
            var res = RunAdb("devices");
            var res2 = res.Item1;
            // If the header is absent, IndexOf returns -1 and Substring throws
            // ArgumentOutOfRangeException.
            string deviceList = res2.Substring(res2.IndexOf("List of devices attached", StringComparison.OrdinalIgnoreCase));
            // Cuts everything after the last newline, so only complete lines are parsed.
            deviceList = deviceList.Substring(0, deviceList.LastIndexOf('\n') + 1);
            // The header line survives the filter and counts as one entry, so one usable device
            // gives a length of 2. Offline devices and blank lines are dropped.
            string[] devices = deviceList.Replace("\r\n", "\n").Split('\n').Where((string p) => !string.IsNullOrEmpty(p) && !p.Contains("offline")).ToArray();
            if (devices.Length < 2)
            {
                return false;
            }
            if (devices.Length > 2)
            {
                throw new InvalidOperationException("There are multiple device connections, unable to connect");
            }
            // stderr containing "unauthorized" means the device has not accepted this computer.
            // When authorized, `tcpip 5555` switches the device's adb daemon to listen on TCP port
            // 5555.
            bool authorized = !RunAdb("shell").Item2.Contains("unauthorized");
            if (authorized)
            {
                RunAdb("tcpip 5555");
            }
            return authorized;
        }

        /// <summary>
        /// 判断目录是否存在
        /// </summary>
        /// <param name="path">路径,使用\</param>
        /// <returns></returns>
        public bool DirectoryExists(string path)
        {
            // Runs `cd` on the device. Only a "No such file or" message on stderr counts as
            // missing, so any other error still reports true.
            var res = RunAdb(ShellArgs($"cd {ShellQuote(path.Replace("\\", "/"))}"));
            return !res.Item2.Contains("No such file or");
        }

        /// <summary>
		/// 获取某设备某个文件夹下的所有文件夹
		/// </summary>
		/// <param name="path">\sdcard这样写</param>
		/// <returns></returns>
		public string[] GetDirectories(string path)
        {
            // The root path is answered without asking the device, and it exposes only \sdcard.
            if (path == "\\")
            {
                return new[] { "\\sdcard" };
            }
            // In `ls -l` output, directory lines start with 'd'. Splitting on single spaces needs
            // at least 8 fields, and the last field (with its trailing \r removed) is taken as the
            // name. Path \sdcard with the entry Music gives \sdcard\Music, and a path already
            // ending in '\' gets no extra separator.
            var res = RunAdb(ShellArgs($"ls {ShellQuote(path.Replace("\\", "/"))} -l"));
            return res.Item1
                .Split('\n')
                .Where(p=> p.StartsWith("d",StringComparison.Ordinal))
                .Select(p => p.Split(' '))
                .Where(p=>p.Length>=8)
                .Select(p=> path.Last() == '\\' ? path+ p.Last().Replace("\r", "") : path + "\\" + p.Last().Replace("\r", "")).ToArray();
        }

        /// <summary>
		/// 判断某设备上的文件是否存在
		/// </summary>
		/// <param name="path">\sdcard这样写</param>
		/// <returns></returns>
		public bool FileExists(string path)
        {
            // Needs a backslash in the path, or Substring receives -1 and throws. The comparison
            // is exact string equality against GetFiles output, so the path must use backslashes
            // and the same form as GetFiles builds.
            var parentPath = path.Substring(0, path.LastIndexOf('\\'));
            return GetFiles(parentPath).FirstOrDefault(p => p == path) != null;
        }

        /// <summary>
        /// 获取某设备某个文件夹下的所有文件
        /// </summary>
        /// <param name="path">\sdcard这样写</param>
        /// <returns></returns>
        public string[] GetFiles(string path)
        {
            // Regular-file lines start with '-'. The name is every field after the first field
            // containing ':' (the time column), rejoined with spaces so names containing spaces
            // survive.
            var res = RunAdb(ShellArgs($"ls {ShellQuote(path.Replace("\\", "/"))} -l"));
            return res.Item1
                .Split('\n')
                .Where(p=> p.StartsWith("-",StringComparison.Ordinal))
                .Select(p => p.Split(' '))
                .Where(p => p.Length >= 8)
                .Select(p =>
                {
                    return path.Last() != '\\' ? (path + "\\" + p.Skip(p.IndexOf(s => s.Contains(':')) + 1).Aggregate((x, y) => x + " " + y).Replace("\r", ""))
                       : (path + p.Skip(p.IndexOf(s => s.Contains(':')) + 1).Aggregate((x, y) => x + " " + y).Replace("\r", ""));
                }).ToArray();
        }

        /// <summary>
		/// 下载文件
		/// </summary>
		/// <param name="mobileFile"></param>
		/// <param name="pcFile"></param>
		public void DownloadFile(string mobileFile, string pcFile)
        {
            // An existing local file is deleted first, and the target directory is created if
            // needed.
            FileInfo pcFi = new FileInfo(pcFile);
            if (pcFi.Exists)
            {
                pcFi.Delete();
            }
            if (!pcFi.Directory.Exists)
            {
                pcFi.Directory.Create();
            }
            // The device path must contain '/', or Substring throws. The device file is renamed to
            // the first 8-character group of a new GUID so that pull handles a plain name. It is
            // then renamed back, whatever the pull did.
            mobileFile = mobileFile.Replace("\\", "/");
            string mobilePath = mobileFile.Substring(0, mobileFile.LastIndexOf('/'));
            string mobileName = mobileFile.Substring(mobileFile.LastIndexOf('/') + 1);
            string guid = Guid.NewGuid().ToString().Split('-').FirstOrDefault();
            string mobileTemp = $"{mobilePath}/{guid}";
            string mobileOrigin = $"{mobilePath}/{mobileName}";
            RunAdb(ShellArgs($"mv {ShellQuote(mobileOrigin)} {ShellQuote(mobileTemp)}"));
            // The first pull targets the directory. If stdout reports "No such file or d", it
            // retries with the explicit path dir\guid. Either way the local copy is expected at
            // dir\guid.
            if (RunAdb($"{GetConnectedDevice()} pull {QuoteArg(mobileTemp)} {QuoteArg(pcFi.Directory.FullName)}").Item1.Contains("No such file or d"))
            {
                RunAdb($"{GetConnectedDevice()} pull {QuoteArg(mobileTemp)} {QuoteArg(Path.Combine(pcFi.Directory.FullName, guid))}");
            }
            RunAdb(ShellArgs($"mv {ShellQuote(mobileTemp)} {ShellQuote(mobileOrigin)}"));
            var changedName = Path.Combine(pcFi.Directory.FullName, guid);
            // If neither pull produced dir\guid, the method returns without an error. File.Move
            // does not overwrite, so an existing destination is deleted first. An IOException is
            // logged through the plugin logger and not rethrown.
            if (File.Exists(changedName))
            {
                var dest = Path.Combine(pcFi.Directory.FullName, Path.GetFileName(pcFile));
                try
                {
                    if (File.Exists(dest))
                    {
                        File.Delete(dest);//保证存在替原文件
                    }
                    File.Move(changedName, dest);
                }
                catch (IOException eio)
                {
                    AppHost.Current.PluginProvider.Get<WelleNo.Plugin.ILogger<AdbService>>().Error(eio);
                }
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="pcFile"></param>
        /// <param name="mobileFile"></param>
        public void UploadFile(string pcFile, string mobileFile)
        {
            // A single push whose output is ignored, so a failure is not reported to the caller.
            RunAdb($"{GetConnectedDevice()} push {QuoteArg(pcFile)} {QuoteArg(mobileFile.Replace("\\", "/"))}");
        }

        /// <summary>
        /// 下载文件夹
        /// </summary>
        /// <param name="mobileFolder"></param>
        /// <param name="pcFolder"></param>
        public void DownloadFolder(string mobileFolder, string pcFolder)
        {
            // Walks device folders breadth-first with a queue. Every file is written directly into
            // pcFolder under its bare file name, so the subfolder layout is not recreated.
            // Same-named files from different folders end as one file, and the later download
            // replaces the earlier.
            if (!Directory.Exists(pcFolder))
            {
                Directory.CreateDirectory(pcFolder);
            }
            Queue<string> folder = new Queue<string>();
            folder.Enqueue(mobileFolder);
            while (folder.Count > 0)
            {
                string eachFolder = folder.Dequeue();
                this.GetDirectories(eachFolder).ForEach(p => folder.Enqueue(p));
                foreach (string key in this.GetFiles(eachFolder))
                {
                    this.DownloadFile(key, Path.Combine(pcFolder, key.Substring(key.LastIndexOf('\\') + 1)));
                }
            }
        }

        /// <summary>
        /// 删除文件
        /// </summary>
        /// <param name="mobileFile"></param>
        public void DeleteFile(string mobileFile)
        {
            // The output is ignored, so deleting a missing file raises nothing.
            RunAdb(ShellArgs($"rm {ShellQuote(mobileFile.Replace("\\","/"))}"));
        }

        /// <summary>
        /// 创建文件夹
        /// </summary>
        /// <param name="mobileFolder"></param>
        public void CreateDirectory(string mobileFolder)
        {
            // Runs mkdir without -p, so the parent folder must already exist. The output is
            // ignored.
            RunAdb(ShellArgs($"mkdir {ShellQuote(mobileFolder.Replace("\\", "/"))}"));
        }
    }
}
