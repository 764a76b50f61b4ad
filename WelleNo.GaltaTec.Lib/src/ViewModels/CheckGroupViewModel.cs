/*
 * Edits the check group member list in one batch. Members are loaded from the service, while new
 * rows and removals change only the in-memory Users list until SaveCommand writes everything at
 * once. The constructor adds a password column to the table when it is missing, and subscribes to
 * each loaded member's PropertyChanged so later password edits are recorded by ID. On save, stored
 * members no longer listed are deleted, new rows get an ID and are added, and existing rows are
 * updated. Passwords pass through Md5Sum only for new rows and recorded edits.
 */
using DevExpress.Mvvm;
using WelleNo.Plugin;
using WelleNo.Plugin.Extension;
using WelleNo.GaltaTec.Lib.Api;
using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    /// <summary>
    /// 检查组人员设置
    /// </summary>
    public class CheckGroupViewModel : ViewModelBase
    {
        private readonly IService<CheckGroup> service;
        private readonly ILocalization localization;

        /// <summary>
        /// 人员
        /// </summary>
        public ObservableCollection<CheckGroup> Users { get; }

        /// <summary>
        /// 所属单位
        /// </summary>
        public IEnumerable<string> Affiliations { get; }

        /// <summary>
        /// 密码被修改过的人员ID
        /// </summary>
        private readonly HashSet<string> passwordChangedIds = new HashSet<string>();

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="service"></param>
        /// <param name="localization"></param>
        public CheckGroupViewModel(IService<CheckGroup> service, ILocalization localization)
        {
            this.service = service;
            this.localization = localization;
            // The choices come from one localized string split on semicolons, so they follow the
            // current language.
            Affiliations = localization.GetString("AffiliationsString").Split(';').ToList();
            // The column is added before GetAll, so tables without it can still be loaded and can
            // hold passwords; the check matches the exact key password.
            if (!service.Table.GetStructures().Keys.Contains("password"))
            {
                service.Table.AddColumn("password", "varchar(255)");
            }
            Users = service.GetAll().ToObservableCollection();
            // Only loaded members are subscribed; rows added later have no ID and are processed on
            // save anyway.
            foreach (var item in Users)
            {
                item.PropertyChanged += Item_PropertyChanged;
            }
        }

        /// <summary>
        /// Records which stored members had their password edited, so that save passes only those
        /// through Md5Sum; an unedited row keeps the value it was stored with.
        /// </summary>
        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Password")
                return;
            var user = sender as CheckGroup;
            // Rows without an ID are new, and save processes their password regardless.
            if (string.IsNullOrEmpty(user.Id))
                return;
            passwordChangedIds.Add(user.Id);
        }

        /// <summary>
        /// 添加人员
        /// </summary>
        public DelegateCommand AddUserCommand => new DelegateCommand(() => Users.Add(new CheckGroup()));

        /// <summary>
        /// 删除人员
        /// </summary>
        public DelegateCommand<CheckGroup> DeleteUserCommand => new DelegateCommand<CheckGroup>(p => Users.Remove(p));

        /// <summary>
        /// 保存
        /// </summary>
        public DelegateCommand<Window> SaveCommand => new DelegateCommand<Window>(w =>
        {
            // Any row with a blank name or phone stops the save before anything is written.
            if (Users.FirstOrDefault(p => string.IsNullOrWhiteSpace(p.Name) || string.IsNullOrWhiteSpace(p.Phone)) != null)
            {
                MessageService.ShowError(localization.GetString("PleaseEnterRequiredItemsString"));
                return;
            }
            // Deletes stored members whose ID no longer appears in Users; new rows have no ID yet,
            // so they can never match a stored one.
            service.GetAll().Where(p => !Users.Any(u => u.Id == p.Id)).ForEach(p => service.Delete(p));
            foreach (var item in Users)
            {
                if (item.Id.IsNullOrEmpty())
                {
                    // This is already ensured by the check above; a new row gets a fresh GUID as
                    // its ID before it is added.
                    if (!string.IsNullOrWhiteSpace(item.Name) && !string.IsNullOrWhiteSpace(item.Phone))
                    {
                        item.Id = Guid.NewGuid().ToString();
                        if (!item.Password.IsNullOrWhiteSpace())
                        {
                            item.Password = SecurityHelper.Md5Sum(item.Password);
                        }
                        service.Add(item);
                    }
                }
                else
                {
                    // A password that was edited to blank is written as it is, without passing
                    // through Md5Sum.
                    if (passwordChangedIds.Contains(item.Id) && !item.Password.IsNullOrWhiteSpace())
                    {
                        item.Password = SecurityHelper.Md5Sum(item.Password);
                    }
                    service.Update(item);
                }
            }
            w.Close();
        });
    }
}
