/*
 * Backs a symbol-picking window for a map layer. An ArcGIS symbology control, wrapped by
 * SymbolCommonModel, lists the symbols of one style class, and a point, line or fill panel edits
 * the selected symbol's colour, angle, size, width or outline. Selecting an item fills that
 * panel's editors and records their starting values. Editor change events then write straight into
 * the selected symbol and redraw the preview, and Reset writes the recorded values back. A context
 * menu lists .ServerStyle files from the application's Styles folder and from earlier additions;
 * switching one on or off loads or removes it and saves the choice to a two-line text file that is
 * read at startup. Apply, OK and Cancel hand the chosen symbol and preview image to the window,
 * and Apply also pushes it into the legend class and refreshes the map and table of contents.
 */
using System;
using ESRI.ArcGIS.Carto;
using System.Collections.Generic;
using WelleNo.Arcgis.Controls.Model;
using System.Windows.Forms.Integration;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using WelleNo.Utility.Common;
using System.IO;
using System.Windows.Controls;
using DevExpress.Xpf.Editors;
using ESRI.ArcGIS.Controls;
using ESRI.ArcGIS.Display;
using ESRI.ArcGIS.Geometry;
using DevExpress.Mvvm;

namespace WelleNo.Arcgis.Controls
{
    namespace ViewModel
    {
        /// <summary>
        /// The window must expose symbolLibrary, preview and a grid whose first three children are
        /// the point, line and fill panels, in that order, because the constructor picks them by
        /// position.
        /// </summary>
        internal class LayerSymbolSelectorViewModel : ViewModelBase
        {
            /// <summary>
            /// Menu of style files opened by MoreStyleCmd. StyleInitial fills it, and its last
            /// entry opens a file dialog to add another style.
            /// </summary>
            public ContextMenuStrip contextMenuStripMoreSymbol = new ContextMenuStrip();
            /// <summary>
            /// File names, without extension, of the style files switched on. Every add or remove
            /// also touches stylePathList, and both lists are written to
            /// LayerSelectorStyleNameList.txt after each menu click.
            /// </summary>
            public List<string> styleNameList = new List<string>();
            /// <summary>
            /// Full paths of the style files switched on. StyleInitial compares them with the
            /// Styles folder listing, so an entry matches only as a full path.
            /// </summary>
            public List<string> stylePathList = new List<string>();

            /// <summary>
            /// Colour the main editor showed when the current item was selected, written back by
            /// ResetSymbol. It stays black until the first selection.
            /// </summary>
            private System.Windows.Media.Color initialColor1  = System.Windows.Media.Color.FromRgb(0, 0, 0);
            /// <summary>
            /// Outline colour recorded for fill symbols only, and restored only in the fill case of
            /// ResetSymbol.
            /// </summary>
            private System.Windows.Media.Color initialColor2 = System.Windows.Media.Color.FromRgb(0, 0, 0);
            private ESRI.ArcGIS.Controls.esriSymbologyStyleClass styleClass;
            private readonly WindowsFormsHost symbolLibrary; //符号库
            private readonly WindowsFormsHost preview; //预览
            private readonly System.Windows.Controls.UserControl ucPoint; //符号属性（点）
            private readonly System.Windows.Controls.UserControl ucLine;  //符号属性（线）
            private readonly System.Windows.Controls.UserControl ucPolygon; //符号属性（面)
            /// <summary>
            /// Looked up again on every selection, so after a selection these point at the editors
            /// of the current class's panel. The change handlers read their values from these
            /// fields, not from the event sender.
            /// </summary>
            private DevExpress.Xpf.Editors.PopupColorEdit symbolColorEdit;
            private DevExpress.Xpf.Editors.PopupColorEdit outlineColorEdit;
            /// <summary>
            /// One editor serves three meanings: angle for markers, width for lines and outline
            /// width for fills.
            /// </summary>
            private SpinEdit spinEdit;
            /// <summary>
            /// Size editor, used only for marker symbols.
            /// </summary>
            private SpinEdit sizeSpinEdit;
            public SymbolCommonModel model;
            /// <summary>
            /// While true, StyleInitial skips building the menu. CancelCmd sets it back to false.
            /// </summary>
            public bool contextMenuMoreSymbolInitiated = false;

