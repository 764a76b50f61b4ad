/*
 * Wraps a RelOrganUser link between a user and an organization for binding, with an IsChecked flag
 * for selection lists. Pass-through properties read from and write to the wrapped entity, which is
 * the only storage, so changes are visible to every holder of that entity. Setters skip the write
 * when the entity is null or the value is unchanged, and notify only their own property name. The
 * implicit conversion wraps an existing RelOrganUser in place of the empty default.
 */
using DevExpress.Mvvm;
using WelleNo.DbModels;

namespace WelleNo.Business.Model
{
    internal class RelOrganUserModel:BindableBase
    {
        private bool isChecked;

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value, nameof(IsChecked), () => RaisePropertiesChanged(nameof(IsChecked)));
        }

        /// <summary>
        /// Starts with an empty entity, so the setters below work on a freshly created model
        /// without any extra setup.
        /// </summary>
        private RelOrganUser relOrganUserInfo = new RelOrganUser();

        #region 数据实体个字段
        public RelOrganUser RelOrganUserInfo
        {
            get => relOrganUserInfo;
            set => SetProperty(ref relOrganUserInfo, value, nameof(RelOrganUserInfo), () => RaisePropertiesChanged(nameof(RelOrganUserInfo)));
        }

        /// <summary>用户组织关系标识</summary>
        public string Id
        {
            // Reads through to the entity and returns null, rather than throwing, when no entity
            // is wrapped.
            get => RelOrganUserInfo?.Id;
            set
            {
                if (RelOrganUserInfo != null && value != RelOrganUserInfo.Id)
                {
                    RelOrganUserInfo.Id = value;
                    RaisePropertiesChanged(nameof(Id));
                }
            }
        }

        /// <summary>用户标识</summary>
        public string UserId
        {
            get => RelOrganUserInfo?.Userid;
            set
            {
                // Leaves the entity untouched when it is null or already holds this value, and in
                // that case no notification fires.
                if (RelOrganUserInfo != null && value != RelOrganUserInfo.Userid)
                {
                    RelOrganUserInfo.Userid = value;
                    RaisePropertiesChanged(nameof(UserId));
                }
            }
        }

        /// <summary>机构标识</summary>
        public string OrganId
        {
            get => RelOrganUserInfo?.Organid;
            set
            {
                if (RelOrganUserInfo != null && value != RelOrganUserInfo.Organid)
                {
                    RelOrganUserInfo.Organid = value;
                    RaisePropertiesChanged(nameof(OrganId));
                }
            }
        }

        /// <summary>类型（1：归属机构  2：归口机构）</summary>
        public short Type
        {
            get => RelOrganUserInfo.Type;
            set
            {
                if (RelOrganUserInfo != null && value != RelOrganUserInfo.Type)
                {
                    RelOrganUserInfo.Type = value;
                    RaisePropertiesChanged(nameof(Type));
                }
            }
        }
        #endregion

        public static implicit operator RelOrganUserModel(RelOrganUser info)
        {
            // The initializer runs after the constructor, so the caller's entity replaces the
            // default one; a null info makes RelOrganUserInfo null, after which the string
            // properties read null and their setters do nothing.
            return new RelOrganUserModel() { RelOrganUserInfo = info };
        }
    }
}
