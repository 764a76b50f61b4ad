/*
 * Backs a dialog that creates or edits one organization record. Passing an existing OrganModel
 * puts it in edit mode and starts two background lookups that fill in the display names for the
 * parent organization and the manager. Passing null starts a blank model in add mode.
 * FinishCommand checks the required fields, the parent choice and the contact number. It then sets
 * the parent id, inserts or updates the OrganInfo row, raises OrganAdded or OrganUpdated, and
 * closes the window. ManagerCommand opens a user picker whose selection events set or clear the
 * manager.
 */
using WelleNo.Business.Model;
using WelleNo.Business.Service;
using WelleNo.DbModels;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.Utility.Db;
using DevExpress.Mvvm;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using WelleNo.Business.View;

namespace WelleNo.Business.ViewModel
{
    class AddOrganViewModel : ViewModelBase
    {
        #region Member

        public OrganModel FilterOrgan { get; set; }
        /// <summary>
        /// Fixed at construction and true only when no model was given; FinishCommand uses it to
        /// choose between insert and update.
        /// </summary>
        readonly bool isAddMode;
        UserModel manager;
        OrganModel organ;
        string organmanager;
        string parentOrganName;
        public ObservableCollection<OrganModel> selectedOrgan;
        #endregion
        #region Function
        public AddOrganViewModel()
            : this(null)
        {

        }
        public AddOrganViewModel(OrganModel model)
        {
            if (model != null)
            {
                FilterOrgan = organ = model;
                // This continuation runs on the captured UI context. SelectedOrgan gets a one-item
                // collection even when the lookup returns null, and FinishCommand then rejects it
                // because that item has no Id.
                _=UserManagement.GetOrganinfoAsync(model.OrganInfo.Parentid)
                    .ContinueWith(r =>
                    {
                        SelectedOrgan = new ObservableCollection<OrganModel>() { r.Result };
                        if (r.Result != null)
                            ParentOrganName = r.Result.Organname;
                    }
                    , TaskScheduler.FromCurrentSynchronizationContext());
                // When the lookup finds a user, this sets the manager and the real name shown for
                // it; a null result leaves both unset.
                _=UserManagement.GetUserInfoAsync(model.Manager)
                    .ContinueWith(r =>
                    {
                        if (r.Result != null)
                        {
                            manager = r.Result;
                            OrganManager = r.Result.Realname;
                        }
                    }
                    );
            }
            else
            {

                organ = new OrganModel();
                isAddMode = true;
            }
            OrganStatus = new string[] { "启用", "禁用"};
            OrganType = new string[] { "公司" , "部门", "岗位"};
            CancelCommand = new DelegateCommand<Window>(p => p.Close());
            FinishCommand = new DelegateCommand<Window>(async p =>
            {
                // Name, code and status must all be non-empty, otherwise nothing is saved.
                if (!(!string.IsNullOrEmpty(Organ.OrganName) && !string.IsNullOrEmpty(Organ.OrganCode) && !string.IsNullOrEmpty(Organ.OrganStatus)))
                {
                    MessageService.ShowMessage("请补充必填参数");
                    return;
                }
                // A null collection, an empty one, or a first item without an Id all stop here.
                if (string.IsNullOrEmpty(SelectedOrgan?.FirstOrDefault()?.OrganInfo.Id))
                {
                    MessageService.ShowMessage("请选择上级组织");
                    return;
                }
                if (!string.IsNullOrEmpty(Organ.Contact))
                {
                    // The length check together with a match as long as the input means all 11
                    // characters are digits. "13800000000" passes, while "1380000000a" contains no
                    // 11-digit run, so the match is empty and the check fails.
                    if (!(Organ.Contact.Length == 11 && Regex.Match(Organ.Contact, @"[0-9]{11}").Value.Length == Organ.Contact.Length))
                    {
                        MessageService.ShowMessage("电话号码只能为11位数字");
                        return;
                    }
                }

                Organ.OrganInfo.Parentid = SelectedOrgan.FirstOrDefault().OrganInfo.Id ?? "#";
                if (isAddMode)
                {
                    // The new Id is generated from the parent id before the handlers see the model
                    // and before the row is inserted.
                    Organ.OrganInfo.Id = await UserManagement.CreateOrganIdAsync(Organ.OrganInfo.Parentid);
                    OrganAdded?.Invoke(p, Organ);
                    DbHelper.Insert(Organ.OrganInfo);
                }
                else
                {
                    DbHelper.Update(Organ.OrganInfo);
                    OrganUpdated?.Invoke(this, Organ);
                }
                p.Close();
            });
            ManagerCommand = new DelegateCommand(() =>
            {
                UserManagementPage userMgmt = new UserManagementPage() { CanEdit = false };
                if (manager != null)
                    (userMgmt.DataContext as UserManagementViewModel).Checked = new List<UserModel> { manager };
                (userMgmt.DataContext as UserManagementViewModel).ItemSelectionStatusChanged += (s, e) =>
                {
                    // Picking the user who is already the manager clears the manager, and any
                    // other pick replaces it. Here the display name comes from UserName, whereas
                    // the constructor shows Realname.
                    UserModel item = e as UserModel;
                    if (item.Id != manager?.Id)
                    {
                        manager = item;
                        Organ.Manager = manager.Id;
                        OrganManager = manager.UserName;
                    }
                    else
                    {
                        manager = null;
                        Organ.Manager = "";
                        OrganManager = "";
                    }
                };
                // The picker is modal, so the command returns only after it closes; the handler
                // above applies every selection change made while it was open.
                userMgmt.ShowDialog();
            });
        }
        #endregion
        #region Dependency Property

        public event EventHandler<OrganModel> OrganAdded;
        public event EventHandler<OrganModel> OrganUpdated;

        #endregion
        #region Property
        public ObservableCollection<OrganModel> SelectedOrgan { get => selectedOrgan; set => SetProperty(ref selectedOrgan, value,
            nameof(SelectedOrgan),()=> RaisePropertiesChanged(nameof(SelectedOrgan))); }
        public string[] OrganStatus { get; }
        public string[] OrganType { get; }
        public OrganModel Organ { get => organ; set => SetProperty(ref organ, value,
            nameof(Organ),()=> RaisePropertiesChanged(nameof(Organ))); }
        public string ParentOrganName { get => parentOrganName; set => SetProperty(ref parentOrganName, value,
            nameof(ParentOrganName), () => RaisePropertiesChanged(nameof(ParentOrganName))); }
        public string OrganManager { get => organmanager; set => SetProperty(ref organmanager, value, nameof(OrganManager), () => RaisePropertiesChanged(nameof(OrganManager))); }
        #endregion
        #region Command

        public DelegateCommand<Window> FinishCommand { get; private set; }
        public DelegateCommand<Window> CancelCommand { get; private set; }
        /// <summary>
        /// 选择管理员命令
        /// </summary>
        public DelegateCommand ManagerCommand { get; private set; }

        #endregion

    }
}
