/*
 * Builds a dashboard of electronic fund transfer activity for either every branch or the signed-in
 * user's branch. On each load, Page_Load writes the recent message count and then calls
 * LoadEftSummary. LoadEftSummary picks the admin or branch view from the session role. It fills
 * that view's pending counters and calls LoadSummary, which runs GetSummary once per currency
 * session and binds the ordered SummaryRow lists to grids. All five repositories share the message
 * repository's DB, and the date radio list decides whether figures are for the last working date
 * or today.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj
{
    public partial class About170 : SecuredPage
    {
        /// <summary>
        /// Created by its field initializer before the constructor body runs, so its DB is already
        /// available when the other repositories are built from it.
        /// </summary>
        private EFT_Proj.DAL.Repo.MessageRepository messageRepository = new EFT_Proj.DAL.Repo.MessageRepository();
        readonly ReportRepository reportRepo;
        private readonly BatchRepository batchRepo;
        private readonly InTransactionRepo txrepo;
        private readonly LogRepository logrepo;
        /// <summary>
        /// Hands the one DB instance to every repository, so all queries on a page request go
        /// through the same data context.
        /// </summary>
        protected About170()
        {
            BypassChecking = true;
            reportRepo = new ReportRepository{DB = messageRepository.DB};
            batchRepo = new BatchRepository{DB = messageRepository.DB};
            txrepo = new InTransactionRepo{DB = messageRepository.DB};
            logrepo = new LogRepository{DB = messageRepository.DB};
        }
        /// <summary>
        /// Runs on every request, postbacks included, so a change of the date radio list is
        /// reflected here rather than in its empty handler. The message count covers from seven
        /// days before today at midnight up to the start of tomorrow: if today is day D, the range
        /// is D-7 00:00 to D+1 00:00.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            lbMessage.Text = ""+messageRepository.GetMessageCount(branchID: this.BranchId,from: DateTime.Now.Date.AddDays(-7),to: DateTime.Now.Date.AddDays(1));
            LoadEftSummary();

        }

        /// <summary>
        /// A role string beginning with "admin", in any letter case, gets the all-branch view with
        /// branch id 0 and the global pending counters. Every other role gets its own BranchId and
        /// the branch counters. Only one of the two placeholders is left visible.
        /// </summary>
        private void LoadEftSummary()
        {
            var nowDate = radioDate.SelectedValue == "0" ? LastWorkingDate : DateTime.Now;
            if (
                Session["user_role"].ToString().ToLower().StartsWith("admin"))
            {
                LoadSummary(0);
                LoadAllPending();
                phAdminSummary.Visible = true;
                phBranchSummary.Visible = false;
                lblHeader.Text = "Summary of All Branches of " + nowDate.ToString("dd-MM-yyyy");
            }
            else
            {

                LoadSummary((int) this.BranchId);
                LoadBranchPending();
                phAdminSummary.Visible = false;
                phBranchSummary.Visible = true;
                lblHeader.Text = string.Format("Summary of {0} Branch of {1}",BranchName,nowDate.ToString("dd-MM-yyyy"));
            }
        }

        /// <summary>
        /// Fills the admin counters. Pending XML counts status-30 outward batches whose
        /// FileNameBatch is null or empty. The DDI label falls back to "0" when the repository
        /// returns null. Pending returns sum four queries: both item types In and IDR, each in both
        /// return statuses.
        /// </summary>
        private void LoadAllPending()
        {
            labelPendingXml.Text = "" +
            batchRepo.GetBatchOutByStatus(30)
                .Count(
                    i => (i.FileNameBatch == null || i.FileNameBatch.Equals("")));
            var ddis = batchRepo.GetPendingDDIItemsForCurrentDateByBranchId(this.BranchId);
            labelPendingDDI.Text = ddis != null ? ddis.Count.ToString() : "0";
            labelPendingReturn.Text = (txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.In, EFTInStatus.ReturnXmlFileGenerated).Count() + txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.In, EFTInStatus.InwardCheckerReturnedFinal).Count() + txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.IDR, EFTInStatus.ReturnXmlFileGenerated).Count() + txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.IDR, EFTInStatus.InwardCheckerReturnedFinal).Count()).ToString();
            // Each log figure covers from LastWorkingDate up to this moment. The parsing label
            // shows codes 100 and 101 as "a/b", and the repair label shows code 41 over the sum of
            // codes 2 and 1.
            var now = DateTime.Now;
            labelParsingError.Text = string.Format("{0}/{1}", logrepo.GetLogCount(LastWorkingDate, now, 100), logrepo.GetLogCount(LastWorkingDate, now, 101));
            labelRepair.Text = string.Format("{0}/{1}", logrepo.GetLogCount(LastWorkingDate, now, 41), (logrepo.GetLogCount(LastWorkingDate, now, 2) + logrepo.GetLogCount(LastWorkingDate, now, 1)));
        }

        /// <summary>
        /// Reads the branch from Session["branch_id"] rather than BranchId. The returns label adds
        /// the same four type and status combinations as the admin view, limited to that branch.
        /// The outward label counts today's status-30 items for the own bank.
        /// </summary>
        private void LoadBranchPending()
        {
            var nowDate = DateTime.Now;
            labelOutRetNotSent.Text = (txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.In, EFTInStatus.ReturnXmlFileGenerated).Count() + 
                                        txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.In, EFTInStatus.InwardCheckerReturnedFinal).Count() + 
                                        txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.IDR, EFTInStatus.ReturnXmlFileGenerated).Count() +
                                        txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.IDR, EFTInStatus.InwardCheckerReturnedFinal).Count()).ToString();
            labelOutNotSent.Text = string.Format("{0}", reportRepo.GetOutwardItemsByBatchStatus(nowDate, nowDate,
                System.Convert.ToInt64(Session["branch_id"]), EFT_Proj.Utilities.Settings.GetOwnBank(), 0,
                30).Count());
        }

        /// <summary>
        /// Makes three SettlementSum calls and turns each into two rows: the call with 0 gives
        /// Outward and Inward, the call with 1 gives Out Return and In Return, and the overload
        /// without that argument gives the two totals. When a call returns nothing, its rows are
        /// added with zeros. The Order values 0 to 5 interleave the rows so that, after sorting,
        /// the grid reads Outward, Out Return, Inward, In Return, Total Origin, Total Receipt.
        /// </summary>
        private List<SummaryRow> GetSummary(DateTime date, out double net, int currency, int session, int branchId)
        {
            var rows = new List<SummaryRow>(); 
            net = 0;
            var summaryOrigin = reportRepo.SettlementSum(date, Settings.GetOwnBank(), 0, currency, session: session, branchId: branchId).FirstOrDefault();
            if (summaryOrigin == null)
            {
                rows.Add(new SummaryRow("Outward", 0, 0, 0, 0,0));
                rows.Add(new SummaryRow("Inward", 0, 0, 0, 0,2));
                net += 0;
            }
            else
            {
                // Every nullable field is read with .Value, so a returned row must have all of
                // these columns filled.
                rows.Add(new SummaryRow("Outward", summaryOrigin.OriginCrItem.Value, summaryOrigin.OriginCrAmount.Value, summaryOrigin.OriginDrItem.Value, summaryOrigin.OriginDrAmount.Value,0));
                rows.Add(new SummaryRow("Inward", summaryOrigin.RecptCrItem.Value, summaryOrigin.RecptCrAmount.Value, summaryOrigin.RecptDrItem.Value, summaryOrigin.RecptDrAmount.Value, 2));
                // Only the first two results feed net; the totals row is never added. Example:
                // NetAmount 1000 here and -200 from the return query gives net 800.
                net += summaryOrigin.NetAmount.Value;
            }
            var summaryOriginReturn = reportRepo.SettlementSum(date, Settings.GetOwnBank(), 1, currency, session: session, branchId: branchId).FirstOrDefault();
            if (summaryOriginReturn == null)
            {
                rows.Add(new SummaryRow("Out Return", 0, 0, 0, 0, 1));
                rows.Add(new SummaryRow("In Return", 0, 0, 0, 0, 3));
                net += 0;
            }
            else
            {
                rows.Add(new SummaryRow("Out Return", summaryOriginReturn.OriginCrItem.Value, summaryOriginReturn.OriginCrAmount.Value, summaryOriginReturn.OriginDrItem.Value, summaryOriginReturn.OriginDrAmount.Value, 1));
                rows.Add(new SummaryRow("In Return", summaryOriginReturn.RecptCrItem.Value, summaryOriginReturn.RecptCrAmount.Value, summaryOriginReturn.RecptDrItem.Value, summaryOriginReturn.RecptDrAmount.Value, 3));
                net += summaryOriginReturn.NetAmount.Value;
            }
            var summary = reportRepo.SettlementSum(date, Settings.GetOwnBank(), currency, session, branchId).FirstOrDefault();
            if (summary == null)
            {
                rows.Add(new SummaryRow("Total Origin", 0, 0, 0, 0, 4));
                rows.Add(new SummaryRow("Total Receipt", 0, 0, 0, 0, 5));
            }
            else
            {
                rows.Add(new SummaryRow("Total Origin", summary.OriginCrItem.Value, summary.OriginCrAmount.Value, summary.OriginDrItem.Value, summary.OriginDrAmount.Value, 4));
                rows.Add(new SummaryRow("Total Receipt", summary.RecptCrItem.Value, summary.RecptCrAmount.Value, summary.RecptDrItem.Value, summary.RecptDrAmount.Value, 5));
            }
            return rows;
        }

        /// <summary>
        /// A flat row for one grid line: item counts and amounts on the credit and debit sides,
        /// plus Order for sorting.
        /// </summary>
        public class SummaryRow
        {
            public SummaryRow()
            {
                
            }
            public SummaryRow(string type,int crcount,double cramount,int drcount,double dramount,int order)
            {
                Type = type;
                CrAmount = cramount;
                CrCount = crcount;
                DrAmount = dramount;
                DrCount = drcount;
                Order = order;
            }
            public string Type { get; set; }
            public int Order { get; set; }
            public int CrCount { get; set; }
            public int DrCount { get; set; }
            public double CrAmount { get; set; }
            public double DrAmount { get; set; }
        }

        /// <summary>
        /// The date rule repeats LoadEftSummary's. Each block finds a session from
        /// Settings.Sessions whose Currencies list contains the currency name. It passes that
        /// session's Value and a currency code to GetSummary, then shows the net with "N"
        /// formatting, binds rows sorted by Order, and writes "&lt;session name&gt; :
        /// &lt;currency&gt;". The codes are 0 for BDT, 1 for USD, 2 for GBP, 3 for EUR, 4 for JPY
        /// and 5 for CAD.
        /// </summary>
        private void LoadSummary(int branchId)
        {

            var nowDate = radioDate.SelectedValue == "0" ? LastWorkingDate : DateTime.Now;
            // Reused by every GetSummary call; each out assignment replaces the previous value
            // before it is displayed.
            double net;
            var minutes =  Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.BDT.ToString()));
            var summaryBdt = GetSummary(nowDate, out net, 0, session: minutes.Value, branchId: branchId);
            LabelNetAmountBdt.Text = net.ToString("N");
            gridviewItemsBdt.DataBindShortcut(summaryBdt.OrderBy(a => a.Order));
            LabelNetDateBdt.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes.Name, Currency.BDT);
            
            // With this setting on, only the first BDT table is filled. The other tables are
            // hidden and the method returns before any further queries.
            if (Utilities.Settings.ConfigureBACH1)
            {
                Bdt2Summary.Visible = UsdSummary.Visible = GbpSummary.Visible = EurSummary.Visible = JpySummary.Visible = CadSummary.Visible = false;
                return;
            }
            // The second BDT table uses the last matching session instead of the first. If only
            // one session lists BDT, both BDT tables show the same session.
            var minutes1 = Utilities.Settings.Sessions.LastOrDefault(a => a.Currencies.Contains(Currency.BDT.ToString()));
            var summaryBdt2 = GetSummary(nowDate, out net, 0, minutes1.Value, branchId: branchId);
            LabelNetAmountBdt2.Text = net.ToString("N");
            gridviewItemsBdt2.DataBindShortcut(summaryBdt2.OrderBy(a => a.Order));
            LabelNetDateBdt2.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes1.Name, Currency.BDT);
                
            var minutes2 = Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.USD.ToString()));
            var summaryUsd = GetSummary(nowDate, out net, 1, minutes2.Value, branchId: branchId);
            LabelNetAmountUsd.Text = net.ToString("N");
            gridviewItemsUsd.DataBindShortcut(summaryUsd.OrderBy(a => a.Order));
            LabelNetDateUsd.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes2.Name, Currency.USD);
                
            var minutes3 = Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.GBP.ToString()));
            var summaryGbp = GetSummary(nowDate, out net, 2, minutes3.Value, branchId: branchId);
            netGbp.Text = net.ToString("N");
            gridviewgbp.DataBindShortcut(summaryGbp.OrderBy(a => a.Order));
            dateGbp.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes3.Name, Currency.GBP);
                
            var minutes4 = Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.EUR.ToString()));
            var summaryEur = GetSummary(nowDate, out net, 3, minutes4.Value, branchId: branchId);
            netEur.Text = net.ToString("N");
            gridviewEur.DataBindShortcut(summaryEur.OrderBy(a => a.Order));
            dateEur.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes4.Name, Currency.EUR);
                
            var minutes5 = Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.JPY.ToString()));
            var summaryJpy = GetSummary(nowDate, out net, 4, minutes5.Value, branchId: branchId);
            netJpy.Text = net.ToString("N");
            gridviewJpy.DataBindShortcut(summaryJpy.OrderBy(a => a.Order));
            dateJpy.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes5.Name, Currency.JPY);
                
            var minutes6 = Utilities.Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.CAD.ToString()));
            var summaryCad = GetSummary(nowDate, out net, 5, minutes6.Value, branchId: branchId);
            netCad.Text = net.ToString("N");
            gridviewCad.DataBindShortcut(summaryCad.OrderBy(a => a.Order));
            dateCad.Text = string.Format("{1} : {2}", nowDate.ToString("dd-MM-yyyy"), minutes6.Name, Currency.CAD);
                
        }

        /// <summary>
        /// Empty; the page is rebuilt by Page_Load on the postback this control triggers, using the
        /// new selection.
        /// </summary>
        protected void RadioDate_SelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        protected void ddlCurrency_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        protected void ddlSession_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            
        }

        
    }

}
