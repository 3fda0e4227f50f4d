/*
 * Lists today's pending DDI items for a branch and inserts them into an outgoing batch. On first
 * load it checks the daily cut-off time, fills the branch list and loads the items for the user's
 * own branch. The grid, the count label and the message panel are refreshed together whenever
 * items are loaded or inserted. The branch and settings repositories are built on the batch
 * repository's DB, so every query on the page uses one context. The insert button checks the
 * cut-off again, because the page can stay open past it.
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
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DDI
{
    public partial class InsertPendingDDI170 : SecuredPage
    {
        
        /// <summary>
        /// Created for each page instance; its DB is handed to the other repositories, so this
        /// field must be set before the constructor body runs.
        /// </summary>
        readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;

        protected InsertPendingDDI170()
        {
            this.branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Runs only on the first GET; later postbacks keep the grid and dropdown from view
            // state.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                CheckOperationPermission();
                loadBranchList();
                LoadPendingDDIItems(BranchId);
            }
        }

        /// <summary>
        /// Clears the grid first, so if the query throws, rows from an earlier load are not left on
        /// screen.
        /// </summary>
        private void LoadPendingDDIItems(long branchId)
        {
            gridviewItems.DataBindShortcut(null);
            var pendingItems = batchRepo.GetPendingDDIItemsForCurrentDateByBranchId(branchId);
            gridviewItems.DataBindShortcut(pendingItems);
            // A null result shows "0", the same as an empty list.
            PendingItemCountLbl.Text = pendingItems != null ? pendingItems.Count.ToString() : "0";
            if (pendingItems != null && pendingItems.Count > 0)
            {
                ShowMessage(true, "Pending items loaded successfully.");
            }
            else
            {
                ShowMessage(true, "No pending items.");
            }

        }

        /// <summary>
        /// Redirects to the unauthorized page once the current time is past the configured end
        /// time. For a setting of "17:30", a request at 17:29 passes and one at 17:31 is
        /// redirected. A missing, null or non-numeric setting throws while parsing and leads to the
        /// same redirect.
        /// </summary>
        private void CheckOperationPermission()
        {
            var settingsRepo = new SettingsRepository
            {
                DB = batchRepo.DB
            };
            var endTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            int endHh, endMm;
            DateTime endDateTime;
            try
            {
                endHh = Convert.ToInt32(endTime.Split(':')[0]);
                endMm = Convert.ToInt32(endTime.Split(':')[1]);
                // Only the time of day is compared, so the date part here is arbitrary.
                endDateTime = new DateTime(1, 1, 1, endHh, endMm, 0);

                if (DateTime.Now.TimeOfDay > endDateTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        private void loadBranchList()
        {
            DDBranchPending.Items.Clear();
            // Admins get every active branch plus an "All Branches" entry with id 0; other users
            // get only their own branch as a single entry.
            if (IsAdmin())
            {
                var branches = branchRepo.GetOwnActiveBranches().ToList();
                var branchesList = branches != null ? branches.ToList() : new List<Branch>();
                if (branchesList != null)
                {
                    branchesList.Insert(0, new Branch { BranchName = "All Branches", BranchId = 0 });
                    branchesList.AsEnumerable();
                }

                DDBranchPending.DataBindShortcut(branchesList, "BranchName", "BranchId");
                // The user's own branch is preselected even for admins.
                DDBranchPending.SelectedValue = BranchId + "";
            }
            else
            {
                DDBranchPending.Items.Add(new ListItem(BranchName, BranchId + ""));
            }

        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void PendingItemBtn_Click(object sender, EventArgs e)
        {
            // Passes the selected value as-is, including 0 for the "All Branches" entry.
            LoadPendingDDIItems(Convert.ToInt64(DDBranchPending.SelectedValue));
        }

        protected void DDIItemInsertBtn_Click(object sender, EventArgs e)
        {
            CheckOperationPermission();
            // The own-bank lookups run outside the try, so a missing bank key is not caught and is
            // not shown in the message panel.
            Dictionary<string, BankDetail> bankDictionary = DALUtilities.GetBankListFromApplication(Application);
            var ownBankRtn = bankDictionary[Settings.GetOwnBank()].RoutingNo;
            var ownBankAcrName = bankDictionary[Settings.GetOwnBank()].ShortName;
            try
            {
                // Inserts for the page's BranchId property, not for the dropdown's selection.
                // After a successful insert the grid and count are cleared rather than reloaded.
                var insertedItems = batchRepo.InsertPendingDDIBatchOutForCurrentDateByBranchId(BranchId, UserName, ownBankAcrName, ownBankRtn);
                if (insertedItems.Count > 0)
                {
                    PendingItemCountLbl.Text = "0";
                    gridviewItems.DataBindShortcut(null);
                    ShowMessage(true, "Pending items successfull inserted.");
                }
                else
                {
                    ShowMessage(true, "No pending items to insert.");
                }
            }

            catch (Exception ex)
            {
                ShowMessage(true, "Exception::: "+ex.Message);
            }
        }
    }
}
