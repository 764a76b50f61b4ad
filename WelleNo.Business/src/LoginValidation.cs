/*
 * Checks logins against a built-in super administrator and the user table, and keeps an encrypted
 * history of recent login names. Validation encrypts the plain password with the configured
 * PasswordEncryption before FindUser compares it with the stored value. SaveCurrentLoginName reads
 * the history through GetUserInfoHistory, moves the current user to the end and writes it back
 * encrypted.
 */
using Newtonsoft.Json;
using PWMIS.DataMap.Entity;
using WelleNo.Business.Model;
using WelleNo.DbModels;
using WelleNo.Utility.Common;
using WelleNo.Utility.Db;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace WelleNo.Business
{
    /// <summary>
    /// 默认的登录验证与登录历史
    /// </summary>
    public static class LoginValidation
    {
        /// <summary>
        /// 登录历史文件（加密的JSON，登录名到记住的口令，最后一项为最近登录的用户）
        /// </summary>
        private static string HistoryFile => Path.Combine(PathHelper.GetCurrentRootPath(), "Configs", "LoginHistory.txt");

        /// <summary>
        /// 验证登录名和口令，成功时返回用户，失败时返回null
        /// </summary>
        /// <param name="name">登录名</param>
        /// <param name="pwd">口令（明文）</param>
        /// <returns></returns>
        public static SysUserinfo Validation(string name, string pwd)
        {
            // An empty password is still checked; only a null password is rejected outright.
            if (string.IsNullOrEmpty(name) || pwd == null)
                return null;

            var option = UserLoginWindowOption.Current;
            //内置的超级管理员，不在数据库中
            if (name == option.SuperAdministratorLoginName && pwd == option.SuperAdministratorLoginPassword)
            {
                return new SysUserinfo
                {
                    Id = option.SuperAdministratorLoginName,
                    Loginname = option.SuperAdministratorLoginName,
                    Realname = option.SuperAdministratorNickName,
                    Qua = 99,
                    Status = 2
                };
            }

            // The stored password is compared in encrypted form, so this must use the same
            // PasswordEncryption that wrote the table.
            return FindUser(name, option.PasswordEncryption(pwd));
        }

        /// <summary>
        /// 按登录名和加密后的口令查找用户
        /// </summary>
        /// <param name="name">登录名</param>
        /// <param name="password">加密后的口令</param>
        /// <returns></returns>
        internal static SysUserinfo FindUser(string name, string password)
        {
            if (string.IsNullOrEmpty(name))
                return null;

            //状态由调用方判断（1首次登录，3禁用，4删除），因此这里不按状态过滤
            var user = new SysUserinfo();
            // The `&` operator joins both conditions, so a row must match both the login name and
            // the encrypted password.
            var oql = OQL.From(user)
                .Select()
                .Where(p => p.Property(user.Loginname) == name & p.Property(user.Userpassword) == password)
                .END;
            return DbHelper.QueryObject<SysUserinfo>(oql);
        }

        /// <summary>
        /// 获取登录历史
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetUserInfoHistory()
        {
            var file = HistoryFile;
            // A missing file is treated as an empty history, not an error.
            if (!File.Exists(file))
                return new Dictionary<string, string>();
            try
            {
                // The file is decrypted before parsing. Text that parses to JSON null gives null,
                // which is replaced by an empty dictionary.
                var history = JsonConvert.DeserializeObject<Dictionary<string, string>>(SecurityHelper.SDecryptString(File.ReadAllText(file)));
                return history ?? new Dictionary<string, string>();
            }
            catch (System.Exception ex)
            {
                // Any decryption or parsing failure is logged and treated as no history, so a
                // damaged file never blocks login.
                LogHelper.Error("读取登录历史出错：", ex);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 保存当前登录用户，记住口令时一并保存口令
        /// </summary>
        /// <param name="name"></param>
        /// <param name="pwd"></param>
        /// <param name="remember"></param>
        public static void SaveCurrentLoginName(string name, string pwd, bool remember)
        {
            //重建字典，使当前用户排在最后
            var history = new Dictionary<string, string>();
            // Removing the current name first keeps the Add below from throwing on a duplicate
            // key.
            GetUserInfoHistory().Where(p => p.Key != name).ToList().ForEach(p => history.Add(p.Key, p.Value));
            // Without "remember", an empty string replaces any password stored earlier for this
            // name.
            history.Add(name, remember ? pwd : "");

            var file = HistoryFile;
            // The Configs folder may not exist yet. CreateDirectory does nothing when it does.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, SecurityHelper.SEncryptString(JsonConvert.SerializeObject(history)));
        }
    }
}
