/*
 * Checks PieChart.PieChartC on a two-row table. The chart takes the given width and title, and
 * gains a pie series and a bottom legend named after the title ("chartSales" and "legSales"). The
 * legend is docked outside that series' chart area.
 */
using System.Data;
using System.Drawing;
using System.Web.UI.DataVisualization.Charting;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    public class PieChartTests
    {
        [Fact]
        public void PieChartFillsTheChart()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            dt.Columns.Add("Value");
            // "A " is expected back as point name "A" and the text "3" as the value 3, so names
            // are trimmed and values parsed as numbers.
            dt.Rows.Add("A ", "1.5");
            dt.Rows.Add("B", "3");
            Chart chart = new Chart();

            PieChart.PieChartC(ref chart, dt, new[] { Color.Red, Color.Blue }, 300, 200, "Sales");

            Assert.Equal(300, chart.Width.Value);
            Assert.Equal("Sales", chart.Titles[0].Text);
            Series series = chart.Series["chartSales"];
            Assert.Equal(SeriesChartType.Pie, series.ChartType);
            Assert.Equal("chartSales", series.ChartArea);
            Assert.Equal(2, series.Points.Count);
            Assert.Equal("A", series.Points[0].Name);
            Assert.Equal(3, series.Points[1].YValues[0]);
            // The second point takes the second colour, matching colours to rows by position.
            Assert.Equal(Color.Blue, series.Points[1].Color);
            Legend legend = chart.Legends["legSales"];
            Assert.Equal(Docking.Bottom, legend.Docking);
            Assert.Equal("chartSales", legend.DockedToChartArea);
            Assert.False(legend.IsDockedInsideChartArea);
        }
    }
}
