/*
 * A WPF dialog edits the text, font, size, colour, bold, italic, underline and rotation of an
 * ArcGIS text symbol. Each change is shown on a live preview, and the font settings are gathered
 * in a stdole font object. When OK is clicked, the colour and font are copied into the symbol,
 * which is attached to the Text element the dialog exposes. Cancel or any other close leaves Text
 * null. SelectTextElement opens the dialog modally for a new element. TextPreviewEvent instead
 * listens for double-clicks on a page layout control, opens the dialog for the first selected text
 * element, and on a confirmed close replaces that element with a new one at the same geometry.
 */
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.Display;
using WelleNo.Arcgis.Core.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using stdole;
using Color = System.Windows.Media.Color;
using FontFamily = System.Windows.Media.FontFamily;
using Point = System.Windows.Point;
using ESRI.ArcGIS.Controls;
using DevExpress.Xpf.Editors;
using WelleNo.Utility.Common;

namespace WelleNo.Arcgis.Controls.View
{
    /// <summary>
    /// TextPreviewPage.xaml 的交互逻辑
    /// </summary>
    public partial class TextPreviewPage
    {
        /// <summary>
        /// 基本属性
        /// </summary>
        private readonly List<System.Drawing.FontFamily> list = new List<System.Drawing.FontFamily>();

        /// <summary>
        /// 字体对象
        /// </summary>
        private readonly IFontDisp pFont = new StdFontClass() as IFontDisp;


        /// <summary>
        /// 字体符号对象
        /// </summary>
        private readonly ITextSymbol symbol = new TextSymbolClass();

        /// <summary>
        /// 获取选择的文字
        /// </summary>
        public ITextElement Text { get; private set; } = new TextElementClass();

        /// <summary>
        /// 判断是否点了确定按钮
        /// </summary>
        private bool ifadd;

        /// <summary>
        /// 文字预览对话框
        /// </summary>
        /// <param name="text"></param>
        public TextPreviewPage(ITextElement text)
        {
            InitializeComponent();
            this.ifadd = false;
            // Every installed font family name becomes a choice in FontName.
            InstalledFontCollection fonts = new InstalledFontCollection();
            System.Drawing.FontFamily[] fontfamily = fonts.Families;
            for (int i = 0, length = fontfamily.Length; i < length; i++)
            {
                this.list.Add(fontfamily[i]);
                FontName.Items.Add(fontfamily[i].Name);
            }
            // These defaults apply to a new text; initial() overrides them when an existing
            // element is passed in.
            FontName.SelectedItem = "宋体";
            FontSizeCmb.ItemsSource = new[] {8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56, 60, 64, 68, 72};
            FontSizeCmb.SelectedItem = 24;
            if (text != null)
            {
                // The passed element's own symbol object is edited in place and later attached to
                // Text, which is always a fresh TextElementClass rather than the element passed
                // in.
                this.symbol = text.Symbol;
                this.initial();
            }
        }

        private void initial()
        {

            InputText.Text = this.symbol.Text;
            // A font that is not installed is added as an item so the combo can still select and
            // show it.
            if (!FontName.Items.Contains(this.symbol.Font.Name))
            {
                FontName.Items.Add(this.symbol.Font.Name);
            }
            FontName.SelectedItem = this.symbol.Font.Name;
            // Convert.ToInt16 rounds to the nearest whole number with ties to even, so 10.5
            // becomes 10 and 11.5 becomes 12. A size not in the list has no matching combo item,
            // so pFont.Size and the preview size are also set directly from the exact size on the
            // next two lines.
            int size = Convert.ToInt16(this.symbol.Font.Size);
            FontSizeCmb.SelectedItem = size;
            this.pFont.Size = this.symbol.Font.Size;
            TextPreview.FontSize = Convert.ToDouble(this.symbol.Font.Size);
            // Loading the packed RGB value into an RgbColorClass splits it into red, green and
            // blue bytes. Alpha is forced to 255 because only the three channels are carried.
            IRgbColor rgb = new RgbColorClass { RGB = this.symbol.Color.RGB };
            this.FontColor.Color = Color.FromArgb(255, (byte)rgb.Red, (byte)rgb.Green, (byte)rgb.Blue);
            FontBold.IsChecked = this.symbol.Font.Bold;
            FontItalic.IsChecked = this.symbol.Font.Italic;
            FontUnderline.IsChecked = this.symbol.Font.Underline;
            // The editor shows the negated angle. A symbol angle of 30 appears as -30, and
            // Angle_EditValueChanged negates it back to 30 for the symbol while rotating the
            // preview by -30.
            this.Angle.Value = -Convert.ToDecimal(this.symbol.Angle);
        }

