// Stand-in for Microsoft ReportViewer for WebForms (namespace Microsoft.Reporting.WebForms): a small working replacement
// written from this project's callers. No .rdlc layout is read (ReportPath gives only the title): a report is its title,
// its parameters as "name: value" lines and each data source as a plain table (DataTable columns, or the public simple
// properties of the items). The viewer shows it as HTML; Render gives it as PDF (iTextSharp) or Excel (EPPlus).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using iTextSharp.text;
using iTextSharp.text.pdf;
using OfficeOpenXml;

namespace Microsoft.Reporting.WebForms
{
    public class ReportViewer : WebControl
    {
        public ReportViewer() : base(HtmlTextWriterTag.Div) { LocalReport = new LocalReport(); }

        public LocalReport LocalReport { get; private set; }

        public void Reset() { LocalReport = new LocalReport(); }

        protected override void RenderContents(HtmlTextWriter w)
        {
            if (LocalReport.DataSources.Count == 0) return;
            w.Write("<h3>" + HttpUtility.HtmlEncode(LocalReport.Title) + "</h3>");
            foreach (var p in LocalReport.Parameters)
                w.Write("<div><b>" + HttpUtility.HtmlEncode(p.name) + ":</b> " + HttpUtility.HtmlEncode(p.value) + "</div>");
            foreach (var t in LocalReport.Tables())
            {
                w.Write("<table border=\"1\" cellpadding=\"3\" style=\"border-collapse:collapse;margin-top:8px\"><tr>");
                foreach (var c in t.Columns) w.Write("<th>" + HttpUtility.HtmlEncode(c) + "</th>");
                w.Write("</tr>");
                foreach (var r in t.Rows)
                {
                    w.Write("<tr>");
                    foreach (var v in r) w.Write((LocalReport.IsNumber(v) ? "<td align=\"right\">" : "<td>") + HttpUtility.HtmlEncode(LocalReport.Text(v)) + "</td>");
                    w.Write("</tr>");
                }
                w.Write("</table>");
            }
        }
    }

    public class LocalReport
    {
        internal readonly List<ReportParameter> Parameters = new List<ReportParameter>();

