/*
 * Builds per-zone PDF credit advices from inward EFT items for one settlement date, and hosts two
 * near-identical pages that file a notification-of-change entry for a single inward item. On the
 * advice page, the date, prefix and start number are validated the same way before either the zone
 * summary grid or the PDFs are produced, and both number zones as prefix plus a running counter.
 * PDF generation clears and recreates a dated folder, splits items by zone, and writes one file
 * per zone. GenerateMergedAdviceForZone drives a grabevent page helper whose properties must be
 * set before each page starts, because the helper draws headers and footers from them. The
 * change-notice pages keep the item id and role type in hidden fields between the first load and
 * the postback that submits the entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using iTextSharp.text.pdf;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;
using iTextSharp.text;
using System.IO;
using DataTable = System.Data.DataTable;
using System.Data;
using System.Collections;
using System.Web.UI.HtmlControls;
using DataRow = System.Data.DataRow;

using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL;
using System.Runtime;

using File = System.IO.File;


namespace EFT_Proj.Inward
{
    public partial class InwardPdf : SecuredPage
    {
        /// <summary>
        /// Output goes to &lt;app root&gt;pdf\&lt;ddMMyyyy&gt;\advice\ and \items\. rootPath is
        /// computed once, when the type is first initialised, from the current request's
        /// MapPath("~"), so it needs an HttpContext at that moment. pdfPathRoot appends "pdf"
        /// directly, relying on that root path ending in a separator.
        /// </summary>
        static string pdfPath = "pdf";
        static string pdfAdvice = "advice";
        static string pdfItems = "items";
        static string rootPath = System.Web.HttpContext.Current.Server.MapPath("~");
        static string pdfPathRoot { get { return rootPath + pdfPath; } }

        /// <summary>
        /// Both repositories share txrepo's DB object, so settings reads and writes and transaction
        /// queries go through the same context.
        /// </summary>
        readonly InTransactionRepo txrepo = new InTransactionRepo();
        readonly SettingsRepository stRepo;

        
        protected InwardPdf()
        { 
            var branchRepo = new BranchRepo { DB = txrepo.DB };
            stRepo = new SettingsRepository { DB = txrepo.DB };
        }
        /// <summary>
        /// Defaults are filled only on the first GET, so values the user typed survive postbacks.
        /// The date comes from the base page's LastWorkingDate, the prefix from the stored
        /// "AdvicePrefix" setting, and numbering starts at 1.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {

            if (!IsPostBack)
            {
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate); 
                ShowMessage("");
                txtPrefix.Text = stRepo.GetSettingsValue("AdvicePrefix");
                txtStart.Text = "1";
            }
        }

        /// <summary>
        /// Shows one grid row per zone, each labelled with the dispatch number it would get. The
        /// grid is cleared first, so a validation failure leaves it empty.
        /// </summary>
        protected void ButtonSummary_Click(object sender, EventArgs e)
        {
            long res = 0;
            // clear grid
            gridviewTxList.DataBindShortcut(null);

            // validation
            if ((string.IsNullOrWhiteSpace(txtPrefix.Text))
                || (string.IsNullOrWhiteSpace(txtStart.Text)) || !long.TryParse(txtStart.Text, out res))
            {
                ShowMessage("Dispatch Prefix or number Error");
                return;
            }

            // getDateFromString signals an unparsable date with DateTime.MinValue, which this
            // check turns into "Date Error".
            DateTime settDate = tbsettDate.Text.Trim().getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
            {
                ShowMessage("Date Error");
                return;
            }

            // zone wise summary
            var zoneBranches = txrepo.GetZoneSummation(settDate, Settings.GetOwnBank()).ToList();

            
            // Every row takes the next number in list order. For example, prefix "ADV" and start 5
            // give "ADV5", "ADV6", "ADV7" for three zones.
            foreach (var item in zoneBranches)
            {
                item.NameStr = txtPrefix.Text + res;
                res++;
            }
            gridviewTxList.DataBindShortcut(zoneBranches);
        }

        /// <summary>
        /// An empty or null message hides the error panel. Any other text shows it.
        /// </summary>
        private void ShowMessage(string message)
        {
            PanelError.Visible = string.IsNullOrEmpty(message)?false:true;
            labelError.Text = message;
        }
        private void loadBranchList()
        {

        }

        /// <summary>
        /// An empty prefix returns silently, with no message.
        /// </summary>
        protected void ButtonPrefixUpdate_Click(object sender, EventArgs e)
        {
            // validation
            if ((string.IsNullOrWhiteSpace(txtPrefix.Text)))
            {
                return;
            }
            var result = stRepo.SetSettingsValue("AdvicePrefix", txtPrefix.Text);
            // On failure the textbox is reloaded from the stored setting, so it shows what is
            // actually saved rather than the rejected input.
            if (result == false)
            {
                ShowMessage("Failure");
                txtPrefix.Text = stRepo.GetSettingsValue("AdvicePrefix");
            }
            else ShowMessage("Success");
        }

        /// <summary>
        /// Writes one advice PDF per zone for the chosen date. It uses the same validation and
        /// dispatch numbering as the summary, except that a number is only consumed by a zone that
        /// has items to print.
        /// </summary>
        protected void ButtonGeneratePdfs_Click(object sender, EventArgs e)
        {
            // clear grid
            gridviewTxList.DataBindShortcut(null);

            long res = 0;

            // validation
            if ((string.IsNullOrWhiteSpace(txtPrefix.Text))
                || (string.IsNullOrWhiteSpace(txtStart.Text)) || !long.TryParse(txtStart.Text, out res))
            {
                ShowMessage("Dispatch Prefix or number Error");
                return;
            }

            DateTime settDate = tbsettDate.Text.Trim().getDateFromString();
            if (settDate.Equals(DateTime.MinValue))
            {
                ShowMessage("Date Error");
                return;
            }

            // The folder name is the settlement date as eight digits, day first.
            string dateFormatted = settDate.ToString("ddMMyyyy");

            //remove folder in advance
            if (Directory.Exists(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\"))
            {
                try
                {
                    Directory.Delete(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\", true);
                }
                catch (Exception ex)
                {
                    ShowMessage("'" + dateFormatted + "' Folder Deletion Error: " + ex.Message + " > Delete manually and try again.");
                    return;
                }
            }

            // Zones are the distinct RoutingNumber values and branches the distinct
            // ReceivingBankRt values. The message counts these before any file is written.
            var allItems = txrepo.InwardItemsAllByTypeFromIn(settDate, ItemType.In, Settings.GetOwnBank());
            var allBranches = allItems.Select(i => i.ReceivingBankRt).Distinct();
            var allZones = allItems.Select(i => i.RoutingNumber).Distinct();
            ShowMessage((allItems.Count()).ToString() + " Items of " + (allBranches.Count()).ToString() + " Branches. Folder name: " + dateFormatted);

            try
            {
                // create dir
                if (!Directory.Exists(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\"))
                {
                    Directory.CreateDirectory(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\");
                    Directory.CreateDirectory(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\" + InwardPdf.pdfAdvice + "\\");
                    Directory.CreateDirectory(InwardPdf.pdfPathRoot + "\\" + dateFormatted + "\\" + InwardPdf.pdfItems + "\\");
                }

                // Each zone keeps only items whose receiving branch differs from the zone's own
                // routing number. A zone whose items all go to itself gets no file and no dispatch
                // number.
                foreach (var item in allZones)
                {
                    var thisAllItems = allItems.Where(i => i.RoutingNumber == item && i.ReceivingBankRt != item);
                    if(thisAllItems.Any()) 
                        GenerateMergedAdviceForZone(thisAllItems, dateFormatted, settDate, txtPrefix.Text + res++);
                }
            }
            catch (Exception ex)
            {
                ShowMessage(ex.Message);
            }
        }

        /// <summary>
        /// Returns one text line per item whose BranchName equals p, each ending in CRLF. It
        /// returns an empty string when no item matches.
        /// </summary>
        private string GetDetails(IEnumerable<EdrBatchIn> allItems, string p)
        {
            string details = "";
            var xitems = allItems.Where(i => i.BranchName == p).ToList();
            foreach (var item in xitems)
            {
                details += "Trace: " + item.TraceNumber + " TK-" + item.AmountCr + "    " + item.ReceiverName + "   " + "A/C: " + item.DfiAccountNumber + "\r\n";
            }
            return details;
        }

        /// <summary>
        /// Builds the "Details:" block of an advice, one paragraph per item, with a blank
        /// CompanyEntryDesc shown as "N/A".
        /// </summary>
        private string GetDetails(IEnumerable<EdrBatchIn> items)
        {
            string details = "";
            foreach (var item in items)
            {
                // In .NET custom formats, grouping follows the current culture's group sizes, not
                // the comma positions in the pattern. With three-digit grouping, 1234567.5 prints
                // as "1,234,567.50", and 0 prints as ".00".
                details += "\r\nBusiness Date: " + item.SettlementDate.ToString("dd/MM/yy") + " Info: " + (string.IsNullOrWhiteSpace(item.CompanyEntryDesc)?"N/A":item.CompanyEntryDesc) + "\r\nBeneficiary Name: " + item.ReceiverName + ", " + "A/C: " + item.DfiAccountNumber + "\r\n" + "TK:" + string.Format("{0:###,##,##,###.00}", item.AmountCr) + "/= " + "(" + DALUtilities.ConvertAmountToText.changeToWordsNew(item.AmountCr.ToString()) + ").\r\n\r\n";
            }
            return details;
        }

        

        /// <summary>
        /// Writes one A4 file holding, for each receiving branch in the zone, three identical
        /// credit-advice pages: the original, an office copy and a third copy. All branches in the
        /// file share one dispatch number. Callers must pass a non-empty sequence, since the first
        /// item is dereferenced without a null check.
        /// </summary>
        void GenerateMergedAdviceForZone(IEnumerable<EdrBatchIn> allItems, string folder, DateTime settDate, string dispatch)
        {
            var receivingBanks = allItems.Select(i => i.ReceivingBankRt).Distinct();

            var sample = allItems.FirstOrDefault();
            // The first item supplies the sender name and the BranchId used in the file name. A
            // name starting with "PBM -" is shown as "Local Principal Office".
            var branchName = sample.BranchName.StartsWith("PBM -") ? "Local Principal Office" : sample.BranchName;
            Document document = new Document(PageSize.A4, 60, 20, 20, 10);

            // Any " - " in the name becomes "_". The file is created, or overwritten, in the
            // date's advice folder.
            var fileName = "Advice_Z" + sample.BranchId + "_All_Advice_" + folder + ".pdf";
            fileName = fileName.Replace(" - ", "_");
            var path = InwardPdf.pdfPathRoot + "\\" + folder + "\\" + InwardPdf.pdfAdvice + "\\" + fileName;

            // The page event is attached and configured before Open, so the first page already
            // gets the credit-advice header (type 1). With numOfPage at 1, only page 1 gets the "1
            // of 1" footer.
            PdfWriter writer = PdfWriter.GetInstance(document, new FileStream(path, FileMode.Create));
            grabevent ev = new grabevent();
            writer.PageEvent = ev;
            ev.branchName = branchName;
            ev.reportName = "";
            ev.numOfPage = 1;
            ev.type = 1;


            document.Open();

            foreach (var rbank in receivingBanks)
            {
                var items = allItems.Where(i => i.ReceivingBankRt == rbank); 
                if (items.Any())
                {
                    var details = GetDetails(items);
                    var firstItem = items.FirstOrDefault();

                    string branchId = firstItem.ReceivingBankRt;
                    var receiverBranchName = firstItem.BranchName;

                    if (firstItem.RoutingNumber.Equals(firstItem.ReceivingBankRt))
                    {
                        return; //dont do local zone transaction - local advice are done at 119 batch generation
                    }

                    // The header text is read by grabevent when a page starts, so it is set before
                    // content lands on the page.
                    ev.rightHeader = "Transaction Code: 07";

                    var invFont = FontFactory.GetFont("Helvetica", 12, Font.NORMAL, BaseColor.Black);

                    iTextSharp.text.Paragraph TextBody1 = new iTextSharp.text.Paragraph();
                    var totalamount = items.Sum(i => i.AmountCr);

                    // The "Date" printed is the generation time, while each detail paragraph
                    // carries the item's own settlement date.
                    TextBody1.Add(new iTextSharp.text.Phrase("\r\nFrom: " + branchName + "                                         Date: " + DateTime.Now.ToString("dd/MM/yy"), invFont));
                    TextBody1.Add(new iTextSharp.text.Phrase("\r\nTo: " + receiverBranchName + " ", invFont));
                    TextBody1.Add(new iTextSharp.text.Phrase("\r\n                                                                               No : " + dispatch, invFont));
                    // The total is the sum of AmountCr over this branch's items, shown both in
                    // figures and in words from the shared converter.
                    TextBody1.Add(new iTextSharp.text.Phrase("\r\n\r\n We have credited TK-" + string.Format("{0:###,##,##,###.00}", totalamount) + "/= " + "(" + DALUtilities.ConvertAmountToText.changeToWordsNew(totalamount.ToString()) + ")  " + "through 115 BRIRAZO Regional General Account / 119 BRIRAZO Central General Account. Please deduct it from your Account.\r\n\r\nDetails:" + details + "\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\n\r\nAuthorised Signatures\r\n\r\n\r\n\r\n\r\n\rFirst Signatory _______________________        Second Signatory _______________________\r\n\r\n\r\n\r\n(This is an Electronic Fund Transfer Transaction)", invFont));

                    document.Add(TextBody1);


					// Each rightHeader change comes before NewPage, because the new page's header
					// is drawn from the value current when that page starts. The same paragraph
					// object is then added again.
					ev.rightHeader = "Transaction Code: 07\r\nOffice Copy";
					document.NewPage();
					document.Add(TextBody1);

					ev.rightHeader = "Transaction Code: 07\r\nThird Copy";
					document.NewPage();
					document.Add(TextBody1);

					// The header is reset and a fresh page started, so the next branch's original
					// copy begins on its own page with the plain header.
					ev.rightHeader = "Transaction Code: 07";
					document.NewPage();
				}
			}
			// Close completes the PDF and releases the FileStream handed to the writer.
			document.Close();
        }
    }

    public partial class NoCProcess140 : SecuredPage
    {
        /// <summary>
        /// Both repositories are recreated in every Page_Load, including postbacks. _inTrxRepo is
        /// built on _appRepo's DB so they share one context.
        /// </summary>
        ApplicationRepository _appRepo;
        InTransactionRepo _inTrxRepo;

        /// <summary>
        /// BypassChecking is a base-page flag, set here before any page event runs.
        /// </summary>
        protected NoCProcess140()
        {
            BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            _appRepo = new ApplicationRepository();
            _inTrxRepo = RepositoryBase.GetNew<InTransactionRepo>(_appRepo.DB);

            // Without the item id in the query string the page stops early, leaving the code list
            // unbound and the hidden fields empty.
            if (this.Page.Request.QueryString[Settings.EDR_ID] == null)
            {
                return;
            }
            if (!IsPostBack)
            {
                comboNoC.DataSource = _appRepo.GetNoCByGroup("NOTIFICATION OF CHANGE CODES").ToList();
                comboNoC.DataBind();
                // The id is parsed through Convert.ToInt64 before it is stored, so a non-numeric
                // query value throws here. The role type is stored as given and parsed only on
                // submit.
                edrInId.Value = Convert.ToInt64(this.Page.Request.QueryString[Settings.EDR_ID]).ToString();
                roleTypeControl.Value = this.Page.Request.QueryString[Settings.Role_Type];
            }
        }

        /// <summary>
        /// Refuses to file a change notice for an item that is already in a final state for the
        /// caller's role. Role 1 is blocked when the item is New or PaidLocal, and role 0 when it
        /// is PaidAdmin. If no item is found, the checks are skipped and the entry is still
        /// attempted.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            Int64 id = Convert.ToInt64(edrInId.Value);
            int roleType = Convert.ToInt32(roleTypeControl.Value);

            var edrIn = _inTrxRepo.GetEdrInById(id);

            if (edrIn != null)
            {
                if (roleType == 1 && edrIn.Status == (int)PosStatus.New)
                {
                    ShowMessage(true, "Item already Marked as New.");
                    return;
                }

                if (((roleType == 0 && edrIn.Status == (int)PosStatus.PaidAdmin)) || ((roleType == 1 && edrIn.Status == (int)PosStatus.PaidLocal)))
                {
                    ShowMessage(true, "Item already Accepted.");
                    return;
                }
            }

            // Only EftException is turned into a message. Any other exception propagates out of
            // the handler.
            try
            {
                _inTrxRepo.CreateNoCEntry(id, comboNoC.SelectedValue, textCorrectedData.Text, this.Application);
                ShowMessage(true, "NOC is generated successfully.");
            }
            catch (EftException ex)
            {
                // The inner exception's message is appended after an HTML line break so both show
                // in the label.
                string msg = ex.InnerException == null ? ex.Message : ex.Message + "<br>" + ex.InnerException.Message;
                ShowMessage(true, msg);
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
    /// <summary>
    /// A page-event helper that draws an absolute-positioned header on every page and a "page of
    /// total" footer on pages up to numOfPage. type 0 gives a report header with the business date
    /// and page count. Any other value gives the credit-advice header, with rightHeader on the
    /// right and a centred title row.
    /// </summary>
    public class grabevent : PdfPageEventHelper
    {

        public string branchName { get; set; }
        public int type { get; set; }
        public string reportName { get; set; }
        public string rightHeader { get; set; }
        public int numOfPage { get; set; }
        public DateTime BusinessDate { get; set; }

        public override void OnStartPage(PdfWriter writer, Document doc)
        {
            // Blank lines are added to the flowing content so that body text starts below the
            // header written directly onto the page.
            doc.Add(new Phrase("\r\n\r\n\r\n\r\n"));
            // Populate a PDF cell
            if (type == 0)
            {
                // A three-column row: report name and business date on the left, a fixed bank
                // title centred, and "n of numOfPage" right-aligned.
                PdfPTable table1 = new PdfPTable(3);
                table1.TotalWidth = doc.PageSize.Width;

                iTextSharp.text.Font invFont = iTextSharp.text.FontFactory.GetFont("Times-Roman", 12, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
                iTextSharp.text.Font invFontX = iTextSharp.text.FontFactory.GetFont("Times-Roman", 12, iTextSharp.text.Font.BOLDITALIC, iTextSharp.text.BaseColor.Black);

                PdfPCell cell = new PdfPCell(new Phrase(reportName + "\r\n\r\nBusiness Date: " + string.Format("{0:dd-MM-yyyy}",BusinessDate), invFontX));
                cell.BorderWidth = 0;
                cell.PaddingLeft = 60;
                table1.AddCell(cell);

                var branchNameadj = "BANGLADESH ALVALIN BANK\r\n\r\nBACH, LPO, DHAKA";

                Phrase phrase = new Phrase(branchNameadj, invFont);
                cell = new PdfPCell(phrase);
                cell.BorderWidth = 0;
                cell.HorizontalAlignment = 1;
                table1.AddCell(cell);

                Paragraph p = new Paragraph(writer.PageNumber + " of " + numOfPage, invFont);
                cell = new PdfPCell(p);
                cell.HorizontalAlignment = 2;
                cell.PaddingRight = 20;
                cell.Border = 0;
                table1.AddCell(cell);
                
                // Rows 0 to -1 means all rows. They are drawn at x 0 and 10 points below the
                // page's top edge, ignoring margins, so TotalWidth must be set beforehand.
                table1.WriteSelectedRows(0, -1, 0, doc.PageSize.Height - 10, writer.DirectContent);
            }
            else
            {
                // Six cells in a three-column table make two rows: form label, bank and branch,
                // rightHeader; then an empty cell, the centred title and an empty cell.
                PdfPTable table1 = new PdfPTable(3);
                table1.TotalWidth = doc.PageSize.Width;

                iTextSharp.text.Font invFont = iTextSharp.text.FontFactory.GetFont("Times-Roman", 12, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
                iTextSharp.text.Font invFontTitle = iTextSharp.text.FontFactory.GetFont("Times-Roman", 16, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
                iTextSharp.text.Font invFontX = iTextSharp.text.FontFactory.GetFont("Times-Roman", 12, iTextSharp.text.Font.BOLDITALIC, iTextSharp.text.BaseColor.Black);

                PdfPCell cell = new PdfPCell(new Phrase("Form (ACF- 30)\r\n\r\n" + reportName + "\r\n ", invFontX));
                cell.BorderWidth = 0;
                cell.PaddingLeft = 60;
                table1.AddCell(cell);

                var branchNameadj =  "Bangladesh Alvalin Bank\r\n" + branchName;

                Phrase phrase = new Phrase(branchNameadj, invFont);
                cell = new PdfPCell(phrase);
                cell.BorderWidth = 0;
                cell.HorizontalAlignment = 1;
                table1.AddCell(cell);

                Paragraph p = new Paragraph(rightHeader);
                cell = new PdfPCell(p);
                cell.HorizontalAlignment = 2;
                cell.PaddingRight = 20;
                cell.Border = 0;
                table1.AddCell(cell);

                PdfPCell cell2 = new PdfPCell(new Phrase("Credit Advice\r\n-----------------------", invFontTitle));
                cell2.BorderWidth = 0;
                cell2.HorizontalAlignment = iTextSharp.text.Rectangle.ALIGN_CENTER;
                PdfPCell cell3 = new PdfPCell();
                cell3.Border = 0;
                table1.AddCell(cell3);
                table1.AddCell(cell2);
                table1.AddCell(cell3);

                table1.WriteSelectedRows(0, -1, 0, doc.PageSize.Height - 10, writer.DirectContent);

            }
        }

        // This is executed when a page in the document is finished
        public override void OnEndPage(PdfWriter writer, Document doc)
        {
            // Pages past numOfPage get no footer. With numOfPage 1, pages 2 onward are left bare.
            if (writer.PageNumber > numOfPage)
                return;

            // 3 columns
            PdfPTable table = new PdfPTable(3);
            table.TotalWidth = doc.PageSize.Width;

            iTextSharp.text.Font invFont = iTextSharp.text.FontFactory.GetFont("Times-Roman", 10, iTextSharp.text.Font.BOLD, iTextSharp.text.BaseColor.Black);
            

            Paragraph p = new Paragraph("", invFont);
            PdfPCell cell = new PdfPCell(p);
            cell.HorizontalAlignment = 1;
            cell.Border = 0;
            cell.PaddingLeft = 10;
            table.AddCell(cell);

            // The middle cell holds the page count, and the empty side cells keep it centred
            // across the full page width. The row sits 10 points above the bottom margin.
            p = new Paragraph(writer.PageNumber + " of " + numOfPage, invFont);
            cell = new PdfPCell(p);
            cell.HorizontalAlignment = 1;
            cell.Border = 0;
            table.AddCell(cell);


            p = new Paragraph("", invFont);
            cell = new PdfPCell(p);
            cell.HorizontalAlignment = 1;
            cell.Border = 0;
            table.AddCell(cell);

            // write the table
            table.WriteSelectedRows(0, -1, 0, doc.BottomMargin + 10, writer.DirectContent);
        }
    }
    public partial class NoCProcess170 : SecuredPage
    {
        /// <summary>
        /// Same fields, load and submit flow as NoCProcess140: repositories are recreated per
        /// request and share one DB context.
        /// </summary>
        ApplicationRepository _appRepo;
        InTransactionRepo _inTrxRepo;

        protected NoCProcess170()
        {
            BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            _appRepo = new ApplicationRepository();
            _inTrxRepo = RepositoryBase.GetNew<InTransactionRepo>(_appRepo.DB);

            if (this.Page.Request.QueryString[Settings.EDR_ID] == null)
            {
                return;
            }
            if (!IsPostBack)
            {
                comboNoC.DataSource = _appRepo.GetNoCByGroup("NOTIFICATION OF CHANGE CODES").ToList();
                comboNoC.DataBind();
                edrInId.Value = Convert.ToInt64(this.Page.Request.QueryString[Settings.EDR_ID]).ToString();
                roleTypeControl.Value = this.Page.Request.QueryString[Settings.Role_Type];
            }
        }

        /// <summary>
        /// Applies the same status checks as NoCProcess140: role 1 is refused on New or PaidLocal
        /// and role 0 on PaidAdmin. A missing item still goes on to CreateNoCEntry, and only
        /// EftException is shown as a message.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            Int64 id = Convert.ToInt64(edrInId.Value);
            int roleType = Convert.ToInt32(roleTypeControl.Value);

            var edrIn = _inTrxRepo.GetEdrInById(id);

            if (edrIn != null)
            {
                if (roleType == 1 && edrIn.Status == (int)PosStatus.New)
                {
                    ShowMessage(true, "Item already Marked as New.");
                    return;
                }

                if (((roleType == 0 && edrIn.Status == (int)PosStatus.PaidAdmin)) || ((roleType == 1 && edrIn.Status == (int)PosStatus.PaidLocal)))
                {
                    ShowMessage(true, "Item already Accepted.");
                    return;
                }
            }

            try
            {
                _inTrxRepo.CreateNoCEntry(id, comboNoC.SelectedValue, textCorrectedData.Text, this.Application);
                ShowMessage(true, "NOC is generated successfully.");
            }
            catch (EftException ex)
            {
                string msg = ex.InnerException == null ? ex.Message : ex.Message + "<br>" + ex.InnerException.Message;
                ShowMessage(true, msg);
            }
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
