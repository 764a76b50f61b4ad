/*
 * Builds an editing form at run time from the public writable properties of a class that carry a
 * DescriptionAttribute, one row per property with the description as its label. Setting Model
 * edits that object in place, while setting ModelType edits a freshly constructed instance of the
 * type. ShowTypeProperties picks the editor for each row from the property type or the description
 * text, and exposes the edited object through ModelInstance once at least one row exists. Editor
 * events write values back through reflection, with text converted by SetProperty, and conversion
 * failures are silently ignored.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;

namespace WelleNo.Controls
{
    /// <summary>
    ///     UserControlPropertyGrid.xaml 的交互逻辑
    /// </summary>
    [Obsolete("请使用UserControlPropertyGrid2")]
    public partial class UserControlPropertyGrid : UserControl
    {
        #region ModelType

        /// <summary>
        /// Each change rebuilds the rows around a new instance made with the parameterless
        /// constructor, so no existing object is edited through this path.
        /// </summary>
        public static readonly DependencyProperty ModelTypeProperty =
            DependencyProperty.Register("ModelType", typeof(Type), typeof(UserControlPropertyGrid),
                new PropertyMetadata(null, (s, e) => { ((UserControlPropertyGrid)s).ShowTypeProperties(e.NewValue as Type); }));

        public Type ModelType
        {
            set => SetValue(ModelTypeProperty, value);
            get => (Type)GetValue(ModelTypeProperty);
        }

        #endregion

        #region ModelInstance

        /// <summary>
        /// There is no change callback; ShowTypeProperties sets this value itself, and every editor
        /// writes into whatever object it holds at the time of the edit.
        /// </summary>
        public static readonly DependencyProperty ModelInstanceProperty =
            DependencyProperty.Register("ModelInstance", typeof(object), typeof(UserControlPropertyGrid),
                new PropertyMetadata(null, (s, e) =>
                {
                }));

        public object ModelInstance
        {
            set => SetValue(ModelInstanceProperty, value);
            get => GetValue(ModelInstanceProperty);
        }

        #endregion

        #region Model

        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.Register("Model", typeof(object), typeof(UserControlPropertyGrid),
                new PropertyMetadata(null, (s, e) =>
                {
                    // A null Model is ignored, so the previous rows and ModelInstance stay as they
                    // were.
                    if (e.NewValue != null) ((UserControlPropertyGrid)s).ShowTypeProperties(e.NewValue.GetType(), e.NewValue);
                }));

        public object Model
        {
            set => SetValue(ModelProperty, value);
            get => GetValue(ModelProperty);
        }

        #endregion

        public UserControlPropertyGrid()
        {
            InitializeComponent();
        }

        private void ShowTypeProperties(Type type, object model = null)
        {
            // ModelInstance is cleared first and only restored at the end, so the initial values
            // assigned to editors while rows are built are not written back to an object.
            ModelInstance = null;
            // Non-class types and null return before the panel is cleared, so rows from an earlier
            // call remain on screen.
            if (!(type?.IsClass ?? false)) return;
            StackPanelRoot.Children.Clear();
            object typeInstance = null;
            try
            {
                // A supplied model is edited in place; otherwise the type needs a public
                // parameterless constructor, and if construction throws the method leaves the
                // already cleared panel empty.
                typeInstance = model ?? Activator.CreateInstance(type);
            }
            catch (Exception)
            {
                return;
            }

            // Rows follow the order GetProperties returns, and inherited Description attributes
            // also qualify a property.
            type.GetProperties()
                .Where(p => p.CanWrite)
                .Where(p => p.GetCustomAttributes(typeof(DescriptionAttribute), true)?.FirstOrDefault() != null)
                .ToList().ForEach(p =>
                {
                    var g = new Grid();
                    // The 1:3 star split gives the label a quarter of the row width and the editor
                    // the rest.
                    g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                    g.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
                    var tb = new TextBlock
                    {
                        HorizontalAlignment = HorizontalAlignment.Right,
                        VerticalAlignment = VerticalAlignment.Center,
                        Text = (p.GetCustomAttributes(typeof(DescriptionAttribute), true)?.First() as DescriptionAttribute)?.Description
                    };
                    g.Children.Add(tb);
                    StackPanelRoot.Children.Add(g);
                    if (typeof(bool).IsAssignableFrom(p.PropertyType) || typeof(bool?).IsAssignableFrom(p.PropertyType))
                    {
                        var checkbox = new CheckBox
                        {
                            Margin = new Thickness(12, 6, 0, 6),
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        Grid.SetColumn(checkbox, 1);
                        g.Children.Add(checkbox);
                        // Both bool and bool? values unbox into bool?, so a null property shows an
                        // unchecked box.
                        checkbox.IsChecked = (bool?)p.GetValue(typeInstance);
                        // A null checkbox state is written as false.
                        checkbox.Click += (s, e) => { if (ModelInstance != null) p.SetValue(ModelInstance, checkbox.IsChecked.GetValueOrDefault()); };
                    }
                    else if (typeof(Enum).IsAssignableFrom(p.PropertyType))
                    {
                        var propertyvalue = new ComboBox
                        {
                            Margin = new Thickness(12, 6, 0, 6),
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        Grid.SetColumn(propertyvalue, 1);
                        g.Children.Add(propertyvalue);
                        // Items are the enum's member names, and the selected name is parsed back
                        // to the enum value on change.
                        var names = Enum.GetNames(p.PropertyType).ToList();
                        names.ForEach(r => { propertyvalue.Items.Add(r); });
                        propertyvalue.SelectionChanged += (s, e) =>
                        {
                            if (!(propertyvalue.SelectedItem is string str)) return;
                            try
                            {
                                // Any failure here, including a null ModelInstance, is swallowed
                                // and the property keeps its value.
                                p.SetValue(ModelInstance, Enum.Parse(p.PropertyType, str));
                            }
                            catch (Exception)
                            {
                            }
                        };
                        // Setting SelectedIndex raises SelectionChanged while ModelInstance is
                        // still null, so that write ends in the catch above; a value that matches
                        // no name gives index -1 and no selection.
                        var value = p.GetValue(typeInstance).ToString();
                        propertyvalue.SelectedIndex = names.IndexOf(value);
                    }
                    else if (tb.Text.Contains("密") && tb.Text.Contains("码"))
                    {
                        var textbox = new PasswordBox
                        {
                            Margin = new Thickness(12, 6, 0, 6),
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        Grid.SetColumn(textbox, 1);
                        g.Children.Add(textbox);
                        // The initial password is assigned before the handler is attached, so it
                        // triggers no write.
                        textbox.Password = p.GetValue(typeInstance)?.ToString();
                        textbox.PasswordChanged += (s, e) => { SetProperty(p, ((PasswordBox)s).Password); };
                    }
                    else if (tb.Text.Contains("路径"))
                    {
                        var btn = new Button
                        {
                            Content = "点击选择",
                            MinHeight = 16,
                            Margin = new Thickness(12, 6, 0, 6),
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        Grid.SetColumn(btn, 1);
                        g.Children.Add(btn);
                        // The button shows the current value, or the prompt text when the value is
                        // null.
                        btn.Content = p.GetValue(typeInstance)?.ToString() ?? "点击选择";
                        btn.Click += (s, e) =>
                        {
                            var filter = "";
                            // Object.ToString defaults to the full type name, so the file filter
                            // depends on the instance's concrete type unless that type overrides
                            // ToString.
                            switch (typeInstance.ToString())
                            {
                                case "WelleNo.Business.Model.MDBModel":
                                    filter = "MDB文件(*.mdb)|*.mdb";
                                    break;
                                case "WelleNo.Business.Model.SpatiaLiteModel":
                                    filter = "SQLite文件(*.db,*.db3,*.sqlite,*.sqlite3)|*.db;*.db3;*.sqlite;*.sqlite3";
                                    break;
                            }

                            // Types without a matching filter get a folder picker instead of a
                            // file picker.
                            if (string.IsNullOrWhiteSpace(filter))
                            {
                                IFolderBrowserDialogService fileDialog = new FolderBrowserDialogService();
                                fileDialog.ShowDialog();
                                btn.Content = fileDialog.ResultPath;
                            }
                            else
                            {
                                IOpenFileDialogService fileDialog = new OpenFileDialogService();
                                fileDialog.Title = "选择文件路径";
                                fileDialog.Filter = filter;
                                fileDialog.ShowDialog();
                                btn.Content = fileDialog.GetFullFileName();
                            }

                            // The chosen path goes through SetProperty, so only a string property
                            // receives it.
                            SetProperty(p, (string)btn.Content);
                        };
                    }
                    else
                    {
                        var textbox = new TextBox
                        {
                            Margin = new Thickness(12, 6, 0, 6),
                            VerticalAlignment = VerticalAlignment.Center,
                            HorizontalAlignment = HorizontalAlignment.Stretch
                        };
                        Grid.SetColumn(textbox, 1);
                        g.Children.Add(textbox);
                        // The text is set before TextChanged is subscribed, so showing the initial
                        // value does not write back.
                        textbox.Text = p.GetValue(typeInstance)?.ToString();
                        textbox.TextChanged += (s, e) => { SetProperty(p, ((TextBox)s).Text); };
                    }
                });
            if (StackPanelRoot.Children.Count > 0) ModelInstance = typeInstance;
        }

        /// <summary>
        /// Converts the editor text to the property type and assigns it to ModelInstance; only
        /// string and the listed numeric types and their nullable forms are handled, and any other
        /// type is left unchanged. Parsing is culture dependent, and a failed parse leaves the old
        /// value, so for an int property the text "12a" keeps the previous number. An empty string
        /// cannot set a nullable number to null, because Parse throws on it.
        /// </summary>
        private void SetProperty(System.Reflection.PropertyInfo p, string value)
        {
            try
            {
                if (p.PropertyType == typeof(string))
                    p.SetValue(ModelInstance, value);
                else if (p.PropertyType == typeof(int) || p.PropertyType == typeof(int?))
                    p.SetValue(ModelInstance, int.Parse(value));
                else if (p.PropertyType == typeof(short) || p.PropertyType == typeof(short?))
                    p.SetValue(ModelInstance, short.Parse(value));
                else if (p.PropertyType == typeof(byte) || p.PropertyType == typeof(byte?))
                    p.SetValue(ModelInstance, byte.Parse(value));
                else if (p.PropertyType == typeof(double) || p.PropertyType == typeof(double?))
                    p.SetValue(ModelInstance, double.Parse(value));
                else if (p.PropertyType == typeof(float) || p.PropertyType == typeof(float?))
                    p.SetValue(ModelInstance, float.Parse(value));
                else if (p.PropertyType == typeof(decimal) || p.PropertyType == typeof(decimal?))
                    p.SetValue(ModelInstance, decimal.Parse(value));
            }
            catch (Exception)
            {
            }
        }
    }
}
