/*
 * Lets a checker take an outward batch in CheckerReady status, lock it to themselves, review its
 * items, and then finalize or unlock it. On the first load it enforces a daily cut-off time, fills
 * the branch list, and lets PageStart choose between the grid of free batches and the item view of
 * the batch this user has locked. The branch repository is built on batchRepo.DB, so both
 * repositories share one DB object. LabelBatchID holds the current batch ID between postbacks.
 * Paging, item updates, finalizing and unlocking all read it back to know which batch they act on.
 */
using System;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class OutwardChecker : SecuredPage
    {
        private readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// Assigned in the constructor rather than inline because it needs batchRepo.DB, and field
        /// initializers run before the constructor body.
        /// </summary>
        private readonly BranchRepo branchRepo;

        protected OutwardChecker()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first GET; on postbacks the controls keep their state and
            // event handlers refresh only what they change.
            if (!IsPostBack)
            {
                ShowMessage(false, ""); //Hide Error Panel
                showConfirmation(false, true);

                // The cut-off check comes before any data loads, so a redirect happens before
                // branches or batches are queried.
                CheckOperationPermission();
                loadBranchList();
                PageStart();
            }
        }

        private void CheckOperationPermission()
        {
            var settingsRepo = new SettingsRepository {DB = batchRepo.DB};
            var dateStr = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            try
            {
                // The setting is read as "hours:minutes": "17:30" gives hour 17 and minute 30. At
                // 17:31 the current time of day is later, so the user is redirected. A value
                // without a colon, a non-numeric value or an hour outside 0–23 throws and is
                // redirected in the catch below.
                var hour = Convert.ToInt32(dateStr.Split(':')[0]);
                var minute = Convert.ToInt32(dateStr.Split(':')[1]);

                var endTime = new DateTime(1, 1, 1, hour, minute, 0);
                if (DateTime.Now.TimeOfDay > endTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        private void PageStart()
        {
            // A batch this user already has locked in CheckerReady takes priority; the free list
            // appears only when there is none.
            var checkingBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.CheckerReady);

            if (checkingBatch == null) //NO CHECKING BATCHES
            {
                LoadFreeBatches();
            }
            else //LOAD THE CHECKING BATCH
            {
                LoadItemsAndBatchDetails(checkingBatch.BatchOutId);
            }
        }

        protected void UpdateItem(object sender, EventArgs e)
        {
            try
            {
                var btn = (LinkButton) sender;

                //GET ITEM ID
                var itemID =
                    Convert.ToInt64(((HiddenField) btn.Parent.FindControl("hdEdrOutId")).Value);

                // Only the remove-for-remake button is recognised; the message shows whatever text
                // UpdateEdrOutStatus returns.
                if (btn.ID == "LinkButtonRm")
                {
                    ShowMessage(true, "Item ID - " + itemID + ": " +
                                      batchRepo.UpdateEdrOutStatus(itemID,
                                          EDROutStatus.Remake));
                }
                else
                    ShowMessage(true, "Item ID - " + itemID + ": Unknown Action.");


                //IF ANY BUTTON PRESSED THEN RELOAD THE GRID
                try
                {
                    // Reload failures are ignored so the status message set above stays on screen.
                    LoadItems(Convert.ToInt64(LabelBatchID.Text));
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        //ON LIST HIDDEN FIELD CLICK
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                var btn = (LinkButton) sender;

                //GET HIDDEN FIELD
                var hdField = (HiddenField) btn.Parent.FindControl("hdEdrOutId");

                batchRepo.DeleteEdrOutItem(Convert.ToInt64(hdField.Value));

                // Rebuilds whichever view applies; if the locked batch is found, its grid goes
                // back to page 0.
                PageStart();
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }


        protected void LockBatchForChecker(object sender, EventArgs e)
        {
            try
            {
                var btn = (LinkButton) sender;

                //GET HIDDEN FIELD
                var hdField = (HiddenField) btn.Parent.FindControl("hdBatchID");


                var batchId = Convert.ToInt64(hdField.Value);

                // The comparison is an exact string match, so only the lowercase text "false"
                // turns on the check that this user was not the batch's maker.
                if (Settings.MakerCanCheck == "false" &&
                    !batchRepo.IsCheckerAccessible(batchId, ActionType.Outward_Make, UserName))
                {
                    ShowMessage(true, "Sorry! You can't check this batch.");
                    return;
                }

                var batchOut = batchRepo.GetBatchOutById(batchId);
                // The checker limit is looked up by the batch's currency name, taken by casting
                // the stored currency value to the Currency enum.
                var checkerLimit = UserLimitValue(((Currency) batchOut.Currency).ToString()).CheckerLimit;

                // A false result means the batch was not locked, for example because another user
                // already holds it.
                if (
                    batchRepo.LockOutwardBatch(batchId, UserName, BatchOutStatus.CheckerReady, (double) checkerLimit,
                        Settings.MakerCheckerLimit))
                {
                    ShowMessage(true, "Successfully Locked.");
                    showConfirmation(false, true);
                    LoadItemsAndBatchDetails(batchId);
                }
                else
                    ShowMessage(true, "Locking Failed. Already Locked or Not Found.");
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Locking Failed: " + ex.Message);
            }
        }

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // Throws if LabelBatchID is not a number, since no try block surrounds this handler.
            var batchID = Convert.ToInt64(LabelBatchID.Text);
            var message = "";
            batchRepo.FinalizeCheckerBatch(batchID, out message);
            batchRepo.AddLog(batchID.ToString(), ActionType.Outward_Check, UserName);
            ShowMessage(true, message);
            // After finalizing, PageStart shows the free batches again unless this user still
            // holds another CheckerReady batch.
            PageStart(); //RELOAD THE PAGE
        }

        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            // Hides the update button and clears messages; the actual finalizing happens in
            // ButtonYes_Click.
            showConfirmation(true, false);
        }


        //LOADING ITEMS AND BATCH DETAILS IN ONE GO /EntryDetails Section
        private void LoadItemsAndBatchDetails(long batchid)
        {
            var batch = batchRepo.GetBatchOutById(batchid);

            GetItems(batchid, true);
            FillBatchDetails(batch);


            showPanels(false, true);
        }

        //GETTING ITEMS ONLY
        protected void GetItems(long batchid, bool reset = false)
        {
            if (reset)
            {
                // Paging restarts at page 0 when a batch is opened, so a page index left over from
                // a longer batch does not carry over.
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
                // Totals cover every item in the batch, not just the visible page; items with
                // credits of 100 and 50 show 150.
                LabelCredit.Text = items.Sum(a => a.AmountCr).ToString();
                LabelDebit.Text = items.Sum(a => a.AmountDr).ToString();
                LabelItemCount.Text = items.Count().ToString();
            }


            gridviewItems.DataBindShortcut(items);
        }

        private void LoadItems(long batchid)
        {
            // Keeps the current page index, unlike LoadItemsAndBatchDetails.
            GetItems(batchid, false);

            showPanels(false, true);
        }

        private void FillBatchDetails(EFT_Proj.DAL.EFTModel.BatchOut batchOut)
        {
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            // Later postbacks parse this label to find the batch they act on.
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            LabelCompName.Text = batchOut.CompanyName;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelDiscData.Text = batchOut.CompanyDiscretionaryData;
            LabelEntryDesc.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;

            // Credit and debit share the batch's single currency.
            LabelCreditCurrency.Text =
                LabelDebitCurrency.Text = ((Currency) batchOut.Currency).ToString();
        }

        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            // Admins can switch among their own active branches, starting on their own branch;
            // other users get only their own branch as the single entry.
            if (IsAdmin())
            {
                ddlBranch.DataBindShortcut(branchRepo.GetOwnActiveBranches(), "BranchName",
                    "BranchId");
                ddlBranch.SelectedValue = BranchId.ToString();
            }
            else
                ddlBranch.Items.Add(new System.Web.UI.WebControls.ListItem(BranchName,
                    BranchId.ToString()));
        }

        private void LoadFreeBatches()
        {
            // Lists unlocked CheckerReady batches for whichever branch is selected in the
            // drop-down.
            gridviewOpenBatches.DataBindShortcut(
                batchRepo.GetUnlockedOutBatchWithStatus(Convert.ToInt64(ddlBranch.SelectedValue),
                    BatchOutStatus.CheckerReady));

            showPanels(true, false);
        }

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

        private void showConfirmation(bool showConf, bool showFinalButton)
        {
            ShowMessage(false, ""); //CLEAR PREVIOUS ERROR
            ButtonUpdateBatch.Visible = showFinalButton;
        }


        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                var message = "";
                var unlocked = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out message);
                if (unlocked)
                {
                    // Redirecting to a fresh GET reruns the first-load path, including the cut-off
                    // check and the choice made by PageStart.
                    Response.Redirect("OutwardChecker.aspx");
                }
                // Reached only when unlocking failed, because the redirect above ends the
                // response.
                ShowMessage(true, message);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected long getBatchIDFromLabel()
        {
            try
            {
                // A label that is empty or not a number yields 0 instead of an exception.
                return Convert.ToInt64(LabelBatchID.Text);
            }
            catch
            {
                return 0L;
            }
        }

        protected void gridviewItems_RowDataBound(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
        {
        }

        protected void gridviewItems_PageIndexChanging(object sender, System.Web.UI.WebControls.GridViewPageEventArgs e)
        {
            // The new page index must be set before rebinding; GetItems is called without reset so
            // the index is kept.
            gridviewItems.PageIndex = e.NewPageIndex;
            GetItems(Convert.ToInt64(LabelBatchID.Text));
        }
        protected void LoadBatchesClick(object sender, EventArgs e)
        {
            // Requeries free batches, for example after another branch is picked in the drop-down.
            LoadFreeBatches();
        }
    }
}