            public DelegateCommand MoreStyleCmd { get; }
            public DelegateCommand ApplyCmd { get; }
            public DelegateCommand ResetCmd { get; }
            public DelegateCommand SureCmd { get; }
            public DelegateCommand CancelCmd { get; }

            /// <summary>
            /// Starting values of spinEdit and sizeSpinEdit for the current item, restored by
            /// ResetSymbol. initialx2 is set and used only for markers.
            /// </summary>
            decimal initialx1 = 0, initialx2 = 0;

            public LayerSymbolSelectorViewModel(
                LayerSymbolSelector window,
                ESRI.ArcGIS.Controls.esriSymbologyStyleClass styleClass)
            {
                this.styleClass =
                styleClass;
                // Order matters here: the panels are fetched before ChangePropertyBinding uses
                // them, and the model is created before StyleInitial loads style files into
                // model.AxSymbologyControl.
                symbolLibrary = window.symbolLibrary;
                preview = window.preview;
                ucPoint = window.grid.Children[0] as System.Windows.Controls.UserControl;
                ucLine = window.grid.Children[1] as System.Windows.Controls.UserControl;
                ucPolygon = window.grid.Children[2] as System.Windows.Controls.UserControl;

                ChangePropertyBinding(styleClass);
                model = new SymbolCommonModel(styleClass, symbolLibrary, preview);
                // Detaching before attaching keeps each handler attached exactly once on the
                // control.
                model.AxSymbologyControl.OnDoubleClick -= AxSymbologyControl_OnDoubleClick;
                model.AxSymbologyControl.OnItemSelected -= AxSymbologyControl_OnItemSelected;
                model.AxSymbologyControl.OnStyleClassChanged -= AxSymbologyControl_OnStyleClassChanged;

                model.AxSymbologyControl.OnDoubleClick += AxSymbologyControl_OnDoubleClick;
                model.AxSymbologyControl.OnItemSelected += AxSymbologyControl_OnItemSelected;
                model.AxSymbologyControl.OnStyleClassChanged += AxSymbologyControl_OnStyleClassChanged;

                StyleInitial();

                MoreStyleCmd = new DelegateCommand(() =>
                {
                    // Opens the style menu at the bottom-right corner of the window's restore
                    // bounds, with the coordinates truncated to whole numbers.
                    contextMenuStripMoreSymbol.Show((int)window.RestoreBounds.BottomRight.X, (int)window.RestoreBounds.BottomRight.Y);
                });
                ApplyCmd = new DelegateCommand(() =>
                {
                    // Applies without closing. The selected gallery item's symbol goes to the
                    // window and the preview is rebuilt to match it. When there is a map control,
                    // the symbol is also set on the window's legend class, and the map and table
                    // of contents are redrawn.
                    window.pSymbol = (ISymbol)model.SelectedItem.Item;
                    model.PreviewImage();
                    window.previewImage = model.PictureBox.Image;
                    if (window.MapControl != null)
                    {
                        window.MapControl.ActiveView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, null);
                        window.pLegendClass.Symbol = window.pSymbol;
                        window.MapControl.ActiveView.Refresh();
                        window.TocControl.Update();
                        window.TocControl.Refresh();
                    }
                });
                ResetCmd = new DelegateCommand(() =>
                {
                    // Puts the recorded starting values back into the editors, then rebuilds the
                    // preview and hands the new image to the window.
                    ResetSymbol();
                    model.PreviewImage();
                    window.previewImage = model.PictureBox.Image;
                });
                SureCmd = new DelegateCommand(() =>
                {
                    // Same hand-over as Apply, but the map is left untouched and the window
                    // closes.
                    window.pSymbol = (ISymbol)model.SelectedItem.Item;
                    model.PreviewImage();
                    window.previewImage = model.PictureBox.Image;
                    window.Close();
                });
                CancelCmd = new DelegateCommand(() =>
                {
                    // Selects the first item of the current style class before reading
                    // model.SelectedItem, then hands that symbol and a fresh preview to the window
                    // and closes it.
                    model.AxSymbologyControl.GetStyleClass(model.AxSymbologyControl.StyleClass).SelectItem(0);
                    window.pSymbol = (ISymbol)model.SelectedItem.Item;
                    contextMenuMoreSymbolInitiated = false;
                    model.PreviewImage();
                    window.previewImage = model.PictureBox.Image;
                    window.Close();
                });
            }

