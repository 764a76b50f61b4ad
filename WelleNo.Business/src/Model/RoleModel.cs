/*
 * Presents one role record to a bindable view. The role fields read and write straight through to
 * a wrapped SysRoleinfo, while the selection flag and the effect range live only on the model.
 * Each forwarding setter writes to the record and notifies only when the value actually differs,
 * so the record and the view stay in step without extra events. An implicit conversion lets a
 * SysRoleinfo be used wherever a RoleModel is expected.
 */
using System;
using WelleNo.DbModels;
using DevExpress.Mvvm;

namespace WelleNo.Business.Model
{
    class RoleModel : BindableBase
    {
        public bool IsChecked
        {
            get => ischecked;
            set
            {
                // SetProperty stores the value and runs the callback only when the value differs
                // from the current one, so setting the same value again raises nothing.
                SetProperty(ref ischecked, value, nameof(IsChecked), () => RaisePropertiesChanged(nameof(IsChecked)));
            }
        }

        /// <summary>
        /// The getter creates an empty SysRoleinfo whenever none is held, including after null was
        /// assigned, so the forwarding properties below work on that fresh record rather than on
        /// null.
        /// </summary>
        public SysRoleinfo Roleinfo
        {
            get
            {
                if (roleinfo == null)
                    roleinfo = new SysRoleinfo();
                return roleinfo;
            }
            set
            {
                SetProperty(ref roleinfo, value, nameof(Roleinfo), () => RaisePropertiesChanged(nameof(Roleinfo)));
            }
        }
        public string Id
        {
            get => Roleinfo?.Id;
            set
            {
                // Only a different value is written and announced, and the notification names Id
                // alone, not Roleinfo.
                if (Roleinfo != null && value != Roleinfo.Id)
                {
                    Roleinfo.Id = value;
                    RaisePropertiesChanged(nameof(Id));
                }
            }
        }
        /// <summary>
        /// 角色名称
        /// </summary>
        public string RoleName
        {
            get => Roleinfo?.Rolename;
            set
            {
                if (Roleinfo != null && value != Roleinfo.Rolename)
                {
                    Roleinfo.Rolename = value;
                    RaisePropertiesChanged(nameof(RoleName));
                }
            }

        }
        /// <summary>
        /// 角色代码
        /// </summary>
        public string RoleCode
        {
            get => Roleinfo?.Rolecode;
            set
            {
                if (Roleinfo != null && value != Roleinfo.Rolecode)
                {
                    Roleinfo.Rolecode=value;
                    RaisePropertiesChanged(nameof(RoleCode));
                }
            }
        }
        /// <summary>
        /// 角色类型
        /// </summary>
        public string RoleType
        {
            get => Roleinfo?.Type;
            set
            {
                if (Roleinfo != null && value != Roleinfo.Type)
                {
                    Roleinfo.Type = value;
                    RaisePropertiesChanged(nameof(RoleType));
                }
            }
        }
        /// <summary>
        /// 角色说明
        /// </summary>
        public string RoleDescription
        {
            get => Roleinfo?.Roledescription;
            set
            {
                if (Roleinfo != null && value != Roleinfo.Roledescription)
                {
                    Roleinfo.Roledescription = value;
                    RaisePropertiesChanged(nameof(RoleDescription));
                }
            }
        }
        /// <summary>
        /// 是否启用
        /// </summary>
        public string RoleStatus
        {
            // Status is exposed as its decimal text so that it can be bound as a string.
            get => Roleinfo?.Status.ToString();
            set
            {
                // Null text, empty text and the current value are ignored. Any other text must
                // parse as a short: "1" sets Status to 1, while "on" or "70000" (beyond 32767)
                // leaves Status unchanged and raises nothing.
                if (Roleinfo != null && !string.IsNullOrEmpty(value) && value != Roleinfo.Status.ToString())
                {
                    if (short.TryParse(value, out short status))
                    {
                        Roleinfo.Status = status;
                        RaisePropertiesChanged(nameof(RoleStatus));
                    }
                }
            }

        }

        /// <summary>
        /// 有效范围
        /// </summary>
        public string EffectRange
        {
            get => effectRange;
            set
            {
                SetProperty(ref effectRange, value, nameof(EffectRange), () => RaisePropertiesChanged(nameof(EffectRange)));
            }
        }
        /// <summary>
        /// The effect range is held only on the model and is never copied into SysRoleinfo.
        /// </summary>
        private string effectRange;


        /// <summary>
        /// 是不是选中
        /// </summary>
        private bool ischecked;

        /// <summary>
        /// 角色信息
        /// </summary>

        private SysRoleinfo roleinfo;
        /// <summary>
        /// The model keeps a reference to the given record, so edits through its properties change
        /// that same SysRoleinfo. A null record is replaced by an empty one on first read.
        /// </summary>
        public static implicit operator RoleModel(SysRoleinfo info)
        {
            return new RoleModel { Roleinfo = info };
        }

    }
}