        public string ReportPath { get; set; }
        /// <summary>
        /// This is stored but never read, so no report image of any kind is rendered.
        /// </summary>
        public bool EnableExternalImages { get; set; }
        public List<ReportDataSource> DataSources { get; } = new List<ReportDataSource>();

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var p in parameters)
            {
                // Any parameter name is accepted, and a repeated name replaces the earlier value.
                // The library instead throws when a parameter is not defined in the report.
                Parameters.RemoveAll(q => q.name == p.name);
                Parameters.Add(p);
            }
        }

        // Nothing is cached: the viewer and Render read the current parameters and data sources.
        public void Refresh() { }

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            // deviceInfo is ignored, so page size, margins and other settings passed through it
            // have no effect. Warnings always come back empty.
            encoding = null;
            streams = new string[0];
            warnings = new Warning[0];
            switch ((format ?? "").ToUpperInvariant())
            {
                case "PDF":
                    mimeType = "application/pdf";
                    fileNameExtension = "pdf";
                    return Pdf();
                // The library renders "EXCEL" as a legacy .xls workbook and only "EXCELOPENXML" as
                // .xlsx; here both names give .xlsx.
                case "EXCEL":
                case "EXCELOPENXML":
                    mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    fileNameExtension = "xlsx";
                    return Xlsx();
                // Word and image formats are not supported here, although the library renders
                // them.
                default:
                    throw new NotSupportedException("Rendering format '" + format + "' is not supported.");
            }
        }

        internal string Title
        {
            get
            {
                string name = (ReportPath ?? "").Substring((ReportPath ?? "").LastIndexOfAny(new[] { '\\', '/' }) + 1);
                name = name.EndsWith(".rdlc", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 5) : name;
                return name.Length > 0 ? name : "Report";
            }
        }

        internal class Table { public string[] Columns; public List<object[]> Rows = new List<object[]>(); }

        internal List<Table> Tables()
        {
            var tables = new List<Table>();
            foreach (var ds in DataSources)
            {
                var t = new Table();
                var dt = ds.Value as DataTable;
                if (dt != null)
                {
                    t.Columns = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
                    foreach (DataRow r in dt.Rows) t.Rows.Add(r.ItemArray);
                }
                else if (ds.Value is IEnumerable && !(ds.Value is string))
                {
                    var items = ((IEnumerable)ds.Value).Cast<object>().ToList();
                    Type type = ds.Value.GetType().GetInterfaces().Concat(new[] { ds.Value.GetType() })
                        .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                        .Select(i => i.GetGenericArguments()[0]).FirstOrDefault()
                        ?? (items.Count > 0 && items[0] != null ? items[0].GetType() : typeof(object));
                    var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Where(p => p.GetIndexParameters().Length == 0 && IsSimple(p.PropertyType)).ToArray();
                    t.Columns = props.Select(p => p.Name).ToArray();
                    foreach (var o in items) t.Rows.Add(props.Select(p => o == null ? null : p.GetValue(o, null)).ToArray());
                }
                if (t.Columns != null && t.Columns.Length > 0) tables.Add(t);
            }
            return tables;
        }

        private static bool IsSimple(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid);
        }

        internal static bool IsNumber(object v)
        {
            var code = Convert.GetTypeCode(v);
            return !(v is Enum) && code >= TypeCode.SByte && code <= TypeCode.Decimal;
        }

        internal static string Text(object v)
        {
            if (v == null || v is DBNull) return "";
            if (v is DateTime) return ((DateTime)v).ToString(((DateTime)v).TimeOfDay == TimeSpan.Zero ? "dd-MMM-yyyy" : "dd-MMM-yyyy HH:mm:ss");
            if (v is decimal || v is double || v is float) return string.Format("{0:#,##0.00}", v);
            return v.ToString();
        }

        private byte[] Pdf()
        {
            var tables = Tables();
            var ms = new MemoryStream();
            var doc = new Document(tables.Any(t => t.Columns.Length > 8) ? PageSize.A4.Rotate() : PageSize.A4, 30, 30, 30, 30);
            PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new Paragraph(Title, FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 14)));
            foreach (var p in Parameters) doc.Add(new Paragraph(p.name + ": " + p.value, FontFactory.GetFont(FontFactory.HELVETICA, 10)));
            Font head = FontFactory.GetFont(FontFactory.HELVETICA_BOLD, 8), body = FontFactory.GetFont(FontFactory.HELVETICA, 8);
            foreach (var t in tables)
            {
                var table = new PdfPTable(t.Columns.Length) { WidthPercentage = 100, HeaderRows = 1, SpacingBefore = 8 };
                foreach (var c in t.Columns) table.AddCell(new PdfPCell(new Phrase(c, head)) { GrayFill = 0.85f });
                foreach (var r in t.Rows)
                    foreach (var v in r)
                        table.AddCell(new PdfPCell(new Phrase(Text(v), body)) { HorizontalAlignment = IsNumber(v) ? Element.ALIGN_RIGHT : Element.ALIGN_LEFT });
                doc.Add(table);
            }
            doc.Close();
            return ms.ToArray();
        }

        private byte[] Xlsx()
        {
            using (var package = new ExcelPackage())
            {
                var ws = package.Workbook.Worksheets.Add("Report");
                int row = 1;
                ws.Cells[row++, 1].Value = Title;
                ws.Cells[1, 1].Style.Font.Bold = true;
                foreach (var p in Parameters)
                {
                    ws.Cells[row, 1].Value = p.name;
                    ws.Cells[row++, 2].Value = p.value;
                }
                foreach (var t in Tables())
                {
                    row++;
                    for (int c = 0; c < t.Columns.Length; c++) ws.Cells[row, c + 1].Value = t.Columns[c];
                    ws.Cells[row, 1, row++, t.Columns.Length].Style.Font.Bold = true;
                    foreach (var r in t.Rows)
                    {
                        for (int c = 0; c < r.Length; c++)
                        {
                            var cell = ws.Cells[row, c + 1];
                            cell.Value = r[c] == null || r[c] is DBNull ? null : IsNumber(r[c]) || r[c] is DateTime || r[c] is bool ? r[c] : Text(r[c]);
                            if (r[c] is DateTime) cell.Style.Numberformat.Format = "dd-mmm-yyyy hh:mm";
                        }
                        row++;
                    }
                }
                return package.GetAsByteArray();
            }
        }
    }

    public class ReportDataSource
    {
        public ReportDataSource() { }
        public ReportDataSource(string name) { Name = name; }
        /// <summary>
        /// Name is never read, so every data source becomes a table in list order. The library
        /// binds each one only to the report dataset of that name.
        /// </summary>
        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportParameter
    {
        /// <summary>
        /// The library exposes Name, a Values collection and Visible. Here a parameter holds one
        /// value in internal fields, so callers cannot read it back.
        /// </summary>
        internal string name, value;
        public ReportParameter() { }
        public ReportParameter(string name, string value) { this.name = name; this.value = value; }
    }

    public class Warning { }
}
