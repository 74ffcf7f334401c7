/*
 * Checks ExcelPre's spreadsheet reading and writing and its HTML rendering. A table written to an
 * .xls stream is read back both by sheet name and by sheet index. A sheet built by hand with NPOI
 * is read from a header row below a title. Table() supplies the shared three-column, two-row
 * table, whose ROWID column is dropped in the spreadsheet but kept in the HTML.
 */
using System.Data;
using System.IO;
using System.Linq;
using eAIWeb.BO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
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
            dt.Rows.Add("2", "<b>Menu</b>", "10");
            return dt;
        }

        [Fact]
        public void ExcelWrittenReadsBackBySheetNameAndIndexWithoutRowId()
        {
            // ToArray copies the bytes, so each read gets its own MemoryStream starting at
            // position 0.
            byte[] xls = ExcelPre.DataTableToExcel(Table(), "Users").ToArray();
            DataTable byName = ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls), "Users", 0);
            // The last argument is the index of the header row: 0 here, 1 for the hand-made sheet
            // below.
            DataTable byIndex = ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls), 0, 0);
            foreach (DataTable dt in new[] { byName, byIndex })
            {
                Assert.Equal(new[] { "Name", "Seq" }, new[] { dt.Columns[0].ColumnName, dt.Columns[1].ColumnName });
                // Only two columns come back from the three written, because ROWID is left out.
                Assert.Equal(2, dt.Columns.Count);
                Assert.Equal("系統管理", dt.Rows[0]["Name"]);
                Assert.Equal("10", dt.Rows[1]["Seq"]);
            }
        }

        [Fact]
        public void TableToHtml()
        {
            // Markup in a cell is written as entities (the b tags become &lt;b&gt;), every data
            // cell is nowrap, and the header cells take the column names.
            Assert.Equal("<table class='auto-table' BORDER=1 ><tr><th>ROWID</th><th>Name</th><th>Seq</th></tr>"
                + "<tr><td nowrap>1</td><td nowrap>系統管理</td><td nowrap>3</td></tr>"
                + "<tr><td nowrap>2</td><td nowrap>&lt;b&gt;Menu&lt;/b&gt;</td><td nowrap>10</td></tr></table>", ExcelPre.DataTableToHTML(Table()));
        }

        // a sheet as people make it: a title above the header, the table from column B, an empty row, formula results
        [Fact]
        public void SheetReadsFromTheHeaderRowAndColumnSkippingEmptyRowsWithFormulaResults()
        {
            HSSFWorkbook wb = new HSSFWorkbook();
            ISheet sheet = wb.CreateSheet("S");
            sheet.CreateRow(0).CreateCell(0).SetCellValue("Report");
            IRow row = sheet.CreateRow(1);
            row.CreateCell(1).SetCellValue("Name");
            row.CreateCell(2).SetCellValue("Total");
            row = sheet.CreateRow(2);
            row.CreateCell(1).SetCellValue("a");
            row.CreateCell(2).SetCellFormula("1+1");
            // Row 3 is never created, so the reader has to skip an empty row between the data rows
            // 2 and 4.
            row = sheet.CreateRow(4);
            row.CreateCell(1).SetCellFormula("\"b\"&\"c\"");
            row.CreateCell(2).SetCellFormula("1/0");
            // Evaluating stores each formula's result in the workbook, so 1+1 reads back as 2, the
            // concatenation as bc and 1/0 as #DIV/0!.
            HSSFFormulaEvaluator.EvaluateAllFormulaCells(wb);
            MemoryStream xls = new MemoryStream();
            wb.Write(xls);
            foreach (DataTable dt in new[] { ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls.ToArray()), "S", 1), ExcelPre.RenderDataTableFromExcel(new MemoryStream(xls.ToArray()), 0, 1) })
            {
                // The header starts in column B, so the title cell in column A doesn't become a
                // column.
                Assert.Equal(new[] { "Name", "Total" }, dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
                Assert.Equal(new[] { "a", "2", "bc", "#DIV/0!" }, dt.Rows.Cast<DataRow>().SelectMany(r => r.ItemArray).Select(v => v.ToString()));
            }
        }
    }
}
