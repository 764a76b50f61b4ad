/*
 * Turns a list of WizardPageItem models into a DevExpress wizard. On the first Loaded, each item
 * is wrapped in a WizardPage whose header, title, content and Back/Next/Finish flags are one-way
 * bound to the item. Before wrapping, the item's flags are set from its position: only the first
 * page gets Next, only the last gets Back and Finish, and the middle pages get Back and Next. The
 * wizard's Finish event is passed on through this control's Finish event with the same arguments.
 */
using DevExpress.Xpf.Controls;
using DevExpress.Xpf.Core.Native;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace WelleNo.Controls
{
    /// <summary>
    /// UserControlWizard.xaml 的交互逻辑
    /// </summary>
    public partial class UserControlWizard : ItemsControl
    {
        /// <summary>
        /// Registered under the name "ItemsSource" while the CLR wrapper is Items; each wizard
        /// gets its own collection instance in the constructor.
        /// </summary>
        public static readonly DependencyProperty WizardPagesProperty = DependencyProperty.Register(
        "ItemsSource",
        typeof(WizardPageCollection), typeof(UserControlWizard), new PropertyMetadata(new WizardPageCollection()));

        public WizardPageCollection Items
        {
            get
            {
                return (WizardPageCollection)GetValue(WizardPagesProperty);
            }
            set
            {
                SetValue(WizardPagesProperty, value);
            }
        }

        public UserControlWizard()
        {
            // The default value in PropertyMetadata is a single object shared by all instances, so
            // without this every wizard would add pages to the same collection.
            SetValue(WizardPagesProperty, new WizardPageCollection());
            InitializeComponent();
            // Pages are built on the first Loaded; later changes to Items are not reflected, and
            // a second Loaded keeps the pages already built.
            Loaded += (s, e) =>
            {
                if (Wizard.Items.Count > 0) return;
                var wizardPages = Items.ToList();
                // A single page gets only Finish, with neither Back nor Next set here.
                if (wizardPages.Count == 1)
                {
                    wizardPages.First().ShowFinish = true;
                    wizardPages.First().AllowFinish = true;
                    Wizard.Items.Add(BuildPages(wizardPages.First()));
                }
                else if (wizardPages.Count > 1)
                {
                    // The flags are written onto the caller's items and only ever set to true, so
                    // a flag the caller already set to true stays on, for example ShowBack on the
                    // first item.
                    wizardPages.First().ShowNext = true;
                    wizardPages.First().AllowNext = true;
                    Wizard.Items.Add(BuildPages(wizardPages.First()));

                    wizardPages.Last().ShowBack = true;
                    wizardPages.Last().AllowBack = true;
                    wizardPages.Last().ShowFinish = true;
                    wizardPages.Last().AllowFinish = true;
                    Wizard.Items.Add(BuildPages(wizardPages.Last()));

                    // List.Remove drops the first match, and WizardPageItem keeps reference
                    // equality from ContentControl. With exactly two pages the list is then empty
                    // and the loop adds nothing.
                    wizardPages.Remove(wizardPages.First());
                    wizardPages.Remove(wizardPages.Last());

                    // Inserting in reverse order at index 1 keeps the original order. For
                    // [A,B,C,D] the wizard holds [A,D], the middle pages reversed are [C,B],
                    // inserting C gives [A,C,D] and inserting B gives [A,B,C,D].
                    wizardPages.Reverse();
                    foreach (var item in wizardPages)
                    {
                        item.ShowBack = true;
                        item.ShowNext = true;
                        item.AllowBack = true;
                        item.AllowNext = true;
                        Wizard.Items.Insert(1, BuildPages(item));
                    }
                }
            };
        }

        /// <summary>
        /// 点击结束时进行处理
        /// </summary>
        public event EventHandler<CancelEventArgs> Finish;

        /// <summary>
        /// Binds nine page properties one-way to the item set as DataContext. Each path is the
        /// dependency property's name without "Property": ShowBackProperty binds to ShowBack, and
        /// ContentProperty binds to the item's Content. The Cancel button is always hidden.
        /// </summary>
        private WizardPage BuildPages(object dataContext)
        {
            var page = new WizardPage()
            {
                ShowCancel = false,
            };
            new List<DependencyProperty>()
            {
                HeaderedSelectorItemBase<Wizard, WizardPage>.HeaderProperty,
                WizardPage.TitleProperty,
                ContentControl.ContentProperty,
                WizardPage.ShowBackProperty,
                WizardPage.ShowFinishProperty,
                WizardPage.ShowNextProperty,
                WizardPage.AllowFinishProperty,
                WizardPage.AllowNextProperty,
                WizardPage.AllowBackProperty
            }.ForEach(p => page.SetBinding(p, new Binding
            {
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Path = new PropertyPath(p.Name.Replace("Property", ""))
            }));
            page.DataContext = dataContext;
            return page;
        }

        /// <summary>
        /// The wizard's own CancelEventArgs is passed on, so a Cancel set by a Finish handler is
        /// seen by the wizard that raised the event.
        /// </summary>
        private void Wizard_Finish(object sender, CancelEventArgs e)
        {
            this.Finish?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Model for one wizard page. Its Content becomes the page content through the binding in
    /// BuildPages.
    /// </summary>
    public class WizardPageItem : ContentControl, INotifyPropertyChanged
    {
        private string header;
        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged,
        /// so bound pages pick up the change.
        /// </summary>
        public string Header
        {
            get => header;
            set
            {
                this.header = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Header)));
            }
        }

        private string title;
        public string Title
        {
            get => title;
            set
            {
                this.title = value;
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title)));
            }
        }

        /// <summary>
        /// These flags raise no change notification, so the bound page reads them only when the
        /// binding is created in BuildPages; later changes do not reach it.
        /// </summary>
        public bool AllowBack { get; set; }
        public bool AllowFinish { get; set; }
        public bool AllowNext { get; set; }
        public bool ShowBack { get; set; }
        public bool ShowFinish { get; set; }
        public bool ShowNext { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>
    /// Although observable, items added or removed after the first Loaded do not change the pages.
    /// </summary>
    public class WizardPageCollection : System.Collections.ObjectModel.ObservableCollection<WizardPageItem>
    {
    }
}
