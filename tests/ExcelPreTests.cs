using System.Data;
using System.IO;
using eAIWeb.BO;
using Xunit;

namespace Tests
{
    public class ExcelPreTests
    {
        static DataTable Table()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ROWID");
            dt.Columns.Add("Name");
            dt.Columns.Add("Seq");
            dt.Rows.Add("1", "系統管理", "3");
            dt.Rows.Add("2", "Menu", "10");
            return dt;
        }

        [Fact]
        public void ExcelWrittenReadsBackBySheetNameAndIndexWithoutRowId()
        {
            byte[] xls = ExcelPre.DataTableToExcel(Table(), "Users").ToArray();
            DataTable byName = ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls), "Users", 0);
            DataTable byIndex = ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls), 0, 0);
            foreach (DataTable dt in new[] { byName, byIndex })
            {
                Assert.Equal(new[] { "Name", "Seq" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
                Assert.Equal(2, dt.Columns.Count);
                Assert.Equal("系統管理", dt.Rows[0]["Name"]);
                Assert.Equal("10", dt.Rows[1]["Seq"]);
            }
        }

        [Fact]
        public void TableToHtml()
        {
            Assert.Equal("<table class='auto-table' BORDER=1 ><tr><th>ROWID</th><th>Name</th><th>Seq</th></tr>"
                + "<tr><td nowrap>1</td><td nowrap>系統管理</td><td nowrap>3</td></tr>"
                + "<tr><td nowrap>2</td><td nowrap>Menu</td><td nowrap>10</td></tr></table>", ExcelPre.DataTableToHTML(Table()));
        }
    }
}
