/*
 * Lets a user pick a settlement date and branch, see counts of inward and inward-return items, and
 * download them as PDF reports, comma-separated files or Excel workbooks. Each handler re-reads
 * the date textbox and stops early when it parses to DateTime.MinValue. All repositories share the
 * database context of txrepo, so every query goes through one context. Download methods clear the
 * response, write the bytes and end the response, so nothing else from the page reaches the
 * client. A bulk path instead renders one PDF per listed branch into a dated folder under the
 * application root.
 */
using AjaxControlToolkit;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Microsoft.Reporting.WebForms;
using OfficeOpenXml;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EFT_Proj.Inward
{
    /// <summary>
    /// Derives from SecuredPage, which supplies LastWorkingDate, BranchId, BranchName and UserName
    /// used below.
    /// </summary>
    public class InwardPrint : SecuredPage
    {
        protected ScriptManager ScriptManager1;
        protected Panel PanelError;
        protected Label labelError;
        protected TextBox tbsettDate;
        protected CalendarExtender CalendarExtender1;
        protected System.Web.UI.WebControls.Image Image1;
        protected DropDownList ddlBranch;
        protected Button ButtonGetItems;
        protected Label LabelBranch;
        protected LinkButton LinkButtonInward;
        protected LinkButton LinkButtonCSV;
        protected LinkButton LinkButtonInwardReturn;
        protected LinkButton LinkButtonInwardDisRet;
        protected LinkButton LinkButtonInConsDisRet;
        protected HtmlGenericControl divZalvadex;
        protected LinkButton LinkButtonCrExcel;
        protected LinkButton LinkButtonDrExcel;
        protected HtmlGenericControl divPelmeren;
        protected LinkButton LinkButtonPelmerenHeadOff;
        protected LinkButton LinkButtonPelmerenBranch;
        protected ReportViewer ReportViewer1;

        private readonly InTransactionRepo txrepo = new InTransactionRepo();
        /// <summary>
        /// Matches every character that is not an ASCII letter, digit or space; replacing matches
        /// with "" strips them from narrations in the branch CSV.
        /// </summary>
        private Regex rexAlphaNumeric = new Regex("[^a-zA-Z0-9 ]");
        private BranchRepo brRepo;
        private ReportRepository reportRepo;
        /// <summary>
        /// The branch and report repositories take the DB of txrepo, so all three work on the same
        /// database context.
        /// </summary>
        protected InwardPrint()
        {
            brRepo = new BranchRepo() { DB = txrepo.DB };
            reportRepo = new ReportRepository() { DB = txrepo.DB };
        }

        /// <summary>
        /// Shows or hides the error panel and sets its text; callers pass false and "" to clear it.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Setup runs only on the first GET; on postbacks the date textbox and branch list keep
        /// their posted state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                this.ShowMessage(isVisible: false, message: "");
                tbsettDate.Text = String.Format("{0:dd/MM/yyyy}", LastWorkingDate);
                loadBranchList();
                // Only the exact string "false" hides the CSV link; any other value, including
                // null, leaves it visible.
                if (Settings.InwardCSV == "false")
                {
                    LinkButtonCSV.Visible = false;
                }
                // The divZalvadex and divPelmeren panels are made visible only when the configured
                // own-bank code equals these literals.
                if (Settings.GetOwnBank() == "275")
                {
                    divZalvadex.Visible = true;
                }
                if (Settings.GetOwnBank() == "300")
                {
                    divPelmeren.Visible = true;
                    // The role check is a case-insensitive prefix match on "admin"; a non-admin
                    // keeps only the branch-level Pelmeren link.
                    if (!Session["user_role"].ToString().ToLower().StartsWith("admin"))
                    {
                        LinkButtonPelmerenHeadOff.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the IsBranchUserMakeOpen setting; any value other than exactly "true" sends the
        /// user to the unauthorized page with that setting key as the type.
        /// </summary>
        private void CheckOperationStatus()
        {
            var setRepo = new SettingsRepository() { DB = txrepo.DB };
            var isOpen = setRepo.GetSettingsValue(DALSettings.IsBranchUserMakeOpen);
            if (isOpen != "true")
            {
                // Redirect without an endResponse argument ends the current request, so the
                // caller's remaining lines do not run.
                Response.Redirect("/UnAuthorized.aspx?type="+ DALSettings.IsBranchUserMakeOpen);
            }
        }

        /// <summary>
        /// Admins get every own active branch; other users get one entry built from session values,
        /// and only after passing the operation-status gate.
        /// </summary>
        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            //If admin, show list of all branches else show logged in branch
            if ((Session["user_role"].ToString()).ToLower().StartsWith("admin"))
            {
                // Binds the branch list with "BranchName" and "BranchId" as the field names it is
                // given.
                ddlBranch.DataBindShortcut(brRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
            }
            else
            {
                CheckOperationStatus();
                ddlBranch.Items.Add(new ListItem(Session["branch_name"].ToString(), Session["branch_id"].ToString()));
            }
        }

        /// <summary>
        /// Fills the count labels for the chosen branch and date. The inward count adds In and IDR
        /// items from the inward table, while return items (IR) are counted from the outward table.
        /// </summary>
        private void LoadCounts()
        {
            // An unparsable date comes back as DateTime.MinValue, and the method returns without
            // changing anything or showing a message.
            DateTime settDate = (this.tbsettDate.Text.Trim()).getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
                return;

            // Convert.ToInt64 throws if the selected value is not numeric.
            var branchId = Convert.ToInt64(ddlBranch.SelectedValue);
            LabelBranch.Text = "Inward Items for " + ddlBranch.SelectedItem.Text;
            LinkButtonInward.Text = "Inward Items: " + (txrepo.InwardItemsCountByTypeFromIn(settDate, branchId, ItemType.In)
            + txrepo.InwardItemsCountByTypeFromIn(settDate, branchId, ItemType.IDR)
                );
            LinkButtonInwardReturn.Text = "Inward Return Items: " + txrepo.InwardItemsCountByTypeFromOut(settDate, branchId, ItemType.IR);
        }
        protected void ButtonGetItems_Click(object sender, EventArgs e)
        {
            LoadCounts();
        }

        /// <summary>
        /// Renders an RDLC report to PDF and streams it as an attachment. The device info sets an
        /// 8.27 by 11.69 inch page with zero margins. The bank name is upper-cased here, unlike in
        /// GeneratePDFAndSave.
        /// </summary>
        private void GeneratePDF(string reportPath, string reportName, string dataSourceName, object dataList)
        {
            DateTime settDate = (this.tbsettDate.Text.Trim()).getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
                return;

            LocalReport localReport = new LocalReport();

            string deviceInfo = "<DeviceInfo>" +
            "  <OutputFormat>EMF</OutputFormat>" +
            "  <PageWidth>8.27in</PageWidth>" +
            "  <PageHeight>11.69in</PageHeight>" +
            "  <MarginTop>0.0in</MarginTop>" +
            "  <MarginLeft>0in</MarginLeft>" +
            "  <MarginRight>0in</MarginRight>" +
            "  <MarginBottom>0in</MarginBottom>" +
            "</DeviceInfo>";

            localReport.ReportPath = reportPath;
            Warning[] warnings;
            string[] streamIds;
            string mimeType;
            string encoding;
            string extension;

            List<ReportParameter> reportParameters = new List<ReportParameter>
                {
                    new ReportParameter("Bank", Settings.OwnBankName.ToUpper()),
                    new ReportParameter("Branch", ddlBranch.SelectedItem.Text),
                    new ReportParameter("ReportName", reportName),
                    new ReportParameter("Date", String.Format("{0:dd-MMM-yyyy}", settDate)),
                    new ReportParameter("Contact", Settings.ContactPdf)
                };
            // These names must match the parameters declared in the RDLC file, or the report
            // cannot be rendered.
            localReport.SetParameters(reportParameters.ToArray());

            // dataSourceName must match the dataset name the RDLC file expects; callers pass
            // "EdrBatchInList".
            ReportDataSource reportDataSource = new ReportDataSource(dataSourceName);
            reportDataSource.Value = dataList;// get list of data 
            localReport.DataSources.Add(reportDataSource);

            byte[] bytes = localReport.Render(
            "PDF", deviceInfo, out mimeType, out encoding, out extension,
            out streamIds, out warnings);

            //// Now that you have all the bytes representing the PDF report, buffer it and send it to the client.
            Response.Clear();
            Response.ContentType = mimeType;
            // The file name is the report name with spaces turned into underscores, followed by
            // the date as ddMMMyy; "Inward Items" becomes "Inward_Items" plus that date and
            // ".pdf".
            Response.AddHeader("Content-Disposition", "attachment; filename=" + reportName.Replace(' ', '_') + String.Format("{0:ddMMMyy}", settDate) + ".pdf");
            Response.OutputStream.Write(bytes, 0, bytes.Length); // create the file
            // Ending the response stops the rest of the page lifecycle, so the PDF bytes are the
            // whole body.
            Response.End(); // send it to the client to download
        }

        private static string pdfInPath = "InwardPDF";
        /// <summary>
        /// Static initializer evaluated once, when the type is first used during a request, and
        /// kept for the life of the application domain.
        /// </summary>
        private static string rootPath = HttpContext.Current.Server.MapPath("~");
        private static string pdfInwardPathRoot
        {
            // Concatenates the mapped root and "InwardPDF" directly, with no separator added.
            get { return rootPath + pdfInPath; }
        }
        /// <summary>
        /// Same rendering as GeneratePDF, but it writes the PDF to _FileName and takes the branch
        /// name as a parameter. Returns false on an invalid date or if writing the file throws;
        /// exceptions from Render are not caught here.
        /// </summary>
        private bool GeneratePDFAndSave(string reportPath, string reportName, string dataSourceName,
            object dataList, string _FileName, string brName)
        {
            DateTime settDate = (this.tbsettDate.Text.Trim()).getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
                return false;

            LocalReport localReport = new LocalReport();

            string deviceInfo = "<DeviceInfo>" +
            "  <OutputFormat>EMF</OutputFormat>" +
            "  <PageWidth>8.27in</PageWidth>" +
            "  <PageHeight>11.69in</PageHeight>" +
            "  <MarginTop>0.0in</MarginTop>" +
            "  <MarginLeft>0in</MarginLeft>" +
            "  <MarginRight>0in</MarginRight>" +
            "  <MarginBottom>0in</MarginBottom>" +
            "</DeviceInfo>";

            localReport.ReportPath = reportPath;
            Warning[] warnings;
            string[] streamIds;
            string mimeType;
            string encoding;
            string extension;

            List<ReportParameter> reportParameters = new List<ReportParameter>
                {
                    new ReportParameter("Bank", Settings.OwnBankName),
                    new ReportParameter("Branch", brName),
                    new ReportParameter("ReportName", reportName),
                    new ReportParameter("Date", String.Format("{0:dd-MMM-yyyy}", settDate)),
                    new ReportParameter("Contact", Settings.ContactPdf)
                };
            localReport.SetParameters(reportParameters.ToArray());

            ReportDataSource reportDataSource = new ReportDataSource(dataSourceName)
            {
                Value = dataList
            };
            localReport.DataSources.Add(reportDataSource);

            byte[] bytes = localReport.Render(
            "PDF", deviceInfo, out mimeType, out encoding, out extension,
            out streamIds, out warnings);

            //create the file
            try
            {
                using (FileStream fs = new FileStream(_FileName, FileMode.Create, FileAccess.Write))
                {
                    fs.Write(bytes, 0, bytes.Length);
                    fs.Close();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }


        }
        /// <summary>
        /// Shared click handler for the download links; it picks the output by the sender's control
        /// ID.
        /// </summary>
        protected void LinkButtonInward_Click(object sender, EventArgs e)
        {
            DateTime settDate = (this.tbsettDate.Text.Trim()).getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
                return;

            string id = ((LinkButton)sender).ID;
            var branchId = Convert.ToInt64(ddlBranch.SelectedValue);
            // This projection is a deferred query with no ToList, so each FirstOrDefault in the
            // loop below is evaluated against it separately.
            var txCodes = txrepo.DB.TransactionCodes.Select(o => new TransactionDetail {
                Code = o.Code,
                Details= (o.Name + " (" + o.TransactionCategory.ShortName +")")
            });
            switch (id)
            {
                case "LinkButtonInward":
                    // Combines In and IDR items, the same pair that the inward count sums.
                    var inItems = txrepo.InwardItemsByTypeFromIn(settDate, branchId, ItemType.In).Concat(
                            txrepo.InwardItemsByTypeFromIn(settDate, branchId, ItemType.IDR)).ToList();
                    foreach (var itItem in inItems)
                    {

                        // Items whose transaction code has no match keep their existing
                        // TxCodeDetails.
                        var txCodeDetail = txCodes.FirstOrDefault(t => t.Code == itItem.TransactionCode);
                        if (txCodeDetail != null)
                        {
                            itItem.TxCodeDetails = txCodeDetail.Details;
                        }
                    }
                    if (inItems.Any())
                    {
                        var logRepo = new LogRepository { DB = txrepo.DB };
                        // The log entry uses the page's BranchId, BranchName and UserName
                        // properties, not the dropdown selection, and is written only when there
                        // are items.
                        logRepo.AddLog(BranchId + ":" + BranchName + ":" + settDate.ToString("dd/MM/yyyy"), ActionType.Inward_Print, UserName);
                    }
                    GeneratePDF("Inward\\ItemListDetails.rdlc", "Inward Items", "EdrBatchInList", inItems.ToList<EdrBatchIn>().OrderBy(a => a.EdrInId).ToList<EdrBatchIn>());
                    break;
                case "LinkButtonInwardReturn":
                    // Return items come from the outward table and are ordered by EdrOutId, yet
                    // use the same data source name as the inward report.
                    GeneratePDF("Inward\\ItemListDetailsOut.rdlc", "Inward Return Items", "EdrBatchInList", txrepo.InwardItemsByTypeFromOut(settDate, branchId, ItemType.IR).OrderBy(a => a.EdrOutId));
                    break;
                case "LinkButtonInwardDisRet":
                    break;
                case "LinkButtonInConsDisRet":
                    break;
                case "LinkButtonCSV":
                    // Only In items are exported here, not IDR; with no items nothing is
                    // downloaded and no message is shown.
                    var csvItems = txrepo.InwardItemsByTypeFromIn(settDate, branchId, ItemType.In).OrderBy(a => a.EdrInId).AsQueryable();
                    if (csvItems.Count() > 0)
                        GenerateCSV(csvItems, settDate);
                    break;
                case "LinkButtonCrExcel":
                    // These queries pass no branch id, so the Excel exports cover every branch of
                    // the own bank; credit keeps rows with AmountCr above 0, debit keeps rows with
                    // AmountDr above 0.
                    var creditItems = txrepo.InwardItemsAllByTypeFromIn(settDate, ItemType.In, Settings.GetOwnBank()).Where(a => a.AmountCr > 0).ToList();
                    GenerateExcel(creditItems, true, settDate);
                    break;

                case "LinkButtonDrExcel":
                    var debitItems = txrepo.InwardItemsAllByTypeFromIn(settDate, ItemType.In, Settings.GetOwnBank()).Where(a => a.AmountDr > 0).ToList();
                    GenerateExcel(debitItems, false, settDate);
                    break;
                case "LinkButtonPelmerenHeadOff":
                    GenerateCsvForHoPelmeren(settDate);
                    break;
                case "LinkButtonPelmerenBranch":
                    GenerateCsvForBranchPelmeren(settDate, branchId);
                    break;
            }
        }

        /// <summary>
        /// Writes one CSV line per In or IDR item of the branch: two account columns, an amount,
        /// and the narration twice. For a credit item the branch GL comes first and the customer
        /// account second; for a debit item they swap. An AmountCr of 1500.456 is rounded to
        /// 1500.46.
        /// </summary>
        private void GenerateCsvForBranchPelmeren(DateTime settDate, long branchId)
        {
            // A branch id below 1 stops with a message before any query runs.
            if (branchId < 1)
            {
                ShowMessage(true, "Please select a Branch");
                return;
            }
            var csv = "";
            var br = brRepo.GetOwnBranches().FirstOrDefault(a => a.BranchId == branchId);
            // A branch that is missing or has no GL account stops the export with a message.
            if (br == null || String.IsNullOrEmpty(br.GLAccount))
            {
                ShowMessage(true, "Branch or GLAccount not found");
                return;
            }

            var csvItems = txrepo.InwardItemsByTypeFromIn(settDate, branchId, ItemType.In).Concat(
                txrepo.InwardItemsByTypeFromIn(settDate, branchId, ItemType.IDR)).ToList();
            
            foreach (var itItem in csvItems)
            {
                csv += string.Format("{0},{1},{2},{3},{3}\r\n",
                    itItem.AmountCr > 0 ? br.GLAccount : itItem.DfiAccountNumber,
                    itItem.AmountCr > 0 ? itItem.DfiAccountNumber : br.GLAccount,
                    itItem.AmountCr > 0 ? Math.Round(itItem.AmountCr, 2) : Math.Round(itItem.AmountDr, 2),
                    rexAlphaNumeric.Replace(itItem.CompanyEntryDesc.Trim(), "").subStringOurs(16));
            }

            // Trim removes the final CRLF, so the file does not end with an empty line.
            byte[] csvBytes = Encoding.UTF8.GetBytes(csv.Trim());
            Response.Clear();
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=csvbranch.csv"); // create the file
            Response.OutputStream.Write(csvBytes, 0, csvBytes.Length);
            Response.End(); // send it to the client to download
        }

        /// <summary>
        /// Builds a CSV from the per-branch summary for one day; the same date is passed as start
        /// and end. The first line posts the total net between the BB and HO accounts, and each
        /// later line posts one branch's net between HO and that branch's GL.
        /// </summary>
        private void GenerateCsvForHoPelmeren(DateTime settDate)
        {
            // Both config accounts are required before any data is read.
            if (String.IsNullOrEmpty(Settings.BBGLAccBdt) || String.IsNullOrEmpty(Settings.HOGLAccBdt))
            {
                ShowMessage(true, "BB or HO GLAccount not found in config");
                return;
            }
            var csv = "";
            var brList = this.reportRepo.GetSummaryReportByBranchSP(settDate, settDate, 0, 0);
            var toTalNet = brList.Sum(a => a.NetAmount);
            // Example: a total net of -250.5 puts the HO account first, the BB account second, and
            // 250.5 as the amount, with "EFT SETT BB" as both narration columns. A null or zero
            // total writes no first line.
            if (toTalNet!=null && toTalNet != 0)
            {
                toTalNet = Math.Round(toTalNet.Value, 2);
                csv += string.Format("{0},{1},{2},{3},{3}\r\n", 
                    toTalNet > 0 ? Settings.BBGLAccBdt : Settings.HOGLAccBdt, 
                    toTalNet > 0 ? Settings.HOGLAccBdt : Settings.BBGLAccBdt, (toTalNet > 0 && toTalNet!=null) ? toTalNet : (toTalNet * -1),  "EFT SETT BB");
            }

            foreach (var br in brList)
            {
                // One branch without a GL account aborts the whole download with a message,
                // discarding lines already built.
                if (String.IsNullOrEmpty(br.GlAcc))
                {
                    ShowMessage(true, "GLAccount not found for " + br.NameStr);
                    return;
                }
                // Branches with a null or zero NetAmount are skipped.
                if (br.NetAmount != null && br.NetAmount != 0)
                {
                    csv += string.Format("{0},{1},{2},{3},{3}\r\n",
                    br.NetAmount > 0 ? Settings.HOGLAccBdt : br.GlAcc,
                    br.NetAmount > 0 ? br.GlAcc: Settings.HOGLAccBdt,
                    br.NetAmount > 0 ? Math.Round(br.NetAmount.Value, 2) : Math.Round(br.NetAmount.Value, 2)*-1, "EFT SETT");
                }
            }

            byte[] csvBytes = Encoding.UTF8.GetBytes(csv.Trim());
            Response.Clear();
            Response.ContentType = "text/csv";
            Response.AddHeader("Content-Disposition", "attachment; filename=csvho.csv"); // create the file
            Response.OutputStream.Write(csvBytes, 0, csvBytes.Length);
            Response.End(); // send it to the client to download
        }

        /// <summary>
        /// Builds a workbook with two rows per item, one for the customer account and one for the
        /// session GL account. In credit mode the GL debit row comes first and the customer credit
        /// row second; in debit mode the customer debit row comes first. Two items fill rows 1 to
        /// 4.
        /// </summary>
        private void GenerateExcel(List<EdrBatchIn> list, bool isCredit, DateTime settDate)
        {
            var fileNameExt = string.Format("eftinward_{0}_{1}.xlsx", (isCredit ? "cr" : "dr"), settDate.ToString("yyyyMMdd"));

            // The workbook is saved under a fixed temp folder in the application root, then
            // streamed from there.
            var pathOut = Server.MapPath("~") + "\\PBM\\EFTOutward\\temp\\";

            // The GL account comes from the session; if it is missing, an exception is thrown
            // before any file is made.
            var glAcc = Session["glaccount"] as string;
            if (String.IsNullOrEmpty(glAcc))
                throw new Exception("GL Account not found");

            // descDr and descCr go on the GL row with the customer account and originating bank;
            // the Npsb variants go on the customer row with the originating bank and the company
            // entry description.
            var descDr = "AMOUNT RCVD FRM AC NO.{0},AGT BEFTN INWARD DR TRN HONOR RCVD FRM {1}.";
            var descCr = "BEFT  TO AC NO.{0} AGT BEFTN INWARD CR.TRN FROM {1}.";            
            var descDrNpsb = "FUND TRF TO {0} AGT BEFTN INWARD DR TRN HONOR AS PER INST BY CUST FOR {1}";
            var descCrNpsb = "BEFTN INWARD CR.TRAN.RCVD.FRM {0} FOR {1}.";
            using (var package = new ExcelPackage())
            {
                package.Workbook.Worksheets.Add("Worksheet1");
                ExcelWorksheet ws = package.Workbook.Worksheets["Worksheet1"];
                int rowStartIndex = 1;
                foreach (var x in list)
                {
                    // crRowIndex always holds the customer row and drRowIndex the GL row; only
                    // their order within the pair depends on isCredit.
                    int drRowIndex = isCredit ? rowStartIndex : (rowStartIndex + 1);
                    int crRowIndex = isCredit ? (rowStartIndex + 1) : rowStartIndex;

                    double amount = isCredit ? x.AmountCr : x.AmountDr;
                    ws.Cells[crRowIndex, 1].Value = x.SettlementDate;
                    ws.Cells[crRowIndex, 1].Style.Numberformat.Format = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                    ws.Cells[crRowIndex, 2].Value = isCredit ? "C" : "D";
                    ws.Cells[crRowIndex, 3].Value = x.DfiAccountNumber;
                    // The "N" format stores the amount as text with the current culture's group
                    // separators and two decimals, for example "1,234.50" in an English culture.
                    ws.Cells[crRowIndex, 4].Value = amount.ToString("N");
                    ws.Cells[crRowIndex, 5].Value = "000";
                    ws.Cells[crRowIndex, 6].Value = string.Format((isCredit ? descCrNpsb : descDrNpsb), x.OrigBankName, x.CompanyEntryDesc);

                    ws.Cells[drRowIndex, 1].Value = x.SettlementDate;
                    ws.Cells[drRowIndex, 1].Style.Numberformat.Format = System.Globalization.DateTimeFormatInfo.CurrentInfo.ShortDatePattern;
                    ws.Cells[drRowIndex, 2].Value = isCredit ? "D" : "C";
                    ws.Cells[drRowIndex, 3].Value = glAcc;
                    ws.Cells[drRowIndex, 4].Value = amount.ToString("N");
                    ws.Cells[drRowIndex, 5].Value = "000";
                    ws.Cells[drRowIndex, 6].Value = string.Format((isCredit ? descCr : descDr), x.DfiAccountNumber, x.OrigBankName);

                    rowStartIndex += 2;
                }
                
                var xlFile = new FileInfo(Path.Combine(pathOut, fileNameExt));
                package.SaveAs(xlFile);
            }

            SendExcelForDownload(pathOut, fileNameExt);
        }

        /// <summary>
        /// Streams the saved file as an attachment. If the file does not exist, nothing is written
        /// and the page renders normally.
        /// </summary>
        protected void SendExcelForDownload(string fullPath, string fileName)
        {
            FileInfo fileinfo = new FileInfo(Path.Combine(fullPath, fileName));
            string downloadTinfo = fileName;

            if (fileinfo.Exists)
            {
                Response.Clear();
                Response.AddHeader("Content-Disposition", "attachment; filename=" + downloadTinfo);
                Response.AddHeader("Content-Length", fileinfo.Length.ToString());
                Response.ContentType = "application/vnd.ms-excel";
                Response.WriteFile(fileinfo.FullName);
                Response.End();
            }
        }

        /// <summary>
        /// Each line holds the account number with commas turned into hyphens, the receiver name
        /// with commas turned into spaces, AmountCr, the word "credit", and the narration prefixed
        /// with "EFTN: ". Unlike the Pelmeren CSVs, the text is not trimmed, so it ends with a
        /// CRLF.
        /// </summary>
        private void GenerateCSV(IQueryable<EdrBatchIn> s, DateTime settDate)
        {
            var csv = "";
            foreach (var recv in s)
            {
                //GlHead:ReceiverAccNo,Name,Amount,Debit/Credit,Narration
                csv += recv.DfiAccountNumber.Replace(',', '-') + "," + recv.ReceiverName.Replace(',', ' ') + "," + recv.AmountCr + ",credit,EFTN: " + recv.CompanyEntryDesc.Replace(',', '-') + "\r\n";
            }

            byte[] csvBytes = Encoding.UTF8.GetBytes(csv);
            Response.Clear();
            Response.ContentType = "text/csv";
            // The file name is "CSV_" plus the branch name with spaces turned into hyphens, "_",
            // and the date as ddMMMyy.
            Response.AddHeader("Content-Disposition", "attachment; filename=CSV_" + ddlBranch.SelectedItem.Text.Trim().Replace(' ', '-') + "_" + String.Format("{0:ddMMMyy}", settDate) + ".csv"); // create the file
            Response.OutputStream.Write(csvBytes, 0, csvBytes.Length);
            Response.End(); // send it to the client to download
        }

        /// <summary>
        /// Writes one inward-items PDF per branch in the dropdown, which means every active branch
        /// for an admin and one branch otherwise. Only In items are included, and code details are
        /// looked up in the list passed in.
        /// </summary>
        protected void AllButtonInward_Click(List<TransactionDetail> list)
        {
            DateTime settDate = (this.tbsettDate.Text.Trim()).getDateFromString();

            if (settDate.Equals(DateTime.MinValue))
                return;

            string dt = settDate.ToString("ddMMyyyy");

            // The folder is the PDF root plus the date as ddMMyyyy.
            String filePath = pdfInwardPathRoot + "\\" + dt + "\\";
            try
            {
                // An existing folder for the date is deleted with its contents and recreated, so a
                // rerun replaces earlier files; any IO error ends the method silently.
                if (System.IO.Directory.Exists(filePath))
                {
                    System.IO.Directory.Delete(filePath, true);
                }

                System.IO.Directory.CreateDirectory(filePath);
            }
            catch (Exception) { return; }

            foreach (ListItem li in ddlBranch.Items)
            {
                long ownbrid = Convert.ToInt64(li.Value);

                var itt = txrepo.InwardItemsByTypeFromIn(settDate, ownbrid, ItemType.In);
                if (itt != null && itt.Count() > 0)
                {
                    foreach (var itItem in itt)
                    {

                        var txCodeDetail = list.Where(t => t.Code == itItem.TransactionCode).FirstOrDefault();
                        if (txCodeDetail != null)
                        {
                            itItem.TxCodeDetails = txCodeDetail.Details;
                        }
                    }
                    // The file name is the branch text with " - " replaced by "_", then "_", the
                    // ddMMyyyy date and ".pdf".
                    GeneratePDFAndSave("Inward\\ItemListDetails.rdlc", "Inward Items", "EdrBatchInList", itt, filePath + li.Text.Replace(" - ", "_") + "_" + dt + ".pdf", li.Text);
                }
            }
        }

        /// <summary>
        /// Materializes all transaction codes with ToList, so the per-item lookups in
        /// AllButtonInward_Click run in memory.
        /// </summary>
        protected void ButtonAllPDF_Click(object sender, EventArgs e)
        {
            var txCodes = txrepo.DB.TransactionCodes.Select(o => new TransactionDetail
            {
                Code = o.Code,
                Details = (o.Name + " (" + o.TransactionCategory.ShortName + ")")
            }).ToList();
            AllButtonInward_Click(txCodes);
        }
    }
}
