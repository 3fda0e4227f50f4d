/*
 * Builds a dashboard of settlement totals and pending-work counts, either for all branches or for
 * the signed-in user's branch. Each request runs Page_Load, which shows a seven-day message count
 * and then calls LoadEftSummary. LoadEftSummary chooses the admin or branch path from the session
 * role. It fills the per-currency grids through LoadSummary and GetSummary, and the pending
 * counters through LoadAllPending or LoadBranchPending. All five repositories share one database
 * object taken from the message repository. A radioDate value of "0" selects the last working
 * date; any other value selects the current time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using System.Windows;
using System.Web.Services;
using System.Web.Script.Services;
using EFT_Proj.Utilities;

namespace EFT_Proj
{
    public partial class About : SecuredPage
    {
        /// <summary>
        /// One grid row of a settlement summary: credit and debit item counts and amounts for one
        /// category, with Order fixing its place when LoadSummary sorts the rows.
        /// </summary>
        public class SummaryRow
        {
            public SummaryRow()
            {
 
            }

            /// <summary>
            /// The parameter order is type, credit count, credit amount, debit count, debit amount,
            /// order. This differs from the property order below, so positional calls must follow
            /// this list.
            /// </summary>
            public SummaryRow(string type, int crcount, double cramount, int drcount, double dramount, int order)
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
        /// Its DB object is handed to every other repository in the constructor, so all queries
        /// share it.
        /// </summary>
        private readonly MessageRepository messageRepository = new MessageRepository();
        private readonly ReportRepository reportRepo;
        private readonly BatchRepository batchRepo;
        private readonly InTransactionRepo txrepo;
        private readonly LogRepository logrepo;

        /// <summary>
        /// Runs before OnInit, so setting BypassChecking here makes SecuredPage skip its
        /// page-access check. It also skips the expired or locked password check, except on the
        /// home page. The login and concurrent-session checks still apply.
        /// </summary>
        protected About()
        {
            this.BypassChecking = true;

            reportRepo = new ReportRepository
            {
                DB = messageRepository.DB
            };

            batchRepo = new BatchRepository
            {
                DB = messageRepository.DB
            };
            
            txrepo = new InTransactionRepo
            {
                DB = messageRepository.DB
            };

            logrepo = new LogRepository
            {
                DB = messageRepository.DB
            };
        }

        /// <summary>
        /// Runs on every request, postbacks included, so a new radioDate choice takes effect here.
        /// The message window runs from midnight seven days ago to midnight tomorrow: on the 10th
        /// it covers the 3rd 00:00 to the 11th 00:00.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            lbMessage.Text = (messageRepository.GetMessageCount(BranchId, DateTime.Now.Date.AddDays(-7), DateTime.Now.Date.AddDays(1))).ToString();
            

            LoadEftSummary();
        }

        private void LoadEftSummary()
        {
            
            // Used only for the header text; LoadSummary works out the same date again on its own.
            var date = radioDate.SelectedValue == "0" ? LastWorkingDate : DateTime.Now;
            // A role starting with "admin" in any letter case, such as "Administrator", takes the
            // all-branches path with branch id 0. Any other role uses the session's branch.
            if (Session["user_role"].ToString().ToLower().StartsWith("admin") )
            {
                LoadSummary(0);
                LoadAllPending();
                phAdminSummary.Visible = true;
                phBranchSummary.Visible = false;
                lblHeader.Text = @"Summary of All Branches of " + date.ToString("dd-MM-yyyy");
            }
            else
            {
                LoadSummary((int)BranchId);
                LoadBranchPending();
                phAdminSummary.Visible = false;
                phBranchSummary.Visible = true;
                lblHeader.Text = string.Format("Summary of {0} Branch of {1}", BranchName, date.ToString("dd-MM-yyyy"));
            }
        }

        /// <summary>
        /// Fills the admin counters. The XML count keeps only batches waiting for generation whose
        /// batch file name is still null or empty.
        /// </summary>
        private void LoadAllPending()
        {
            labelPendingXml.Text = string.Format("{0}", batchRepo.GetBatchOutByStatus((int)ItemStatusOut.WaitForBpcLiteGeneration).Count(i => i.FileNameBatch == null || i.FileNameBatch.Equals("")));

            var rep = txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.In, EFTInStatus.ReturnXmlFileGenerated);
            var pend = txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.In, EFTInStatus.InwardCheckerReturnedFinal);
            var idr = txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.IDR, EFTInStatus.ReturnXmlFileGenerated);
            var pendIdr = txrepo.InwardItemsByTypeAndStatusFromIn(ItemType.IDR, EFTInStatus.InwardCheckerReturnedFinal);

            // Sums returned items across normal and IDR inward items in two statuses. A null list
            // adds 0, so lists of 2, null, 1 and 0 items show 3.
            labelPendingReturn.Text = ((rep == null ? 0 : rep.Count())
                + (idr == null ? 0 : idr.Count())
                + (pend == null ? 0 : pend.Count())
                + (pendIdr == null ? 0 : pendIdr.Count())).ToString();

            var dtMax = DateTime.Now;
            var dt = LastWorkingDate;
            // Shown as rejected over parse errors, over the span from the last working date to
            // now: 3 rejected and 5 parse errors give "3/5".
            labelParsingError.Text =
                $"{logrepo.GetLogCount(dt, dtMax, (int)LogTypes.XmlRejected)}/{logrepo.GetLogCount(dt, dtMax, (int)LogTypes.XmlParsingError)}";

            // Repairs over drafts plus reissues: 2 repairs, 1 draft and 4 reissues give "2/5".
            labelRepair.Text = $"{logrepo.GetLogCount(dt, dtMax, (int)LogTypes.ItemRepair)}/{logrepo.GetLogCount(dt, dtMax, (int)LogTypes.ItemDraft) + logrepo.GetLogCount(dt, dtMax, (int)LogTypes.ItemReIssue)}";

            
        }

        /// <summary>
        /// Branch counterpart of LoadAllPending, with every query filtered by the branch id held in
        /// the session.
        /// </summary>
        private void LoadBranchPending()
        {
            var dtMax = DateTime.Now;

            var iRet = txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.In, EFTInStatus.ReturnXmlFileGenerated);
            var iPend = txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.In, EFTInStatus.InwardCheckerReturnedFinal);
            var idrRet = txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.IDR, EFTInStatus.ReturnXmlFileGenerated);
            var idrPend = txrepo.InwardItemsByTypeAndStatusFromIn(Convert.ToInt64(Session["branch_id"]), ItemType.IDR, EFTInStatus.InwardCheckerReturnedFinal);

            // Uses the same null-as-zero sum as labelPendingReturn, limited to this branch.
            labelOutRetNotSent.Text = (((iRet == null ? 0 : iRet.Count())
                + (iPend == null ? 0 : iPend.Count())
                + (idrRet == null ? 0 : idrRet.Count())
                + (idrPend == null ? 0 : idrPend.Count()))).ToString();

            // Both date arguments are the current moment; the query counts the own bank's outward
            // items of type NotBatched.
            var iNoBatch = reportRepo.GetOutwardItemsByBatchStatus(dtMax, dtMax, Convert.ToInt64(Session["branch_id"]), Settings.GetOwnBank(), 0, (int)OutType.NotBatched);
            labelOutNotSent.Text = $"{iNoBatch.Count()}";
            
        }

        /// <summary>
        /// Builds six rows for one currency, session and branch from three SettlementSum queries.
        /// The first gives Outward and Inward, the second (extra argument 1) Out Return and In
        /// Return, and the third overload the two totals. A query returning no row yields
        /// zero-filled rows with the same names. net starts at 0 and adds only the first two
        /// NetAmounts, so net amounts of 1500 and -200 give 1300.
        /// </summary>
        private List<SummaryRow> GetSummary(DateTime date, out double net, int currency, int session, int branchId)
        {
            var result = new List<SummaryRow>();
            net = 0;

            var outward = reportRepo.SettlementSum(date, Settings.GetOwnBank(), 0, currency, session, branchId).FirstOrDefault();
            if (outward == null)
            {
                // Order values 0 to 5 interleave the categories when sorted: Outward, Out Return,
                // Inward, In Return, Total Origin, Total Receipt.
                result.Add(new SummaryRow("Outward", 0, 0, 0, 0, 0));
                result.Add(new SummaryRow("Inward", 0, 0, 0, 0, 2));

                net += 0;
            }
            else
            {
                result.Add(new SummaryRow("Outward", outward.OriginCrItem.Value, outward.OriginCrAmount.Value, outward.OriginDrItem.Value, outward.OriginDrAmount.Value, 0));
                result.Add(new SummaryRow("Inward", outward.RecptCrItem.Value, outward.RecptCrAmount.Value, outward.RecptDrItem.Value, outward.RecptDrAmount.Value, 2));

                net += outward.NetAmount.Value;
            }

            var outwardReturn = reportRepo.SettlementSum(date, Settings.GetOwnBank(), 1, currency, session, branchId).FirstOrDefault();
            if (outwardReturn == null)
            {
                result.Add(new SummaryRow("Out Return", 0, 0, 0, 0, 1));
                result.Add(new SummaryRow("In Return", 0, 0, 0, 0, 3));

                net += 0;
            }
            else
            {
                result.Add(new SummaryRow("Out Return", outwardReturn.OriginCrItem.Value, outwardReturn.OriginCrAmount.Value, outwardReturn.OriginDrItem.Value, outwardReturn.OriginDrAmount.Value, 1));
                result.Add(new SummaryRow("In Return", outwardReturn.RecptCrItem.Value, outwardReturn.RecptCrAmount.Value, outwardReturn.RecptDrItem.Value, outwardReturn.RecptDrAmount.Value, 3));

                net += outwardReturn.NetAmount.Value;
            }

            var total = reportRepo.SettlementSum(date, Settings.GetOwnBank(),currency, session, branchId).FirstOrDefault();
            if (total == null)
            {
                result.Add(new SummaryRow("Total Origin", 0, 0, 0, 0, 4));
                result.Add(new SummaryRow("Total Receipt", 0, 0, 0, 0, 5));
            }
            else
            {
                result.Add(new SummaryRow("Total Origin", total.OriginCrItem.Value, total.OriginCrAmount.Value, total.OriginDrItem.Value, total.OriginDrAmount.Value, 4));
                result.Add(new SummaryRow("Total Receipt", total.RecptCrItem.Value, total.RecptCrAmount.Value, total.RecptDrItem.Value, total.RecptDrAmount.Value, 5));
            }


            return result;
        }

        /// <summary>
        /// Fills one block per currency session, passing the currency to GetSummary as an int: 0
        /// BDT, 1 USD, 2 GBP, 3 EUR, 4 JPY, 5 CAD. Each call overwrites net, so each label is set
        /// before the next call. Under an English culture, "N" prints 1234567.5 as 1,234,567.50.
        /// </summary>
        private void LoadSummary(int branchId)
        {
            var date = radioDate.SelectedValue == "0" ? LastWorkingDate : DateTime.Now;
            double net;
            // The first configured session whose currencies include BDT.
            SessionEft session = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.BDT.ToString()));
            var bdt1Summ = GetSummary(date, out net, 0, session.Value, branchId);
            LabelNetAmountBdt.Text = net.ToString("N");
            gridviewItemsBdt.DataBindShortcut(bdt1Summ.OrderBy(a => a.Order));
            // Only format arguments 1 and 2 are placed, so the label reads like "<session name> :
            // BDT".
            LabelNetDateBdt.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), session.Name, Currency.BDT.ToString());
            
            // With BACH1 configured, only the first BDT block is shown. The second BDT block and
            // all foreign-currency blocks are hidden and never queried.
            if (Settings.ConfigureBACH1)
            {
                Bdt2Summary.Visible = UsdSummary.Visible = GbpSummary.Visible = EurSummary.Visible = JpySummary.Visible = CadSummary.Visible = false;
                return;
            }
            // The last session listing BDT. When only one session lists BDT, this is the same
            // session as above, so both BDT grids show the same figures.
            var session2 = Settings.Sessions.LastOrDefault(a => a.Currencies.Contains(Currency.BDT.ToString()));
            var bdt2Summ = GetSummary(date, out net, 0, session2.Value, branchId);
            LabelNetAmountBdt2.Text = net.ToString("N");
            gridviewItemsBdt2.DataBindShortcut(bdt2Summ.OrderBy(a => a.Order));
            LabelNetDateBdt2.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), session2.Name, Currency.BDT.ToString());


            // Each foreign currency uses the first session that lists it.
            SessionEft sessionUsd = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.USD.ToString()));
            var usdSummary = GetSummary(date, out net, 1, sessionUsd.Value, branchId);
            LabelNetAmountUsd.Text = net.ToString("N");
            gridviewItemsUsd.DataBindShortcut(usdSummary.OrderBy(a => a.Order));
            LabelNetDateUsd.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), sessionUsd.Name, Currency.USD.ToString());

            SessionEft sessionGbp = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.GBP.ToString()));
            var gbpSummary = GetSummary(date, out net, 2, sessionGbp.Value, branchId);
            netGbp.Text = net.ToString("N");
            gridviewgbp.DataBindShortcut(gbpSummary.OrderBy(a => a.Order));
            dateGbp.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), sessionGbp.Name, Currency.GBP.ToString());

            SessionEft sessionEur = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.EUR.ToString()));
            var eurSummary = GetSummary(date, out net, 3, sessionEur.Value, branchId);
            netEur.Text = net.ToString("N");
            gridviewEur.DataBindShortcut(eurSummary.OrderBy(a => a.Order));
            dateEur.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), sessionEur.Name, Currency.EUR.ToString());

            SessionEft sessionJpy = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.JPY.ToString()));
            var jpySummary = GetSummary(date, out net, 4, sessionJpy.Value, branchId);
            netJpy.Text = net.ToString("N");
            gridviewJpy.DataBindShortcut(jpySummary.OrderBy(a => a.Order));
            dateJpy.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), sessionJpy.Name, Currency.JPY.ToString());

            SessionEft sessionCad = Settings.Sessions.FirstOrDefault(a => a.Currencies.Contains(Currency.CAD.ToString()));
            var cadSummary = GetSummary(date, out net, 5, sessionCad.Value, branchId);
            netCad.Text = net.ToString("N");
            gridviewCad.DataBindShortcut(cadSummary.OrderBy(a => a.Order));
            dateCad.Text = string.Format("{1} : {2}", date.ToString("dd-MM-yyyy"), sessionCad.Name, Currency.CAD.ToString());
        }
        


        /// <summary>
        /// Page_Load already rebuilds the summary from the current selection on each postback.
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
