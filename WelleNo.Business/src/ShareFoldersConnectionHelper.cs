/*
 * Decides whether a folder is reachable, first opening a network session with the given account
 * when the path is a UNC share. The final answer always comes from Directory.Exists, and any
 * exception yields false.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace WelleNo.Business
{
    /// <summary>
    /// 共享文件夹连接
    /// </summary>
    public static class ShareFoldersConnectionHelper
    {
        /// <summary>
        /// Sequential layout with Unicode strings mirrors the Win32 NETRESOURCE structure for the
        /// mpr.dll call; the field order must not change.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NetResource
        {
            public int Scope;
            public int Type;
            public int DisplayType;
            public int Usage;
            public string LocalName;
            public string RemoteName;
            public string Comment;
            public string Provider;
        }

        private const int RESOURCETYPE_DISK = 1;
        /// <summary>
        /// 已用其他凭据连接到同一服务器
        /// </summary>
        private const int ERROR_SESSION_CREDENTIAL_CONFLICT = 1219;

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(ref NetResource netResource, string password, string username, int flags);

        /// <summary>
        /// 检查共享文件夹能否用给定的账户访问
        /// </summary>
        /// <param name="path">共享路径，如 \\server\share\folder</param>
        /// <param name="userName">用户名，为空时使用当前账户</param>
        /// <param name="passWord">密码</param>
        /// <returns></returns>
        public static bool connectState(string path, string userName, string passWord)
        {
            if (string.IsNullOrWhiteSpace(path))
                return false;
            try
            {
                //UNC路径且给了账户时，先用该账户建立连接
                if (!string.IsNullOrEmpty(userName) && path.StartsWith(@"\\") && Environment.OSVersion.Platform == PlatformID.Win32NT)
                {
                    // No LocalName is set, so the connection maps no drive letter. The trailing
                    // backslash is trimmed from the remote name.
                    var resource = new NetResource { Type = RESOURCETYPE_DISK, RemoteName = path.TrimEnd('\\') };
                    // Flags 0 makes the connection last only for this session. The password comes
                    // before the user name, as in the Win32 signature.
                    var result = WNetAddConnection2(ref resource, passWord, userName, 0);
                    // 0 means connected. 1219 means a session to that server already exists, so
                    // the existing one is used and Directory.Exists decides.
                    if (result != 0 && result != ERROR_SESSION_CREDENTIAL_CONFLICT)
                        return false;
                }
                // Without a user name, or for a local path, this check runs under the current
                // account alone.
                return Directory.Exists(path);
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
