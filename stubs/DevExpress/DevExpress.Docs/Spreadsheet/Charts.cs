// Stand-in for DevExpress.Spreadsheet.Charts (DevExpress Document Server): clustered column charts over
// cell ranges, written to .xlsx files by NPOI.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Spreadsheet.Charts
{
    /// <summary>
    /// Only clustered columns exist here. The DevExpress ChartType also has line, bar, pie and
    /// other kinds.
    /// </summary>
    public enum ChartType
    {
        ColumnClustered
    }

    public enum ChartStyle
    {
        Colorful1
    }

    public class ChartText
    {
        internal string Text { get; private set; }

        public void SetValue(string value) => Text = value;
    }

    public class Series
    {
        internal Series(CellRange arguments, CellRange values)
        {
            Arguments = arguments;
            Values = values;
        }

        internal CellRange Arguments { get; }
        internal CellRange Values { get; }

        public ChartText SeriesName { get; } = new ChartText();
    }

    public class SeriesCollection : IEnumerable<Series>
    {
        private readonly List<Series> series = new List<Series>();

        public Series Add(CellRange arguments, CellRange values)
        {
            var item = new Series(arguments, values);
            series.Add(item);
            return item;
        }

        public IEnumerator<Series> GetEnumerator() => series.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>A chart 8 default columns wide and 15 default rows high.</summary>
    public class Chart : Anchored
    {
        internal Chart(Worksheet worksheet, ChartType type) : base(worksheet, 0, 0)
        {
            Type = type;
        }

        internal ChartType Type { get; }

        internal override double WidthInPoints => 8 * Worksheet.DefaultColumnWidth;

        internal override double HeightInPoints => 15 * Worksheet.DefaultRowHeight;

        public SeriesCollection Series { get; } = new SeriesCollection();

        public ChartText Title { get; } = new ChartText();

        public ChartStyle Style { get; set; }
    }

    public class ChartCollection : IEnumerable<Chart>
    {
        private readonly List<Chart> charts = new List<Chart>();
        private readonly Worksheet worksheet;

        internal ChartCollection(Worksheet worksheet)
        {
            this.worksheet = worksheet;
        }

        public Chart Add(ChartType type)
        {
            var chart = new Chart(worksheet, type);
            charts.Add(chart);
            return chart;
        }

        public IEnumerator<Chart> GetEnumerator() => charts.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
