/*
 * Builds two-column label sheets from the first table of dataSet and shows them in a preview
 * window. The constructor fills the font, size and template choices. Preview_Click and Print_Click
 * each build a fresh A4 report, pass those choices to GenerateReportStyle and open
 * LabelPreviewPage on the result. GenerateReportStyle rebuilds the report as one Detail band: each
 * record gets a bordered panel with one label per column, stacked top to bottom. FontSizes
 * supplies the size list, shown by name and read back as a point value.
 */
using DevExpress.Xpf.Editors;
using DevExpress.XtraPrinting;
using DevExpress.XtraReports.UI;
using Ookii.Dialogs.Wpf;
using WelleNo.GaltaTec.Lib.ViewModels;
using WelleNo.Utility.Common;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;

namespace WelleNo.GaltaTec.Lib.Views
{
    /// <summary>
    /// LabelPrintPage.xaml 的交互逻辑
    /// </summary>
    public partial class LabelPrintPage
    {
        public List<Dictionary<string, string>> Dic { get; set; } = new List<Dictionary<string, string>>();

        public DataSet dataSet { get; set; } = new DataSet();
        public LabelPrintPage()
        {
            InitializeComponent();
            // The installed font collection is disposed once every family name has been copied
            // into the list.
            using (System.Drawing.Text.InstalledFontCollection collection = new System.Drawing.Text.InstalledFontCollection())
            {
                foreach (var item in collection.Families)
                {
                    FontName.Items.Add(item.Name);
                }
            }

            // Falls back to the first installed family if none has exactly this name.
            FontName.SelectedItem = "仿宋";
            if (FontName.SelectedItem == null && FontName.Items.Count > 0)
            {
                FontName.SelectedIndex = 0;
            }

            FontSize.ItemsSource = FontSizes.Sizes;
            FontSize.DisplayMemberPath = "Key";
            FontSize.SelectedValuePath = "Value";
            // Index 7 selects the eighth Sizes entry as the dictionary enumerates it. Because
            // SelectedValuePath is Value, SelectedValue then gives that entry's double, which the
            // click handlers parse as the point size.
            FontSize.SelectedIndex = 7;

            Template.Items.Add("2*3");
            Template.Items.Add("2*4");
            Template.Items.Add("2*6");
            Template.Items.Add("2*7");

            // Each template reads as columns*rows, but only the part after '*' is used, as the
            // number of labels per column on a page; the column count is fixed at two by
            // GenerateReportStyle.
            Template.SelectedItem = "2*6";
        }



        private void Preview_Click(object sender, RoutedEventArgs e)
        {
            using (DevExpress.XtraReports.UI.XtraReport report = new DevExpress.XtraReports.UI.XtraReport())
            {
                report.DataSource = dataSet;
                report.PaperKind = PaperKind.A4;

                report.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);

                // For "2*6", Split('*')[1] is "6", so each page holds six rows of labels.
                int pageRow = int.Parse(Template.SelectedItem.ToString().Split('*')[1].ToString());

                // false keeps the 0.1 panel border width, so the cell outlines show in the
                // preview.
                this.GenerateReportStyle(
                   report, FontName.SelectedItem.ToString(), float.Parse(FontSize.SelectedValue.ToString()),
                   pageRow, false);

                report.CreateDocument();

                LabelPreviewPage preview = new LabelPreviewPage();

                preview.DocumentPreview.DocumentSource = report;

                preview.DocumentPreview.CommandBarStyle = DevExpress.Xpf.DocumentViewer.CommandBarStyle.Bar;

                preview.ShowDialog();
            }
        }

        private void Print_Click(object sender, RoutedEventArgs e)
        {
            using (DevExpress.XtraReports.UI.XtraReport report = new DevExpress.XtraReports.UI.XtraReport())
            {
                report.DataSource = dataSet;
                report.PaperKind = PaperKind.A4;

                report.Margins = new System.Drawing.Printing.Margins(10, 10, 10, 10);

                int pageRow = int.Parse(Template.SelectedItem.ToString().Split('*')[1].ToString());

                // true sets the panel border width to 0, so printed labels carry no outline; apart
                // from that and the report handed over below, this path matches Preview_Click.
                this.GenerateReportStyle(
                   report, FontName.SelectedItem.ToString(), float.Parse(FontSize.SelectedValue.ToString()),
                   pageRow, true);

                report.CreateDocument();

                LabelPreviewPage preview = new LabelPreviewPage();

                preview.DocumentPreview.DocumentSource = report;

                preview.DocumentPreview.CommandBarStyle = DevExpress.Xpf.DocumentViewer.CommandBarStyle.Bar;

                // Only this path hands the report itself to the preview window, as well as its
                // document source.
                preview.report = report;

                preview.ShowDialog();


            }
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // DataSet.Clear removes the rows of every table but keeps the tables and columns, so
            // the page closes with an empty but structured dataSet.
            dataSet.Clear();
            this.Close();
        }

