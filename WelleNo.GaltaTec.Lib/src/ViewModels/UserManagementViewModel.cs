/*
 * Shows the users returned by IUserManagement and runs the add, update and delete commands, each
 * opening a UserInfoPage dialog or confirmation. Add and Update register a UserInfoChanged handler
 * on the dialog's view model. The handler hashes a new or changed password with Md5Sum. It rejects
 * the record if another listed user has the same user name and the same hash. Otherwise it passes
 * the record to the service. The Users collection is changed only when the service call reports
 * success.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using WelleNo.GaltaTec.Lib.Views;
using WelleNo.Utility.Common;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class UserManagementViewModel : ViewModelBase
    {
        private UserInfo selectedUser;
        public UserInfo SelectedUser
        {
            get { return selectedUser; }
            set
            {
                // The callback raises SelectedUser again after SetProperty has stored the new
                // value.
                SetProperty(ref selectedUser, value, nameof(SelectedUser), () => RaisePropertiesChanged(nameof(SelectedUser)));
            }
        }
        private IUserManagement UserService { get; }
        private ILocalization Localization { get; }
        public ObservableCollection<UserInfo> Users { get; } = new ObservableCollection<UserInfo>();

        public UserManagementViewModel(IUserManagement userService, ILocalization localization)
        {
            Localization = localization;
            UserService = userService;
            // A null result from GetAll leaves the list empty, and SelectedUser then becomes null.
            UserService.GetAll()?.ForEach(p => Users.Add(p));
            SelectedUser = Users.FirstOrDefault();
        }

        public DelegateCommand<string> AddCommand
        {
            get
            {
                return new DelegateCommand<string>(c =>
                {
                    var uiWin = new UserInfoPage(null) { Title = c };
                    ((UserInfoViewModel)uiWin.DataContext).UserInfoChanged += (s, e) =>
                    {
                        // An empty password is stored as it is, without hashing.
                        if (string.IsNullOrEmpty(e.Password) == false)
                        {
                            var temp = SecurityHelper.Md5Sum(e.Password);
                            // A clash needs both the same UserName and the same hash, so two users
                            // with different names may share a password.
                            if (Users.FirstOrDefault(p => p.UserName == e.UserName && p.Password == temp) != null)
                            {
                                MessageService.ShowError(Localization.GetString("PasswordCannotBeDuplicatedWithOthersString"));
                                // Returning false keeps the dialog open so the user can pick
                                // another password.
                                return false;
                            }
                            e.Password = temp;
                        }
                        // Every added user gets a new GUID string as its id, replacing whatever
                        // the dialog held.
                        e.UserId = System.Guid.NewGuid().ToString();
                        if (UserService.Add(e))
                        {
                            Users.Add(e);
                        }
                        // Returns true even when Add fails, so the dialog closes while the list
                        // stays unchanged.
                        return true;
                    };
                    uiWin.ShowDialog();
                });
            }
        }
        public DelegateCommand<string> UpdateCommand
        {
            get
            {
                return new DelegateCommand<string>(c =>
                {
                    if (SelectedUser == null)
                        return;
                    // The dialog's copy starts with this stored hash. An unchanged password
                    // therefore compares equal and is not hashed a second time, while a new one is
                    // hashed.
                    var oldPasswd = SelectedUser.Password;
                    var uiWin = new UserInfoPage(SelectedUser) { Title = c };
                    ((UserInfoViewModel)uiWin.DataContext).UserInfoChanged += (s, e) =>
                    {
                        if (e.Password != oldPasswd)
                        {
                            var temp = SecurityHelper.Md5Sum(e.Password);
                            // Leaves out the edited user by UserId, so keeping its own name and
                            // password does not count as a clash.
                            if (Users.Where(p => p.UserId != e.UserId).FirstOrDefault(p => p.UserName == e.UserName && p.Password == temp) != null)
                            {
                                MessageService.ShowError(Localization.GetString("PasswordCannotBeDuplicatedWithOthersString"));
                                return false;
                            }
                            e.Password = temp;
                        }

                        if (UserService.Update(e))
                        {
                            // Puts the edited copy at the old position, so a user at index 2 stays
                            // at index 2. The selection is then cleared because it held the
                            // replaced object.
                            var index = Users.IndexOf(SelectedUser);
                            Users.Remove(SelectedUser);
                            Users.Insert(index, e);
                            SelectedUser = null;
                        }
                        return true;
                    };
                    uiWin.ShowDialog();
                });
            }
        }
        public DelegateCommand DeleteCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    if (SelectedUser == null)
                        return;
                    // The dialog title is picked by culture, as in UserInfoViewModel.
                    if (MessageService.ShowQueryMessage($"{Localization.GetString("ConfirmDeleteString")} {SelectedUser.UserName} ?", System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh")? "警告" : "Warning") == MessageBoxResult.Yes)
                    {
                        // The row and the selection are kept if the service reports failure.
                        if (UserService.Delete(SelectedUser))
                        {
                            Users.Remove(SelectedUser);
                            SelectedUser = null;
                        }
                    }
                });
            }
        }

    }
}
