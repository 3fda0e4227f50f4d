/*
 * Builds an .xls workbook with one sheet from rows of cell values and saves it under the temp
 * folder, returning the path for an upload test to post.
 */
using System;
using System.IO;
using NPOI.HSSF.UserModel;

namespace EFT_Proj.Tests
{
    // Writes an Excel 97-2003 (.xls) file, one array of cell values a row, for the upload pages.
    public static class Xls
    {
        public static string Write(string name, params object[][] rows)
        {
            var book = new HSSFWorkbook();
            var sheet = book.CreateSheet("Sheet1");
            for (int r = 0; r < rows.Length; r++)
            {
                var row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    // int and double values become numeric cells and any other value becomes text;
                    // a null leaves no cell at all, so that column is blank in the row.
                    if (rows[r][c] is double || rows[r][c] is int) row.CreateCell(c).SetCellValue(Convert.ToDouble(rows[r][c]));
                    else if (rows[r][c] != null) row.CreateCell(c).SetCellValue(rows[r][c].ToString());
                }
            }
            var path = Path.Combine(Path.GetTempPath(), name);
            // File.Create overwrites a file already at that path, so a name reused across tests
            // gets a fresh workbook.
            using (var file = File.Create(path)) book.Write(file);
            return path;
        }
    }
}