        /// <summary>
        /// 生成报表模板
        /// </summary>
        /// <param name="report">报表</param>
        /// <param name="fontName">字体</param>
        /// <param name="fontSize">字体大小</param>
        /// <param name="pageRow">每页的行数</param>
        /// <param name="isPrint">是否打印</param>
        public void GenerateReportStyle(XtraReport report, string fontName, float fontSize, int pageRow, bool isPrint = false)
        {
            // With no report or no tables the method returns before touching the bands, so the
            // report keeps whatever bands it already had.
            if (report == null || dataSet.Tables.Count == 0)
            {
                return;
            }
            //重置报表样式
            report.Bands.Clear();
            // Clearing bands and styles first means a second call on the same report replaces the
            // layout instead of adding another Detail band.
            report.StyleSheet.Clear();


            List<string> headFields = new List<string>();

            // Each column of the first table becomes one label line; other tables in dataSet are
            // not laid out.
            foreach (var item in dataSet.Tables[0].Columns)
            {
                headFields.Add(item.ToString());
            }

            var width = report.PageSize.Width - report.Margins.Left - report.Margins.Right; //可用打印区域宽度
            var height = report.PageSize.Height - report.Margins.Top - report.Margins.Bottom; //可用打印区域高度
            DetailBand Detail = new DetailBand();
            Detail.Name = "Detail";
            Detail.Padding = new DevExpress.XtraPrinting.PaddingInfo(0, 0, 0, 0, 100F);
            Detail.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleLeft;

            // With UseColumnWidth set to half the printable width, the Detail band flows records
            // into two side-by-side columns.
            Detail.MultiColumn.ColumnWidth = width / 2;
            Detail.MultiColumn.Mode = MultiColumnMode.UseColumnWidth;

            XRPanel Panel = new XRPanel();
            Panel.BorderWidth = isPrint ? 0 : 0.1F;
            // Each cell is the printable height divided by pageRow, converted to float through its
            // string form; with "2*6" a cell is one sixth of the printable height.
            Panel.HeightF = float.Parse(((double)height / pageRow).ToString());
            Panel.WidthF = width / 2;
            Panel.CanGrow = false;
            Panel.BackColor = Color.Transparent;
            // Each column line gets an equal share of the cell height; for example, three columns
            // in a "2*6" cell each get one eighteenth of the printable height.
            float iHeight = float.Parse((Panel.HeightF / headFields.Count).ToString());
            for (int i = 0; i < headFields.Count; i++)
            {

                XRLabel bind = new XRLabel();

                bind.ForeColor = Color.Black;
                bind.BackColor = Color.Transparent;

                bind.Multiline = true;
                bind.CanGrow = false;

                bind.TextAlignment = DevExpress.XtraPrinting.TextAlignment.MiddleCenter;

                bind.SizeF = new SizeF(Panel.WidthF, iHeight);
                bind.LocationF = new DevExpress.Utils.PointFloat(0, iHeight * i);
                // Binds the label text to the same-named field of the report data source, so each
                // Detail row fills the panel from one record.
                bind.DataBindings.Add("Text", report.DataSource, headFields[i]);

                bind.BackColor = Color.Transparent;
                bind.BorderColor = Color.Black;
                bind.Borders = BorderSide.None;
                bind.BorderWidth = 0;
                bind.Font = new Font(fontName, fontSize, System.Drawing.FontStyle.Regular);
                bind.ForeColor = Color.Black;
                Panel.Controls.Add(bind);
            }

            // All four borders are switched on here; whether an outline shows depends on the
            // border width chosen above from isPrint.
            Panel.Borders = BorderSide.Top | BorderSide.Bottom | BorderSide.Right | BorderSide.Left;

            Detail.Controls.Add(Panel);

            // Matching the band height to the panel leaves no gap between records, so pageRow
            // cells fill one column of the page.
            Detail.HeightF = Panel.HeightF;

            report.Bands.AddRange(new Band[] { Detail });
        }
    }

    public class FontSizes
    {
        public FontSizes()
        {
        }
        /// <summary>
        /// Keys are the display names, named sizes first and then plain numbers, and values are
        /// point sizes; several point values appear under both a named key and a numeric key.
        /// </summary>
        public static Dictionary<string, double> Sizes = new Dictionary<string, double>() {
            { "初号", 42 },
            { "小初",36 },
            { "一号",26 },
            { "小一", 24 },
            { "二号",22 },
            { "小二",18 },
            { "三号",16 },
            { "小三",15 },
            { "四号",14 },
            { "小四",12 },
            { "五号",10.5 },
            { "小五",9 },
            { "六号",7.5 },
            { "小六",6.5 },
            { "七号",5.5},
            { "八号",5 },
            {"5",5 },
            {"5.5",5.5},
            {"6.5",6.5},
            {"7.5",7.5},
            {"8",8},
            {"9",9},
            {"10",10},
            {"10.5",10.5},
            {"11",11 },
            {"12",12},
            {"14",14},
            {"16",16 },
            {"18",18 },
            {"20",20 },
            {"22",22 },
            {"24",24 },
            {"26",26 },
            {"28",28 },
            {"36",36},
            {"48",48 },
            {"72",72 }
        };
    }
}
