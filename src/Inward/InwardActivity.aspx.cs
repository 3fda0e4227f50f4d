/*
 * Builds an HTML table for a chosen settlement date. For each active own branch it shows whether
 * the branch received inward items and, if so, whether they were printed. Print status comes from
 * inward print log entries whose Details begin with the branch id and a colon.
 */
using System;
using System.Linq;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class InwardActivity : SecuredPage
    {
        readonly LogRepository logrepo = new LogRepository();
        
        private BranchRepo brRepo;
        private InTransactionRepo txRepo;

        protected InwardActivity()
        {
            // Both repositories share the log repository's DB, so all three read through one
            // context.
            brRepo = new BranchRepo {DB = logrepo.DB};
            txRepo = new InTransactionRepo {DB = logrepo.DB};
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Defaults the date box to the last working date on the first load only.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);
            }
        }

        private void LoadCounts()
        {
            var date = tbsettDate.Text.Trim().getDateFromString();
            // An unparsable date leaves the previous output unchanged.
            if (date.Equals(DateTime.MinValue)) return;

            //all branches that got printed
            var bactlist = logrepo.GetLogOfInwardPrint(date);

            var branches = brRepo.GetOwnActiveBranches();
            var inbranches = txRepo.BranchesGotInwardItems(date);

            // The text before the first colon is taken as the branch id, so Details "12:abc"
            // yields "12".
            var printedtxbranches = from s in bactlist select s.Details.Split(':')[0];
            var printedbranches = printedtxbranches.Distinct().ToArray();

            var result = "<table cellpadding='10'>";

            foreach (var bank in branches)
            {
                result += "<tr><td valign='top'>" + bank.BranchName + "</td>";
                var bId = bank.BranchId;
                string tids = bId.ToString();

                if (inbranches.Contains(bId))
                {
                    result += "<td valign='top'>Got Inward</td>";
                    if (printedbranches.Contains(bId + ""))
                    {
                        result += "<td class=\"printed\" valign='top'>Printed";
                        // Matching on the id plus a colon keeps branch 12 from picking up entries
                        // of branch 120. Every matching entry is listed under Printed with user,
                        // time and details.
                        var logressub = bactlist.Where(s => s.Details.StartsWith(tids + ":")).ToList();
                        result =
                            logressub.Aggregate(result,
                                (current, actionLog) =>
                                    current + ("<br>" + actionLog.UserName + " - " + actionLog.ActionTime + " - " + actionLog.Details));

                        result += "</td>";
                    }
                    else
                    {
                        result += "<td class=\"notprinted\" style='color: red;'>Not yet</td>";
                    }
                }
                else
                {
                    // Branches without inward items get one cell spanning both status columns.
                    result += "<td colspan='2' class=\"noinward\"> No Inward</td>";
                }

                result += "</tr>";
            }

            result += "</table>";
            output.Text = "<br><h3>Inward Print Activity</h3>" + result;
        }

        protected void ButtonGetItems_OnClick(object sender, EventArgs e)
        {
            LoadCounts();
        }
    }
}
