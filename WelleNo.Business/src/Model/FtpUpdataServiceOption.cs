/*
 * Holds the FTP update settings and decides whether a setup file on the server is newer than the
 * running version. The constructor starts from "1.0", reconciles it with a version file under
 * Configs, and then publishes itself as the static Current. The UpdataRule predicate reads Current
 * because a field initializer cannot refer to this. Callers configure the instance fluently
 * through the Use* methods and OnNewVersionFound(action), each of which returns the same instance.
 * UseAppSetupName must run before UpdataRule is evaluated, and versions are compared numerically,
 * one dot-separated segment at a time.
 */
using WelleNo.Plugin;
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace WelleNo.Business.Model
{
    public class FtpUpdataServiceOption
    {
        internal FtpUpdataServiceOption()
        {
            // This is the starting value that UpdateVersion compares against; the stored file can
            // raise it but never lower it.
            CurrentVersion = "1.0";
            UpdateVersion();
            // Current is assigned after UpdateVersion, so that method works on this instance
            // directly; UpdataRule then acts on whichever instance was constructed last.
            Current = this;
        }
        /// <summary>
        /// ftp登录用户名
        /// </summary>
        internal string UserName { get; private set; }

        /// <summary>
        /// ftp登录密码
        /// </summary>
        internal string Password { get; private set; }
        /// <summary>
        /// ftp升级目录
        /// </summary>
        internal string FtpUpdataServiceUri { get; private set; }

        /// <summary>
        /// 安装文件名称
        /// </summary>
        internal string AppSetupName { get; private set; }
        /// <summary>
        /// 当前版本
        /// </summary>
        internal string CurrentVersion { get; set; }

        /// <summary>
        /// 所有ftp升级配置信息
        /// </summary>
        internal static FtpUpdataServiceOption Current { get; private set; }

        /// <summary>
        /// 更新匹配项
        /// </summary>
        internal Func<string, bool> UpdataRule { get; } = new Func<string, bool>(uri =>
        {
            // Accepts only names whose extension ends in exe, in any case, and whose base name
            // starts with AppSetupName; a null AppSetupName makes StartsWith throw
            // ArgumentNullException.
            if (Path.GetExtension(uri).EndsWith("exe", StringComparison.OrdinalIgnoreCase) && Path.GetFileNameWithoutExtension(uri).StartsWith(Current.AppSetupName, StringComparison.OrdinalIgnoreCase))
            {
                // Takes the first run of an optional v or V followed by digits and further digit
                // groups joined by optional dots; for "Setup_v2.3.1" with AppSetupName "Setup",
                // the match is "v2.3.1".
                var match = Regex.Match(Path.GetFileNameWithoutExtension(uri), @"[Vv]{0,1}[0-9]{1,}([.]{0,1}[0-9]{1,}){0,}");
                if (match.Success)
                {
                    // Drops the leading v, so "v2.3.1" becomes "2.3.1"; against a current version
                    // of "2.3", MatchVersion returns true because the extra segment 1 is above
                    // zero.
                    var version = match.Value.StartsWith("v", StringComparison.OrdinalIgnoreCase) ? match.Value.Substring(1) : match.Value;
                    return Current.MatchVersion(version, Current.CurrentVersion);
                }
            }
            return false;
        });

        /// <summary>
        /// 发现新版本后执行事件
        /// </summary>
        private Action<object, FtpUpdataCancelEventArgs> onNewVersionFound = new Action<object, FtpUpdataCancelEventArgs>((s, e) =>
        {
            //询问是否立即更新
            if (MessageService.ShowQueryMessage($"发现新版本{e.Version}，是否立即更新？") != System.Windows.MessageBoxResult.Yes)
                e.Cancel = true;
        });

        /// <summary>
        /// 发现新版本后执行事件
        /// </summary>
        /// <param name="e"></param>
        /// <returns></returns>
        internal FtpUpdataServiceOption OnNewVersionFound(FtpUpdataCancelEventArgs e)
        {
            // With no handler set, the event's Cancel keeps whatever value it already had.
            onNewVersionFound?.Invoke(this, e);
            return this;
        }

        /// <summary>
        /// 指定发现新版本时执行事件
        /// </summary>
        /// <param name="action"></param>
        /// <returns></returns>
        public FtpUpdataServiceOption OnNewVersionFound(Action<object, FtpUpdataCancelEventArgs> action)
        {
            // Replaces the default prompt entirely; a null action is accepted and switches the
            // callback off.
            this.onNewVersionFound = action;
            return this;
        }
        /// <summary>
        /// 更新版本
        /// </summary>
        internal void UpdateVersion()
        {
            var file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configs\\AppVersion");
            if (File.Exists(file))
            {
                // If the file holds a lower version than memory, the in-memory value wins and is
                // written back. For example, memory "1.0" with file "0.9" leaves "1.0" in both,
                // while file "2.1" makes CurrentVersion "2.1".
                var oldVersion = CurrentVersion;
                CurrentVersion = File.ReadAllText(file);
                if (oldVersion != CurrentVersion)
                    if (MatchVersion(oldVersion, CurrentVersion))
                    {
                        CurrentVersion = oldVersion;
                        File.WriteAllText(file, oldVersion);
                    }
            }
            else
            {
                // On first run, creates the Configs folder and seeds the file with the current
                // version, or with "1.0" if that version is empty.
                var directory = Path.GetDirectoryName(file);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                if (string.IsNullOrEmpty(CurrentVersion))
                {
                    CurrentVersion = "1.0";
                }
                File.WriteAllText(file, CurrentVersion);
            }
        }
        /// <summary>
        /// 比对版本
        /// </summary>
        /// <param name="newversion"></param>
        /// <param name="oldversion"></param>
        /// <returns></returns>
        private bool MatchVersion(string newversion, string oldversion)
        {
            // Both strings must be dot-separated integers: an empty or non-numeric segment makes
            // long.Parse throw FormatException, and a null string throws before any parsing
            // happens.
            var inputs = newversion.Split('.').Select(p => long.Parse(p)).ToArray();
            var currents = oldversion.Split('.').Select(p => long.Parse(p)).ToArray();

            // Returns true only when newversion is strictly greater, comparing segment values as
            // numbers, so "1.10" beats "1.9"; equal versions return false.
            for (int i = 0; i < inputs.Length; i++)
            {
                if (currents.Length > i)
                {
                    if (inputs[i] > currents[i])
                        return true;
                    else if (inputs[i] < currents[i])
                        return false;
                }
                else
                {
                    // Extra trailing segments in newversion count only if they are non-zero:
                    // "1.0.1" beats "1.0" but "1.0.0" does not. Extra segments in oldversion are
                    // never examined.
                    if (inputs[i] > 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// 使用FTP的登录信息
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public FtpUpdataServiceOption UseFtpLoginInfo(string userName, string password)
        {
            UserName = userName;
            Password = password;
            return this;
        }
        /// <summary>
        /// 使用安装文件名称
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public FtpUpdataServiceOption UseAppSetupName(string name)
        {
            this.AppSetupName = name ?? throw new ArgumentNullException(nameof(name));
            return this;
        }
        /// <summary>
        /// 指定当前程序启动时的版本号
        /// </summary>
        /// <param name="version"></param>
        /// <returns></returns>
        [Obsolete("此方法已经无需使用")]
        public FtpUpdataServiceOption UseCurrentVersion(string version)
        {
            var t = version ?? throw new ArgumentNullException(nameof(version));
            // Rejects letters after an optional leading v. Other characters, such as "-", pass
            // this check but then make MatchVersion throw FormatException.
            if (t.StartsWith("v", StringComparison.OrdinalIgnoreCase)) t = t.Substring(1);
            if (Regex.IsMatch(t, "[a-zA-Z]"))
            {
                throw new ArgumentException("版本号不能设置数字、点之外的字符");
            }
            //使用保存在本地的版本号
            if (MatchVersion(t, CurrentVersion))
                CurrentVersion = t;
            return this;
        }
        /// <summary>
        /// 使用FTP升级的路径
        /// </summary>
        /// <param name="ftpUri"></param>
        /// <returns></returns>
        public FtpUpdataServiceOption UseFtpUpdatePath(string ftpUri)
        {
            this.FtpUpdataServiceUri = ftpUri ?? throw new ArgumentNullException(nameof(ftpUri));
            return this;
        }
    }
}
