/*
 * Edits two kinds of data-dictionary rows, survey-method rows and other rows, through a tree of
 * group names and a grid of the selected group's rows. initdata loads every row through the two
 * API interfaces into master lists and builds the tree nodes, and it also hooks Savedata to the
 * page's Closing event. A tree click runs TreeListDbClicked, which first flushes staged edits and
 * then rebuilds the grid from the master list. Row adds, deletes and cell edits are staged in two
 * maps keyed by an action prefix plus Oid, and Savedata writes them later. Moves and every tree
 * add, rename or delete call the API at once. judgeSurveyMethodsTreeClick picks which side a
 * command acts on from the last clicked node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Security.Policy;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using DevExpress.Mvvm;
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Printing;

using WelleNo.Plugin;
using WelleNo.Plugin.Extension;

using WelleNo.GaltaTec.Lib.DbModels;
using WelleNo.Business;
using WelleNo.GaltaTec.Lib.Api;

namespace WelleNo.GaltaTec.Lib.ViewModels
{
    public class DataDictionaryViewModel : ViewModelBase
    {
        #region 属性

        public DependencyProperty HeadProperty
        {
            get;
            set;
        }

        /// <summary>
        /// The column that TreeListDbClicked rebinds to IsMain or Explain and relabels. It must be
        /// assigned before any tree click, or the rebinding throws.
        /// </summary>
        public GridColumn gridColumn { get; set; }

        /// <summary>
        /// The view whose tree, grid and Closing event this class uses directly. It must be set
        /// before initdata runs.
        /// </summary>
        public Views.DataDictionaryPage page
        {
            get;
            set;
        }

        private ObservableCollection<DataDictionarySurveyMethods> _dataDictionarySurveyMethodsDataDictionaryTable;

        /// <summary>
        /// Holds only the rows of the currently selected survey-method group, ordered by SortValue.
        /// TreeListDbClicked replaces it on each group click, and Savedata's duplicate checks
        /// search only this collection.
        /// </summary>
        public ObservableCollection<DataDictionarySurveyMethods> DataDictionarySurveyMethodsDataDictionaryTable
        {
            get
            {
                return _dataDictionarySurveyMethodsDataDictionaryTable;
            }
            set
            {
                _dataDictionarySurveyMethodsDataDictionaryTable = value;
                RaisePropertyChanged(() => DataDictionarySurveyMethodsDataDictionaryTable);
            }
        }
        private ObservableCollection<DataDictionaryOther> _dataDictionaryOtherDataDictionaryTable;
        /// <summary>
        /// The counterpart for other rows. initdata hands it to the grid as the first ItemsSource.
        /// </summary>
        public ObservableCollection<DataDictionaryOther> DataDictionaryOtherDataDictionaryTable
        {
            get
            {
                return _dataDictionaryOtherDataDictionaryTable;
            }
            set
            {
                _dataDictionaryOtherDataDictionaryTable = value;
                RaisePropertyChanged(() => DataDictionaryOtherDataDictionaryTable);
            }
        }

        /// <summary>
        /// Master copy of every survey-method row loaded by initdata. Row adds and deletes keep it
        /// in step, and each group's grid table is filtered from it.
        /// </summary>
        private List<DataDictionarySurveyMethods> DataDictionarySurveyMethodsDataDictionarysList
        {get;set;}

        /// <summary>
        /// Master copy of every other row, used the same way as the survey-method list.
        /// </summary>
        private List<DataDictionaryOther> DataDictionaryOtherDataDictionarysList
        { get; set; }

        /// <summary>
        /// A flat list of tree nodes. Numbering of the other groups starts at 1, and survey-method
        /// groups are added after them.
        /// </summary>
        public ObservableCollection<ProjectObject> TreeItemsSource { get; set; } = new ObservableCollection<ProjectObject>();


        /// <summary>
        /// Staged row changes waiting for Savedata, keyed "Add", "del" or "update" plus the row's
        /// Oid. For example, editing row 12 stages it under "update12".
        /// </summary>
        private Dictionary<string, DataDictionarySurveyMethods> DataDictionarySurveyMethodsUpdatelist;

        private Dictionary<string, DataDictionaryOther> DataDictionaryOtherUpdatelist;

        /// <summary>
        /// The API for survey-method rows. Staged changes, moves and tree edits all write through
        /// it.
        /// </summary>
        private IDataDictionarySurveyMethods _APIDataDictionarySurveyMethods;

        private IDataDictionaryOther _APIDataDictionaryOther;

        /// <summary>
        /// Name of the clicked node's parent, or null for a top-level node. Set by
        /// TreeListDbClicked and read by judgeSurveyMethodsTreeClick.
        /// </summary>
        private string ParentNodeName;

        /// <summary>
        /// Name of the last clicked node. New rows from btnAdd take it as their DDTableName, and
        /// TreelistAdd and TreelistUpdate overwrite it with the typed name.
        /// </summary>
        private string thisNodeName;

        /// <summary>
        /// The tree node whose name matched the survey-method root in initdata.
        /// </summary>
        private TreeListNode tempRoot;

        /// <summary>
        /// The highest numeric Oid seen on each side. Each new row first increments its counter and
        /// then uses the value as its Oid, so with a maximum of 40 the next row gets "41".
        /// </summary>
        private int DataDictionarySurveyMethodsmaxoid;
        private int DataDictionaryOthersMaxoid;

        /// <summary>
        /// Number of distinct other group names at load. It is passed as the second node argument
        /// for survey-method groups, and TreelistAdd increments it for each new other group.
        /// </summary>
        private int otherDDTableNameCount;

        private readonly ILocalization localization;

        private readonly ILogger<DataDictionaryViewModel> logger;

        /// <summary>
        /// The last error text shown by dataUpdateCommand on each side. A message equal to it is
        /// not shown again.
        /// </summary>
        private string sameOtherMsgCache;

        private string sameMethodMsgCache;
        #endregion



        /// <summary>
        /// Only stores the dependencies. Nothing is loaded until initdata is called.
        /// </summary>
        public DataDictionaryViewModel(IDataDictionarySurveyMethods APIDataDictionarySurveyMethods, IDataDictionaryOther APIDataDictionaryOther,ILocalization localization,ILogger<DataDictionaryViewModel> logger)
        {

            this.logger = logger;
            this.localization = localization;
            this._APIDataDictionarySurveyMethods = APIDataDictionarySurveyMethods;
            this._APIDataDictionaryOther = APIDataDictionaryOther;

        }

        /// <summary>
        /// Loads both sides and builds the tree. It must run after page is set and before any
        /// command or Savedata, because those use the maps and lists created here.
        /// </summary>
        public void initdata() 
        {
            try
            {
                // GetAll results are copied into lists so that later adds and removes change only
                // these in-memory copies.
                DataDictionarySurveyMethodsDataDictionarysList = _APIDataDictionarySurveyMethods.GetAll().ToList();
                DataDictionaryOtherDataDictionarysList = _APIDataDictionaryOther.GetAll().ToList();

                // Each distinct DDTableName among other rows becomes one top-level node. For
                // example, rows in groups A, A and B give a count of 2.
                otherDDTableNameCount = DataDictionaryOtherDataDictionarysList.GroupBy(l => l.DDTableName).Count();

                DataDictionaryOtherDataDictionarysList.GroupBy(k => k.DDTableName).ForEach(p => {

                    // Each node gets the number Count + 1 when it is added, so the first group is
                    // 1, the next 2, and so on.
                    TreeItemsSource.Add(new ProjectObject(TreeItemsSource.Count + 1, 0, p.Key));

                });

                // Moves the survey-method root node to the end and renumbers the nodes after it
                // down by one. For groups A, 调查方法 and B numbered 1, 2 and 3, the loop ends with A
                // as 1, B as 2 and the root last as 3, which equals otherDDTableNameCount.
                bool isSurveyMethodsFirst = false;

                for (int i = 0; i < TreeItemsSource.Count; i++)
                {

                    // This is a substring test of the node name against the combined literal, not
                    // an exact match.
                    if("调查方法Survey method".Contains(TreeItemsSource.ElementAt(i).Name))
                    {
                        TreeItemsSource.Add(new ProjectObject(TreeItemsSource.Count + 1, 0, TreeItemsSource.ElementAt(i).Name)); 
                        TreeItemsSource.Remove(TreeItemsSource.ElementAt(i));
                        isSurveyMethodsFirst = true;
                    }

                    if (isSurveyMethodsFirst) 
                    {
                        // Once the root has been removed, each node from index i onward loses one
                        // from its ID, which closes the gap left by the root.
                        TreeItemsSource.ElementAt(i).ID -= 1;
                    }

                }


                // Searches the rendered tree nodes for the one whose content name matches the
                // survey-method root, and keeps it in tempRoot.
                page.treeListView1.Nodes.ForEach(p =>
                {
                    if("调查方法Survey method".Contains((p.Content as ProjectObject)?.Name))
                    {
                        tempRoot = p;
                    }

                });

               

                // Survey-method group nodes get otherDDTableNameCount as their second argument.
                // Per the trace above, that is the number the survey root ends up with.
                DataDictionarySurveyMethodsDataDictionarysList.GroupBy(k => k.DDTableName).ForEach(p =>
                {
                    TreeItemsSource.Add(new ProjectObject(TreeItemsSource.Count + 1, otherDDTableNameCount, p.Key));
                });

                // Both guards keep Max from throwing on an empty list, and the counter then stays
                // 0. int.Parse throws on a non-numeric Oid, and the catch below handles that.
                if (DataDictionarySurveyMethodsDataDictionarysList.Count != 0)
                {
                    DataDictionarySurveyMethodsmaxoid = DataDictionarySurveyMethodsDataDictionarysList.Max(p => int.Parse(p.Oid));
                }

                if (DataDictionaryOtherDataDictionarysList.Count != 0)
                {
                    DataDictionaryOthersMaxoid = DataDictionaryOtherDataDictionarysList.Max(p => int.Parse(p.Oid));
                }

                // The maps and the empty grid tables are created only here, after the tree is
                // built.
                DataDictionarySurveyMethodsUpdatelist = new Dictionary<string, DataDictionarySurveyMethods>();
                DataDictionaryOtherUpdatelist = new Dictionary<string, DataDictionaryOther>();
                DataDictionarySurveyMethodsDataDictionaryTable = new ObservableCollection<DataDictionarySurveyMethods>();
                DataDictionaryOtherDataDictionaryTable = new ObservableCollection<DataDictionaryOther>();
                // Any pending staged changes are written when the page closes.
                page.Closing += Savedata;
                page.DBGridControl.ItemsSource = DataDictionaryOtherDataDictionaryTable;
            }
            catch (Exception ex)
            {
                // Any failure is only logged. The steps after the failing one do not run, so the
                // maps can stay null and Savedata is not hooked to Closing.
                logger.Error(ex);
            }
        }


        /// <summary>
        /// s选择发生改变
        /// </summary>
        public DelegateCommand<TreeListControl> OnSelctionChanged
        {
            // Each read of this property builds a new command. It only reads the selection into
            // locals and changes no view-model state.
            get
            {
                return new DelegateCommand<TreeListControl>((treeListCtl) =>
                {
                    var item = treeListCtl.SelectedItem;
                    var ss = item?.ToString();
                });
            }

        }

        /// <summary>
        /// Adds a blank row above the selected grid row in the current group. The row is staged,
        /// not written.
        /// </summary>
        public DelegateCommand<GridControl> btnAdd
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        // judgeSurveyMethodsTreeClick throws when no node has been clicked yet,
                        // and the catch below turns that into an error message.
                        if (judgeSurveyMethodsTreeClick())
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                            if (selected == null)
                            {
                                return;
                            }
                            // A selected row that belongs to the survey-method root group gets no
                            // new row.
                            if (selected.DDTableName == "调查方法")
                            {
                                return;
                            }
                            // This also returns when the selection is not in the current table.
                            int index = DataDictionarySurveyMethodsDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            // The new row's SortValue equals its new Oid number. After the next
                            // regrouping sorts by SortValue, the row takes its place from that
                            // number, not from where it was inserted.
                            DataDictionarySurveyMethodsmaxoid++;
                            var newRow = new DataDictionarySurveyMethods();
                            newRow.DDTableName = thisNodeName;
                            newRow.DDTableName_EN = selected.DDTableName_EN;
                            newRow.Field = "";
                            newRow.Oid = DataDictionarySurveyMethodsmaxoid.ToString();
                            newRow.SortValue = DataDictionarySurveyMethodsmaxoid;
                            // Dictionary.Add would throw on a repeated key. Because the Oid was
                            // just incremented, the "Add" key is new.
                            DataDictionarySurveyMethodsUpdatelist.Add("Add" + newRow.Oid, newRow);
                            // Inserting at the selected row's index places the new row above it
                            // and shifts the selection down by one.
                            DataDictionarySurveyMethodsDataDictionaryTable.Insert(index, newRow);
                            // Adding to the master list keeps the row when the user switches
                            // groups and back before saving.
                            DataDictionarySurveyMethodsDataDictionarysList.Add(newRow);
                        }
                        else
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionaryOther;
                            if (selected == null)
                            {
                                return;
                            }
                            if (selected.DDTableName == "调查方法")
                            {
                                return;
                            }
                            int index = DataDictionaryOtherDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            // Other rows also get an empty Explain. Their Oid comes from the other
                            // counter, which is independent of the survey-method counter.
                            var newRow = new DataDictionaryOther();
                            newRow.DDTableName = thisNodeName;
                            newRow.DDTableName_EN = selected.DDTableName_EN;
                            newRow.Field = "";
                            newRow.Explain = "";
                            DataDictionaryOthersMaxoid++;
                            newRow.Oid = DataDictionaryOthersMaxoid.ToString();
                            newRow.SortValue = DataDictionaryOthersMaxoid;
                            DataDictionaryOtherUpdatelist.Add("Add" + newRow.Oid, newRow);
                            DataDictionaryOtherDataDictionaryTable.Insert(index, newRow);
                            DataDictionaryOtherDataDictionarysList.Add(newRow);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Deletes the selected row after confirmation. The delete is staged under "del" plus the
        /// Oid and then removed from the grid table and the master list.
        /// </summary>
        public DelegateCommand<GridControl> btnReduce
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    if (DBGridControl.SelectedItem == null)
                    {
                        return;
                    }
                    var selectedOther = DBGridControl.SelectedItem as DataDictionaryOther;
                    // Only an other row can pass this check, so a survey-method row skips it. The
                    // substring test also covers the root's English name.
                    if (selectedOther != null && "调查方法Survey method".Contains(selectedOther.DDTableName))
                    {
                        return;
                    }
                    try
                    {
                        // The delete happens only when the user answers Yes.
                        if (MessageService.ShowQueryMessage(localization.GetString("ConfirmDeleteString"), null) == MessageBoxResult.Yes)
                        {
                            if (judgeSurveyMethodsTreeClick())
                            {
                                var selData = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                                // The cast assumes the grid holds survey-method rows whenever
                                // judgeSurveyMethodsTreeClick says so.
                                DataDictionarySurveyMethodsUpdatelist.Add("del" + selData.Oid, selData);
                                DataDictionarySurveyMethodsDataDictionaryTable.Remove(selData);
                                DataDictionarySurveyMethodsDataDictionarysList.Remove(selData);
                            }
                            else
                            {
                                var selData = DBGridControl.SelectedItem as DataDictionaryOther;
                                // A row in the "人员身份" group cannot be deleted while any user has a
                                // UserRole equal to its Field. The user-management plugin is asked
                                // for matching users first.
                                if (selData.DDTableName == "人员身份")
                                {
                                    if (AppHost.Current.PluginProvider.Get<IUserManagement>().Get(p => p.UserRole == selData.Field).Count > 0)
                                    {
                                        MessageService.ShowError(localization.GetString("DicDeleteRoleErrorString"));
                                        return;
                                    }
                                }
                                DataDictionaryOtherUpdatelist.Add("del" + selData.Oid, selData);
                                DataDictionaryOtherDataDictionaryTable.Remove(selData);
                                DataDictionaryOtherDataDictionarysList.Remove(selData);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Toggles the whole grid between editable and read-only. It sets the view flag and every
        /// column's ReadOnly and AllowEditing together.
        /// </summary>
        public DelegateCommand<GridControl> btnEdit
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        if (!DBGridControl.View.AllowEditing)
                        {
                            DBGridControl.View.AllowEditing = true;
                            DBGridControl.Columns.ForEach(p =>
                            {
                                p.ReadOnly = false;
                                p.AllowEditing = DevExpress.Utils.DefaultBoolean.True;
                            });
                        }
                        else
                        {
                            DBGridControl.View.AllowEditing = false;
                            DBGridControl.Columns.ForEach(p =>
                            {
                                p.ReadOnly = true;
                                p.AllowEditing = DevExpress.Utils.DefaultBoolean.False;
                            });
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Moves the selected row up one place. The new order is written to the API at once, unlike
        /// adds, deletes and edits.
        /// </summary>
        public DelegateCommand<GridControl> btnMoveUp
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        if (judgeSurveyMethodsTreeClick())
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                            // IndexOf returns -1 for a null or missing selection, and a row at
                            // index 0 cannot move up. Both cases return without a change.
                            int index = DataDictionarySurveyMethodsDataDictionaryTable.IndexOf(selected);
                            if (index == -1 || index == 0)
                            {
                                return;
                            }
                            var previous = DataDictionarySurveyMethodsDataDictionaryTable[index - 1];
                            // The two SortValues are swapped. For example, 5 and 58 become 58
                            // and 5.
                            var sortValue = previous.SortValue;
                            // Each of the two rows is written by its own Update call, so the swap
                            // reaches the store as two separate updates.
                            previous.SortValue = selected.SortValue;
                            _APIDataDictionarySurveyMethods.Update(previous);
                            selected.SortValue = sortValue;
                            _APIDataDictionarySurveyMethods.Update(selected);
                            // Removing the row and re-inserting it one slot earlier mirrors the
                            // swapped SortValues in the visible order.
                            DataDictionarySurveyMethodsDataDictionaryTable.RemoveAt(index);
                            index--;
                            DataDictionarySurveyMethodsDataDictionaryTable.Insert(index, selected);
                            // The row is reselected so that repeated clicks keep moving the same
                            // row.
                            DBGridControl.SelectedItem = DataDictionarySurveyMethodsDataDictionaryTable.ElementAt(index);
                        }
                        else
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionaryOther;
                            int index = DataDictionaryOtherDataDictionaryTable.IndexOf(selected);
                            if (index == -1 || index == 0)
                            {
                                return;
                            }
                            var previous = DataDictionaryOtherDataDictionaryTable[index - 1];
                            var sortValue = previous.SortValue;
                            previous.SortValue = selected.SortValue;
                            _APIDataDictionaryOther.Update(previous);
                            selected.SortValue = sortValue;
                            _APIDataDictionaryOther.Update(selected);
                            DataDictionaryOtherDataDictionaryTable.RemoveAt(index);
                            index--;
                            DataDictionaryOtherDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionaryOtherDataDictionaryTable.ElementAt(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Moves the selected row to the top by giving it a SortValue one below the first row's.
        /// </summary>
        public DelegateCommand<GridControl> btnMoveTop
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        if (judgeSurveyMethodsTreeClick())
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                            int index = DataDictionarySurveyMethodsDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            var first = DataDictionarySurveyMethodsDataDictionaryTable.First();
                            // For example, a first row with SortValue 3 gives the selection 2. If
                            // the selection is already first, its own value drops by one and it
                            // stays first.
                            selected.SortValue = first.SortValue - 1;
                            _APIDataDictionarySurveyMethods.Update(selected);
                            DataDictionarySurveyMethodsDataDictionaryTable.RemoveAt(index);
                            // Only the selected row is written. The other rows keep their
                            // SortValues.
                            index = 0;
                            DataDictionarySurveyMethodsDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionarySurveyMethodsDataDictionaryTable.ElementAt(index);
                        }
                        else
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionaryOther;
                            int index = DataDictionaryOtherDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            var first = DataDictionaryOtherDataDictionaryTable.First();
                            selected.SortValue = first.SortValue - 1;
                            _APIDataDictionaryOther.Update(selected);
                            DataDictionaryOtherDataDictionaryTable.RemoveAt(index);
                            index = 0;
                            DataDictionaryOtherDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionaryOtherDataDictionaryTable.ElementAt(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Moves the selected row to the bottom by giving it a SortValue one above the last row's.
        /// </summary>
        public DelegateCommand<GridControl> btnMoveBottom
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        if (judgeSurveyMethodsTreeClick())
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                            int index = DataDictionarySurveyMethodsDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            var last = DataDictionarySurveyMethodsDataDictionaryTable.Last();
                            // For example, a last row with SortValue 9 gives the selection 10. If
                            // the selection is already last, its own value rises by one.
                            selected.SortValue = last.SortValue + 1;
                            _APIDataDictionarySurveyMethods.Update(selected);
                            DataDictionarySurveyMethodsDataDictionaryTable.RemoveAt(index);
                            // After RemoveAt, Count is one past the last index, so Insert appends
                            // the row at the end.
                            index = DataDictionarySurveyMethodsDataDictionaryTable.Count;
                            DataDictionarySurveyMethodsDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionarySurveyMethodsDataDictionaryTable.ElementAt(index);
                        }
                        else
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionaryOther;
                            int index = DataDictionaryOtherDataDictionaryTable.IndexOf(selected);
                            if (index == -1)
                            {
                                return;
                            }
                            var last = DataDictionaryOtherDataDictionaryTable.Last();
                            selected.SortValue = last.SortValue + 1;
                            _APIDataDictionaryOther.Update(selected);
                            DataDictionaryOtherDataDictionaryTable.RemoveAt(index);
                            index = DataDictionaryOtherDataDictionaryTable.Count;
                            DataDictionaryOtherDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionaryOtherDataDictionaryTable.ElementAt(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Runs after a grid cell changes. It stages the row as an update and then warns about a
        /// blank or duplicate Field.
        /// </summary>
        public DelegateCommand<CellValueChangedEventArgs> dataUpdateCommand
        {
            get
            {
                return new DelegateCommand<CellValueChangedEventArgs>((e) =>
                {
                    try
                    {
                        if (!judgeSurveyMethodsTreeClick())
                        {
                            var updatedata = e.Row as DataDictionaryOther;
                            // The row is staged before the checks, and the indexer overwrites any
                            // earlier entry, so repeated edits leave one "update" entry.
                            // Savedata's own checks decide whether it is written.
                            DataDictionaryOtherUpdatelist["update" + updatedata.Oid] = updatedata;
                            if (string.IsNullOrWhiteSpace(updatedata.Field))
                            {
                                string msg = AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseEnterRequiredItemsString");
                                // The cache is only replaced, never cleared. The same text is
                                // shown again only after a different message has been shown in
                                // between.
                                if (msg != sameOtherMsgCache)
                                {
                                    sameOtherMsgCache = msg;
                                    MessageService.ShowError(sameOtherMsgCache);
                                }
                                return;
                            }
                            // The duplicate test searches only the current group's table and skips
                            // the edited row by reference. For example, two rows both set to "X"
                            // trigger the message "X" plus the localized text.
                            if (DataDictionaryOtherDataDictionaryTable.FirstOrDefault(p => p != updatedata && p.Field == updatedata.Field) != null)
                            {
                                string msg = updatedata.Field + AppHost.Current.PluginProvider.Get<ILocalization>().GetString("RepeatNameMsgString");
                                if (msg != sameOtherMsgCache)
                                {
                                    sameOtherMsgCache = msg;
                                    MessageService.ShowError(sameOtherMsgCache);
                                }
                                return;
                            }
                        }
                        else
                        {
                            var updatedata = e.Row as DataDictionarySurveyMethods;
                            DataDictionarySurveyMethodsUpdatelist["update" + updatedata.Oid] = updatedata;
                            if (string.IsNullOrWhiteSpace(updatedata.Field))
                            {
                                string msg = AppHost.Current.PluginProvider.Get<ILocalization>().GetString("PleaseEnterRequiredItemsString");
                                if (msg != sameMethodMsgCache)
                                {
                                    sameMethodMsgCache = msg;
                                    MessageService.ShowError(sameMethodMsgCache);
                                }
                                return;
                            }
                            if (DataDictionarySurveyMethodsDataDictionaryTable.FirstOrDefault(p => p != updatedata && p.Field == updatedata.Field) != null)
                            {
                                string msg = updatedata.Field + AppHost.Current.PluginProvider.Get<ILocalization>().GetString("RepeatNameMsgString");
                                if (msg != sameMethodMsgCache)
                                {
                                    sameMethodMsgCache = msg;
                                    MessageService.ShowError(sameMethodMsgCache);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Moves the selected row down one place by swapping SortValues with the next row, writing
        /// both rows at once.
        /// </summary>
        public DelegateCommand<GridControl> btnMoveDown
        {
            get
            {
                return new DelegateCommand<GridControl>((DBGridControl) =>
                {
                    try
                    {
                        if (judgeSurveyMethodsTreeClick())
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionarySurveyMethods;
                            int index = DataDictionarySurveyMethodsDataDictionaryTable.IndexOf(selected);
                            // The last row and a missing or null selection both return without a
                            // change.
                            if (index == -1 || index == DataDictionarySurveyMethodsDataDictionaryTable.Count - 1)
                            {
                                return;
                            }
                            var next = DataDictionarySurveyMethodsDataDictionaryTable[index + 1];
                            var sortValue = next.SortValue;
                            next.SortValue = selected.SortValue;
                            _APIDataDictionarySurveyMethods.Update(next);
                            selected.SortValue = sortValue;
                            _APIDataDictionarySurveyMethods.Update(selected);
                            DataDictionarySurveyMethodsDataDictionaryTable.RemoveAt(index);
                            index++;
                            DataDictionarySurveyMethodsDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionarySurveyMethodsDataDictionaryTable.ElementAt(index);
                        }
                        else
                        {
                            var selected = DBGridControl.SelectedItem as DataDictionaryOther;
                            int index = DataDictionaryOtherDataDictionaryTable.IndexOf(selected);
                            if (index == -1 || index == DataDictionaryOtherDataDictionaryTable.Count - 1)
                            {
                                return;
                            }
                            var next = DataDictionaryOtherDataDictionaryTable[index + 1];
                            var sortValue = next.SortValue;
                            next.SortValue = selected.SortValue;
                            _APIDataDictionaryOther.Update(next);
                            selected.SortValue = sortValue;
                            _APIDataDictionaryOther.Update(selected);
                            DataDictionaryOtherDataDictionaryTable.RemoveAt(index);
                            index++;
                            DataDictionaryOtherDataDictionaryTable.Insert(index, selected);
                            DBGridControl.SelectedItem = DataDictionaryOtherDataDictionaryTable.ElementAt(index);
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Opens a dialog for a new group's Chinese and English names. When the dialog closes, the
        /// group is created on the side chosen by the last clicked node.
        /// </summary>
        public DelegateCommand<TreeListControl> TreelistAdd
        {
            get
            {
                return new DelegateCommand<TreeListControl>((treeControl) =>
                {
                    try
                    {
                        var win = new Views.ConfimTableName();
                        // The handler runs on every close of the dialog. An empty text in either
                        // box creates nothing.
                        win.Closing += (sender, e) =>
                        {
                            if (judgeSurveyMethodsTreeClick())
                            {
                                var newMethod = new DataDictionarySurveyMethods();
                                // thisNodeName takes the typed name before the blank check, so it
                                // changes even when no group is created.
                                newMethod.DDTableName = thisNodeName = win.Input.Text;
                                newMethod.DDTableName_EN = win.InputEn.Text;
                                if (newMethod.DDTableName.IsNullOrWhiteSpace() || newMethod.DDTableName_EN.IsNullOrWhiteSpace())
                                {
                                    return;
                                }
                                newMethod.Field = "";
                                DataDictionarySurveyMethodsmaxoid++;
                                newMethod.Oid = DataDictionarySurveyMethodsmaxoid.ToString();
                                // A new group starts as one blank-Field row, and it is written at
                                // once, not staged.
                                _APIDataDictionarySurveyMethods.InserttDataDictionary(newMethod);
                                DataDictionarySurveyMethodsDataDictionaryTable.Insert(0, newMethod);
                                DataDictionarySurveyMethodsDataDictionarysList.Add(newMethod);
                                // The new survey-method group node gets the next number and
                                // otherDDTableNameCount as its second argument.
                                TreeItemsSource.Add(new ProjectObject(TreeItemsSource.Count + 1, otherDDTableNameCount, newMethod.DDTableName));
                                // TreeListDbClicked reads the tree's current selection again. It
                                // flushes staged edits, resets both node names and rebuilds the
                                // grid from that selection.
                                TreeListDbClicked(treeControl);
                                return;
                            }

                            var newOther = new DataDictionaryOther();
                            newOther.DDTableName = thisNodeName = win.Input.Text;
                            newOther.DDTableName_EN = win.InputEn.Text;
                            if (newOther.DDTableName.IsNullOrWhiteSpace() || newOther.DDTableName_EN.IsNullOrWhiteSpace())
                            {
                                return;
                            }
                            newOther.Field = "";
                            newOther.EN_Field = "";
                            newOther.Explain = "";
                            DataDictionaryOthersMaxoid++;
                            newOther.Oid = DataDictionaryOthersMaxoid.ToString();
                            _APIDataDictionaryOther.InserttDataDictionary(newOther);
                            DataDictionaryOtherDataDictionaryTable.Insert(0, newOther);
                            DataDictionaryOtherDataDictionarysList.Add(newOther);
                            // Frees the number N + 1, where N is otherDDTableNameCount. For
                            // example, with N = 3, nodes 4 and 5 become 5 and 6 and the new group
                            // takes 4.
                            for (int i = 0; i < TreeItemsSource.Count; i++)
                            {
                                if (TreeItemsSource.ElementAt(i).ID > otherDDTableNameCount)
                                {
                                    TreeItemsSource.ElementAt(i).ID += 1;
                                }
                            }
                            // The new other group is added with 0 as its second argument, like the
                            // groups built in initdata.
                            TreeItemsSource.Add(new ProjectObject(otherDDTableNameCount + 1, 0, newOther.DDTableName));
                            TreeListDbClicked(treeControl);
                            // The counter rises after the grid refresh, so the next new group
                            // takes the following number.
                            otherDDTableNameCount++;
                        };
                        win.ShowDialog();
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Renames the selected group on both names, in the stored rows and on the tree node.
        /// Unlike most commands it has no try/catch, so exceptions propagate out of the command.
        /// </summary>
        public DelegateCommand<TreeListControl> TreelistUpdate
        {
            get
            {
                return new DelegateCommand<TreeListControl>((treeControl) =>
                {
                    // The node comes from the page's tree control, not from the command parameter.
                    var prjobj = page.treeListControl1.SelectedItem as ProjectObject;
                    string targetNodeName = prjobj?.Name;
                    if (targetNodeName == null)
                    {
                        return;
                    }
                    Views.ConfimTableName win = null;
                    dynamic item = null;
                    if (judgeSurveyMethodsTreeClick())
                    {
                        // The group must have at least one row in the currently loaded grid table
                        // whose Chinese or English name equals the node's name. Otherwise the
                        // command does nothing.
                        item = DataDictionarySurveyMethodsDataDictionaryTable.FirstOrDefault(p => p.DDTableName.Equals(targetNodeName) || p.DDTableName_EN.Equals(targetNodeName));
                    }
                    else
                    {
                        item = DataDictionaryOtherDataDictionaryTable.FirstOrDefault(p => p.DDTableName.Equals(targetNodeName) || p.DDTableName_EN.Equals(targetNodeName));
                    }
                    // item is dynamic so that one code path can read and set the name properties
                    // of either row type.
                    if (item == null)
                    {
                        return;
                    }
                    win = new Views.ConfimTableName(item.DDTableName, item.DDTableName_EN);
                    win.Closing += (sender, e) =>
                    {
                        if (win.Input.Text.IsNullOrWhiteSpace() || win.InputEn.Text.IsNullOrWhiteSpace())
                        {
                            return;
                        }
                        // The old Chinese name is saved before the overwrite, because it is needed
                        // to find the group's other rows in the master list.
                        string oldName = item.DDTableName as string;
                        item.DDTableName = thisNodeName = win.Input.Text;
                        item.DDTableName_EN = win.InputEn.Text;
                        var dictionaryOther = item as DataDictionaryOther;
                        if (dictionaryOther != null)
                        {
                            _APIDataDictionaryOther.Update(dictionaryOther);
                            // Every master-list row whose either name equals the old Chinese name
                            // gets both new names. ToList runs the Select, and that is what
                            // applies these assignments.
                            List<DataDictionaryOther> renamed = DataDictionaryOtherDataDictionarysList
                                .Where(p => p.DDTableName == oldName || p.DDTableName_EN == oldName)
                                .Select(p =>
                                {
                                    p.DDTableName = dictionaryOther.DDTableName;
                                    p.DDTableName_EN = dictionaryOther.DDTableName_EN;
                                    return p;
                                }).ToList();
                            // The renamed rows are then written in one Update call.
                            _APIDataDictionaryOther.Update(renamed);
                        }
                        else
                        {
                            var dictionarySurveyMethods = item as DataDictionarySurveyMethods;
                            if (dictionarySurveyMethods != null)
                            {
                                _APIDataDictionarySurveyMethods.Update(dictionarySurveyMethods);
                                List<DataDictionarySurveyMethods> renamed = DataDictionarySurveyMethodsDataDictionarysList
                                    .Where(p => p.DDTableName == oldName || p.DDTableName_EN == oldName)
                                    .Select(p =>
                                    {
                                        p.DDTableName = dictionarySurveyMethods.DDTableName;
                                        p.DDTableName_EN = dictionarySurveyMethods.DDTableName_EN;
                                        return p;
                                    }).ToList();
                                _APIDataDictionarySurveyMethods.Update(renamed);
                            }
                        }
                        // The node label follows the current UI culture. Cultures whose name
                        // contains "zh" show the Chinese text, and all others show the English
                        // text.
                        prjobj.Name = CultureInfo.CurrentCulture.Name.Contains("zh") ? win.Input.Text : win.InputEn.Text;
                    };
                    win.ShowDialog();
                });
            }
        }

        /// <summary>
        /// Deletes a whole group after confirmation. Its rows are deleted through the API at once,
        /// and its node is removed from the tree.
        /// </summary>
        public DelegateCommand<TreeListControl> TreelistReduce
        {
            get
            {
                return new DelegateCommand<TreeListControl>((treeControl) =>
                {
                    try
                    {
                        if (MessageService.ShowQueryMessage(localization.GetString("ConfirmDeleteString"), null) == MessageBoxResult.Yes)
                        {
                            if (judgeSurveyMethodsTreeClick())
                            {
                                // Only rows in the currently loaded grid table whose Chinese name
                                // equals the selected node's name are deleted. The rows are not
                                // removed here from the master list or the table.
                                DataDictionarySurveyMethodsDataDictionaryTable.ForEach(p =>
                                {
                                    if (p.DDTableName.Equals((page.treeListControl1.SelectedItem as ProjectObject).Name))
                                    {
                                        _APIDataDictionarySurveyMethods.Delete(p);
                                    }
                                });
                            }
                            else
                            {
                                DataDictionaryOtherDataDictionaryTable.ForEach(p =>
                                {
                                    if (p.DDTableName.Equals((page.treeListControl1.SelectedItem as ProjectObject).Name))
                                    {
                                        _APIDataDictionaryOther.Delete(p);
                                    }
                                });
                            }
                            // Removal uses the command parameter's selection, while the row
                            // matching above uses the page's tree control.
                            TreeItemsSource.Remove(treeControl.SelectedItem as ProjectObject);
                            // First throws on an empty tree, and the catch shows the message.
                            treeControl.SelectedItem = TreeItemsSource.First();
                        }
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Wraps TreeListDbClicked so that a failure, including a click before any selection, is
        /// shown as an error.
        /// </summary>
        public DelegateCommand<TreeListControl> OnTreeListDbClicked
        {
            get
            {
                return new DelegateCommand<TreeListControl>((treeControl) =>
                {
                    try
                    {
                        TreeListDbClicked(treeControl);
                    }
                    catch (Exception ex)
                    {
                        MessageService.ShowError(ex.Message);
                    }
                });
            }
        }

        /// <summary>
        /// Switches the grid to the clicked group. Staged changes are flushed before the tables are
        /// rebuilt.
        /// </summary>
        private void TreeListDbClicked(TreeListControl treeControl)
        {
            // Only the first selected node counts. First throws when nothing is selected, and
            // callers catch that.
            ParentNodeName = (treeControl.GetSelectedNodes().First().ParentNode?.Content as ProjectObject)?.Name;
            thisNodeName = (treeControl.GetSelectedNodes().First().Content as ProjectObject).Name;
            // Savedata's duplicate checks read the current tables, so the flush must run while the
            // old group is still loaded.
            Savedata(null, null);
            if (judgeSurveyMethodsTreeClick())
            {
                // A new collection is built from master-list rows whose Chinese or English name
                // equals the node's name, sorted by SortValue. These are the same row objects as
                // in the master list, so edits affect both.
                DataDictionarySurveyMethodsDataDictionaryTable = DataDictionarySurveyMethodsDataDictionarysList
                    .Where(p => p.DDTableName.Equals(((ProjectObject)treeControl.SelectedItem).Name) || p.DDTableName_EN.Equals(((ProjectObject)treeControl.SelectedItem).Name))
                    .OrderBy(p => p.SortValue)
                    .ToObservableCollection();
                // The shared column shows IsMain for survey methods and Explain for other rows.
                // Its header text comes from the resource with the given key.
                gridColumn.Binding = new Binding("IsMain") { Mode = BindingMode.TwoWay };
                gridColumn.SetResourceReference(BaseColumn.HeaderProperty, "ISMainString");
                // The property setter raises a change notification, and the grid's ItemsSource is
                // also set directly.
                page.DBGridControl.ItemsSource = DataDictionarySurveyMethodsDataDictionaryTable;
                return;
            }
            DataDictionaryOtherDataDictionaryTable = DataDictionaryOtherDataDictionarysList
                .Where(p => p.DDTableName.Equals(((ProjectObject)treeControl.SelectedItem).Name) || p.DDTableName_EN.Equals(((ProjectObject)treeControl.SelectedItem).Name))
                .OrderBy(p => p.SortValue)
                .ToObservableCollection();
            gridColumn.Binding = new Binding("Explain") { Mode = BindingMode.TwoWay };
            gridColumn.SetResourceReference(BaseColumn.HeaderProperty, "Notes");
            page.DBGridControl.ItemsSource = DataDictionaryOtherDataDictionaryTable;
        }

        /// <summary>
        /// Writes every staged change for both sides and then clears both maps, so a change that is
        /// skipped is dropped, not retried. Rows with a blank Field are skipped for adds and
        /// updates; their deletes are written.
        /// </summary>
        public void Savedata(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Both maps must exist, so Savedata needs initdata to have run first. It ignores its
            // arguments, which lets TreeListDbClicked call it with nulls.
            foreach (var row in DataDictionarySurveyMethodsUpdatelist)
            {
                if (!string.IsNullOrWhiteSpace(row.Value.Field) || row.Key.Contains("del"))
                {
                    // An add is skipped when another row in the current table has the same Field.
                    // Rows are compared by reference, so the staged row does not match itself.
                    if (row.Key.Contains("Add") && DataDictionarySurveyMethodsDataDictionaryTable.FirstOrDefault(p => p != row.Value && p.Field == row.Value.Field) == null)
                    {
                        _APIDataDictionarySurveyMethods.InserttDataDictionary(row.Value);
                    }
                    // A delete is written whatever the Field holds, and it is not checked for
                    // duplicates.
                    if (row.Key.Contains("del"))
                    {
                        _APIDataDictionarySurveyMethods.DeletetDataDictionary(row.Value);
                    }
                    // A row staged under both "Add" and "update" keys is inserted and then
                    // updated.
                    if (row.Key.Contains("update") && DataDictionarySurveyMethodsDataDictionaryTable.FirstOrDefault(p => p != row.Value && p.Field == row.Value.Field) == null)
                    {
                        _APIDataDictionarySurveyMethods.UpdatetDataDictionary(row.Value);
                    }
                }
            }
            // The maps are cleared after the loop, because changing a Dictionary during foreach
            // would throw.
            DataDictionarySurveyMethodsUpdatelist.Clear();

            foreach (var row in DataDictionaryOtherUpdatelist)
            {
                if (!string.IsNullOrWhiteSpace(row.Value.Field) || row.Key.Contains("del"))
                {
                    if (row.Key.Contains("Add") && DataDictionaryOtherDataDictionaryTable.FirstOrDefault(p => p != row.Value && p.Field == row.Value.Field) == null)
                    {
                        _APIDataDictionaryOther.InserttDataDictionary(row.Value);
                    }
                    if (row.Key.Contains("del"))
                    {
                        _APIDataDictionaryOther.DeletetDataDictionary(row.Value);
                    }
                    if (row.Key.Contains("update") && DataDictionaryOtherDataDictionaryTable.FirstOrDefault(p => p != row.Value && p.Field == row.Value.Field) == null)
                    {
                        _APIDataDictionaryOther.UpdatetDataDictionary(row.Value);
                    }
                }
            }
            DataDictionaryOtherUpdatelist.Clear();
        }

        /// <summary>
        /// Returns true when the last clicked node is the survey-method root or a group under it,
        /// and false for other groups.
        /// </summary>
        public bool judgeSurveyMethodsTreeClick()
        {
            if (ParentNodeName != null)
            {
                // These literals are compared exactly: the method root's names, as initdata
                // matches them.
                if (ParentNodeName.Equals("调查方法") || ParentNodeName.Equals("Survey method"))
                {
                    return true;
                }
            }
            // A top-level node counts as survey-method only when its own name is exactly one of
            // the two root names.
            if (ParentNodeName == null)
            {
                if (thisNodeName == "调查方法" || thisNodeName == "Survey method")
                {
                    return true;
                }
            }
            // Before any tree click both names are null. This shows a message and throws, so every
            // command that calls this method stops.
            if (ParentNodeName == null && thisNodeName == null)
            {
                string msg = localization.GetString("PleaseSelectDataFirsttring");
                MessageService.ShowMessage(msg);
                throw new InvalidOperationException(msg);
            }
            // A node whose parent is not the survey-method root, or a top-level node with another
            // name, counts as an other group.
            return false;
        }

    }
}
