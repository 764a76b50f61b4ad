/*
 * Implements a search box that filters a popup list of suggestions as the user types and writes
 * the chosen item's text back into the box. ItemsSource keeps the full list in originItems, while
 * ListView.ItemsSource holds the current filtered view. TextBox_TextChanged drives filtering
 * through MatchItems and the overridable OnMatchItem. Arrow keys move the highlight, and Enter or
 * a mouse click ends in OnSelectionChanged. That method fills the text box, restores the full
 * list, syncs SelectedIndex and SelectedItem and raises SelectionChanged. The canShowPopup flag
 * makes the text change caused by a selection close the popup instead of filtering again.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace WelleNo.Controls
{
    /// <summary>
    /// 用户控件-自动推荐搜索框
    /// </summary>
    public partial class UserControlAutoSuggestBox : UserControl
    {
        public UserControlAutoSuggestBox()
        {
            InitializeComponent();
            // Registered with handledEventsToo set, so arrow and Enter keys still reach this
            // handler when the text box has already marked them handled.
            TextBox.AddHandler(KeyDownEvent, new KeyEventHandler(TextBox_KeyDown), true);
        }

        /// <summary>
        /// 输入框文本
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// 输入框文本
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(UserControlAutoSuggestBox), new PropertyMetadata("",(s,e)=>
            {
                ((UserControlAutoSuggestBox)s).TextBox.Text = e.NewValue as string;
            }));


        /// <summary>
        /// 允许空值
        /// </summary>
        public bool AllowNull
        {
            get { return (bool)GetValue(AllowNullProperty); }
            set { SetValue(AllowNullProperty, value); }
        }
        /// <summary>
        /// 允许空值
        /// </summary>
        public static readonly DependencyProperty AllowNullProperty =
            DependencyProperty.Register("AllowNull", typeof(bool), typeof(UserControlAutoSuggestBox), new PropertyMetadata(false));


        /// <summary>
        /// 推荐项模板
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }
        /// <summary>
        /// 推荐项模板
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(UserControlAutoSuggestBox), new PropertyMetadata(null,(s,e)=>
            {
                ((UserControlAutoSuggestBox)s).ListView.ItemTemplate = (DataTemplate)e.NewValue;
            }));


        /// <summary>
        /// 推荐项样式
        /// </summary>
        public Style ItemContainerStyle
        {
            get { return (Style)GetValue(ItemContainerStyleProperty); }
            set { SetValue(ItemContainerStyleProperty, value); }
        }
        /// <summary>
        /// 推荐项样式
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(UserControlAutoSuggestBox), new PropertyMetadata(null, (s, e) =>
            {
                ((UserControlAutoSuggestBox)s).ListView.ItemContainerStyle = (Style)e.NewValue;
            }));


        /// <summary>
        /// Cleared just before a selection writes into the text box, so the next TextChanged closes
        /// the popup and skips filtering; that handler then sets it back to true.
        /// </summary>
        private bool canShowPopup = true;
        /// <summary>
        /// Full unfiltered source taken from ItemsSource; filtering only replaces
        /// ListView.ItemsSource, and a selection or an emptied box restores the list from here.
        /// </summary>
        private IEnumerable originItems;

        /// <summary>
        /// 数据源
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// 数据源
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(UserControlAutoSuggestBox), new PropertyMetadata(null,(s,e)=>
            {
                ((UserControlAutoSuggestBox)s).originItems = (IEnumerable)e.NewValue;
                ((UserControlAutoSuggestBox)s).ListView.ItemsSource = (IEnumerable)e.NewValue;
            }));


        /// <summary>
        /// 搜索参数
        /// </summary>
        public string TextMemberPath
        {
            get { return (string)GetValue(TextMemberPathProperty); }
            set { SetValue(TextMemberPathProperty, value); }
        }
        /// <summary>
        /// 搜索参数
        /// </summary>
        public static readonly DependencyProperty TextMemberPathProperty =
            DependencyProperty.Register("TextMemberPath", typeof(string), typeof(UserControlAutoSuggestBox), new PropertyMetadata(null));


        /// <summary>
        /// 选择项索引
        /// </summary>
        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }
        /// <summary>
        /// 选择项索引
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(UserControlAutoSuggestBox), new PropertyMetadata(-1,(s,e)=>
            {
                // Acts only when the index differs from the list's own. OnSelectionChanged sets
                // SelectedIndex from the list's index, so it does not re-enter here.
                if ((int)e.NewValue != ((UserControlAutoSuggestBox)s).ListView.SelectedIndex)
                {
                    ((UserControlAutoSuggestBox)s).ListView.SelectedIndex = (int)e.NewValue;
                    ((UserControlAutoSuggestBox)s).OnSelectionChanged(((UserControlAutoSuggestBox)s).ListView.SelectedItem);
                }
            }));

        /// <summary>
        /// 选择项
        /// </summary>
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        /// <summary>
        /// 选择项
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(UserControlAutoSuggestBox), new PropertyMetadata(null, (s, e) =>
            {
                // Comparison is by reference; an item assigned from outside that the list has not
                // selected goes through OnSelectionChanged, while the assignment made inside that
                // method already matches and is skipped.
                if (e.NewValue != ((UserControlAutoSuggestBox)s).ListView.SelectedItem)
                {
                    ((UserControlAutoSuggestBox)s).OnSelectionChanged(e.NewValue);
                }
            }));

        /// <summary>
        /// 选择变化事件
        /// </summary>
        public event EventHandler<object> SelectionChanged;

        /// <summary>
        /// 键盘事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // With no suggestions shown the keys are ignored.
            if (ListView.Items == null || ListView.Items.Count == 0)
            {
                return;
            }
            if (e.Key == Key.Down)
            {
                // Down wraps from the last item to the first; with 3 items, index 2 goes to 0 and
                // no selection (-1) goes to 0.
                ListView.SelectedIndex = ListView.SelectedIndex == ListView.Items.Count - 1 ? 0 : ListView.SelectedIndex + 1;
                ListView.ScrollIntoView(ListView.SelectedItem);
            }
            else if (e.Key == Key.Up)
            {
                // Up wraps to the last item from the first or from no selection; with 3 items,
                // index 0 or -1 goes to 2.
                ListView.SelectedIndex = ListView.SelectedIndex <= 0 ? ListView.Items.Count - 1 : ListView.SelectedIndex - 1;
                ListView.ScrollIntoView(ListView.SelectedItem);
            }
            else if (e.Key == Key.Return)
            {
                // Enter commits only while the popup is open; with nothing highlighted, the first
                // item of the current filtered list is taken.
                if (Popup.IsOpen)
                {
                    // Cleared before the call so that the text change it causes closes the popup
                    // rather than refiltering.
                    canShowPopup = false;
                    OnSelectionChanged(ListView.SelectedItem ?? ListView.ItemsSource.Cast<object>().FirstOrDefault());
                }
            }
        }


        /// <summary>
        /// 文字补全
        /// </summary>  
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Keeps the Text property in step with what is typed.
            Text = TextBox.Text;
            e.Handled = true;
            // A text change made by a selection only closes the popup and re-arms filtering for
            // the next edit.
            if (!canShowPopup)
            {
                canShowPopup = true;
                Popup.IsOpen = false;
                return;
            }
            // Emptying the box restores the full list and hides the no-result tip. It clears the
            // selection only when AllowNull is set.
            if (string.IsNullOrEmpty(TextBox.Text))
            {
                Popup.IsOpen = false;
                ListView.ItemsSource = originItems;
                TextBlockTips.Visibility = Visibility.Hidden;
                if (AllowNull)
                {
                    SelectedItem = ItemsSource?.Cast<object>().GetType() == typeof(string) ? "" : null;
                    SelectedIndex = -1;
                }
            }
            else
            {
                Popup.IsOpen = true;
                MatchItems();
            }
        }

        /// <summary>
        /// 重写-匹配关键词
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected virtual bool OnMatchItem(object data)
        {
            // With names joined by '|', the first property that exists and is non-null decides the
            // match. For example, with Name|Code, Name = "Apple" and typed text "12", the result
            // is false and Code is never checked.
            if (TextMemberPath?.Contains("|") == true)
            {
                foreach (var path in TextMemberPath.Split('|'))
                {
                    var text = data.GetType().GetProperty(path)?.GetValue(data);
                    if (text != null)
                    {
                        return text.ToString()?.Contains(TextBox.Text)==true;
                    }
                }
            }
            else
            {
                // Without TextMemberPath the item's ToString is searched; a missing property gives
                // null and the item does not match. string.Contains makes this a case-sensitive
                // substring test.
                var text = string.IsNullOrEmpty(TextMemberPath) ? data.ToString() : data.GetType().GetProperty(TextMemberPath)?.GetValue(data);
                if (text != null)
                {
                    return text.ToString()?.Contains(TextBox.Text)==true;
                }
            }
            return false;
        }

        /// <summary>
        /// 匹配关键词
        /// </summary>
        void MatchItems()
        {
            // Nothing is filtered when the box is empty or no source is set, and an empty source
            // leaves the list and tip as they are.
            if (!string.IsNullOrEmpty(TextBox.Text) && originItems != null)
            {
                var items = originItems.Cast<object>().ToList();
                if (items.Count > 0)
                {
                    // The first item's type decides the mode for the whole list: strings are
                    // matched directly, anything else through OnMatchItem.
                    if (items.First().GetType() != typeof(string))
                    {
                        ListView.ItemsSource = items.Where(p => OnMatchItem(p)).ToList();
                    }
                    else
                    {
                        ListView.ItemsSource = items.Where(p => ((string)p).Contains(TextBox.Text)).ToList();
                    }
                    //提示-无结果
                    if (ListView.Items.Count > 0)
                    {
                        TextBlockTips.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        // Shown only when the filter leaves no items, and it quotes the searched
                        // text.
                        TextBlockTips.Visibility = Visibility.Visible;
                        TextBlockTips.Text = "没有找到与 " + TextBox.Text + " 相关的结果";
                    }
                }
            }
        }
        /// <summary>
        /// 鼠标单击选择
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListView_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // The clicked element's DataContext is taken as the item, so a click inside an item
            // template resolves to its bound data; an element without data context leaves the
            // event unhandled.
            var dataContext = ((FrameworkElement)e.OriginalSource).DataContext;
            if (dataContext != null)
            {
                e.Handled = true;
                // Clicking the item that is already selected only closes the popup.
                if (dataContext != SelectedItem)
                {
                    OnSelectionChanged(dataContext);
                }
                Popup.IsOpen = false;
            }
        }
        /// <summary>
        /// Fills the text box with the item's display text and syncs both selection properties
        /// before raising SelectionChanged; a null item does nothing.
        /// </summary>
        protected virtual void OnSelectionChanged(object dataContext)
        {
            if (dataContext == null)
            {
                return;
            }
            // Without TextMemberPath, the item's ToString fills the box.
            if (string.IsNullOrEmpty(TextMemberPath))
            {
                // Cleared before the text is written, so the TextChanged that follows closes the
                // popup instead of refiltering.
                canShowPopup = false;
                TextBox.Text = dataContext?.ToString();
                // The full list is restored before selecting, so SelectedIndex is the item's
                // position in the whole source. For example, picking B from the filtered view [B]
                // of [A, B, C] gives index 1.
                ListView.ItemsSource = originItems;
                ListView.SelectedItem = dataContext;
                // SelectedIndex is set before SelectedItem; both property callbacks then find the
                // list already matching and do not call back into this method.
                SelectedIndex = ListView.SelectedIndex;
                SelectedItem = dataContext;
                SelectionChanged?.Invoke(this, dataContext);
                Popup.IsOpen = false;
            }
            else if(TextMemberPath!=null)
            {
                if (TextMemberPath!=null && !TextMemberPath.Contains("|"))
                {
                    // With one property name, only a string value is used; a non-string or missing
                    // property changes nothing but closing the popup.
                    if (dataContext.GetType().GetProperty(TextMemberPath)?.GetValue(dataContext) is string text)
                    {
                        canShowPopup = false;
                        TextBox.Text = text;
                        ListView.ItemsSource = originItems;
                        ListView.SelectedItem = dataContext;
                        SelectedIndex = ListView.SelectedIndex;
                        SelectedItem = dataContext;
                        SelectionChanged?.Invoke(this, dataContext);
                    }
                }
                else
                {
                    // With several names, the first property holding a string supplies the text
                    // and the rest are skipped.
                    foreach (var path in TextMemberPath.Split('|'))
                    {
                        if (dataContext.GetType().GetProperty(path)?.GetValue(dataContext) is string text)
                        {
                            canShowPopup = false;
                            TextBox.Text = text;
                            ListView.ItemsSource = originItems;
                            ListView.SelectedItem = dataContext;
                            SelectedIndex = ListView.SelectedIndex;
                            SelectedItem = dataContext;
                            SelectionChanged?.Invoke(this, dataContext);
                            break;
                        }
                    }
                }
                // The popup is closed in both branches, even when no property yielded text.
                Popup.IsOpen = false;
            }
        }
    }
}
