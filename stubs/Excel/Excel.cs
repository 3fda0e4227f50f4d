// Stand-in for ExcelDataReader 2.x (namespace Excel): a small working replacement written from this project's callers.
// It reads through ExcelDataReader 3.6.0 and builds AsDataSet() the 2.x way, because 3.x moved AsDataSet to a package not served here.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        DataSet AsDataSet();
        void Close();
    }

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream fileStream)
        {
            return new ExcelReader(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(fileStream));
        }
    }

    internal class ExcelReader : IExcelDataReader
    {
        private readonly ExcelDataReader.IExcelDataReader reader;
        private DataSet workbook;

        public ExcelReader(ExcelDataReader.IExcelDataReader reader) { this.reader = reader; }

        // As 2.x AsDataSet(): a table per sheet that has rows, named after it; columns Column1..N; every sheet row
        // (the first too) is a data row; numbers and dates stay double (no OA date conversion); empty cells are DBNull;
        // a column takes the type its values share; the file is closed at the end.
        public DataSet AsDataSet()
        {
            if (workbook != null) return workbook;
            workbook = new DataSet();
            do
            {
                var rows = new List<object[]>();
                while (reader.Read())
                {
                    var values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        object v = reader.GetValue(i);
                        values[i] = v is DateTime ? ((DateTime)v).ToOADate() : v is TimeSpan ? ((TimeSpan)v).TotalDays : v;
                    }
                    rows.Add(values);
                }
                if (rows.Count == 0) continue;
                var table = new DataTable(reader.Name);
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    Type type = null;
                    foreach (var row in rows)
                    {
                        if (row[i] == null) continue;
                        if (type == null) type = row[i].GetType();
                        else if (type != row[i].GetType()) { type = null; break; }
                    }
                    table.Columns.Add(null, type ?? typeof(object));
                }
                foreach (var row in rows) table.Rows.Add(row);
                workbook.Tables.Add(table);
            } while (reader.NextResult());
            workbook.AcceptChanges();
            reader.Close();
            return workbook;
        }

        public void Close() { reader.Close(); }

        public void Dispose() { reader.Dispose(); }
    }
}
