/*
 * Code-behind for the checker step of outward batches. On the first request it enforces a daily
 * cutoff time, fills the branch list, and then either opens the batch this user has locked at
 * CheckerReady status or lists the unlocked batches at that status for the chosen branch. Locking
 * a listed batch switches the page to the item view. From there, item actions, processing,
 * finalizing and unlocking all act on the batch id held in LabelBatchID. Most actions end with
 * PageStart, which redraws whichever panel fits the user's current lock.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public class OutwardChecker170 : SecuredPage
    {
        protected HtmlGenericControl freeBatches;
        protected Label LabelBank;
        protected DropDownList ddlBranch;
        protected Button ButtonGetBatches;
        protected GridView gridviewOpenBatches;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label Label1;
        protected Label LabelBatchID;
        protected Label LabelBatchNumber;
        protected Label LabelType;
        protected Label LabelCompanyId;
        protected Label LabelCompName;
        protected Label LabelEntryDesc;
        protected Label LabelDiscData;
        protected Label LabelItemCount;
        protected Label LabelCredit;
        protected Label LabelCreditCurrency;
        protected Label LabelDebit;
        protected Label LabelDebitCurrency;
        protected GridView gridviewItems;
        protected Button ButtonProcessItems;
        protected Button ButtonUpdateBatch;
        protected Button ButtonUnlockBatch;

        /// <summary>
        /// Both repositories share this instance's DB context, because the constructor builds
        /// branchRepo from batchRepo.DB.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;
        protected OutwardChecker170()
        {
            this.branchRepo = RepositoryBase.GetNew<BranchRepo>(this.batchRepo.DB);
        }

        /// <summary>
        /// Runs only on the first request. Postbacks rely on the event handlers to redraw. The
        /// branch list must be filled before PageStart, because LoadFreeBatches reads
        /// ddlBranch.SelectedValue.
        /// </summary>
        protected new void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);
                CheckOperationPermission();
                loadBranchList();
                PageStart();
            }
        }

        /// <summary>
        /// The setting is read as "hours:minutes". For example, "17:30" gives h=17 and d=30, so any
        /// request after 17:30 server time is redirected to UnAuthorized.aspx. A value that cannot
        /// be parsed this way is sent to the same page by the catch block.
        /// </summary>
        private void CheckOperationPermission()
        {
            var settings = new SettingsRepository() { DB = batchRepo.DB };
            var siv = settings.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            try
            {
                var h = Convert.ToInt32(siv.Split(':')[0]);
                var d = Convert.ToInt32(siv.Split(':')[1]);
                // Year 1 only carries the time of day. An hour outside 0–23 or a minute outside
                // 0–59 makes this constructor throw, which ends in the redirect below.
                var abob = new DateTime(1, 1, 1, h, d, 0);
                if (DateTime.Now.TimeOfDay > abob.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        /// <summary>
        /// Chooses the view from the lock state. A batch locked by this user at CheckerReady status
        /// takes precedence over the free list, so a checker returns to unfinished work after a
        /// reload.
        /// </summary>
        private void PageStart()
        {
            var activeLockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.CheckerReady);
            if (activeLockedBatch == null)
            {
                LoadFreeBatches();
            }
            else
            {
                LoadItemsAndBatchDetails(activeLockedBatch.BatchOutId);
            }
        }

        /// <summary>
        /// The item id comes from the hidden field in the same grid row as the clicked link.
        /// </summary>
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                LinkButton btnDelete = (LinkButton)sender;
                var hdEdrIDField = ((HiddenField)(btnDelete.Parent.FindControl("hdEdrOutId")));
                var edrId = Convert.ToInt64(hdEdrIDField.Value);
                var item = batchRepo.GetEdrOutById(edrId);
                var lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.CheckerReady);
                // An item is treated as not found unless it belongs to the batch this user
                // currently holds locked. This keeps deletes confined to the user's own open
                // batch.
                if (item != null && (lockedBatch == null || item.BatchOutIdFK != lockedBatch.BatchOutId))
                    item = null;
                if (item != null)
                {
                    // Status 22 is refused by throwing, so the catch below shows this text as the
                    // page message.
                    if (item.Status == 22)
                        throw new Exception("This item has already been sent to CBS");
                    batchRepo.DeleteEdrOutItemByObj(item);
                    ShowMessage(true, "Item successfully deleted.");
                }
                else
                {
                    ShowMessage(true, "Deletion Failed. Item not found.");
                }
                // Redraws from the lock state, so the totals and grid reflect the deletion.
                PageStart();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        // Sends an item of the locked batch back to the maker for remake.
        protected void UpdateItem(object sender, EventArgs e)
        {
            // The repository's returned text is shown next to the item id.
            var edrOutId = Convert.ToInt64(((HiddenField)((LinkButton)sender).Parent.FindControl("hdEdrOutId")).Value);
            ShowMessage(true, "Item ID - " + edrOutId + ": " + batchRepo.UpdateEdrOutStatus(edrOutId, EDROutStatus.Remake));
            // Reloads without resetting the grid page. If the label does not parse, the batch id
            // falls back to 0.
            LoadItems(getBatchIDFromLabel());
        }

        protected void LockBatchForChecker(object sender, EventArgs e)
        {
            try
            {
                var btnLock = (LinkButton)sender;
                var hdBatchIDField = ((HiddenField)(btnLock.Parent.FindControl("hdBatchID")));
                var batchOutId = Convert.ToInt64(hdBatchIDField.Value);

                // The access check runs only when the MakerCanCheck setting is exactly the string
                // "false". Any other value lets every user lock the batch.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchOutId, ActionType.Outward_Make, UserName))
                {
                    ShowMessage(true, "Sorry! You can't check this batch.");
                    return;
                }

                var batch170 = batchRepo.GetBatchOutById(batchOutId);
                // The user's checker limit is looked up by the batch currency's enum name. It is
                // passed to the lock call together with the global MakerCheckerLimit setting. A
                // missing batch throws here and is reported by the catch.
                var maxLimit = UserLimitValue(((Currency)batch170.Currency).ToString()).CheckerLimit;
                // A false result means the lock was refused, and the page stays on the free list.
                var success = batchRepo.LockOutwardBatch(batchOutId, UserName, BatchOutStatus.CheckerReady, (double)maxLimit, Settings.MakerCheckerLimit);
                if (success)
                {
                    ShowMessage(true, "Successfully Locked.");
                    showConfirmation(false, true);
                    LoadItemsAndBatchDetails(batchOutId);
                }
                else
                {
                    ShowMessage(true, "Locking Failed. Already Locked or Not Found.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Locking Failed: " + ex.Message);
            }
        }

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // Postbacks skip the check in Page_Load, so the cutoff time is enforced again before
            // finalizing.
            CheckOperationPermission();
            var batchOutId = Convert.ToInt64(LabelBatchID.Text);
            var message = "";
            var bankList = DALUtilities.GetBankListFromApplication(Application);
	        // The own bank's name comes from the application-level bank list, keyed by
	        // Settings.GetOwnBank().
	        var ownBankName = bankList[Settings.GetOwnBank()].Name;
			batchRepo.FinalizeCheckerBatch170(batchOutId, UserId, ownBankName, out message);
            // The log entry is written after the finalize call, whatever message that call
            // returned.
            batchRepo.AddLog(batchOutId.ToString(), ActionType.Outward_Check, UserName);
            ShowMessage(true, message);
            PageStart();
        }

        protected void ButtonProcessItems_Click(object sender, EventArgs e)
        {
            // Unlike ButtonYes_Click, this path neither re-checks the cutoff time nor writes a
            // log. PageStart afterwards may switch back to the free list if the batch is no longer
            // locked at CheckerReady status.
            var batchOutId = Convert.ToInt64(LabelBatchID.Text);
            var message = "";
			var bankList = DALUtilities.GetBankListFromApplication(Application);
	        var ownBankName = bankList[Settings.GetOwnBank()].Name;
			batchRepo.ProcessCheckerBatch170(batchOutId, UserId, ownBankName, out message);
			LoadItemsAndBatchDetails(batchOutId);
            ShowMessage(true, message);
            PageStart();
        }

        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            // Hides the update button itself and clears any message.
            showConfirmation(true, false);
        }

        /// <summary>
        /// Always starts the item grid on its first page. It also fills LabelBatchID, which later
        /// postbacks read to know the active batch.
        /// </summary>
        private void LoadItemsAndBatchDetails(long batchid)
        {
            BatchOut batchOut = batchRepo.GetBatchOutById(batchid);
            GetItems(batchid, true);
            FillBatchDetails(batchOut);
            showPanels(false, true);
        }

        /// <summary>
        /// Pass reset as false when the pager has already set PageIndex. The credit, debit and
        /// count labels are recomputed from every item of the batch, not just the visible page.
        /// With no items, all three show "0".
        /// </summary>
        protected void GetItems(long batchid, bool reset = false)
        {
            if (reset)
            {
                gridviewItems.PageIndex = 0;
            }
            var items = batchRepo.GetItemsOfABatch(batchid);
            if (items.Count() < 1)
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

        private void LoadItems(long batchid)
        {
            GetItems(batchid);
            showPanels(false, true);
        }

        private void FillBatchDetails(BatchOut batchOut)
        {
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            LabelCompName.Text = batchOut.CompanyName;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelDiscData.Text = batchOut.CompanyDiscretionaryData;
            LabelEntryDesc.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            // Both currency labels show the same currency, because a batch has a single one.
            LabelCreditCurrency.Text = LabelDebitCurrency.Text = ((Currency)batchOut.Currency).ToString();
        }

        /// <summary>
        /// Admins may pick any of the bank's active branches, with their own branch preselected.
        /// Other users get a one-entry list holding only their own branch.
        /// </summary>
        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            if (IsAdmin())
            {
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId.ToString();
            }
            else
            {
                ddlBranch.Items.Add(new ListItem(BranchName, BranchId.ToString()));
            }
        }

        private void LoadFreeBatches()
        {
            // Only batches of the selected branch that are still unlocked at CheckerReady status
            // are listed.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetUnlockedOutBatchWithStatus(Convert.ToInt64(ddlBranch.SelectedValue), BatchOutStatus.CheckerReady));
            showPanels(true, false);
        }

        /// <summary>
        /// The free-batch list and the item view are toggled together by every caller.
        /// </summary>
        private void showPanels(bool freeBatchesPanel, bool itemsPanel)
        {
            freeBatches.Visible = freeBatchesPanel;
            itemList.Visible = itemsPanel;
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Every call also clears the message panel.
        /// </summary>
        private void showConfirmation(bool showConf, bool showFinalButton)
        {
            ShowMessage(false, "");
            ButtonUpdateBatch.Visible = showFinalButton;
        }



        /// <summary>
        /// On success the page redirects to itself, so a fresh first request runs PageStart with
        /// the lock released.
        /// </summary>
        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                var message = "";
                var success = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out message);
                if (success)
                    Response.Redirect("OutwardChecker170.aspx");
                ShowMessage(true, message);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Returns 0 when the label is empty or not numeric.
        /// </summary>
        protected long getBatchIDFromLabel()
        {
            try
            {
                return Convert.ToInt64(LabelBatchID.Text);
            }
            catch
            {
                return 0;
            }
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index is set before rebinding. GetItems is then called with reset false so
            // it keeps this page.
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems(Convert.ToInt64(LabelBatchID.Text), false);
        }

        /// <summary>
        /// Refreshes the free list for whichever branch is now selected.
        /// </summary>
        protected void LoadBatchesClick(object sender, EventArgs e)
        {
            LoadFreeBatches();
        }
    }
}