        /// <summary>
        /// 静态方法提供引用文字符号
        /// </summary>
        /// <returns></returns>
        public static ITextElement SelectTextElement()
        {
            // Passing null makes the dialog start from the defaults rather than from an existing
            // symbol.
            TextPreviewPage textPre = new TextPreviewPage(null);

            // ShowDialog blocks until the window closes, so Text is read only after the OK, Cancel
            // or Closed handlers have set it: the built element on OK, null otherwise.
            textPre.ShowDialog();
            return textPre.Text;
        }

        /// <summary>
        /// 输入文本时修改预览文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InputText_TextChanged(object sender, TextChangedEventArgs e)
        {
            // TextPreview may still be null if this fires while the XAML is loading; the element
            // text is updated regardless.
            if (TextPreview != null) TextPreview.Text = InputText.Text;
            this.Text.Text = InputText.Text;
        }

        /// <summary>
        /// 字体修改预览文本字体
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontName_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FontFamily fmfy = new FontFamily(FontName.SelectedItem.ToString());
            TextPreview.FontFamily = fmfy;
            // pFont collects the chosen settings, but they reach the symbol only in Sure_Click.
            this.pFont.Name = FontName.SelectedItem.ToString();
        }

        /// <summary>
        /// 字体大小修改预览文本字体大小
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The item is an int; parsing its string gives the preview a double and pFont a short,
            // so 24 becomes 24.0 and 24.
            TextPreview.FontSize = Convert.ToDouble(FontSizeCmb.SelectedItem.ToString());
            this.pFont.Size = Convert.ToInt16(FontSizeCmb.SelectedItem.ToString());
        }

        /// <summary>
        /// 字体颜色修改预览文本字体颜色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontColor_ColorChanged(object sender, RoutedEventArgs e)
        {
            // Only the preview changes here; the chosen colour is copied into the symbol when OK
            // is clicked.
            this.TextPreview.Foreground = new SolidColorBrush(FontColor.Color);
        }

        /// <summary>
        /// 字体是否加粗
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontBold_Checked(object sender, RoutedEventArgs e)
        {
            // Each style toggle pairs a preview change with the matching pFont flag, so the saved
            // font matches what the preview shows.
            TextPreview.FontWeight = FontWeights.Bold;
            this.pFont.Bold = true;
        }

        private void FontBold_Unchecked(object sender, RoutedEventArgs e)
        {
            TextPreview.FontWeight = FontWeights.Normal;
            this.pFont.Bold = false;
        }

        /// <summary>
        /// 字体是否倾斜
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontItalic_Checked(object sender, RoutedEventArgs e)
        {
            TextPreview.FontStyle = FontStyles.Italic;
            this.pFont.Italic = true;
        }

        private void FontItalic_Unchecked(object sender, RoutedEventArgs e)
        {
            TextPreview.FontStyle = FontStyles.Normal;
            this.pFont.Italic = false;
        }

        /// <summary>
        /// 字体是否添加下划线
        /// </summary> 
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FontUnderline_Checked(object sender, RoutedEventArgs e)
        {
            TextPreview.TextDecorations = TextDecorations.Underline;
            this.pFont.Underline = true;
        }

        private void FontUnderline_Unchecked(object sender, RoutedEventArgs e)
        {
            // Setting null clears all decorations, which removes the underline.
            TextPreview.TextDecorations = null;
            this.pFont.Underline = false;
        }

        /// <summary>
        /// 文字旋转
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Angle_EditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            // The preview rotates by the editor value while the symbol stores the opposite sign.
            // With 45 in the editor, the preview turns 45 and symbol.Angle becomes -45. Unlike
            // font and colour, the angle goes straight into the symbol.
            this.rotateTransform.Angle = Convert.ToDouble(Angle.Value);
            this.symbol.Angle = -Convert.ToDouble(Angle.Value);
            try
            {
                // GetAdornerLayer returns null when TextPreview has no adorner layer above it; the
                // resulting exception is swallowed so the rotation still applies.
                AdornerLayer.GetAdornerLayer(TextPreview).Update();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 点击确定保存新的文字符号
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Sure_Click(object sender, RoutedEventArgs e)
        {
            // ifadd must be set before Close, because closing raises ThemedWindow_Closed, which
            // would otherwise set Text to null.
            ifadd = true;
            IRgbColor color = new RgbColorClass();
            // Only the RGB channels are copied; the alpha of the picked colour is dropped.
            color.Red = this.FontColor.Color.R;
            color.Green = this.FontColor.Color.G;
            color.Blue = this.FontColor.Color.B;
            this.symbol.Color = color;
            // The symbol takes pFont as its font, so the settings made in this dialog replace its
            // previous font. Text.Text has already been kept in sync by InputText_TextChanged.
            this.symbol.Font = this.pFont;
            this.Text.Symbol = symbol;
            this.Close();
        }

        /// <summary>
        /// 取消按钮设置文字符号为null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // A null Text tells callers that nothing was chosen; the Closed handler then sees
            // ifadd false and sets null again.
            this.Text = null;
            this.Close();
        }

        /// <summary>
        /// 窗体关闭设置文字符号为null
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ThemedWindow_Closed(object sender, EventArgs e)
        {
            // Closing by the title bar, or by any path other than OK, leaves ifadd false, so Text
            // ends up null.
            if (!this.ifadd)
            {
                this.Text = null;
            }
        }
    }

    /// <summary>
    /// 监听、撤销监听PageLayout的双击事件，预览文本
    /// </summary>
    public class TextPreviewEvent
    {
        /// <summary>
        /// 地图控件*
        /// </summary>
        private static AxPageLayoutControl layoutControl;

        /// <summary>
        /// The control is kept in a static field, so the last constructed instance decides which
        /// control the static handler and RecallTextPreviewEvent use. Removing before adding stops
        /// repeated construction on the same control from attaching the handler twice.
        /// </summary>
        public TextPreviewEvent(AxPageLayoutControl axPageLayout)
        {
            layoutControl = axPageLayout;
            layoutControl.CurrentTool = axPageLayout.CurrentTool;
            layoutControl.OnDoubleClick -= AxPageLayoutControl_OnDbClick;
            layoutControl.OnDoubleClick += AxPageLayoutControl_OnDbClick;
        }

        /// <summary>
        /// 监听PageLayout双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void AxPageLayoutControl_OnDbClick(object sender, IPageLayoutControlEvents_OnDoubleClickEvent e)
        {
            try {
            TextPreviewPage textPrePage;
            IGraphicsContainer graphicsContainer = (IGraphicsContainer)layoutControl.PageLayout;
            graphicsContainer.Reset();
            IEnumElement enumElement =  (graphicsContainer as IGraphicsContainerSelect).SelectedElements;
            enumElement.Reset();
            // Only the first selected element is considered. With nothing selected, Next returns
            // null, the cast yields null and no dialog opens.
            IElement element = enumElement.Next();
            ITextElement textElement = element as ITextElement;
            if (textElement != null)
            {
                textPrePage = new TextPreviewPage(textElement);
                // Show is non-modal, so the replacement happens in the Closed handler rather than
                // after this line.
                textPrePage.Show();
                textPrePage.Closed += (s, o) =>
                {
                    if (textPrePage.Text != null)
                    {
                        // A null Text means cancel or a plain close, which leaves the original
                        // untouched. Otherwise the geometry is read before deletion so the
                        // replacement text sits where the old element was.
                        var geometry = element.Geometry;
                        graphicsContainer.DeleteElement(element);
                        AxLayoutToolbox.AddTextElement(layoutControl,textPrePage.Text,geometry);
                    }
                };
            }
            }
            catch (Exception exception)
            {
                // Errors while opening the dialog are logged and not rethrown out of the
                // double-click event.
                LogHelper.Error("双击预览文字时出错", exception);
            }
        }

        /// <summary>
        /// 窗体关闭撤销事件
        /// </summary>
        public static void RecallTextPreviewEvent()
        {
            // This removes the handler only from the control stored by the latest constructor.
            layoutControl.OnDoubleClick -= AxPageLayoutControl_OnDbClick;
        }
    }
}
