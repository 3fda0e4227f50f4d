/*
 * Lists inward items for a settlement date, branch and transaction type, and lets a checker act on
 * several selected items at once. First load applies a daily cutoff to non-admins, fills the date,
 * branch and type controls, then binds the grid. Every rebind also shows or hides the bulk section
 * and the row checkboxes according to the type. The bulk handler gathers ids from checked rows and
 * handles each item by its current status, calling the core banking middleware before honoring
 * when integration is on. It then logs, rebinds and reports counts.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.Collections.Generic;

namespace EFT_Proj.Inward
{
    public partial class CheckItemFinal140 : SecuredPage
    {
        private readonly BranchRepo branchRepo;
        private InTransactionRepo txrepo = new InTransactionRepo();

        protected CheckItemFinal140()
        {
            // Field initializers run first, so the branch repository shares txrepo's DB instance.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                if (!IsAdmin())
                {
                    CheckOperationPermission();
                }

                tbsettDate.Text = $"{LastWorkingDate:dd/MM/yyyy}";
                LoadBranches();
                // Both dropdowns must be bound before LoadItems converts their selected values; an
                // empty transaction-type value would make Convert.ToInt32 throw.
                ddTransactionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(TransactionType)), "name", "value");
                LoadItems();
                // Starts a fresh page with the message panel hidden.
                this.ShowMessage(false, "");
            }
        }

        private void LoadBranches()
        {
            if (IsAdmin())
            {
                var branchList = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(branchList, "BranchName", "BranchId");
                ddlBranch.SelectedValue = $"{BranchId}";
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new System.Web.UI.WebControls.ListItem(BranchName, $"{BranchId}"));
            }
        }

        private void CheckOperationPermission()
        {
            var auth = new SettingsRepository
            {
                DB = txrepo.DB
            };

            string branchOutRetTime = auth.GetSettingsValue(DALSettings.BranchOutRetTime);

            try
            {
                // The cutoff is read as hour:minute, e.g. "17:30"; any parse or range failure
                // throws and leads to the same redirect as a late request.
                int hour = Convert.ToInt32(branchOutRetTime.Split(':')[0]);
                int minute = Convert.ToInt32(branchOutRetTime.Split(':')[1]);
                var branchOutRetDeadline = new DateTime(1, 1, 1, hour, minute, 0);

                // Only the time of day counts, so with a 17:30 cutoff a request at 17:31 is
                // redirected.
                if (DateTime.Now.TimeOfDay > branchOutRetDeadline.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        private void LoadItems()
        {
            var setDate = tbsettDate.Text.Trim().getDateFromString();
            
            // The dropdown holds the enum's integer value, which is cast back to TransactionType
            // and passed to the repository as a filter along with the status values.
            var transactionType = (TransactionType)Convert.ToInt32(ddTransactionType.SelectedValue);
            if (setDate.Equals(DateTime.MinValue))
            {
                return;
            }

            // Value "0" selects the overload without a branch id; any other value must parse as a
            // long.
            if (ddlBranch.SelectedValue.Equals("0")) //all Branch
            {
                gridviewTxList.DataBindShortcut(
                    txrepo.InwardItemsByTypeAndStatusFromIn(
                        setDate,
                        ItemType.In,
                        EFTInStatus.InwardMakerReturned,
                        transactionType,
                        EFTInStatus.InwardMakerAccepted,
                        EFTInStatus.Default
                    )
                );
            }
            else
            {
                gridviewTxList.DataBindShortcut(
                    txrepo.InwardItemsByTypeAndStatusFromIn(
                        setDate,
                        Convert.ToInt64(ddlBranch.SelectedValue),
                        ItemType.In,
                        EFTInStatus.InwardMakerReturned,
                        transactionType,
                        EFTInStatus.InwardMakerAccepted,
                        EFTInStatus.Default
                    )
                );
            }

            // Runs after the bind so that the new rows exist. Debit hides the bulk section and the
            // checkboxes, while Credit and any other value show them.
            switch (Convert.ToInt32(ddTransactionType.SelectedValue))
            {
                case (int)TransactionType.Debit:
                    {
                        MultipleCreditHonorSection.Visible = false;
                        this.HideShowChecBox(false);
                        break;
                    }
                case (int)TransactionType.Credit:
                default:
                    {
                        MultipleCreditHonorSection.Visible = true;
                        this.HideShowChecBox(true);
                        break;
                    }
            }
        }

        protected void refreshList(object sender, EventArgs e)
        {
            LoadItems();
        }

        protected void CreditBulkHonor_Click(object sender, EventArgs e)
        {
            // The sender's ID is compared below, so only the CreditBulkHonor button runs the bulk
            // action.
            var selectedButton = sender as Button;

            var multiChecklistId = GetSelected(gridviewTxList, "creditMultiCheckerHidden");
            // An empty selection only shows a message and changes nothing.
            if (multiChecklistId.Count <= 0)
            {
                ShowMessage(true, "Nothing Selected");
                return;
            }

            if (selectedButton.ID.Equals(CreditBulkHonor.ID))
            {
                // The success count is not tracked directly; it is derived afterwards from the
                // selection count minus these four counters.
                int howmanyFailded = 0;
                int howmanyAlreadyHonored = 0;
                int howmanyReturned = 0;
                int howmanyMarkedAsNew = 0;
                foreach (var itemid in multiChecklistId)
                {
                    // Status is re-read from the repository for each item, so the stored state,
                    // not the grid, decides which branch is taken.
                    var item = txrepo.GetEdrInById(itemid);
                    if (item.Status == (int)EFTInStatus.InwardMakerReturned)
                    {
                        // Maker-returned items are reset to NewItem instead of being honored, and
                        // count separately.
                        txrepo.UpdateEdrStatus(item, EFTInStatus.NewItem);
                        txrepo.AddLog($"{itemid}: marker returned item marked as new", ActionType.Inward_Check, UserName);
                        howmanyMarkedAsNew++;
                    }
                    else if(item.Status == (int)EFTInStatus.InwardCheckerAccepted)
                    {
                        howmanyAlreadyHonored++;
                    }
                    else if (item.Status == (int)EFTInStatus.RejectedFromV)
                    {
                        howmanyReturned++;
                    }
                    else
                    {
                        // With integration on, the middleware request goes first; if it throws,
                        // the item is counted as failed and skipped, so its status stays unchanged
                        // and nothing is logged.
                        if (Settings.NeedCBSIntegrationInward)
                        {
                            try
                            {
                                CbsMiddlewareRepository.SendInwardAuthorizationRequest(itemid.ToString(), item.Branch.BranchCode);
                            }
                            catch (Exception)
                            {
                                howmanyFailded++;
                                continue;
                            }
                        }

                        // Reached when integration is off or the middleware request returned
                        // without throwing.
                        txrepo.UpdateEdrStatus(item, EFTInStatus.InwardCheckerAccepted);
                        txrepo.AddLog($"{itemid}: Honored", ActionType.Inward_Check, UserName);
                    }
                }

                // Rebinding re-applies checkbox visibility and unchecks every box, so the
                // selection does not survive the action.
                LoadItems();

                if (Settings.NeedCBSIntegrationInward)
                {
                    // For example, 10 selected with 2 failed, 1 already accepted, 1 returned and 1
                    // reset to new gives 10 - (2+1+1+1) = 5 succeeded.
                    ShowMessage(true, $"CBS ::: {multiChecklistId.Count - (howmanyFailded + howmanyAlreadyHonored + howmanyReturned + howmanyMarkedAsNew)} item(s) succeed, {howmanyAlreadyHonored} item(s) already accepted, {howmanyMarkedAsNew} Maker returned item(s) marked as new, {howmanyReturned} item(s) already marked as return, {howmanyFailded} item(s) failed.");
                }
                else
                {
                    // Without integration the failure counter stays at zero, so this message
                    // leaves it out.
                    ShowMessage(true, $"STATUS ::: {multiChecklistId.Count - (howmanyFailded + howmanyAlreadyHonored + howmanyReturned + howmanyMarkedAsNew)} item(s) succeed, {howmanyAlreadyHonored} item(s) already accepted, {howmanyMarkedAsNew} Maker returned item(s) marked as new, {howmanyReturned} item(s) already marked as return.");
                }
            }
            else
            {
                ShowMessage(true, $"Invalid Button: {selectedButton.ID}");
                return;
            }
        }

        private void HideShowChecBox(Boolean isShow)
        {
            // Only data rows carry the checkbox; unchecking it as well keeps hidden rows from
            // staying selected.
            foreach (GridViewRow gridRow in gridviewTxList.Rows)
            {
                if (gridRow.RowType == DataControlRowType.DataRow)
                {
                    var currentCheckBox = gridRow.Cells[0].FindControl("creditMultiChecker") as CheckBox;

                    if (currentCheckBox != null)
                    {
                        currentCheckBox.Checked = false;
                        currentCheckBox.Visible = isShow;
                    }
                }
            }
        }

        /// <summary>
        /// Collects ids from rows whose creditMultiChecker box in the first cell is checked,
        /// reading the named hidden field in that same cell; each value must parse as a long.
        /// Returns an empty list when nothing is checked.
        /// </summary>
        protected List<Int64> GetSelected(GridView gridview, string hiddenId)
        {
            var multiple = new List<Int64>();
            foreach (GridViewRow gridRow in gridview.Rows)
            {
                if (gridRow.RowType == DataControlRowType.DataRow)
                {
                    var currentCheckBox = gridRow.Cells[0].FindControl("creditMultiChecker") as CheckBox;

                    if (currentCheckBox != null && currentCheckBox.Checked)
                    {
                        var getHiddenValue = (HiddenField)gridRow.Cells[0].FindControl(hiddenId);
                        multiple.Add(Convert.ToInt64(getHiddenValue.Value));
                    }
                }
            }

            return multiple;
        }

        private void ShowMessage(Boolean isVisible, String message)
        {
            // Visibility and text are set together, so hiding the panel also clears the old
            // message.
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    } 
}
