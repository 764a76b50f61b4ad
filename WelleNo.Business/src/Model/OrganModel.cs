/*
 * Wraps a SysOrganinfo entity so an organization record can be edited through bindable properties
 * and ticked in a list through IsChecked. Each pass-through property reads from and writes to the
 * wrapped entity, which is the only storage, so edits made through the model are visible to anyone
 * holding that entity. Setters do nothing when the entity is null or the value is unchanged, and
 * each one notifies only its own property. The implicit conversion swaps in a caller's entity, so
 * the constructor defaults do not reach converted records.
 */
using DevExpress.Mvvm;
using WelleNo.DbModels;

namespace WelleNo.Business.Model
{
    public class OrganModel : BindableBase
    {
        public OrganModel()
        {
            // The field initializer runs before this constructor body, so OrganInfo is already a
            // fresh entity here and these defaults apply only to it.
            OrganInfo.Organtype = 4;
            OrganInfo.Status = 0;
        }

        private bool isChecked;

        /// <summary>
        /// Initialised here so that the constructor can set defaults and every new model starts
        /// with an entity to write into.
        /// </summary>
        private SysOrganinfo organInfo = new SysOrganinfo();

        public bool IsChecked
        {
            get => isChecked;
            set => SetProperty(ref isChecked, value, nameof(IsChecked), () => RaisePropertiesChanged(nameof(IsChecked)));
        }
        #region 数据实体个字段
        public SysOrganinfo OrganInfo {
            get => organInfo;
            set => SetProperty(ref organInfo, value, nameof(OrganInfo), () => RaisePropertiesChanged(nameof(IsChecked)));
        }

        /// <summary>机构标识</summary>
        public string Id
        {
            // Returns null, rather than throwing, when no entity is wrapped.
            get => OrganInfo?.Id;
            set
            {
                // Skips both the write and the notification when the entity is missing or already
                // holds this value, so setting an identical ID raises nothing.
                if (OrganInfo != null && value != OrganInfo.Id)
                {
                    OrganInfo.Id = value;
                    RaisePropertiesChanged(nameof(Id));
                }
            }
        }

        /// <summary>机构名称</summary>
        public string OrganName
        {
            get => OrganInfo?.Organname;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Organname)
                {
                    OrganInfo.Organname = value;
                    RaisePropertiesChanged(nameof(OrganName));
                }
            }
        }

        /// <summary>机构组织机构代码</summary>
        public string OrganCode
        {
            get => OrganInfo?.Organcode;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Organcode)
                {
                    OrganInfo.Organcode = value;
                    RaisePropertiesChanged(nameof(OrganCode));
                }
            }
        }

        /// <summary>机构状态</summary>
        public string OrganStatus
        {
            // Exposes the numeric Status as text; for example, Status 0 reads as "0".
            get => OrganInfo?.Status.ToString();
            set
            {
                short temp;
                // Accepts only text that parses as a short and differs from the current status:
                // "2" sets Status to 2, while "", "abc" or "70000" (outside the short range) are
                // ignored without any error.
                if (OrganInfo != null && !string.IsNullOrEmpty(value) && value != OrganInfo.Status.ToString() && short.TryParse(value, out temp))
                {
                    OrganInfo.Status = temp;
                    RaisePropertiesChanged(nameof(OrganStatus));
                }
            }
        }

        /// <summary>父级</summary>
        public string ParentOrgan
        {
            get => OrganInfo?.Parentid;
            set
            {
                // Only the parent ID string is stored; this setter does no lookup or check on the
                // parent record.
                if (OrganInfo != null && value != OrganInfo.Parentid)
                {
                    OrganInfo.Parentid = value;
                    RaisePropertiesChanged(nameof(ParentOrgan));
                }
            }
        }

        /// <summary>排序值</summary>
        public short SortValue
        {
            get => OrganInfo.Sortvalue;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Sortvalue)
                {
                    OrganInfo.Sortvalue = value;
                    RaisePropertiesChanged(nameof(SortValue));
                }
            }
        }

        /// <summary>区域标识</summary>
        public string District
        {
            get => OrganInfo?.District;
            set
            {
                if (OrganInfo != null && value != OrganInfo.District)
                {
                    OrganInfo.District = value;
                    RaisePropertiesChanged(nameof(District));
                }
            }
        }

        /// <summary>机构类型</summary>
        public int OrganType
        {
            get => OrganInfo.Organtype;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Organtype)
                {
                    OrganInfo.Organtype = value;
                    RaisePropertiesChanged(nameof(OrganType));
                }
            }
        }

        /// <summary>联系方式</summary>
        public string Contact
        {
            get => OrganInfo?.Contact;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Contact)
                {
                    OrganInfo.Contact = value;
                    RaisePropertiesChanged(nameof(Contact));
                }
            }
        }

        /// <summary>地址</summary>
        public string Address
        {
            get => OrganInfo?.Address;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Address)
                {
                    OrganInfo.Address = value;
                    RaisePropertiesChanged(nameof(Address));
                }
            }
        }

        /// <summary>管理人</summary>
        public string Manager
        {
            get => OrganInfo?.Manager;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Manager)
                {
                    OrganInfo.Manager = value;
                    RaisePropertiesChanged(nameof(Manager));
                }
            }
        }

        public string Organdescription
        {
            get => OrganInfo?.Organdescription;
            set
            {
                if (OrganInfo != null && value != OrganInfo.Organdescription)
                {
                    OrganInfo.Organdescription = value;
                    RaisePropertiesChanged(nameof(Organdescription));
                }
            }
        }
        #endregion

        public static implicit operator OrganModel(SysOrganinfo info)
        {
            // The object initializer runs after the constructor, so the caller's entity replaces
            // the default one, along with its Organtype 4 and Status 0; a null info leaves
            // OrganInfo null.
            return new OrganModel() { OrganInfo = info };
        }
    }
}