            /// <summary>
            /// Builds the style menu while contextMenuMoreSymbolInitiated is false. Saved choices
            /// come from Styles\LayerSelectorStyleNameList.txt under the application root: the
            /// first line holds names and the second holds paths, both separated by semicolons.
            /// Each style listed there by name gets a checked menu item and is loaded into the
            /// symbology control. The method ends by attaching the click handler, detached first so
            /// it is attached only once.
            /// </summary>
            private void StyleInitial()
            {
                if (!contextMenuMoreSymbolInitiated)
                {
                    string stylepath = PathHelper.GetCurrentRootPath() + @"Styles\";
                    string stylenamefile = stylepath + "LayerSelectorStyleNameList.txt";
                    // Without the list file both lists keep what they held, which is empty on
                    // construction. In that case no style is loaded from the list and only the
                    // folder's files get menu items.
                    if (File.Exists(stylenamefile))
                    {
                        string[] styles = File.ReadAllLines(stylenamefile);
                        styleNameList = styles[0].Split(';').ToList();
                        stylePathList = styles[1].Split(';').ToList();
                    }
                    // With no Styles folder the method returns before creating any item or
                    // attaching the click handler, so the menu stays empty.
                    if (!Directory.Exists(stylepath))
                    {
                        return;
                    }
                    // The paths returned here begin with stylepath, which is what lets the
                    // Contains test below match saved full paths.
                    string[] PathForCompare = Directory.GetFiles(stylepath, "*.ServerStyle");
                    List<ToolStripMenuItem> toolStripMenuItems = new List<ToolStripMenuItem>();
                    var axStyleControl = model.AxSymbologyControl;
                    // First pass covers saved paths outside the Styles folder. A path inside the
                    // folder is skipped here because the second pass adds it, so it never gets two
                    // items. A saved path whose file no longer exists gets no item.
                    foreach (var displayName in stylePathList)
                    {
                        if (!PathForCompare.Contains(displayName))
                        {
                            if (File.Exists(displayName))
                            {
                                var stripMenuItem = new ToolStripMenuItem();
                                stripMenuItem.CheckOnClick = true;
                                stripMenuItem.Text = System.IO.Path.GetFileNameWithoutExtension(displayName);
                                // The item's Name carries the full path, and the click handler
                                // loads and removes style files by that Name.
                                stripMenuItem.Name = displayName;
                                // The checked state comes from the saved names, and only checked
                                // styles are loaded. Example: with "ESRI;Civic" as saved names and
                                // an outside path ending in Civic.ServerStyle among the saved
                                // paths, the Civic item is checked and its file loaded.
                                if (styleNameList.Contains(stripMenuItem.Text))
                                {
                                    stripMenuItem.Checked = true;
                                    axStyleControl.LoadStyleFile(displayName);
                                    axStyleControl.Refresh();
                                }
                                toolStripMenuItems.Add(stripMenuItem);
                            }
                        }
                    }
                    // Second pass gives every .ServerStyle file in the Styles folder an item, in
                    // the order Directory.GetFiles returns them.
                    for (int i = 0; i < PathForCompare.Length; i++)
                    {
                        var stripMenuItem = new ToolStripMenuItem();
                        stripMenuItem.CheckOnClick = true;
                        stripMenuItem.Text = System.IO.Path.GetFileNameWithoutExtension(PathForCompare[i]);
                        stripMenuItem.Name = PathForCompare[i];
                        // An item whose text is ESRI starts checked even when it is absent from
                        // the saved names. This method loads it only if the saved names include
                        // it.
                        if (stripMenuItem.Text == "ESRI")
                        {
                            stripMenuItem.Checked = true;
                        }
                        if (styleNameList.Contains(stripMenuItem.Text))
                        {
                            stripMenuItem.Checked = true;
                            axStyleControl.LoadStyleFile(PathForCompare[i]);
                            axStyleControl.Refresh();
                        }
                        toolStripMenuItems.Add(stripMenuItem);
                    }
                    // The add entry goes last. The click handler recognises it by its Name
                    // "AddMoreSymbol", not by its text.
                    var stripMenuItem1 = new ToolStripMenuItem();
                    stripMenuItem1.Text = "添加符号";
                    stripMenuItem1.Name = "AddMoreSymbol";
                    toolStripMenuItems.Add(stripMenuItem1);

                    contextMenuStripMoreSymbol.Items.AddRange(toolStripMenuItems.ToArray());
                    contextMenuMoreSymbolInitiated = true;
                }

                contextMenuStripMoreSymbol.ItemClicked -= contextMenuStripMoreSymbol_ItemClicked;
                contextMenuStripMoreSymbol.ItemClicked += contextMenuStripMoreSymbol_ItemClicked;
            }

