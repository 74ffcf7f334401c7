/*
 * Converts between spreadsheets and DataTables using NPOI. The two RenderDataTableFromExcel
 * overloads differ only in picking the sheet by name or by index. Both take column names from one
 * header row, read each later row as text or numbers, and close the caller's stream.
 * DataTableToHTML renders a table as an HTML string with encoded text. DataTableToExcel writes a
 * styled .xls workbook into a MemoryStream rewound to the start.
 */
using System;
using System.IO;
using System.Data;
using System.Web;
using NPOI.SS.UserModel;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;

namespace eAIWeb.BO
{
    public class ExcelPre
    {
        public static DataTable RenderDataTableFromExcel(Stream ExcelFileStream, string SheetName, int HeaderRowIndex)
        {
            IWorkbook workbook = null;
            // WorkbookFactory detects the format from the stream content, so both .xls and .xlsx
            // input are accepted.
            workbook = WorkbookFactory.Create(ExcelFileStream); 

            // GetSheet returns null for an unknown name, and the header lookup below then throws.
            ISheet sheet = workbook.GetSheet(SheetName);
            DataTable table = new DataTable();

            IRow headerRow = sheet.GetRow(HeaderRowIndex);
            // LastCellNum is one past the last cell index, so the "<" loop still reaches the last
            // header cell. Data rows are read only over the header's span, so cells beyond it are
            // ignored.
            int cellCount = headerRow.LastCellNum;
            for (int j = headerRow.FirstCellNum; j < cellCount; j++)
            {
                // An empty header cell gets a name from its sheet index, such as "Col3". A
                // non-text header cell makes StringCellValue throw, and two equal header texts
                // make Columns.Add throw.
                DataColumn column = new DataColumn(headerRow.GetCell(j) == null ? string.Format("Col{0}",j): headerRow.GetCell(j).StringCellValue);
                table.Columns.Add(column);
            }
            // LastRowNum is the index of the last row, so "<=" includes it. Rows absent from the
            // sheet are skipped rather than added empty, so table row positions can drift from
            // sheet row numbers.
            for (int i = (HeaderRowIndex + 1); i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();

                for (int j = headerRow.FirstCellNum; j < cellCount; j++)
                {
                    if (row.GetCell(j) != null)
                    {
                        if (row.GetCell(j).CellType == CellType.Formula && row.GetCell(j).CachedFormulaResultType != CellType.Numeric)
                        {
                            row.GetCell(j).SetCellType(CellType.String);//文字、錯誤或布林的公式結果轉為其文字
                        }
                        // Only numeric formulas reach this test, since other formula types were
                        // already turned into string cells. Their cached number is stored instead
                        // of the formula text that ToString would give.
                        if (row.GetCell(j).CellType == CellType.Formula)
                        {
                            // Subtracting FirstCellNum maps sheet columns onto table columns. If
                            // the header starts at column 2, sheet column 2 fills table column 0.
                            dataRow[j - headerRow.FirstCellNum] = row.GetCell(j).NumericCellValue;
                        }
                        else
                        {
                            // Stores the cell's text form. Cells that do not exist in the row
                            // leave their column as DBNull.
                            dataRow[j - headerRow.FirstCellNum] = row.GetCell(j).ToString();
                        }
                    }
                       
                }
                table.Rows.Add(dataRow);
            }
            // Closes the stream the caller passed in, so the caller cannot read it again
            // afterwards.
            ExcelFileStream.Close();
            workbook = null;
            sheet = null;

            return table;
        }

        /// <summary>
        /// Same steps as the by-name overload, except the sheet is chosen by its zero-based
        /// position.
        /// </summary>
        public static DataTable RenderDataTableFromExcel(Stream ExcelFileStream, int SheetIndex, int HeaderRowIndex)
        {
            IWorkbook workbook = null;
            workbook = WorkbookFactory.Create(ExcelFileStream); 

            // An index outside the workbook's sheets makes GetSheetAt throw.
            ISheet sheet = workbook.GetSheetAt(SheetIndex);
            DataTable table = new DataTable();

            IRow headerRow = sheet.GetRow(HeaderRowIndex);
            int cellCount = headerRow.LastCellNum;
            for (int j = headerRow.FirstCellNum; j < cellCount; j++)
            {
                DataColumn column = new DataColumn(headerRow.GetCell(j) == null ? string.Format("Col{0}", j) : headerRow.GetCell(j).StringCellValue);
                table.Columns.Add(column);
            }
            for (int i = (HeaderRowIndex + 1); i <= sheet.LastRowNum; i++)
            {
                IRow row = sheet.GetRow(i);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();

                for (int j = headerRow.FirstCellNum; j < cellCount; j++)
                {
                    if (row.GetCell(j) != null)
                    {
                        if (row.GetCell(j).CellType == CellType.Formula && row.GetCell(j).CachedFormulaResultType != CellType.Numeric)
                        {
                            row.GetCell(j).SetCellType(CellType.String);//文字、錯誤或布林的公式結果轉為其文字
                        }
                        if (row.GetCell(j).CellType == CellType.Formula)
                        {
                            dataRow[j - headerRow.FirstCellNum] = row.GetCell(j).NumericCellValue;
                        }
                        else
                        {
                            dataRow[j - headerRow.FirstCellNum] = row.GetCell(j).ToString();
                        }
                    }
                       
                       

                }
                table.Rows.Add(dataRow);
            }
            ExcelFileStream.Close();
            workbook = null;
            sheet = null;

            return table;
        }


