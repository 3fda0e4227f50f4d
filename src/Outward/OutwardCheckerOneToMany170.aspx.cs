/*
 * Runs the checker step for one-to-many outward batches. Every lock, lookup and listing passes the
 * CheckerReadyOneToMany status held in checkerReadyStatus. A checker locks a free batch or resumes
 * the one locked under their user name, reviews its items, may delete items, and then finalizes or
 * unlocks the batch. The batch id is kept in LabelBatchID between postbacks. The configured end
 * time is checked when the page first loads and again just before finalizing.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace EFT_Proj.Outward
{
    public partial class OutwardCheckerOneToMany170 : SecuredPage
    {
        #region Fields

        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;
        /// <summary>
        /// The status passed to the lock, lookup and listing calls on this page. Changing it points
        /// the whole page at a different batch queue.
        /// </summary>
        private BatchOutStatus checkerReadyStatus = BatchOutStatus.CheckerReadyOneToMany;

        #endregion Fields

        #region Constructors

        protected OutwardCheckerOneToMany170()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        #endregion Constructors

        #region Methods

        // Delete Item
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton imgBtn = (LinkButton)sender;

                // The item id is taken from the hidden field in the same grid row as the clicked
                // button. A missing field or a non-numeric value throws into the outer catch.
                long edrOutId = Convert.ToInt64((imgBtn.Parent.FindControl("hdEdrOutId") as HiddenField).Value);

                EdrOut edrOut = batchRepo.GetEdrOutById(edrOutId);

                // Deletion is allowed only for an item of the batch this user has locked with the
                // one-to-many ready status. Anything else gets the not-found message.
                if (IsItemOfLockedBatch(edrOut))
                {
                    bool isDebit = DALUtilities.IsDebit(edrOut.TransactionCode, Application);

                    // The item is removed locally with no middleware request, and then the success
                    // message is set.
                    batchRepo.DeleteEdrOutItemByObj(edrOut);
                    ShowMessage(true, "Item successfully deleted.");
                }
                else ShowMessage(true, "Deletion Failed. Item not found.");
                // Redraws from the lock state, so the remaining items and the recomputed totals
                // are shown.
                PageStart();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        // Lock batch for checker
        protected void LockBatchForChecker(object sender, EventArgs e)
        {
            try
            {
                LinkButton imgBtn = (LinkButton)sender;
                long batchIdToLock = Convert.ToInt64((imgBtn.Parent.FindControl("hdBatchID") as HiddenField).Value);

                // The maker check runs only when the setting is exactly "false". Any other value
                // lets the lock attempt go ahead without IsCheckerAccessible.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchIdToLock, ActionType.Outward_Make, UserName))
                {
                    ShowMessage(true, "Sorry! You can't check this batch.");
                    return;
                }

                BatchOut batchOut = batchRepo.GetBatchOutById(batchIdToLock);

                // The user's checker limit for the batch currency name goes to the lock call,
                // along with the maker-checker limit setting.
                decimal checkerLimit = UserLimitValue(((Currency)batchOut.Currency).ToString()).CheckerLimit;

                if (batchRepo.LockOutwardBatch(batchIdToLock, UserName, checkerReadyStatus, (double)checkerLimit, Settings.MakerCheckerLimit))
                {
                    ShowMessage(true, "Successfully Locked.");
                    showConfirmation(false, true);
                    LoadItemsAndBatchDetails(batchIdToLock);
                }
                else ShowMessage(true, "Locking Failed. Already Locked or Not Found.");
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Locking Failed: " + ex.Message);
            }
        }

        // Load items for a particular batch
        protected void GetItems(long batchid, bool reset = false)
        {
            // On a fresh batch the grid starts at page 0. Paging calls this without reset, so the
            // chosen page is kept.
            if (reset)
                gridviewItems.PageIndex = 0;

            IEnumerable<EdrOut> items = batchRepo.GetItemsOfABatch(batchid);

            int count = items.Count();
            // No items means the labels show zeros. Otherwise, debits of 40 and 60 give LabelDebit
            // "100" and LabelItemCount "2".
            if (count < 1)
            {
                LabelCredit.Text = "0";
                LabelDebit.Text = "0";
                LabelItemCount.Text = "0";
            }
            else
            {
                LabelCredit.Text = items.Sum(a => a.AmountCr).ToString();
                LabelDebit.Text = items.Sum(a => a.AmountDr).ToString();
                LabelItemCount.Text = items.Count().ToString();
            }

            gridviewItems.DataBindShortcut(items);
        }

        /// <summary>
        /// Returns 0 for an empty or non-numeric label, so the unlock call receives 0 instead of an
        /// exception.
        /// </summary>
        protected long getBatchIDFromLabel()
        {
            try { return Convert.ToInt64(LabelBatchID.Text); }
            catch { return 0; }
        }

        // Page Load
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);

                // Comes before loadBranchList and PageStart. Those two must run in this order,
                // because the free-batch list reads the selected branch.
                CheckOperationPermission();
                loadBranchList();
                PageStart();
            }
        }

        // Redirect when the configured end time has passed
        private void CheckOperationPermission()
        {
            SettingsRepository settingsRepo = new SettingsRepository { DB = batchRepo.DB };
            string endTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            // The setting is split at the colon. "18:00" makes any time of day after 18:00
            // redirect. A null value, a missing colon or non-numeric parts throw, and the catch
            // redirects as well.
            try
            {
                int hour = Convert.ToInt32(endTime.Split(':')[0]);
                int minute = Convert.ToInt32(endTime.Split(':')[1]);
                DateTime end = new DateTime(1, 1, 1, hour, minute, 0);

                if (DateTime.Now.TimeOfDay > end.TimeOfDay)
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        // PageDataBind
        private void PageStart()
        {
            // A batch already locked by this user with the one-to-many status is reopened. Only
            // when there is none are free batches listed.
            var alreadyLockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, checkerReadyStatus);

            if (alreadyLockedBatch == null)
                LoadFreeBatches();
            else LoadItemsAndBatchDetails(alreadyLockedBatch.BatchOutId);
        }

        // Whether the item belongs to the batch locked by the current checker
        private bool IsItemOfLockedBatch(EdrOut edrOut)
        {
            if (edrOut == null || edrOut.BatchOut == null)
                return false;

            var lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, checkerReadyStatus);
            // Membership is checked by id against the current lock lookup, not against
            // LabelBatchID.
            return lockedBatch != null && lockedBatch.BatchOutId == edrOut.BatchOut.BatchOutId;
        }

        // Load items of a batch
        private void LoadItems(long batchid)
        {
            GetItems(batchid);
            showPanels(false, true);
        }

        // Load batch details and its items
        private void LoadItemsAndBatchDetails(long batchid)
        {
            BatchOut batchOut = batchRepo.GetBatchOutById(batchid);
            GetItems(batchid, true);
            FillBatchDetails(batchOut);
            showPanels(false, true);
        }

        private void FillBatchDetails(BatchOut batchOut)
        {
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            // This label is the page's record of the open batch. Paging, unlocking and finalizing
            // all read it back.
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            LabelCompName.Text = batchOut.CompanyName;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelDiscData.Text = batchOut.CompanyDiscretionaryData;
            LabelEntryDesc.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelCreditCurrency.Text = LabelDebitCurrency.Text = ((Currency)batchOut.Currency).ToString();
        }

        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            if (IsAdmin())
            {
                // Admins get their own active branches, with their own branch selected. Other
                // users get one entry for their own branch.
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId.ToString();
            }
            else ddlBranch.Items.Add(new ListItem(BranchName, BranchId.ToString()));
        }

        private void LoadFreeBatches()
        {
            // Lists the unlocked one-to-many batches of the selected branch and shows the batch
            // panel instead of the item panel.
            gridviewOpenBatches.DataBindShortcut(
                 batchRepo.GetUnlockedOutBatchWithStatus(Convert.ToInt64(ddlBranch.SelectedValue), checkerReadyStatus));

            showPanels(true, false);
        }

        // Show/Hide specified panels
        private void showPanels(bool freeBatchesPanel, bool itemsPanel)
        {
            freeBatches.Visible = freeBatchesPanel;
            itemList.Visible = itemsPanel;
        }

        // Message Box Show/Hide
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        // Show/Hide the final button
        private void showConfirmation(bool showConf, bool showFinalButton)
        {
            // Also hides and empties the message panel, so any message set just before the call is
            // cleared.
            ShowMessage(false, "");

            ButtonUpdateBatch.Visible = showFinalButton;
        }

        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                string error = "";

                bool res = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out error);
                // After a successful unlock the page reloads from scratch and shows the free list.
                // A failure shows the repository's error text.
                if (res) Response.Redirect("OutwardCheckerOneToMany170.aspx");
                else ShowMessage(true, error);
            }
            catch (Exception ex) { ShowMessage(true, ex.Message); }
        }

        // Show confirmation to accept action
        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            showConfirmation(true, false);
        }

        // Finalize batch with above action (when Checker accepts the batch)
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // The end-time check is repeated here, so finalizing redirects away once the
            // configured time has passed, even if the page was opened earlier.
            CheckOperationPermission();
            long batchId = Convert.ToInt64(LabelBatchID.Text);
            string _error = "";

            var tempBanks = DALUtilities.GetBankListFromApplication(Application);
            // The own bank's name is looked up in the application's bank list using the key from
            // Settings.GetOwnBank(), and then passed to the finalize call.
            var ownBankName = tempBanks[Settings.GetOwnBank()].Name;

            batchRepo.FinalizeCheckerBatchOneToMany170(batchId, UserId, ownBankName, out _error);
            // The log entry is written whatever the finalize result, and the returned error text
            // is shown afterwards.
            batchRepo.AddLog(batchId + "", ActionType.Outward_Check, UserName);

            ShowMessage(true, _error);

            // Shows the free list if the batch is no longer locked to this user with the
            // one-to-many status. Otherwise it reloads the batch.
            PageStart();
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gridviewItems.PageIndex = e.NewPageIndex;
            // Rebinds the current batch's items at the new page index.
            GetItems(Convert.ToInt64(LabelBatchID.Text));
        }

        protected void LoadBatchesClick(object sender, EventArgs e)
        {
            LoadFreeBatches();
        }

        #endregion Methods
    }
}
