/*
 * Backs a dialog that creates or edits one user record. The constructor works on a fresh copy of
 * the passed user, so the caller's object stays unchanged while the dialog is open. It also fills
 * the gender, identity and affiliation choices from localized strings and a data dictionary.
 * ConfirmCommand checks the password, required fields and phone number, then passes the copy to
 * the owner's UserInfoChanged delegate. The window closes only if that delegate returns true.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.GaltaTec.Lib.Utility;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    class UserInfoViewModel : ViewModelBase
    {
        /// <summary>
        /// Assigned by the owning view model: returning true accepts the record and closes the
        /// dialog, false keeps it open for correction.
        /// </summary>
        public Func<object, UserInfo, bool> UserInfoChanged;
        public string[] GenderList { get; }
        public string[] ItentityList { get; }
        public string Password { get; set; }
        public UserInfo UserInfo { get; }
        private ILocalization Localization { get; }
        public IEnumerable<string> Affiliations { get; }

        public UserInfoViewModel(UserInfo userInfo = null)
        {
            Localization = AppHost.Current.PluginProvider.Get<ILocalization>();
            Affiliations = Localization.GetString("AffiliationsString").Split(';').ToList();
            // Copies the fields one by one so that edits in the dialog do not reach the caller's
            // object; a null argument gives a blank record.
            UserInfo = userInfo == null ? new UserInfo() : new UserInfo
            {
                UserId = userInfo.UserId,
                Email = userInfo.Email,
                Gender = userInfo.Gender,
                LoginName = userInfo.LoginName,
                Password = userInfo.Password,
                PhoneNumber = userInfo.PhoneNumber,
                Team = userInfo.Team,
                UserName = userInfo.UserName,
                UserRole = userInfo.UserRole,
                Weixin = userInfo.Weixin,
                Affiliation = userInfo.Affiliation,
            };
            // Starts equal to the record's password, so confirming without touching either field
            // passes the match check below.
            Password = UserInfo.Password;
            GenderList = Localization.GetString("GenderListString").Split(';');
            // Culture "zh-CN" contains "zh" and takes Field, while "en-US" takes EN_Field.
            ItentityList = AppHost.Current.PluginProvider.Get<Api.IDataDictionaryOther>().GetAll().Where(p => p.DDTableName == "人员身份").Select(p => System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh") ? p.Field : p.EN_Field).ToArray();
        }

        public DelegateCommand<Window> CloseCommand =>
            new DelegateCommand<Window>(p => p.Close());


        public DelegateCommand<Window> ConfirmCommand
        {
            get
            {
                return new DelegateCommand<Window>(w =>
                {
                    // Compares the record's password with the separately bound Password property,
                    // and stops before validation on any mismatch.
                    if (UserInfo.Password != Password)
                    {
                        MessageService.ShowError(System.Globalization.CultureInfo.CurrentCulture.Name.Contains("zh") ? "密码错误" : "Password Error");
                        return;
                    }
                    if (DataValidationUtility.Validate(UserInfo).IsValid)
                    {
                        // "13800000000" parses as a long and passes, while "138-0000" or an empty
                        // string fails.
                        if (long.TryParse(UserInfo.PhoneNumber, out long number) == false)
                        {
                            MessageService.ShowError(Localization.GetString("InvalidPhoneNumberString"));
                            return;
                        }

                        // With no delegate assigned the result is null, so the test below fails
                        // and the window stays open.
                        var temp = UserInfoChanged?.Invoke(this, UserInfo);
                        if (temp == true)
                            w.Close();
                    }
                    else
                    {
                        MessageService.ShowError(Localization.GetString("PleaseEnterRequiredItemsString"));
                    }
                });
            }



        }
    }
}
