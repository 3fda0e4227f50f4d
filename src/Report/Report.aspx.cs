/*
 * Code-behind for a report page. On the first request it fills the report, date-range, branch,
 * currency and session dropdowns; report types listed in the exclusion setting are left out, and
 * non-admins see only their own branch. When the button is clicked, the date choice becomes a
 * from/to range, a matching repository query is run and usually filtered by currency and session,
 * and the rows go into one data source named "EDRBatch" with title parameters for an RDLC local
 * report in ReportViewer1. The constructor builds every repository on branchRepo's DB and fixes
 * "now" for the request.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Microsoft.Reporting.WebForms;
using System.Web.UI;
using EFT_Proj.DAL;
using System.Web.UI.HtmlControls;

namespace EFT_Proj.Report
{
    public partial class Report : SecuredPage
    {
        /// <summary>
        /// Created at field initialisation, which runs before the constructor body, so
        /// branchRepo.DB already exists when the other repositories are built on it. It also
        /// supplies the branch and other-bank lists the reports use.
        /// </summary>
        BranchRepo branchRepo = new BranchRepo();
       
        /// <summary>
        /// The integer values are the dropdown values that generateReport compares against and that
        /// the ReportExclude setting lists. They are not contiguous, so changing a number changes
        /// which exclusion entry hides it and which report block handles it.
        /// </summary>
        private enum ReportList
        {
            Branchwise_Inward_Items = 1,
            Branchwise_Inward_Returns = 2,
            Branchwise_Outward_Items = 4,
            Branchwise_Outward_Returns = 5,
            Branchwise_Out_Returns_Marked = 14,
            Batchwise_Outward_Items = 6,
            Batchwise_Outward_Items_Details = 7,
            Branchwise_Item_Summary_Report = 8,
            Branchwise_Return_Summary_Report = 9,
            Branchwise_All_Summary_Report = 10,
            Outward_Batch_Summary = 13,
            Bankwise_Inward_Items=21,
            Bankwise_Inward_Returns = 22,
            Bankwise_Outward_Items=24,
            Bankwise_Outward_Returns = 25,
            Bankwise_Items_Settlement_Report = 31,
            Bankwise_Return_Settlement_Report = 32,
            Bankwise_All_Settlement_Report = 33,
            Zonewise_Summary_Report=41,
            Datewise_Settlement=42,
            Inward_Items_14=91,
            Inward_Items_not_14=92,
            Inward_Advice = 93,
            BachChargeBranchwise = 100,
            BachChargeDatewise = 101,
            BachChargeItemWise = 102,
            DDI_Outward_Report= 201,
            DDI_Outward_Returns = 202,
            DDI_Outward_Expired= 203,
            DDI_Mandate_Setup = 204,
            DDI_Honored_Report = 205,
            USER_INFORMATION_REPORT = 301,
        }
        /// <summary>
        /// Only getReportType1 writes this field. A page instance lives for one request, so the
        /// value does not carry over to later postbacks.
        /// </summary>
        int selectedReport;
        ReportRepository reportRepo;
        InTransactionRepo inTrax;
        /// <summary>
        /// Midnight of the day the page object was built. Every relative date choice in getDateTime
        /// counts from this value.
        /// </summary>
        DateTime now;
        /// <summary>
        /// Both repositories get branchRepo's DB, so all queries in a request go through the same
        /// DB object that branchRepo uses.
        /// </summary>
        protected Report()
        {
            reportRepo = RepositoryBase.GetNew<ReportRepository>(branchRepo.DB);
            inTrax = RepositoryBase.GetNew<InTransactionRepo>(branchRepo.DB);
            now = DateTime.Now.Date;
        }

        /// <summary>
        /// The lists are bound only on the first GET; on postbacks the dropdowns keep their
        /// selections through view state. If they were rebound on postback, the user's choices
        /// would be lost before the button handler runs.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loadDateDDL();
                loadBranchList();
                LoadReportList();
                ShowMessage(string.Empty);
                
                // The ConfigureBACH1 setting picks which enum fills the currency list. The
                // selected integer value is later compared with each row's Currency.
                Type currencyType = Settings.ConfigureBACH1 ? typeof(CurrencyBACH1) : typeof(Currency);
                ddlCurrency.DataBindShortcut(currencyType.getNameValueFromEnum(), "name", "value");
                ddlSession.DataBindShortcut(Settings.Sessions, "Name", "Value");
            }
        }
        /// <summary>
        /// Builds the integer exclusion list and passes it with the ReportList enum to the binding
        /// helper, so excluded report types never appear as choices.
        /// </summary>
        private void LoadReportList()
        {
            var rlist = Settings.ReportExclude.Split(',');
            // Each comma-separated entry must be an integer, or Convert.ToInt32 throws during the
            // first page load. For example, "13,91" excludes Outward_Batch_Summary and
            // Inward_Items_14.
            var recEx = rlist.Select((i) => { return Convert.ToInt32(i); }).ToList();
            // Users who are not admins also lose the branchwise BACH charge report, on top of
            // whatever the setting excludes.
            if (!IsAdmin()) {recEx.Add((int)ReportList.BachChargeBranchwise);}
            ddlReportName.DataBindShortcut(typeof(ReportList).getNameValueFromEnum(recEx), "name", "value");
        }



        /// <summary>
        /// Copies the chosen report number into selectedReport. generateReport reads ddlReportName
        /// itself and does not use this field.
        /// </summary>
        protected void getReportType1(Object sender, EventArgs arg)
        {
            selectedReport = Convert.ToInt32(ddlReportName.SelectedValue);
        }


        protected void ddlReportName_SelectedIndexChanged(object sender, EventArgs e)
        {
        }


        protected void ddlDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            long sDate = Convert.ToInt64(ddlDate.SelectedIndex);
        }


        /// <summary>
        /// Clears any earlier error first, so a message only stays visible if this run sets a new
        /// one.
        /// </summary>
        protected void btnGenReport_Click(object sender, EventArgs e)
        {
            ShowMessage(string.Empty);
            generateReport();
        }

        /// <summary>
        /// Turns the date dropdown's SelectedIndex into an inclusive from/to pair and a "Date: …"
        /// caption, both passed back through ref. The return code tells the caller which part
        /// failed: 0 means fine, 1 a bad from-date, 2 a bad to-date, 3 no known choice. The indexes
        /// match the item order built in loadDateDDL, so reordering those items changes which range
        /// each one means.
        /// </summary>
        int getDateTime(ref DateTime fromDateTime, ref DateTime toDateTime, ref string dateParam, bool fromDateOnly = false)
        {

            int error = 0;
            dateParam = "Date: ";
            // Index 0 ("Tomorrow"): both ends are now plus one day, so a single-day range.
            if (ddlDate.SelectedIndex == 0)
            {
                fromDateTime = toDateTime = now.AddDays(1);
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 1)
            {
                fromDateTime = toDateTime = now;
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 2)
            {
                // Index 2 uses the LastWorkingDate value for both ends. This is the default choice
                // set in loadDateDDL.
                fromDateTime = toDateTime = LastWorkingDate;
                dateParam += fromDateTime.ToString("dd/MM/yyyy");
            }
            else if (ddlDate.SelectedIndex == 3)
            {
                // Index 3 covers the current calendar month. DaysInMonth gives the last day, so a
                // 30-day month runs from day 1 to day 30 and February follows the leap-year rule.
                fromDateTime = new DateTime(now.Year, now.Month, 1);
                toDateTime = new DateTime(now.Year, now.Month, DateTime.DaysInMonth(now.Year, now.Month));
                dateParam += (fromDateTime.ToString("dd/MM/yyyy") + " To " + toDateTime.ToString("dd/MM/yyyy"));
            }
            else if (ddlDate.SelectedIndex == 4)
            {
                // Index 4 reads day/month/year text from the two text boxes. Split('/') must give
                // at least three parts, or the indexing throws and is caught below.
                string[] list;
                int d, m, y;
                try
                {
                    list = tbFromDate.Text.Split('/');
                    // TryParse leaves 0 for a part that isn't a number. The DateTime constructor
                    // then throws for a day or month of 0 or for an impossible date such as day 31
                    // of month 2, and the catch turns that into error code 1.
                    int.TryParse(list[0], out d);
                    int.TryParse(list[1], out m);
                    int.TryParse(list[2], out y);
                    fromDateTime = toDateTime =new DateTime(y, m, d);
                    dateParam += fromDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    // Error 1 is set, but the to-date is still parsed. Code 1 takes priority over
                    // 2 if both fail.
                    fromDateTime = DateTime.MinValue;
                    error = 1;
                }


                // An empty to-date box copies the from-date text, so a single custom date becomes
                // a one-day range. The copy is written back into the box and shows after the
                // postback.
                if (string.IsNullOrWhiteSpace(tbToDate.Text))
                {
                    tbToDate.Text = tbFromDate.Text;
                }
                try
                {
                    list = tbToDate.Text.Split('/');
                    int.TryParse(list[0], out d);
                    int.TryParse(list[1], out m);
                    int.TryParse(list[2], out y);
                    toDateTime = new DateTime(y, m, d);
                    dateParam += " To " + toDateTime.ToString("dd/MM/yyyy");
                }
                catch
                {
                    // One day below the maximum, so adding a single day to it cannot overflow.
                    // Error 2 is recorded only if the from-date parsed.
                    toDateTime = DateTime.MaxValue.AddDays(-1);
                    error = error > 0 ? error : 2;
                }
            }
            else
            {
                // Any other index, such as -1 when nothing is selected, gives the widest range
                // with error 3 and the caption "Date: Null".
                fromDateTime = DateTime.MinValue;
                toDateTime = DateTime.MaxValue.AddDays(-1);
                error = error > 0 ? error : 3;
                dateParam += "Null";
            }
            return error;
        }
        /// <summary>
        /// The items' text and value are fixed, but getDateTime checks only SelectedIndex, so this
        /// insertion order is what decides each item's meaning.
        /// </summary>
        void loadDateDDL()
        {
            List<ListItem> dateList = new List<ListItem>();
            dateList.Add(new ListItem("Tomorrow", "0"));
            dateList.Add(new ListItem("Today", "1"));
            dateList.Add(new ListItem("LastWorkingDay", "2"));
            dateList.Add(new ListItem("This Month", "3"));
            dateList.Add(new ListItem("Custom", "4"));
            ddlDate.DataSource = dateList;
            ddlDate.DataBind();
            // Index 2 ("LastWorkingDay") is the default choice on first load.
            ddlDate.SelectedIndex = 2;
        }

        /// <summary>
        /// Non-admins get one item built from the session's branch name and id. Admins get an "ALL"
        /// item with value 0 followed by their bank's own active branches.
        /// </summary>
        void loadBranchList()
        {
            if (!IsAdmin())
            {
                try
                {
                    // If either session key is missing, ToString on null throws. The empty catch
                    // then leaves the branch list empty, and later Convert.ToInt64 calls on its
                    // empty SelectedValue throw inside each report's try block.
                    ddlBranch.Items.Add(new ListItem(Session["branch_name"].ToString(), Session["branch_id"].ToString()));
                }catch{}
            }
            else
            {
                // Branch id 0 stands for every branch. It is passed straight to the repository
                // calls, and the BACH charge titles print "ALL" when it is chosen.
                ddlBranch.Items.Add(new ListItem("ALL", "0"));
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
            }
            
        }

        /// <summary>
        /// Runs one report end to end. It checks the own-bank setting, resolves the date range,
        /// runs the if-block whose ReportList value matches the dropdown, then binds the single
        /// data source and parameters to the viewer. The enum values are distinct, so at most one
        /// block fills ds and sets ReportPath.
        /// </summary>
        void generateReport()
        {
            string ownbankname = Settings.OwnBankName;
            // "path" adds the configured ReportRdlcPath to the design folder, while "path2" is the
            // bare design folder. Each block picks one of them, so the same file name can resolve
            // to different folders, as the branchwise summary blocks do.
            string path = @"Report\Design\" + Settings.ReportRdlcPath;
            string path2 = "Report\\Design\\";
            List<ReportParameter> reportParameters = new List<ReportParameter>();
            ReportParameter reportParameter = new ReportParameter();
            ReportDataSource ds = new ReportDataSource();
            // Without an own-bank short name the method returns before resetting the viewer or
            // showing any message, so the previous report output stays as it was.
            var ownBankShortName = Settings.GetOwnBank();
            if (String.IsNullOrEmpty(ownBankShortName))
                return;

            int curSelectedReport = Convert.ToInt32(ddlReportName.SelectedValue);
            // Reset drops the previous report definition, data sources and parameters, so a new
            // ReportPath can be loaded cleanly.
            ReportViewer1.Reset();
            DateTime fromDateTime = DateTime.MinValue;
            DateTime toDateTime = DateTime.MaxValue.AddDays(-1);
            string dateParam = "";

            // The defaults here are only starting values; getDateTime overwrites them through the
            // ref arguments. Any nonzero code shows its message and stops before any data is
            // loaded.
            int dateReturn= getDateTime(ref fromDateTime, ref toDateTime, ref dateParam);
            if (dateReturn == 1) { ShowMessage("From Date Error"); return; }
            if (dateReturn == 2) { ShowMessage("To Date Error"); return; }
            if (dateReturn == 3) { ShowMessage("Date Error"); return; }
            
            // Every report gets a "date" parameter, so every RDLC used below must declare it, or
            // SetParameters throws at the end.
            reportParameters.Add(new ReportParameter("date", dateParam));
            // These dropdown values filter most lists by row Currency and SessionEft. Their
            // display texts go into the report titles.
            int currency = Convert.ToInt32(ddlCurrency.SelectedValue);
            var currenyName = ddlCurrency.SelectedItem.Text;
            int session = Convert.ToInt32(ddlSession.SelectedValue);
            var sessionName = ddlSession.SelectedItem.Text;
            // Each block sets ds.Name to "EDRBatch", which must match the dataset name inside the
            // chosen RDLC, so the report can find its rows.
            if (curSelectedReport == (int)ReportList.Branchwise_Inward_Items) //****done
            {
                ds.Name = "EDRBatch";
                // txList projects each transaction code into a code plus "Name (ShortName)" text.
                // For example, a code named "Credit" whose category short name is "CR" gives
                // "Credit (CR)". The projection is deferred and is evaluated again for each lookup
                // in the loop below.
                try
                {
                    //loading tx details from code
                    var txList = reportRepo.DB.TransactionCodes
                       .Select(o => new TransactionDetail{
                           Code = o.Code,
                           Details = o.Name + " (" + o.TransactionCategory.ShortName + ")"
                       });

                    // Inward items for the chosen range and branch are ordered by EdrInId and then
                    // filtered to the chosen currency and session. The last argument, 10, is
                    // passed as given.
                    var list7 = reportRepo.GetInwardItemsOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 10)
                        .OrderBy(a => a.EdrInId).Where(a => a.Currency == currency && a.SessionEft == session);
                    foreach (var item in list7)
                    {
                        EdrBatchIn inn = item;
                        // Matches the item's TransactionCode against the code list. Items with no
                        // matching code keep whatever TxCodeDetails they already had.
                        var d = txList.Where(cd => cd.Code == inn.TransactionCode)
                            .FirstOrDefault();
                        if (d != null)
                        {
                            item.TxCodeDetails = d.Details;
                        }
                    }
                    // This block sends "BranchName" (the bank name plus the branch text) instead
                    // of the "ownbankname" parameter most other blocks send.
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Inward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("BranchName", ownbankname + " - " + ddlBranch.SelectedItem.Text));
                    ds.Value = list7;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardItems.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Inward_Items_14) //****done
            {
                ds.Name = "EDRBatch";
                try
                {                    
                    // Same inward query as above, split by account-number length. This report
                    // keeps only items whose DfiAccountNumber is exactly 14 characters, and the
                    // next block keeps the rest. A null account number throws here and is
                    // swallowed by the empty catch.
                    var list7 = reportRepo.GetInwardItemsOnly(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 10);
                    var list8 = new List<EdrBatchIn>();
                    foreach (var inn in list7)
                    {
                        if (inn.DfiAccountNumber.Length == 14)
                        {
                            list8.Add(inn);
                        }
                    }
                    list8 = list8.Where(a => a.Currency == currency && a.SessionEft == session).ToList();
                    // The title carries no currency or session text, and no bank or branch
                    // parameter is added for this layout.
                    reportParameters.Add(new ReportParameter("ReportName", "Branchwise Inward Items 14"));
                    ds.Value = list8;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardItems14.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Inward_Items_not_14) //****done
            {
                ds.Name = "EDRBatch";
                try
                {                    
                    var list7 = reportRepo.GetInwardItemsOnly(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 10);
                    // The complement of the 14-character filter, so the two reports between them
                    // cover every inward item with an account number.
                    var list8 = list7.Where(item => item.DfiAccountNumber.Length != 14).ToList();
                    list8 = list8.Where(a => a.Currency == currency && a.SessionEft == session).ToList();
                    reportParameters.Add(new ReportParameter("ReportName", "Branchwise Inward Items Not 14"));
                    ds.Value = list8;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardItemsNot14.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Bankwise_Inward_Items) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Same inward query and currency/session filter as the branchwise report, but
                    // with no transaction-code details and a bank-grouped layout.
                    var inwardItemBank = reportRepo.GetInwardItemsOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 10);
                    var sss = inwardItemBank.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Bankwise Inward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = sss;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardBankwise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_Outward_Returns) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    
                    // Outward returns come from the inward-item query called with 11 as the last
                    // argument, where inward items pass 10.
                    var list1 = reportRepo.GetInwardItemsOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 11);
                    IEnumerable<EdrBatchIn> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Outward Returns - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardReturns.rdlc";
            }

            if (curSelectedReport == (int)ReportList.Branchwise_Out_Returns_Marked)
            {
                ds.Name = "EDRBatch";
                try
                {
                    // A positive branch id queries that branch; 0 ("ALL") uses the overload
                    // without a branch. This query takes no date range, so the chosen dates only
                    // affect the caption, and it reuses the OutwardReturns layout and title.
                    var list1 = Convert.ToInt64(ddlBranch.SelectedValue) > 0
                        ? inTrax.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(ddlBranch.SelectedValue), ItemType.In, EFTInStatus.InwardCheckerReturnedFinal)
                        : inTrax.InwardItemsByTypeAndStatusFromIn(ItemType.In, EFTInStatus.InwardCheckerReturnedFinal);
                    IEnumerable<EdrBatchIn> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Outward Returns - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardReturns.rdlc";
            }

            if (curSelectedReport == (int)ReportList.Bankwise_Outward_Returns) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetInwardItemsOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 11);
                    IEnumerable<EdrBatchIn> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Bankwise Outward Returns - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardReturnBankwise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_Outward_Items) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Outward items come from the batch-status query with last argument 0. The
                    // Batchwise_Outward_Items block below runs the same query but uses the short
                    // batchwise layout.
                    var list1 = reportRepo.GetOutwardItemsByBatchStatus(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 0);
                    IEnumerable<EdrBatchOut> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Outward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardItems.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Batchwise_Outward_Items)
            {
                ds.Name = "EDRBatch";
                try
                {

                    var list1 = reportRepo.GetOutwardItemsByBatchStatus(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 0);
                    IEnumerable<EdrBatchOut> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Batchwise Outward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardBatchwiseShort.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Batchwise_Outward_Items_Details)
            {
                ds.Name = "EDRBatch";
                try
                {
                    // The details report uses GetOutwardItemsOnly and filters by currency alone,
                    // so its rows cover both sessions; its title leaves the session name out.
                    var list1 = reportRepo.GetOutwardItemsOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 0);
                    IEnumerable<EdrBatchOut> finalList = list1.Where(a => a.Currency == currency);
                    reportParameters.Add(new ReportParameter("ReportName", $"Batchwise Outward Items - {currenyName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardBatchwise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Outward_Batch_Summary) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Batch summary takes only the from-date plus currency and session; the
                    // to-date and branch choice play no part in it.
                    var List = reportRepo.GetBatchStatusSummary(fromDateTime, currency,session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Outward Batch Summary - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = List;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "BatchStatus.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_Inward_Returns)
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Inward returns come from GetOutwardItemsForInRetOnly with last argument 1,
                    // ordered by EdrOutId before filtering.
                    var finalList= reportRepo.GetOutwardItemsForInRetOnly(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 1)
                        .OrderBy(a => a.EdrOutId).Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Inward Returns - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardReturns.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Bankwise_Outward_Items)
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetOutwardItemsOnly(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 0);
                    IEnumerable<EdrBatchOut> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Bankwise Outward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "OutwardBankwise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Bankwise_Inward_Returns)
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetOutwardItemsForInRetOnly(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 1);
                    IEnumerable<EdrBatchOut> finalList = list1.Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Bankwise Inward Returns - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = finalList;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardReturnBankwise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Zonewise_Summary_Report)
            {
                ds.Name = "EDRBatch";
                try
                {
                    // The zonewise summary runs over all of the bank's own branches with
                    // SettlementReportType.All. Unlike the earlier blocks, its catch shows the
                    // exception and inner-exception messages and returns before the viewer is
                    // bound.
                    var batchOut = reportRepo.SettlementReportBranch(fromDateTime,toDateTime,branchRepo.GetOwnBranches(), ownBankShortName,SettlementReportType.All);
                    reportParameters.Add(new ReportParameter("ReportName", "Zonewise Summary Report"));
                    ds.Value = batchOut;
                }
                catch (Exception ex) { ShowMessage(ex.Message + " : " + (ex.InnerException==null?"":ex.InnerException.Message)); return; }
                ReportViewer1.LocalReport.ReportPath = path2 + "ZonewiseSummary.rdlc";
            }

            if (curSelectedReport == (int)ReportList.BachChargeDatewise)
            {
                
                ds.Name = "EDRBatch";
                try
                {
                    // BACH charge reports pass the short bank name first and the branch id last.
                    // The "BranchName" parameter shows "ALL" when id 0 is chosen.
                    var bachChargeDatewise= reportRepo.BachChargeDatewise(ownBankShortName, fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue));
                    reportParameters.Add(new ReportParameter("ReportName", "Datewise BACH Charge"));
                    reportParameters.Add(new ReportParameter("BranchName", Convert.ToInt64(ddlBranch.SelectedValue) == 0 ? "ALL" : ddlBranch.SelectedItem.Text));
                    ds.Value = bachChargeDatewise;
                }
                catch (Exception ex) { ShowMessage(ex.Message + " : " + (ex.InnerException == null ? "" : ex.InnerException.Message)); return; }
                ReportViewer1.LocalReport.ReportPath = path2 + "BachChargeDatewise.rdlc";
            }
            if (curSelectedReport == (int)ReportList.BachChargeItemWise)
            {

                ds.Name = "EDRBatch";
                try
                {
                    var bachChargeItemwise = reportRepo.BachChargeItemwise(ownBankShortName, fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue));
                    reportParameters.Add(new ReportParameter("ReportName", "Itemwise BACH Charge"));
                    reportParameters.Add(new ReportParameter("BranchName", Convert.ToInt64(ddlBranch.SelectedValue) == 0 ? "ALL" : ddlBranch.SelectedItem.Text));
                    ds.Value = bachChargeItemwise;
                }
                catch (Exception ex) { ShowMessage(ex.Message + " : " + (ex.InnerException == null ? "" : ex.InnerException.Message)); return; }
                ReportViewer1.LocalReport.ReportPath = path2 + "BachChargeItemwise.rdlc";
            }
            // This block always sends "ALL" as the branch name, whatever branch is selected. Only
            // admins can pick this report, as LoadReportList shows.
            if (curSelectedReport == (int)ReportList.BachChargeBranchwise)
            {
                ds.Name = "EDRBatch";
                try
                {
                    var bachChargeBranchwise = reportRepo.BachChargeBranchise(ownBankShortName, fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue));
                    reportParameters.Add(new ReportParameter("ReportName", "Branchwise BACH Charge"));
                    reportParameters.Add(new ReportParameter("BranchName", "ALL"));
                    ds.Value = bachChargeBranchwise;
                }
                catch (Exception ex) { ShowMessage(ex.Message + " : " + (ex.InnerException == null ? "" : ex.InnerException.Message)); return; }
                ReportViewer1.LocalReport.ReportPath = path2 + "BachChargeBranchwise.rdlc";
            }
            #region "DDI REPORTS"
            // DDI outward items are filtered by currency and session after the query. Failures
            // show their message and stop, as in the BACH charge blocks.
            if (curSelectedReport == (int)ReportList.DDI_Outward_Report)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetDDIOutwardBranchAndDateWise(ownBankShortName, fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue)).Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"DDI Outward Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = list1;
                }
                catch (Exception ex) { ShowMessage(ex.Message + " : " + (ex.InnerException == null ? "" : ex.InnerException.Message)); return; }
                ReportViewer1.LocalReport.ReportPath = path2 + "DDIOutwardReport.rdlc";
            }

            if (curSelectedReport == (int)ReportList.DDI_Outward_Returns)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetDDIOutwardItemsForInRetOnly(fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 1).OrderBy(a => a.EdrOutId).Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"DDI Returns Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));

                    ds.Value = list1;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "InwardDDIReturns.rdlc";
            }

            if (curSelectedReport == (int)ReportList.DDI_Outward_Expired)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Expired and mandate-setup DDI items pass 104 as given and are ordered by
                    // DDIOutId. They are filtered by currency only, although the title still shows
                    // the session name.
                    var list1 = reportRepo.GetDDIOutwardExpiredItems(ownBankShortName, fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), 104).OrderBy(a => a.DDIOutId).Where(a => a.Currency == currency);
                    reportParameters.Add(new ReportParameter("ReportName", $"DDI Expired Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = list1;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "DDIExpiredReport.rdlc";
            }

            if (curSelectedReport == (int)ReportList.DDI_Mandate_Setup)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    var list1 = reportRepo.GetDDIOutwardMandateSetupItems(ownBankShortName, fromDateTime,toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), 104).OrderBy(a => a.DDIOutId).Where(a => a.Currency == currency);
                    reportParameters.Add(new ReportParameter("ReportName", $"DDI Mandate Setup Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = list1;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "DDIMandateSetupReport.rdlc";
            }

            if (curSelectedReport == (int)ReportList.DDI_Honored_Report) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Honored DDI items pass 0 and 31 as given, then are filtered by currency and
                    // session.
                    var list1 = reportRepo.GetDDIHonoredItems(fromDateTime, toDateTime, Convert.ToInt64(ddlBranch.SelectedValue), ownBankShortName, 0, 31).Where(a => a.Currency == currency && a.SessionEft == session);
                    reportParameters.Add(new ReportParameter("ReportName", $"DDI Honored Items - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = list1;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "DDIHonoredReport.rdlc";
            }
            #endregion

            #region Settlement Report
            if (curSelectedReport == (int)ReportList.Bankwise_Items_Settlement_Report) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Items settlement and returns settlement call the same repository method over
                    // all other banks, differing only in SettlementReportType. Both share the
                    // ReportBankwiseBB layout with the all-settlement report.
                    var outwardItemBank = reportRepo.GetSettlementReportByBank(fromDateTime, toDateTime, branchRepo.GetAOtherBanks(), SettlementReportType.Items, ownBankShortName, currency, session, 0);
                    reportParameters.Add(new ReportParameter("ReportName", $"Items Settlement Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = outwardItemBank;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path2 + "ReportBankwiseBB.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Bankwise_Return_Settlement_Report) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    var outwardReturnBank = reportRepo.GetSettlementReportByBank(fromDateTime, toDateTime, branchRepo.GetAOtherBanks(), SettlementReportType.Returns, ownBankShortName, currency, session, 0);
                    reportParameters.Add(new ReportParameter("ReportName", $"Return Settlement Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = outwardReturnBank;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path2 + "ReportBankwiseBB.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Bankwise_All_Settlement_Report) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // The all-settlement figures come from a separate SP-named repository method
                    // that takes branch 0, currency and session; the bank-list argument comes
                    // after the short bank name here.
                    var reportGenerationBankwise = reportRepo.SettlementReportBankSP(fromDateTime, toDateTime,0, ownBankShortName, branchRepo.GetAOtherBanks(), currency, session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Bankwise Settlement Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = reportGenerationBankwise;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path2 + "ReportBankwiseBB.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Datewise_Settlement)//****done testing
            {
                ds.Name = "EDRBatch";
                try
                {
                    var branchId = Convert.ToInt64(ddlBranch.SelectedValue);
                    // The datewise query takes no branch argument, so the selected branch appears
                    // only in the title text.
                    var reportGenerationYearMonth = reportRepo.GetDatewiseSettlementReportSP(fromDateTime,toDateTime, ownBankShortName, currency,session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Datewise Settlement Report: {ddlBranch.SelectedItem.Text} - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = reportGenerationYearMonth;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path2 + "Summary.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_Item_Summary_Report)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // Item and return summaries run over the bank's own branches, the same way the
                    // zonewise report does. They load ReportBankwiseBranch.rdlc from "path", while
                    // the all-summary block loads it from "path2".
                    List<ItemEntityBankwiseBB> batchOut = reportRepo.GetSummaryReportByBranch(fromDateTime, toDateTime, branchRepo.GetOwnBranches(), SettlementReportType.Items, ownBankShortName, currency, session, 0);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Items Summary Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = batchOut;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "ReportBankwiseBranch.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_Return_Summary_Report) //****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    
                    List<ItemEntityBankwiseBB> batchOut = reportRepo.GetSummaryReportByBranch(fromDateTime, toDateTime, branchRepo.GetOwnBranches(), SettlementReportType.Returns, ownBankShortName, currency, session, 0);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Return Summary Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = batchOut;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "ReportBankwiseBranch.rdlc";
            }
            if (curSelectedReport == (int)ReportList.Branchwise_All_Summary_Report)//****done
            {
                ds.Name = "EDRBatch";
                try
                {
                    // The all-summary report uses an SP-named query with only the dates, currency
                    // and session.
                    List<SettlementBranchwise_Result> settlementVar = reportRepo.GetSummaryReportByBranchSP(fromDateTime, toDateTime,currency,session);
                    reportParameters.Add(new ReportParameter("ReportName", $"Branchwise Summary Report - {currenyName} - {sessionName}"));
                    reportParameters.Add(new ReportParameter("ownbankname", ownbankname));
                    ds.Value = settlementVar;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path2 + "ReportBankwiseBranch.rdlc";
            }
            #endregion

            if (curSelectedReport == (int)ReportList.USER_INFORMATION_REPORT)
            {
                ds.Name = "EDRBatch";
                try
                {

                    // User details depend only on the branch id. A date error still stops this
                    // report earlier, even though the date does not shape its data.
                    var list7 = reportRepo.GetEFTUserDetails(Convert.ToInt64(ddlBranch.SelectedValue));
                    reportParameters.Add(new ReportParameter("ReportName", $"User Information Report"));
                    reportParameters.Add(new ReportParameter("BranchName", ownbankname + " - " + ddlBranch.SelectedItem.Text));
                    ds.Value = list7;
                }
                catch { }
                ReportViewer1.LocalReport.ReportPath = path + "UserInformationReport.rdlc";
            }

            // The data source list is cleared before ds is added, so only the "EDRBatch" source is
            // bound. ds is the one created at the top, even if no block gave it a name or value.
            try
            {
                ReportViewer1.LocalReport.EnableExternalImages = true;

                ReportViewer1.LocalReport.DataSources.Clear();
                ReportViewer1.LocalReport.DataSources.Add(ds);
                // SetParameters throws if a parameter name is not declared in the loaded RDLC, for
                // example "BranchName" on a layout that only declares "ownbankname". If no block
                // matched, no ReportPath was set after Reset, so these calls fail too.
                ReportViewer1.LocalReport.SetParameters(reportParameters.ToArray());
                ReportViewer1.LocalReport.Refresh();
                // Visible is set last, so when an earlier step throws, the viewer keeps the
                // visibility it had before this request.
                ReportViewer1.Visible = true;
            }
            catch { }
        }

        /// <summary>
        /// An empty or whitespace message hides the error panel; anything else shows it with the
        /// text in the label.
        /// </summary>
        private void ShowMessage(string message)
        {
            PanelError.Visible = !string.IsNullOrWhiteSpace(message);
            labelError.Text = message;
        }
    }
}
