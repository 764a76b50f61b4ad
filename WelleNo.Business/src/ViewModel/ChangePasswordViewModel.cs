/*
 * Lets a user set a new password for the SysUserinfo given at construction. The ChangePassword
 * command checks the two bound entries, stores the encrypted value on that same object and writes
 * it to the database, then closes the window passed as the command parameter.
 */
using System.Windows;
using DevExpress.Mvvm;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Utility.Db;

namespace WelleNo.Business.ViewModel
{
    class ChangePasswordViewModel
    {
        private readonly SysUserinfo userinfo;
        public ChangePasswordViewModel(SysUserinfo sysUserinfo)
        {
            userinfo = sysUserinfo;
            ChangePassword = new DelegateCommand<Window>(window =>
            {
                // The match check runs first, so two null or blank entries count as equal and are
                // then caught by the empty check below.
                if (Password != Password1)
                {
                    MessageService.ShowMessage("两次输入的密码不一致，请重新检查");
                    return;
                }

                if (string.IsNullOrWhiteSpace(Password))
                {
                    MessageService.ShowMessage("密码不能为空");
                    return;
                }

                userinfo.Userpassword = Model.UserLoginWindowOption.Current.PasswordEncryption(Password);
                DbHelper.Update(userinfo);
                MessageService.ShowMessage("密码已更新");
                window.Close();
            });
        }

        public string Password { get; set; }
        public string Password1 { get; set; }
        public DelegateCommand<Window> ChangePassword { get; }
    }
}