            /// <summary>
            /// Overwrites the list file with two lines, names then paths, each joined with
            /// semicolons, which is the layout StyleInitial reads. Example: names Civic and Water
            /// with paths A and B give the lines "Civic;Water" and "A;B". File.WriteAllLines throws
            /// if the Styles folder does not exist.
            /// </summary>
            private void SaveMoreStyleState()
            {
                string stylepath = PathHelper.GetCurrentRootPath() + @"Styles\";
                string stylenamefile = stylepath + "LayerSelectorStyleNameList.txt";
                File.WriteAllLines(stylenamefile, 
                    new string[] { string.Join(";", styleNameList.ToArray()),
                        string.Join(";", stylePathList.ToArray())});
            }
            /// <summary>
            /// Handles every click in the style menu, then saves both lists. The add entry opens a
            /// file dialog, an unchecked style item is switched on by loading and recording it, and
            /// a checked item is switched off.
            /// </summary>
            private void contextMenuStripMoreSymbol_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
            {
                var titem = (ToolStripMenuItem)e.ClickedItem;
                var axStyleControl = model.AxSymbologyControl;
                if (titem.Name == "AddMoreSymbol")
                {
                    //Get New Style File.
                    string ofdfile = null;
                    OpenFileDialog ofd = new OpenFileDialog();
                    ofd.Filter = "更多样式|*.ServerStyle";
                    ofd.Multiselect = false;
                    ofd.Title = "添加更多样式";
                    // A cancelled dialog adds nothing, but the unchanged lists are still saved at
                    // the end.
                    if (ofd.ShowDialog() == DialogResult.OK)
                    {
                        ofdfile = ofd.FileName;
                        // The new item starts checked with its full path as Name, so a later click
                        // on it takes the removal branch.
                        var stripMenuItem = new ToolStripMenuItem();
                        stripMenuItem.CheckOnClick = true;
                        stripMenuItem.Text = System.IO.Path.GetFileNameWithoutExtension(ofdfile);
                        stripMenuItem.Name = ofdfile;
                        stripMenuItem.Checked = true;
                        contextMenuStripMoreSymbol.Items.Add(stripMenuItem);
                        stylePathList.Add(ofdfile);
                        styleNameList.Add(stripMenuItem.Text);
                        axStyleControl.LoadStyleFile(ofdfile);
                        axStyleControl.Refresh();
                    }
                    ofd.Dispose();
                }
                else if (!titem.Checked)
                {
                    axStyleControl.LoadStyleFile(titem.Name);
                    axStyleControl.Refresh();
                    stylePathList.Add(titem.Name);
                    styleNameList.Add(titem.Text);
                }
                else
                {
                    // The file is removed from the control by path. List.Remove drops only the
                    // first matching name and path.
                    axStyleControl.RemoveFile(titem.Name);
                    stylePathList.Remove(titem.Name);
                    styleNameList.Remove(titem.Text);
                    axStyleControl.Refresh();
                }
                // Runs after every click, including a cancelled dialog, so the file mirrors the
                // lists after every click.
                SaveMoreStyleState();
            }

