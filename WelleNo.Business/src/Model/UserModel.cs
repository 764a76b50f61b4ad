/*
 * Presents one user record to a bindable view. Most properties read and write straight through to
 * a wrapped SysUserinfo, while the selection flag and the department are kept only on the model.
 * Forwarding setters write and notify only when the value differs, and they do nothing at all
 * while no record is held. The model starts with an empty SysUserinfo, and an implicit conversion
 * wraps an existing one so that it can be used as a UserModel.
 */
using System;
using WelleNo.DbModels;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    class UserModel : BindableBase
    {
        public bool IsChecked
        {
            get => isChecked;
            set { SetProperty(ref isChecked, value, nameof(IsChecked), () => RaisePropertiesChanged(nameof(IsChecked))); }
        }

        /// <summary>
        /// Unlike RoleModel, there is no lazy creation here. Assigning null keeps null, after which
        /// the forwarding properties return null or default and ignore writes.
        /// </summary>
        public SysUserinfo UserInfo
        {
            get => userInfo;
            set { SetProperty(ref userInfo, value, nameof(UserInfo), () => RaisePropertiesChanged(nameof(UserInfo)));  }
        }

        /// <summary>
        /// Only a real change is written, and the notification names this property alone rather
        /// than UserInfo.
        /// </summary>
        public string Id
        {
            get => UserInfo?.Id;
            set
            {
                if (UserInfo!=null && value != UserInfo.Id)
                {
                    UserInfo.Id = value;
                    RaisePropertiesChanged(nameof(Id));
                }
            }
        }
        public string LoginName
        {
            get => UserInfo?.Loginname;
            set
            {
                if (UserInfo != null && value != UserInfo.Loginname)
                {
                    UserInfo.Loginname = value;
                    RaisePropertiesChanged(nameof(LoginName));
                }
            }
        }
        public string UserName
        {
            get => UserInfo?.Realname;
            set
            {
                if (UserInfo != null && value != UserInfo.Realname)
                {
                    UserInfo.Realname = value;
                    RaisePropertiesChanged(nameof(UserName));
                }
            }
        }
        /// <summary>
        /// The department is stored on the model only and is never written into SysUserinfo.
        /// </summary>
        public string Department
        {
            get => department;
            set { SetProperty(ref department, value, nameof(Department), () => RaisePropertiesChanged(nameof(Department))); }
        }
        public string UserStatus
        {
            // Status is shown as decimal text; when no record is held, the result is null.
            get => UserInfo?.Status.ToString();

            set
            {
                // Null, empty or unchanged text is ignored, and any other text must parse as a
                // short. For example, "2" sets Status to 2, while "active" or "40000" leaves it as
                // it was.
                if (UserInfo != null && !string.IsNullOrEmpty(value) && value != UserInfo.Status.ToString())
                {
                    if (short.TryParse(value, out short s))
                    {
                        UserInfo.Status = s;
                         
                        RaisePropertiesChanged(nameof(UserInfo));
                    }
                }
            }
        }
        public string UserCode
        { 
            get => UserInfo?.Usercode;

            set
            {
                if (UserInfo != null && value != UserInfo.Usercode)
                {
                    UserInfo.Usercode = value;
                    RaisePropertiesChanged(nameof(UserCode));
                }
            }
        }
        /// <summary>
        /// The text is stored in Userpassword exactly as given; this class does not transform it.
        /// </summary>
        public string UserPassword
        {
            get => UserInfo?.Userpassword;

            set
            {
                if (UserInfo != null  && value != UserInfo.Userpassword)
                {
                    UserInfo.Userpassword = value;
                    RaisePropertiesChanged(nameof(UserPassword));
                }
            }
        }
        public string District
        {
            get => UserInfo?.District;

            set
            {
                if (UserInfo != null  && value != UserInfo.District)
                {
                    UserInfo.District = value;
                    RaisePropertiesChanged(nameof(District));
                }
            }
        }
        public short SortValue
        {
            // When no record is held, this returns 0 rather than null, so a bound view shows 0.
            get => UserInfo?.Sortvalue ?? default;

            set
            {
                if (UserInfo != null  && value != UserInfo.Sortvalue)
                {
                    UserInfo.Sortvalue = value;
                    RaisePropertiesChanged(nameof(SortValue));
                }
            }
        }
        public string SearchSuperoor
        {
            get => UserInfo?.Higherup;

            set
            {
                if (UserInfo != null   && value != UserInfo.Higherup)
                {
                    UserInfo.Higherup = value;
                    RaisePropertiesChanged(nameof(SearchSuperoor));
                }
            }
        }
        public string UserSex
        {
            get => UserInfo?.Usersex;

            set
            {
                if (UserInfo != null  && value != UserInfo.Usersex)
                {
                    UserInfo.Usersex = value;
                    RaisePropertiesChanged(nameof(UserSex));
                }
            }
        }
        public string TelNumber
        {
            get => UserInfo?.Phone;

            set
            {
                if (UserInfo != null   && value != UserInfo.Phone)
                {
                    UserInfo.Phone = value;
                    RaisePropertiesChanged(nameof(TelNumber));
                }
            }
        }
        public string Email
        {
            get => UserInfo?.Email;

            set
            {
                if (UserInfo != null  && value != UserInfo.Email)
                {
                    UserInfo.Email = value;
                    RaisePropertiesChanged(nameof(Email));
                }
            }
        }
        public string Address
        {
            get => UserInfo?.Address;

            set
            {
                if (UserInfo != null   && value != UserInfo.Address)
                {
                    UserInfo.Address = value;
                    RaisePropertiesChanged(nameof(Address));
                }
            }
        }
        public string Positinal
        {
            get => UserInfo?.Positional;

            set
            {
                if (UserInfo != null   && value != UserInfo.Positional)
                {
                    UserInfo.Positional = value;
                    RaisePropertiesChanged(nameof(Positinal));
                }
            }
        }
        public DateTime JoinTime
        {
            // When no record is held, this returns default(DateTime), and setting it does nothing.
            get => UserInfo?.Jointime ?? default;

            set
            {
                if (UserInfo != null  && value != UserInfo.Jointime)
                {
                    UserInfo.Jointime = value;
                    RaisePropertiesChanged(nameof(JoinTime));
                }
            }
        }
        public string Education //学历
        {
            get => UserInfo?.Education;

            set
            {
                if (UserInfo != null   && value != UserInfo.Education)
                {
                    UserInfo.Education = value;
                    RaisePropertiesChanged(nameof(Education));
                }
            }
        }
        public string Ethnicity //民族
        {
            get => UserInfo?.Ethnicity;

            set
            {
                if (UserInfo != null  && value != UserInfo.Ethnicity)
                {
                    UserInfo.Ethnicity = value;
                    RaisePropertiesChanged(nameof(Ethnicity));
                }
            }
        }

        /// <summary>
        /// department and isChecked live only on the model, so replacing UserInfo keeps their
        /// values.
        /// </summary>
        private string department;
        private bool isChecked;
        /// <summary>
        /// Because the model starts with an empty record, a freshly built model accepts writes at
        /// once.
        /// </summary>
        private SysUserinfo userInfo=new SysUserinfo();
        /// <summary>
        /// The field initializer runs first, and then the object initializer swaps in info, so the
        /// model shares info itself. Converting a null record gives a model whose getters return
        /// null, 0 or default(DateTime) and whose forwarding setters are ignored.
        /// </summary>
        public static implicit operator UserModel(SysUserinfo info)
        {
            return new UserModel { UserInfo = info };
        }
    }
}
