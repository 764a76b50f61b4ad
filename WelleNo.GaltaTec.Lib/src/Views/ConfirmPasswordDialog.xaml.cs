/*
 * A modal window that asks for a name and a password and checks them against stored records. The
 * static Mode, set before construction, picks the source. Values of 3 or more list check groups,
 * and 4 lists only those of type 三级检查. Lower values list users, filtered by rows of the 人员身份
 * dictionary, except -1, which lists every user. On confirm, the password's MD5 sum is matched
 * against stored hashes: a match fills User and sets DialogResult to true, and a miss starts
 * ErrorStoryboard. Closing resets Mode to 0, so callers must set it again before each dialog.
 */
using DevExpress.Xpf.Core;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Common;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// ConfirmPasswordDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ConfirmPasswordDialog : ThemedWindow
    {
        /// <summary>
        /// Holds the matched account and defaults to null. Callers read it after ShowDialog.
        /// </summary>
        public static readonly DependencyProperty UserProperty = DependencyProperty.Register("User", typeof(UserInfo), typeof(ConfirmPasswordDialog), new PropertyMetadata(null));

        private readonly IUserManagement userService;
        private readonly ILocalization langService;

        public UserInfo User
        {
            get { return (UserInfo)GetValue(UserProperty); }
            set { SetValue(UserProperty, value); }
        }

        /// <summary>
        /// Static, so it is shared by every instance. It is read in the constructor and in
        /// Sure_Click, and reset in Closed.
        /// </summary>
        public static int Mode { get; set; } 


        public ConfirmPasswordDialog(IUserManagement userManagement, ILocalization localization)
        {
            InitializeComponent();

            userService = userManagement;
            langService = localization;

            if (Mode >= 3)
            {
                // Sorted by Rolecode descending, so the group with the highest code becomes the
                // default selection below.
                var types = AppHost.Current.PluginProvider.Get<IService<CheckGroup>>().GetAll().OrderByDescending(p => p.Rolecode);
                UserCombobox.ItemsSource = types.Where(p => (Mode == 4 ? p.Rolecode == (int)Utility.CheckType.三级检查 : true)).Select(p => p.Name).ToList();
            }
            else
            {
                var list = AppHost.Current.PluginProvider.Get<IUserManagement>().GetAll();
                if (Mode == 1)
                {
                    // The indexed Select keeps rows 0 and 2 of the dictionary result, in GetAll
                    // order, and each contributes both Field and EN_Field. For rows A, B and C
                    // this gives A.Field, A.EN_Field, C.Field and C.EN_Field, so a role stored in
                    // either language matches.
                    var roles = AppHost.Current.PluginProvider.Get<IDataDictionaryOther>().GetAll().Where(p => p.DDTableName == "人员身份").Select(p => new string[] { p.Field, p.EN_Field })
                        .Select((p, i) =>
                        {
                            switch (i)
                            {
                                case 0: return p;
                                case 2: return p;
                                default: return null;
                            }
                        })
                        .Where(p => p != null).SelectMany(p => p).ToArray();
                    list = list.Where(p => roles.Contains(p.UserRole)).ToList();
                }
                else if (Mode != -1)
                {
                    // This branch covers Mode 0, 2 and other values except 1 and -1. It keeps only
                    // the first dictionary row's two names.
                    var roles = AppHost.Current.PluginProvider.Get<IDataDictionaryOther>().GetAll().Where(p => p.DDTableName == "人员身份").Select(p => new string[] { p.Field, p.EN_Field })
                        .Select((p, i) =>
                        {
                            switch (i)
                            {
                                case 0: return p;
                                default: return null;
                            }
                        })
                        .Where(p => p != null).SelectMany(p => p).ToArray();
                    list = list.Where(p => roles.Contains(p.UserRole)).ToList();
                }
                UserCombobox.ItemsSource = list.Select(p => p.UserName).ToList();
            }
            // Preselecting the first entry keeps SelectedItem from being null whenever the list
            // has entries.
            if (UserCombobox.Items.Count > 0) UserCombobox.SelectedIndex = 0;

            Loaded += delegate { PasswdBox.Focus(); };
            this.Closed += ConfirmPasswordDialog_Closed;
        }

        private void ConfirmPasswordDialog_Closed(object sender, EventArgs e)
        {
            Mode = 0;
        }

        private void Storyboard_Completed(object sender, EventArgs e)
        {
            // Shows the localized error message when the storyboard completes.
            MessageService.ShowError(langService.GetString("ConfirmErrorInfoString"));
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Clearing User makes a cancelled dialog give callers null together with a false
            // result.
            User = null;
            this.DialogResult = false;
            Close();
        }

        private void Sure_Click(object sender, RoutedEventArgs e)
        {
            // An empty password is rejected before any lookup, and the dialog stays open.
            if (String.IsNullOrEmpty(PasswdBox.Password))
            {
                MessageService.ShowError(langService.GetString("PleaseEnterRequiredItemsString"));
                return;
            }
            if (Mode >= 3)
            {
                var name = UserCombobox.SelectedItem as string;
                var passwd = SecurityHelper.Md5Sum(PasswdBox.Password);
                // If several groups share the name and hash, LastOrDefault takes the last one. Its
                // fields are then copied into a UserInfo, with the group Id used as UserId.
                var checkType = AppHost.Current.PluginProvider.Get<IService<CheckGroup>>().Get(p => name == p.Name && p.Password == passwd).LastOrDefault();
                if (checkType != null)
                {
                    User = new UserInfo()
                    {
                        UserId = checkType.Id,
                        Affiliation = checkType.Affiliation,
                        Password = checkType.Password,
                        PhoneNumber = checkType.Phone,
                        UserName = checkType.Name
                    };
                }
            }
            else
            {
                var name = UserCombobox.SelectedItem as string;
                var passwd = SecurityHelper.Md5Sum(PasswdBox.Password);
                // Assigns the result directly, so a failed match leaves User null and triggers the
                // check below.
                User = userService.Get(p => name == p.UserName && p.Password == passwd).LastOrDefault();
            }
            // Returning here keeps the dialog open so the user can try again.
            if (User == null)
            {
                (Resources["ErrorStoryboard"] as Storyboard).Begin();
                return;
            }
            AppHost.Current.Logger.Debug(string.Format("当前用户：{0}—{1}", UserCombobox.SelectedItem, User.UserName));

            this.DialogResult = true;
            Close();
        }

        private void PasswdBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Pressing Enter in the password box runs the same path as the confirm button. The
                // null sender and arguments are never read there.
                Sure_Click(null, null);
            }
        }
    }
}