            /// <summary>
            /// set binding column for given view
            /// </summary>
            private void ChangePropertyBinding(ESRI.ArcGIS.Controls.esriSymbologyStyleClass styleClass)
            {
                // Shows the panel for the given class and hides the other two, then binds that
                // panel's editors to a Color or Value path on their data context. Any other class
                // changes nothing and leaves the current panel as it is. It is called from the
                // constructor and whenever the control's style class changes.
                switch (styleClass)
                {
                    case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                        ucPoint.Visibility = System.Windows.Visibility.Visible;
                        (ucPoint.FindName("symbolColor") as PopupColorEdit).SetBinding(PopupColorEdit.ColorProperty, "Color");
                        (ucPoint.FindName("symbolAngle") as SpinEdit).SetBinding(SpinEdit.ValueProperty, "Value");
                        (ucPoint.FindName("symbolSize") as SpinEdit).SetBinding(SpinEdit.ValueProperty, "Value");
                        ucLine.Visibility = System.Windows.Visibility.Hidden;
                        ucPolygon.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                        ucPoint.Visibility = System.Windows.Visibility.Hidden;
                        ucLine.Visibility = System.Windows.Visibility.Visible;
                        (ucLine.FindName("symbolColor") as PopupColorEdit).SetBinding(PopupColorEdit.ColorProperty, "Color");
                        (ucLine.FindName("symbolWidth") as SpinEdit).SetBinding(SpinEdit.ValueProperty, "Value");
                        ucPolygon.Visibility = System.Windows.Visibility.Hidden;
                        break;
                    case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                        ucPoint.Visibility = System.Windows.Visibility.Hidden;
                        ucLine.Visibility = System.Windows.Visibility.Hidden;
                        ucPolygon.Visibility = System.Windows.Visibility.Visible;
                        (ucPolygon.FindName("symbolColor") as PopupColorEdit).SetBinding(PopupColorEdit.ColorProperty, "Color");
                        (ucPolygon.FindName("symbolOutLine") as PopupColorEdit).SetBinding(PopupColorEdit.ColorProperty, "Color");
                        (ucPolygon.FindName("symbolWidth") as SpinEdit).SetBinding(SpinEdit.ValueProperty, "Value");
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Update 符号属性.
            /// </summary>
            private void AxSymbologyControl_OnStyleClassChanged(object sender, ISymbologyControlEvents_OnStyleClassChangedEvent e)
            {
                // The event carries a style class object, and its StyleClass value picks the
                // panel.
                ChangePropertyBinding(((ISymbologyStyleClass)e.symbologyStyleClass).StyleClass);
            }

            /// <summary>
            /// Has an empty body, so a double click triggers nothing in this class.
            /// </summary>
            private void AxSymbologyControl_OnDoubleClick(object sender, ISymbologyControlEvents_OnDoubleClickEvent e)
            {

            }


            /// <summary>
            /// keep the info between  IColor and System.Drawing.Color.
            /// </summary>
            public System.Drawing.Color ConvertIColorToColor(IColor pColor)
            {
                // A null colour becomes Color.Empty, whose alpha is 0.
                if (pColor.NullColor) return Color.Empty;
                // Setting the packed RGB value on an RgbColorClass splits it into red, green and
                // blue. Alpha is fixed at 255, so any transparency on pColor is not carried over.
                IRgbColor pRGB = new RgbColorClass();
                pRGB.RGB = pColor.RGB;
                return Color.FromArgb(255, pRGB.Red, pRGB.Green, pRGB.Blue);
            }

            /// <summary>
            /// Update parameters for SelectedItem .
            /// </summary>
            private void AxSymbologyControl_OnItemSelected(object sender, ISymbologyControlEvents_OnItemSelectedEvent e)
            {
                // ResetSymbol runs before SelectedItem is replaced, so what it restores, and any
                // change handler it triggers, still concerns the previously selected symbol.
                ResetSymbol();
                model.SelectedItem = (IStyleGalleryItem)e.styleGalleryItem;
                Color color = new Color();
                // Each case copies the symbol's values into its panel's editors, attaches the
                // change handlers and records the shown values as the reset point.
                switch (model.AxSymbologyControl.StyleClass)
                {
                    case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                        color = ConvertIColorToColor(((IMarkerSymbol)model.SelectedItem.Item).Color);
                        symbolColorEdit = ucPoint.FindName("symbolColor") as PopupColorEdit;
                        symbolColorEdit.Color = SymbolCommonModel.GetMediaColorFromDrawingColor(color);
                        symbolColorEdit.ColorChanged -= SymbolColorEdit_ColorChanged;
                        // Detaching first stops repeated selections from stacking this handler.
                        symbolColorEdit.ColorChanged += SymbolColorEdit_ColorChanged;

                        spinEdit = ucPoint.FindName("symbolAngle") as SpinEdit;
                        spinEdit.Value = (decimal)((IMarkerSymbol)model.SelectedItem.Item).Angle;
                        spinEdit.EditValueChanged -= SpinEdit_EditValueChanged;
                        spinEdit.EditValueChanged += SpinEdit_EditValueChanged;

                        sizeSpinEdit = ucPoint.FindName("symbolSize") as SpinEdit;
                        sizeSpinEdit.Value = (decimal)((IMarkerSymbol)model.SelectedItem.Item).Size;
                        sizeSpinEdit.EditValueChanged -= SizeSpinEdit_EditValueChanged;
                        sizeSpinEdit.EditValueChanged += SizeSpinEdit_EditValueChanged;
                        // Recorded after the editors are filled, so the reset point is what the
                        // editors show after the colour conversion and the decimal casts.
                        initialColor1 = symbolColorEdit.Color;
                        initialx1 = spinEdit.Value;
                        initialx2 = sizeSpinEdit.Value;
                        break;
                    case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                        color = ConvertIColorToColor(((ILineSymbol)model.SelectedItem.Item).Color);
                        symbolColorEdit = ucLine.FindName("symbolColor") as PopupColorEdit;
                        symbolColorEdit.Color = SymbolCommonModel.GetMediaColorFromDrawingColor(color);
                        symbolColorEdit.ColorChanged -= SymbolColorEdit_ColorChanged;
                        symbolColorEdit.ColorChanged += SymbolColorEdit_ColorChanged;

                        spinEdit = ucLine.FindName("symbolWidth") as SpinEdit;
                        spinEdit.Value = (decimal)((ILineSymbol)model.SelectedItem.Item).Width;
                        spinEdit.EditValueChanged -= SpinEdit_EditValueChanged;
                        spinEdit.EditValueChanged += SpinEdit_EditValueChanged;
                        initialColor1 = symbolColorEdit.Color;
                        initialx1 = spinEdit.Value;
                        break;
                    case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                        // The fill colour editor is filled only for IRgbColor fills. For other
                        // fill colours the editor keeps the colour it already shows.
                        symbolColorEdit = ucPolygon.FindName("symbolColor") as PopupColorEdit;
                        if (((IFillSymbol)model.SelectedItem.Item).Color is IRgbColor)
                        {
                            color = ConvertIColorToColor(((IFillSymbol)model.SelectedItem.Item).Color);
                            symbolColorEdit.Color = SymbolCommonModel.GetMediaColorFromDrawingColor(color);

                            symbolColorEdit.ColorChanged -= SymbolColorEdit_ColorChanged;
                            symbolColorEdit.ColorChanged += SymbolColorEdit_ColorChanged;
                        }
                        outlineColorEdit = ucPolygon.FindName("symbolOutLine") as PopupColorEdit;
                        // The outline colour editor is filled for every fill symbol, unlike the
                        // fill colour editor above.
                        outlineColorEdit.Color = SymbolCommonModel.GetMediaColorFromDrawingColor(ConvertIColorToColor(((IFillSymbol)model.SelectedItem.Item).Outline.Color));
                        outlineColorEdit.ColorChanged += OutlineColorEdit_ColorChanged;

                        spinEdit = ucPolygon.FindName("symbolWidth") as SpinEdit;
                        spinEdit.Value = (decimal)((IFillSymbol)model.SelectedItem.Item).Outline.Width;
                        spinEdit.EditValueChanged -= SpinEdit_EditValueChanged;
                        spinEdit.EditValueChanged += SpinEdit_EditValueChanged;
                        // If the fill colour was not RGB, this records the colour the editor
                        // already shows.
                        initialColor1 = symbolColorEdit.Color;
                        initialColor2 = outlineColorEdit.Color;
                        initialx1 = spinEdit.Value;
                        break;
                    default:
                        break;
                }
                // Redraws the preview for the newly selected item.
                model.PreviewImage();
            }

            /// <summary>
            /// Writes the recorded starting values back into the editors of the current class.
            /// Before the first selection symbolColorEdit is null and nothing happens. Any
            /// exception is caught and ignored, so a reset never stops the selection handler or
            /// ResetCmd.
            /// </summary>
            private void ResetSymbol()
            {
                try
                {
                    if (symbolColorEdit == null) return;
                    switch (model.AxSymbologyControl.StyleClass)
                    {
                        case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                            symbolColorEdit.Color = initialColor1;
                            spinEdit.Value = initialx1;
                            sizeSpinEdit.Value = initialx2;
                            break;
                        case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                            symbolColorEdit.Color = initialColor1;
                            spinEdit.Value = initialx1;
                            break;
                        case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                            symbolColorEdit.Color = initialColor1;
                            outlineColorEdit.Color = initialColor2;
                            spinEdit.Value = initialx1;
                            break;
                    }
                }
                catch
                {
                    ;
                }
            }

            /// <summary>
            /// change symbol size
            /// </summary>
            private void SizeSpinEdit_EditValueChanged(object sender, DevExpress.Xpf.Editors.EditValueChangedEventArgs e)
            {
                ((IMarkerSymbol)model.SelectedItem.Item).Size = (double)sizeSpinEdit.Value;
                // This handler is attached only in the marker case of the selection handler, and
                // the preview is redrawn after every size change.
                model.PreviewImage();
            }

            /// <summary>
            /// 修改符号角度或宽度触发的事件
            /// </summary>
            private void SpinEdit_EditValueChanged(object sender, EditValueChangedEventArgs e)
            {
                // The shared spinEdit means the control's current class decides what the number
                // sets: the marker angle, the line width or the fill outline width.
                switch (model.AxSymbologyControl.StyleClass)
                {
                    case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                        ((IMarkerSymbol)model.SelectedItem.Item).Angle = (double)spinEdit.Value;
                        break;
                    case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                        ((ILineSymbol)model.SelectedItem.Item).Width = Convert.ToDouble(spinEdit.Value);
                        break;
                    case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                        // The outline is read, changed and assigned back, so the fill symbol
                        // receives the new width whether or not the getter returns a shared
                        // object.
                        ILineSymbol pOutLine = ((IFillSymbol)model.SelectedItem.Item).Outline;
                        pOutLine.Width = Convert.ToDouble(spinEdit.Value);
                        ((IFillSymbol)model.SelectedItem.Item).Outline = pOutLine;
                        break;
                    default:
                        break;
                }
                model.PreviewImage();
            }

            private void SymbolColorEdit_ColorChanged(object sender, System.Windows.RoutedEventArgs e)
            {
                // The main editor's colour, converted by SymbolCommonModel, replaces the symbol's
                // colour for the current class, and the preview is redrawn.
                switch (model.AxSymbologyControl.StyleClass)
                {
                    case esriSymbologyStyleClass.esriStyleClassMarkerSymbols:
                        ((IMarkerSymbol)model.SelectedItem.Item).Color = SymbolCommonModel.ConvertColorToIColor(symbolColorEdit.Color);
                        break;
                    case esriSymbologyStyleClass.esriStyleClassLineSymbols:
                        ((ILineSymbol)model.SelectedItem.Item).Color = SymbolCommonModel.ConvertColorToIColor(symbolColorEdit.Color);
                        break;
                    case esriSymbologyStyleClass.esriStyleClassFillSymbols:
                        ((IFillSymbol)model.SelectedItem.Item).Color = SymbolCommonModel.ConvertColorToIColor(symbolColorEdit.Color);
                        break;
                    default:
                        break;
                }
                model.PreviewImage();
            }

            private void OutlineColorEdit_ColorChanged(object sender, System.Windows.RoutedEventArgs e)
            {
                // Uses the same read, change and assign-back steps as the outline width, here for
                // the outline colour.
                ILineSymbol pOutline = ((IFillSymbol)model.SelectedItem.Item).Outline;
                pOutline.Color = SymbolCommonModel.ConvertColorToIColor(outlineColorEdit.Color);
                ((IFillSymbol)model.SelectedItem.Item).Outline = pOutline;
                model.PreviewImage();
            }

            /// <summary>
            /// Lets Dispose run once; later calls return at once.
            /// </summary>
            bool disposed = false;
            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                // Detaches the three control handlers that the constructor attached, before the
                // model itself is disposed.
                model.AxSymbologyControl.OnDoubleClick -= AxSymbologyControl_OnDoubleClick;
                model.AxSymbologyControl.OnItemSelected -= AxSymbologyControl_OnItemSelected;
                model.AxSymbologyControl.OnStyleClassChanged -= AxSymbologyControl_OnStyleClassChanged;
                model.Dispose();
            }
        }
    }
}