        public static string DataTableToHTML(DataTable dt)
        {
            string temp = "";

            temp += "<table class='auto-table' BORDER=1 >";

            //第一列處理 欄位名稱設置
            temp += "<tr>";
            for (int columnIndex = 0; columnIndex <= dt.Columns.Count - 1; columnIndex++)
            {
                temp += "<th>";
                // Encoding turns characters such as < and & in column names into entities, so they
                // show as text instead of markup.
                temp += HttpUtility.HtmlEncode(dt.Columns[columnIndex].ColumnName);
                temp += "</th>";
            }
            temp += "</tr>";

            //重覆第一列處理
            for (int rowIndex = 0; rowIndex <= dt.Rows.Count - 1; rowIndex++)
            {
                temp += "<tr>";
                for (int columnIndex = 0; columnIndex <= dt.Columns.Count - 1; columnIndex++)
                {
                    temp += "<td nowrap>";
                    // Values are encoded the same way, and DBNull renders as an empty cell.
                    temp += HttpUtility.HtmlEncode(dt.Rows[rowIndex][columnIndex].ToString());
                    temp += "</td>";
                }
                temp += "</tr>";
            }

            temp += "</table>";

            return temp;
        }

        public static MemoryStream DataTableToExcel(DataTable dtSource)
        {
            return DataTableToExcel(dtSource, "Data");
        }

        public static MemoryStream DataTableToExcel(DataTable dtSource, string sheetName)
        {
            // Drops the ROWID column that GridViewPaging adds. This changes the caller's DataTable
            // in place.
            if (dtSource.Columns.Contains("ROWID"))
            {
                dtSource.Columns.Remove("ROWID");
            }

            // A null or empty name falls back to "Data", the same default the one-argument
            // overload passes.
            if (string.IsNullOrEmpty(sheetName))
            {
                sheetName = "Data";
            }
            
            // HSSF writes the older binary .xls format.
            HSSFWorkbook hssfworkbook = new HSSFWorkbook();

            HSSFSheet dataSheet = (HSSFSheet)hssfworkbook.CreateSheet(sheetName);

            HSSFRow headerRow = (HSSFRow)dataSheet.CreateRow(0);

            #region cellStyle
            
            HSSFCellStyle styleHeader = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
            styleHeader.Alignment = HorizontalAlignment.Center;
            styleHeader.BorderBottom = BorderStyle.Thin;
            styleHeader.BorderLeft = BorderStyle.Thin;
            styleHeader.BorderRight = BorderStyle.Thin;
            styleHeader.BorderTop = BorderStyle.Thin;
            styleHeader.FillForegroundColor = HSSFColor.Grey25Percent.Index;
            styleHeader.FillPattern = FillPattern.SolidForeground;

            HSSFCellStyle styleContent = (HSSFCellStyle)hssfworkbook.CreateCellStyle();
            styleContent.Alignment = HorizontalAlignment.Left;
            styleContent.BorderBottom = BorderStyle.Thin;
            styleContent.BorderLeft = BorderStyle.Thin;
            styleContent.BorderRight = BorderStyle.Thin;
            styleContent.BorderTop = BorderStyle.Thin;

            #endregion
            #region header Row
                                
            foreach (DataColumn column in dtSource.Columns)
            {
                // Cells are placed by column ordinal, so header and data cells line up in the same
                // columns.
                headerRow.CreateCell(column.Ordinal).SetCellValue(column.ColumnName);
                headerRow.Cells[column.Ordinal].CellStyle = styleHeader;
            }

            #endregion
            #region data content

            int dataRowIndex = 1;

            foreach (DataRow dataSource in dtSource.Rows)
            {
                HSSFRow dataRow = (HSSFRow)dataSheet.CreateRow(dataRowIndex);
                foreach (DataColumn column in dtSource.Columns)
                {
                    // Every value is written as text, so numbers and dates become strings in the
                    // sheet, and DBNull becomes an empty string.
                    dataRow.CreateCell(column.Ordinal).SetCellValue(dataSource[column].ToString());
                    dataRow.Cells[column.Ordinal].CellStyle = styleContent;
                }
                dataRowIndex++;
            }
            #endregion
            #region AutoSizeColumn
            for(int columnIndex = 0; columnIndex < dtSource.Columns.Count ; columnIndex ++)
            {
                // Sizing runs after all rows are written, so each width fits the longest content
                // in that column.
                dataSheet.AutoSizeColumn(columnIndex);
            }
            #endregion
            #region Out put To memoryStream
            MemoryStream ms = new MemoryStream();

            hssfworkbook.Write(ms);

            ms.Flush();
            // Rewinds the stream so the caller reads from the first byte. The caller owns the
            // stream and disposes it.
            ms.Position = 0;

            dataSheet = null;
            headerRow = null;
            hssfworkbook = null;
            #endregion
            return ms;
        }

    }
}
