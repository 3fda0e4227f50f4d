/*
 * Runs a checker's review of one outward batch at a time. The checker picks an unlocked
 * CheckerReady batch for a branch, or is returned to the batch already locked under their user
 * name. They then review its items, delete an item or mark it for remake, and finally finalize or
 * unlock the batch. Each request looks up the batch locked to this user through batchRepo, and
 * that lock decides which panel is shown and which items may be changed. The batch id is carried
 * between postbacks in LabelBatchID, which FillBatchDetails sets and the unlock, paging, update
 * and finalize handlers read back.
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
    public partial class OutwardChecker140 : SecuredPage
    {
        #region Fields

        /// <summary>
        /// The DB object of this repository is passed to branchRepo and to the settings repository,
        /// so every read on the page goes through the same DB object.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;

        #endregion Fields

        #region Constructors

        protected OutwardChecker140()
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

                // The id comes from the hidden field next to the clicked button in the same grid
                // row. A missing field or a non-numeric value throws, and the outer catch shows
                // that message.
                long edrOutId = Convert.ToInt64((imgBtn.Parent.FindControl("hdEdrOutId") as HiddenField).Value);

                EdrOut edrOut = batchRepo.GetEdrOutById(edrOutId);

                // Only items of the batch this user holds with CheckerReady status can be deleted.
                // An unknown id, or an item of another batch, gets the not-found message.
                if (IsItemOfLockedBatch(edrOut))
                {
                    bool isDebit = DALUtilities.IsDebit(edrOut.TransactionCode, Application);

                    // The middleware delete request is sent only for credit items and only when
                    // outward CBS integration is on. Debit items, and setups with integration off,
                    // go straight to the local delete.
                    if (Settings.NeedCBSIntegrationOutward && !isDebit)
                    {
                        // A middleware failure is shown to the user, but it does not stop the
                        // local delete that follows.
                        try
                        {
                            var glCompanyId = CommonUtils.GetGlCompanyId140(edrOut.BatchOut.Currency);
                            CbsMiddlewareRepository.SendFtDeleteRequest(edrOutId.ToString(), glCompanyId);
                        }
                        catch (Exception ex)
                        {
                            ShowMessage(true, "Problem in CBS Deletion ::: " + ex.Message);
                        }
                    }

                    batchRepo.DeleteEdrOutItemByObj(edrOut);
                }
                else ShowMessage(true, "Deletion Failed. Item not found.");
                // Redraws the view from the lock state, so the item list and totals reflect the
                // deletion while the batch stays locked.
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

                // The maker check applies only when the setting is exactly the string "false". Any
                // other value skips IsCheckerAccessible and goes straight to the lock attempt.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchIdToLock, ActionType.Outward_Make, UserName))
                {
                    ShowMessage(true, "Sorry! You can't check this batch.");
                    return;
                }

                BatchOut batchOut = batchRepo.GetBatchOutById(batchIdToLock);

                // The user's checker limit for the batch currency name is passed to the lock call
                // along with the maker-checker limit setting. The repository decides whether the
                // lock succeeds.
                decimal checkerLimit = UserLimitValue(((Currency)batchOut.Currency).ToString()).CheckerLimit;

                if (batchRepo.LockOutwardBatch(batchIdToLock, UserName, BatchOutStatus.CheckerReady, (double)checkerLimit, Settings.MakerCheckerLimit))
                {
                    ShowMessage(true, "Successfully Locked.");
                    // Makes the finalize button visible. This call also hides and empties the
                    // message panel.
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
            // reset returns the grid to its first page, so a newly shown batch does not open at a
            // page index left over from earlier.
            if (reset)
                gridviewItems.PageIndex = 0;

            IEnumerable<EdrOut> items = batchRepo.GetItemsOfABatch(batchid);

            int count = items.Count();
            // An empty batch shows zeros instead of sums. For example, two items crediting 100 and
            // 50 give LabelCredit "150" and LabelItemCount "2".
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
        /// Returns 0 when the label is empty or not numeric, so the unlock call gets 0 instead of
        /// an exception.
        /// </summary>
        protected long getBatchIDFromLabel()
        {
            try { return Convert.ToInt64(LabelBatchID.Text); }
            catch { return 0; }
        }

        // Page Load
        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request. Postbacks keep the controls as they were and
            // change them only through the event handlers.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);

                // Runs before the lists are loaded. loadBranchList must itself come before
                // PageStart, because LoadFreeBatches reads ddlBranch.SelectedValue.
                CheckOperationPermission();
                loadBranchList();
                PageStart();
            }
        }

        // Redirect when the configured end time has passed
        private void CheckOperationPermission()
        {
            SettingsRepository settingsRepo = new SettingsRepository { DB = batchRepo.DB };
            // Expected in hour:minute form. "17:30" gives 17 and 30, and the page redirects
            // whenever the current time of day is later than 17:30, because the dates are ignored.
            string endTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            // A null setting, a value with no colon such as "17", or non-numeric parts all throw
            // and lead to the same redirect.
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
            // A user who left a batch locked resumes it on every visit. Free batches are listed
            // only when no such lock exists.
            var alreadyLockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.CheckerReady);

            if (alreadyLockedBatch == null)
                LoadFreeBatches();
            else LoadItemsAndBatchDetails(alreadyLockedBatch.BatchOutId);
        }

        private void test_session()
        {
            if (Session["user_id"] == null)
                Session["user_id"] = 14;

            if (Session["user_name"] == null)
                Session["user_name"] = "check1";

            if (Session["branch_id"] == null)
                Session["branch_id"] = 13;
        }

        // Final Update from Item Page
        protected void UpdateItem(object sender, EventArgs e)
        {
            try
            {
                LinkButton imgBtn = (LinkButton)sender;

                long edrOutId = Convert.ToInt64((imgBtn.Parent.FindControl("hdEdrOutId") as HiddenField).Value);

                // The clicked button's id picks the action, and only the remake button is handled.
                // The repository's result text is shown after the item id.
                if (imgBtn.ID == "LinkButtonRm")
                {
                    if (IsItemOfLockedBatch(batchRepo.GetEdrOutById(edrOutId)))
                        ShowMessage(true, "Item ID - " + edrOutId + ": " + batchRepo.UpdateEdrOutStatus(edrOutId, EDROutStatus.Remake));
                    else ShowMessage(true, "Item ID - " + edrOutId + ": Item not found.");
                }
                else ShowMessage(true, "Item ID - " + edrOutId + ": Unknown Action.");

                // Reloads the items without resetting the page index. An empty or non-numeric
                // LabelBatchID is passed over silently.
                try { LoadItems(Convert.ToInt64(LabelBatchID.Text)); } catch { }
            }
            catch (Exception ex) { ShowMessage(true, ex.Message); }
        }

        // Whether the item belongs to the batch locked by the current checker
        private bool IsItemOfLockedBatch(EdrOut edrOut)
        {
            // An item whose batch is not loaded counts as not belonging.
            if (edrOut == null || edrOut.BatchOut == null)
                return false;

            var lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.CheckerReady);
            // The item is compared by id against a fresh lookup of this user's CheckerReady lock,
            // not against the batch id in LabelBatchID.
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
            // Later handlers read the batch id back from this label, so it records which batch is
            // open.
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            LabelCompName.Text = batchOut.CompanyName;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelDiscData.Text = batchOut.CompanyDiscretionaryData;
            LabelEntryDesc.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            // Both currency labels show the name of the Currency enum value for the batch's
            // numeric currency.
            LabelCreditCurrency.Text = LabelDebitCurrency.Text = ((Currency)batchOut.Currency).ToString();
        }

        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            // Admins choose among their own active branches, starting with their own branch. Other
            // users get a single entry for their own branch.
            if (IsAdmin())
            {
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId.ToString();
            }
            else ddlBranch.Items.Add(new ListItem(BranchName, BranchId.ToString()));
        }

        private void LoadFreeBatches()
        {
            // The selected branch value is converted to a number to fetch the unlocked
            // CheckerReady batches of that branch. The view then switches to the batch panel.
            gridviewOpenBatches.DataBindShortcut(
                 batchRepo.GetUnlockedOutBatchWithStatus(Convert.ToInt64(ddlBranch.SelectedValue), BatchOutStatus.CheckerReady));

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
            // Each call also hides and empties the message panel, so a message set just before the
            // call is cleared.
            ShowMessage(false, "");

            ButtonUpdateBatch.Visible = showFinalButton;
        }

        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                string error = "";

                // On success the page redirects to OutwardChecker.aspx. On failure the
                // repository's error text is shown.
                bool res = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out error);
                if (res) Response.Redirect("OutwardChecker.aspx");
                else ShowMessage(true, error);
            }
            catch (Exception ex) { ShowMessage(true, ex.Message); }
        }

        // Show confirmation to accept action
        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            // Only hides the final button and the message. Finalizing happens in ButtonYes_Click.
            showConfirmation(true, false);
        }

        // Finalize batch with above action (when Checker accepts the batch)
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            long batchId = Convert.ToInt64(LabelBatchID.Text);
            string _error = "";

            // The log entry is written whatever the finalize result. The error text the repository
            // returns is then shown in the message panel.
            batchRepo.FinalizeCheckerBatch140(batchId, UserId, out _error);
            batchRepo.AddLog(batchId + "", ActionType.Outward_Check, UserName);

            ShowMessage(true, _error);

            // If the batch is no longer locked to this user with CheckerReady status, PageStart
            // shows the free list. Otherwise the same batch is reloaded.
            PageStart();
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // Rebinds without reset, so the newly chosen page index is kept.
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems(Convert.ToInt64(LabelBatchID.Text));
        }

        protected void LoadBatchesClick(object sender, EventArgs e)
        {
            // Reads the currently selected branch again, so an admin who changes ddlBranch sees
            // that branch's batches.
            LoadFreeBatches();
        }

        #endregion Methods
    }
}
