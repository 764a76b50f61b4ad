/*
 * Describes one chart per attribute instance on a class, and several are allowed. Each instance
 * holds column letters for the X argument and the Y values, plus a title, a DevExpress chart type
 * and a style. The shorter constructors chain down to the five-argument one.
 */
using DevExpress.Spreadsheet.Charts;
using System;

namespace WelleNo.Document.Attributes.Excel
{
    /// <summary>
    /// Excel渲染报表图表的特性，支持多图表
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ExcelChartAttribute : Attribute
    {
        public string Title { get; set; }

        /// <summary>
        /// 图表的X轴参数列索引，只能指定一列，如"A"
        /// </summary>
        public string XArg { get; set; }

        /// <summary>
        /// 图表的Y轴参数列索引，可以指定多列，如"A;B;C"
        /// </summary>
        public string YValues { get; set; }

        /// <summary>
        /// 图表类型，默认为柱状图
        /// </summary>
        public ChartType Type { get; set; }

        /// <summary>
        /// 图表样式，默认为Colorful1(五彩)
        /// </summary>
        public ChartStyle Style { get; set; }

        public ExcelChartAttribute(string x, string y) : this(x, y, null)
        {
        }
        /// <summary>
        /// Default values along the chain are a null title, ChartType.ColumnClustered and
        /// ChartStyle.Colorful1. Every property stays settable by name afterwards.
        /// </summary>
        public ExcelChartAttribute(string x, string y, string title) : this(x, y, title, ChartType.ColumnClustered)
        {
        }
        public ExcelChartAttribute(string x, string y, string title, ChartType type) : this(x, y, title, type, ChartStyle.Colorful1)
        {
        }

        public ExcelChartAttribute(string x, string y, string title, ChartType type, ChartStyle style)
        {
            Title = title;
            // X must name a single column, so any ';' in it throws. Y is stored as given, and
            // several columns in it are separated by ';'.
            if (x.Contains(";"))
            {
                throw new ArgumentException("x列索引，只能指定一列，如\"A\"");
            }
            XArg = x;
            YValues = y;
            Type = type;
            Style = style;
        }
    }
}
