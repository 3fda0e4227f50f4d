/*
 * Checker screen for outward direct debit batches in CheckerReady. The first load sends the user
 * to UnAuthorized.aspx after the configured end time and fills the branch list. It then either
 * reopens the batch this user has already locked or lists the unlocked batches of the selected
 * branch. Locking a batch is subject to the maker/checker setting and the user's currency limit,
 * and it loads the batch's items and totals. From there the checker can send items back for
 * remake, delete items, finalize the batch or unlock it. LabelBatchID carries the current batch id
 * across postbacks.
 */
using System;
using System.Linq;
using EFT_Proj.Utilities;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DDI {
    public class AuthorizeDDI170 : SecuredPage {
        readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// Built on batchRepo's DB object and used only to list branches for admins.
        /// </summary>
        readonly BranchRepo branchRepo;

        #region DesignerCode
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
        protected Label LabelDebit;
        protected Label LabelDebitCurrency;
        protected GridView gridviewItems;
        protected Button ButtonUpdateBatch;
        protected Button ButtonUnlockBatch;
        #endregion
        protected AuthorizeDDI170() {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e) {
            if (!IsPostBack) {
                ShowMessage(false, "");
                showConfirmation(false, true);
                CheckOperationPermission();
                loadBranchList();
                PageStart();
            }
        }

        /// <summary>
        /// The end time is stored as "HH:mm"; "16:30" gives hour 16 and minute 30, and any later
        /// server-local time of day redirects. A missing, colon-less or non-numeric value throws
        /// inside the try block and redirects in the same way.
        /// </summary>
        private void CheckOperationPermission() {
            SettingsRepository settingsRepo = new SettingsRepository { DB = this.batchRepo.DB };
            String endtime = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            try {
                int hr = Convert.ToInt32(endtime.Split(':')[0]);
                int min = Convert.ToInt32(endtime.Split(':')[1]);
                DateTime dt_endtime = new DateTime(1, 1, 1, hr, min, 0);
                if (DateTime.Now.TimeOfDay > dt_endtime.TimeOfDay) {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            } catch (Exception) {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        private void PageStart() {
            // A batch this user already locked in CheckerReady is reopened first, so a checker
            // returns to unfinished work after reloading the page.
            DDIBatchOut lockedBatch = batchRepo.GetLockedOutDDIBatchWithStatus(UserName, DDIBatchOutStatus.CheckerReady);
            if (lockedBatch != null) {
                LoadItemsAndBatchDetails(lockedBatch.DDIBatchOutId);
            } else {
                LoadFreeBatches();
            }
        }

        protected void UpdateItem(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdEdrOutId");
                long itemid = Convert.ToInt64(field.Value);
                // Only LinkButtonRm does anything: it marks the item MakerRemake and appends the
                // repository's returned text to the message.
                if (btn.ID == "LinkButtonRm") {
                    ShowMessage(true, "Item ID - " + itemid + ": " + batchRepo.UpdateDDIOutStatus(itemid, DDIOutStatus.MakerRemake));
                } else {
                    ShowMessage(true, "Item ID - " + itemid + ": " + "Unknown Action.");
                }
                try {
                    // Reload errors are swallowed so the status message from the action stays on
                    // screen.
                    LoadItems(Convert.ToInt64(LabelBatchID.Text));
                } catch { }
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdEdrOutId");
                long itemid = Convert.ToInt64(field.Value);
                var dDIOut = batchRepo.GetDDIOutById(itemid);
                DDIBatchOut lockedBatch = batchRepo.GetLockedOutDDIBatchWithStatus(UserName, DDIBatchOutStatus.CheckerReady);
                // The item is deleted only when it belongs to the batch this user has locked in
                // CheckerReady.
                if (dDIOut != null && lockedBatch != null && dDIOut.DDIBatchOutIdFK == lockedBatch.DDIBatchOutId) {
                    batchRepo.DeleteDDIOutItemByObj(dDIOut);
                    ShowMessage(true, "Item successfully deleted.");
                } else {
                    ShowMessage(true, "Deletion Failed. Item not found.");
                }
                PageStart();
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        protected void LockBatchForChecker(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdBatchID");
                long batchid = Convert.ToInt64(field.Value);

                // When MakerCanCheck is the string "false", IsCheckerAccessible has to pass for
                // this user and the Outward_DDIMake action.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchid, ActionType.Outward_DDIMake, UserName)) {
                    ShowMessage(true, "Sorry! You can't check this batch.");
                    return;
                }
                DDIBatchOut dDIBatchOut = batchRepo.GetDDIBatchOutById(batchid);
                // The user's checker limit for the batch currency is passed as a double to
                // LockOutwardDDIBatch together with the MakerCheckerLimit setting; a false result
                // is reported as already locked or not found.
                decimal limit = UserLimitValue(((Currency)dDIBatchOut.Currency).ToString()).CheckerLimit;
                if (batchRepo.LockOutwardDDIBatch(batchid, UserName, DDIBatchOutStatus.CheckerReady, (double)limit, Settings.MakerCheckerLimit)) {
                    ShowMessage(true, "Successfully Locked.");
                    showConfirmation(false, true);
                    LoadItemsAndBatchDetails(batchid);
                } else {
                    ShowMessage(true, "Locking Failed. Already Locked or Not Found.");
                }
            } catch (Exception ex) {
                ShowMessage(true, "Locking Failed: " + ex.Message);
            }
        }

        protected void ButtonYes_Click(object sender, EventArgs e) {
            // The time window is checked again here because the page may have been opened before
            // the end time.
            CheckOperationPermission();
            long batchid = Convert.ToInt64(LabelBatchID.Text);
            string error = "";
            // Whatever text the repository returns in error is shown afterwards, and PageStart
            // then reopens a locked batch or lists free batches.
            batchRepo.FinalizeCheckerBatchDDI170(batchid, UserId, out error);
            batchRepo.AddLog(batchid + "", ActionType.Outward_DDICheck, UserName);
            ShowMessage(true, error);
            PageStart();
        }
        protected void ButtonUpdateBatch_Click(object sender, EventArgs e) {
            // Clears the message and hides ButtonUpdateBatch.
            showConfirmation(true, false);
        }

        private void LoadItemsAndBatchDetails(long batchid) {
            DDIBatchOut batch = batchRepo.GetDDIBatchOutById(batchid);
            GetItems(batchid, true);
            FillBatchDetails(batch);
            showPanels(false, true);
        }

        /// <summary>
        /// With reset set, the grid goes back to its first page. Totals cover all items of the
        /// batch: amounts 100 and 250.5 show debit 350.5 and count 2, and an empty batch shows "0"
        /// for both.
        /// </summary>
        protected void GetItems(long batchid, bool reset = false) {
            if (reset) {
                gridviewItems.PageIndex = 0;
            }
            var ddiItems = batchRepo.GetDDIItemsOfABatch(batchid);
            if (ddiItems.Count() < 1) {
                LabelDebit.Text = "0";
                LabelItemCount.Text = "0";
            } else {
                LabelDebit.Text = "" + ddiItems.Sum(a => a.Amount);
                LabelItemCount.Text = "" + ddiItems.Count();
            }
            gridviewItems.DataBindShortcut(ddiItems);
        }
        /// <summary>
        /// Keeps the grid's current page, unlike LoadItemsAndBatchDetails, which resets it.
        /// </summary>
        private void LoadItems(long batchid) {
            GetItems(batchid);
            showPanels(false, true);
        }

        private void FillBatchDetails(DDIBatchOut batchOut) {
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.DDIBatchOutId.ToString();
            LabelCompName.Text = batchOut.CompanyName;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelDiscData.Text = batchOut.CompanyDiscretionaryData;
            LabelEntryDesc.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelDebitCurrency.Text = ((Currency)batchOut.Currency).ToString();
        }

        private void loadBranchList() {
            ddlBranch.Items.Clear();
            // Admins can pick any of the bank's own active branches, with their own branch
            // preselected; other users only get their own branch.
            if (IsAdmin()) {
                this.ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
                this.ddlBranch.SelectedValue = "" + BranchId;
            } else {
                this.ddlBranch.Items.Add(new ListItem(BranchName, "" + BranchId));
            }
        }

        private void LoadFreeBatches() {
            // Lists the unlocked CheckerReady batches of the branch chosen in ddlBranch.
            this.gridviewOpenBatches.DataBindShortcut(batchRepo.GetUnlockedOutDDIBatchWithStatus(Convert.ToInt64(ddlBranch.SelectedValue), DDIBatchOutStatus.CheckerReady));
            showPanels(true, false);
        }

        private void showPanels(bool freeBatchesPanel, bool itemsPanel) {
            freeBatches.Visible = freeBatchesPanel;
            itemList.Visible = itemsPanel;
        }

        private void ShowMessage(bool isVisible, string message) {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void showConfirmation(bool showConf, bool showFinalButton) {
            this.ShowMessage(false, ""); //default
            this.ButtonUpdateBatch.Visible = showFinalButton;
        }

        protected void ButtonUnlockBatch_Click(object sender, EventArgs e) {
            try {
                string errorMessage = "";
                // getBatchIDFromLabel gives 0 when no batch is loaded. A successful unlock reloads
                // the page, and a failed one shows the repository's message.
                bool result = batchRepo.UnlockDDIBatchOut(getBatchIDFromLabel(), out errorMessage);
                if (result) {
                    Response.Redirect("AuthorizeDDI170.aspx");
                } else {
                    this.ShowMessage(true, errorMessage);
                }
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        protected Int64 getBatchIDFromLabel() {
            try {
                return Convert.ToInt64(LabelBatchID.Text);
            } catch {
                return 0;
            }
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e) {

        }

        /// <summary>
        /// Rebinds the same batch from LabelBatchID at the new page, with no reset.
        /// </summary>
        protected void gridviewItems_PageIndexChanging(object sender, GridViewPageEventArgs e) {
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems(Convert.ToInt64(LabelBatchID.Text));
        }

        /// <summary>
        /// Reloads the free batch list for the branch now selected in ddlBranch.
        /// </summary>
        protected void LoadBatchesClick(object sender, EventArgs e) {
            LoadFreeBatches();
        }
    }
}
