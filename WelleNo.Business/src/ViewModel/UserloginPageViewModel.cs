/*
 * Backs the login page by filling the name and password from saved login history, checking the
 * entered credentials through the delegates on UserLoginWindowOption.Current, and recording a
 * successful login. Before validation it loads the encrypted database connection settings into
 * DbHelper.DbInfo, which the log view model checks before it queries. Success and cancel both end
 * with the same messenger message, keyed by the login page's type name.
 */
namespace WelleNo.Business.ViewModel
{
    using System;
    using System.Linq;
    using DevExpress.Mvvm;
    using System.Windows.Input;
    using WelleNo.Business.View;
    using System.Collections.Generic;
    using WelleNo.Utility.Db;
    using WelleNo.Utility.Common;
    using Newtonsoft.Json;
    using WelleNo.Plugin;
    using WelleNo.Business.Model;
    using WelleNo.Business.Service;
    using System.IO;

    public class UserloginPageViewModel : ViewModelBase {

        private string _userName;

        private string _password;

        private bool _isRemember;

        private Dictionary<string, string> _nameDic = new Dictionary<string, string>();

        private List<string> _nameList = new List<string>();

        public UserloginPageViewModel() {

            // History maps each remembered user name to a stored password; an empty stored
            // password is read as not remembered.
            NameDic = LoginValidation.GetUserInfoHistory();

            if (NameDic.Keys.Count > 0) {

                NameList = NameDic.Keys.ToList();

                // The last key in the dictionary's enumeration order becomes the preselected user.
                UserName = NameList[NameList.Count - 1];

                Password = NameDic[UserName];

                IsRemeber = string.IsNullOrEmpty(Password) ? false : true;
            }
            else {
                UserName = "";
                Password = "";
                IsRemeber = false;
            }
        }

        public string UserName
        {
            get { return this._userName; }
            set { this._userName = value; RaisePropertyChanged(nameof(UserName)); }
        }

        public string Password
        {
            get { return this._password; }
            set { this._password = value; RaisePropertyChanged(nameof(Password)); }
        }

        public bool IsRemeber
        {
            get { return this._isRemember; }
            set { this._isRemember = value; RaisePropertyChanged(nameof(IsRemeber)); }
        }

        public List<string> NameList
        {
            get { return this._nameList; }
            set { this._nameList = value; RaisePropertyChanged(nameof(NameList)); }
        }

        public Dictionary<string, string> NameDic
        {
            get { return this._nameDic; }
            set { this._nameDic = value; RaisePropertyChanged(nameof(NameDic)); }
        }

        public ICommand UserChangedCommand { get { return new DelegateCommand(UserChangedEvent); } }

        public ICommand UserLogInCommand { get { return new DelegateCommand(UserLogInEvent); } }

        public ICommand CancelCommand { get { return new DelegateCommand(CancelEvent); } }

        public ICommand DatabaseConnectCommand { get { return new DelegateCommand(DatabaseConnectEvent); } }

        public void UserChangedEvent() {
            // A null name skips the lookup, since Dictionary.TryGetValue throws on a null key.
            if (UserName == null) { return; }

            // A typed name that is not in the history gets an empty password.
            Password = NameDic.TryGetValue(UserName, out var storedPassword) ? storedPassword : "";

            IsRemeber = string.IsNullOrEmpty(Password) ? false : true;
        }

        public void UserLogInEvent() {

            try {
                if (string.IsNullOrWhiteSpace(UserName)) {
                    MessageService.ShowMessage("当前用户名称为空，请输入！");
                    return;
                }
                if (string.IsNullOrWhiteSpace(Password)) {
                    MessageService.ShowMessage("当前用户密码为空，请输入！");
                    return;
                }

                // Connection settings come from a file under the application root; without that
                // file no validation is attempted.
                var path = Path.Combine(PathHelper.GetCurrentRootPath(), @"Configs\DBConnectInfo.txt");
                if (!File.Exists(path)) {
                    MessageService.ShowMessage("未配置数据库连接信息，请配置！");
                    return;
                }
                var dbEncryptStr = File.ReadAllText(path);
                // The file holds an encrypted JSON string, which is decrypted first and then
                // deserialized into DbConnectInfo.
                DbConnectInfo dbConnectInfo = JsonConvert.DeserializeObject<DbConnectInfo>(SecurityHelper.SDecryptString(dbEncryptStr));
                // DbInfo is set globally before validation, so it stays set even when the login
                // then fails.
                DbHelper.DbInfo = dbConnectInfo;
                UserLoginWindowOption.Current.LoginStart?.Invoke();
                // Validation is delegated, and a null user means the credentials were rejected.
                SystemLoader.CurrentUser = UserLoginWindowOption.Current.LoginValidation(UserName, Password);

                if (SystemLoader.CurrentUser == null) { UserLoginWindowOption.Current.LoginFail?.Invoke(); return; }

                // History is written only after validation succeeds, with the IsRemeber flag
                // passed along with the name and password.
                LoginValidation.SaveCurrentLoginName(UserName, Password, IsRemeber);

                Messenger.Default.Send(true, nameof(UserloginPage));

                UserLoginWindowOption.Current.LoginCompleted?.Invoke();
            }
            catch (Exception ex) {
                // Any failure above, including decryption, deserialization or validation, is shown
                // and logged rather than thrown.
                MessageService.ShowError(ex.Message);
                LogHelper.Error("UserLogInEvent出错：", ex);
            }
        }

        public void CancelEvent() {

            // Sends the same message as a successful login, so receivers cannot tell cancel from
            // success by this message alone.
            Messenger.Default.Send(true, nameof(UserloginPage));
        }

        public void DatabaseConnectEvent() {

            DatabaseConnectionPage databaseConnectionPage = new DatabaseConnectionPage();
            // Modal, so the call blocks until the connection dialog closes.
            databaseConnectionPage.ShowDialog();
        }

    }
}
