/*
 * Lists inward items for one settlement date, branch and transaction type in a grid, and lets the
 * user honor checked items in bulk. On the first request, non-admin users pass a time-of-day check
 * before anything is filled. The date box then gets LastWorkingDate, the branch and type lists are
 * filled, and LoadItems binds the grid. Every later postback (list button, link buttons, bulk
 * button) goes back through LoadItems to rebuild the grid from the current filter values. The bulk
 * handler reads item ids from hidden fields in checked rows and skips items already accepted or
 * rejected. It can send a transfer request to the CBS middleware, then marks each remaining item
 * InwardMakerAccepted and writes a log entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.WebControls;
using Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration;
using Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using ListItem = System.Web.UI.WebControls.ListItem;
using Page = System.Web.UI.Page;
using EFT_Proj.DAL.Repo;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace EFT_Proj.Inward
{
    public class CheckItem140 : SecuredPage
    {
        protected const int PageSize = 10;

        /// <summary>
        /// Item repository whose DB context is also handed to branchRepo and the settings
        /// repository, so branch, setting and item lookups on this page share one context.
        /// </summary>
        private InTransactionRepo txrepo = new InTransactionRepo();
        private readonly BranchRepo branchRepo;

        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel downloadICE;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddTransactionType;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button ButtonTxList;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.GridView gridviewTxList;
        protected global::System.Web.UI.WebControls.Panel MultipleCreditHonorSection;
        protected global::System.Web.UI.WebControls.Button CreditBulkHonor;
        protected global::System.Web.UI.WebControls.GridView gridviewInwardReturns;
        protected global::System.Web.UI.WebControls.LinkButton PostBack;

        protected CheckItem140()
        {
            // branchRepo is built from txrepo.DB, which works because C# runs field initializers
            // before the constructor body.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; on postbacks the controls keep their posted
            // state and the event handler does the reloading.
            if (IsPostBack) return;
            // Admins skip the cut-off check; other users may be redirected before any control is
            // filled.
            if (!IsAdmin())
            {
                CheckOperationPermission();
            }
            // LoadItems reads this text back with getDateFromString and does nothing if it cannot
            // be turned into a date.
            tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);
            LoadBranches();
            ddTransactionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(TransactionType)), "name", "value");
            
            LoadItems();
            // Runs after LoadItems, so any message LoadItems raised on the first load is hidden
            // and cleared.
            ShowMessage(false, "");
        }

        /// <summary>
        /// Admins get every branch returned by GetOwnActiveBranches, with their own branch
        /// preselected. Other users get a single entry holding their own BranchId, so that is the
        /// only branch value LoadItems can read for them.
        /// </summary>
        private void LoadBranches()
        {
            if (IsAdmin())
            {
                var branches = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(branches, "BranchName", "BranchId");
                ddlBranch.SelectedValue = "" + BranchId;
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new ListItem(BranchName, "" + BranchId));
            }
        }

        /// <summary>
        /// Single place that shows or hides the status panel; false with empty text clears it.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Reads the BranchOutRetTime setting as hour and minute text split on ':' and redirects to
        /// the unauthorized page once the server's time of day is past it. Example: a setting of
        /// "15:30" lets a request at 15:30:00 through, because the test is strictly greater, but
        /// redirects one at 15:31. A null setting, no colon, a non-numeric part or an hour above 23
        /// throws and also ends in the redirect.
        /// </summary>
        private void CheckOperationPermission()
        {
            var settingRepo = new SettingsRepository() {DB = txrepo.DB};
            
            string outRetTime = settingRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            int hour, min;
            DateTime date;
            try
            {
                hour = Convert.ToInt32(outRetTime.Split(':')[0]);
                min = Convert.ToInt32(outRetTime.Split(':')[1]);
                // Only the time of day of this value is compared below.
                date = new DateTime(1, 1, 1, hour, min, 0);
                if (DateTime.Now.TimeOfDay>date.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type="+DALSettings.BranchOutRetTime);
                        
                }
            }
            catch (Exception ex)
            {
                Response.Redirect("/UnAuthorized.aspx?type="+DALSettings.BranchOutRetTime);
            }
        }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Rebuilds the grid from the type list, the date text and the branch list. It then shows
        /// the bulk panel and checkboxes only for non-debit types. It returns early without
        /// rebinding when the date cannot be parsed or is too old, so the grid keeps the rows it
        /// already had.
        /// </summary>
        private void LoadItems()
        {
            var type = (TransactionType) Convert.ToInt32(ddTransactionType.SelectedValue);
            var date = tbsettDate.Text.Trim().getDateFromString();
            if (date==DateTime.MinValue) return;
            // The earliest allowed date is OutRetMaxDay + 1 days before LastWorkingDate. Example:
            // with OutRetMaxDay 3 the bound is LastWorkingDate minus 4 days; that day passes, and
            // the day before it is rejected with the message below.
            var comparableMinWorkingDay = LastWorkingDate.AddDays(Settings.OutRetMaxDay* -1 - 1);
            if (date < comparableMinWorkingDay)
            {
                ShowMessage(true, string.Format("Return allowed for last {0} day(s)", Settings.OutRetMaxDay));
                return;
            }
                // Branch value "0" means no branch filter and uses the overload without a branch
                // id; any other value is parsed as a long branch id. Both queries ask for inward
                // items of status NewItem and the chosen type.
                if (ddlBranch.SelectedValue.Equals("0"))
                gridviewTxList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(date, ItemType.In, EFTInStatus.NewItem, type, EFTInStatus.Default, EFTInStatus.Default));
            else
                gridviewTxList.DataBindShortcut(txrepo.InwardItemsByTypeAndStatusFromIn(date, Convert.ToInt64(ddlBranch.SelectedValue), ItemType.In, EFTInStatus.NewItem, type, EFTInStatus.Default, EFTInStatus.Default));

            // Debit hides the bulk section and the row checkboxes; Credit and any other value show
            // them. HideShowChecBox also unchecks every box, so each reload drops earlier
            // selections.
            switch ((TransactionType) Convert.ToInt32(ddTransactionType.SelectedValue))
            {
                case TransactionType.Debit:
                    MultipleCreditHonorSection.Visible = false;
                    HideShowChecBox(false);
                    break;
                case TransactionType.Credit:
                default:
                    MultipleCreditHonorSection.Visible = true;
                    HideShowChecBox(true);
                    break;
            }
        }

        /// <summary>
        /// Link-button postbacks only rebuild the grid with the current filters.
        /// </summary>
        protected void forpostback_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        protected void pb_Click(object sender, EventArgs e)
        {
            LoadItems();
        }

        /// <summary>
        /// Processes each checked id in turn and ends with a count summary. An item already
        /// accepted (maker or batch response) adds to already, and one rejected by the maker adds
        /// to already_wreturned; both are skipped. With CBS integration on, a missing GL account or
        /// any exception while building or sending the request adds to sent and skips the item.
        /// Every other item is set to InwardMakerAccepted and logged.
        /// </summary>
        protected void CreditBulkHonor_Click(object sender, EventArgs e)
        {
            var bt = sender as Button;
            var selected = GetSelected(gridviewTxList, "creditMultiCheckerHidden");
            // Nothing selected ends here without reloading the grid.
            if (selected.Count <= 0)
            {
                ShowMessage(true, "Nothing Selected");
                return;
            }

            // Only the CreditBulkHonor button runs the loop; any other Button sender just shows
            // its id.
            if (bt.ID.Equals(CreditBulkHonor.ID))
            {
                // sent counts items that failed, and missing is a subset of it. Success is
                // selected.Count minus sent, already and already_wreturned; e.g. 10 selected, 2
                // already, 1 already_wreturned and 3 sent report 4 succeeded.
                int sent = 0, missing = 0, already = 0,already_wreturned=0;
                foreach (var id in selected)
                {
                    var item = txrepo.GetEdrInById(id);
                    if (item.Status == (int)EFTInStatus.InwardMakerAccepted || item.Status == (int)EFTInStatus.BatchResponseAccepted)
                    {
                        already++;
                        continue;
                    }
                    if (Int32.Equals(item.Status, (int)EFTInStatus.InwardMakerRejected))
                    {
                        already_wreturned++;
                        continue;
                    }

                    if (Settings.NeedCBSIntegrationInward)
                    {
                        // isCredit is true when the item carries a debit amount. Then the customer
                        // account DfiAccountNumber is debited with AmountDr and the GL account
                        // credited; otherwise the GL account is debited with AmountCr and the
                        // customer account credited.
                        bool isCredit = item.AmountDr > 0;
                        // The GL account is looked up by the batch currency; a null result or
                        // empty number counts the item as missing and failed and leaves its status
                        // unchanged.
                        GlAccount ralrimexGlAccount = CommonUtils.GetGlAccount140(item.BatchIn.Currency);
                        if (ralrimexGlAccount == null || String.IsNullOrEmpty(ralrimexGlAccount.GlAccountNumber))
                        {
                            missing++;
                            sent++;
                            continue;
                        }
                        try
                        {
                            var inwardFtRequest = new TallatorCbsFtRequest();
                            var bankSettings = DALUtilities.GetBankListFromApplication(Application);
                            // The user's branch comes from Session["branch_id"], and its routing
                            // number becomes InternalBranchCode; InstrumentRoutingNumber is the
                            // item's own branch. A missing or non-numeric session value throws
                            // inside the try and counts the item as failed.
                            var cbsOtherInfo = branchRepo.GetBranchById(long.Parse(Session["branch_id"].ToString()));
                            inwardFtRequest.Amount = isCredit ? item.AmountDr : item.AmountCr;
                            inwardFtRequest.AccountTransactionCode = "" + item.TransactionCode;
                            // The EdrInId fills both the caller trace id and the cheque number.
                            inwardFtRequest.CallerTraceIdId = "" + item.EdrInId;
                            inwardFtRequest.ChargeAmount = 0;
                            inwardFtRequest.ChequeNo = "" + item.EdrInId;
                            inwardFtRequest.ClearingSession = ClearingSession.I4;
                            inwardFtRequest.CreditAccount = (isCredit ? ralrimexGlAccount.GlAccountNumber : item.DfiAccountNumber);
                            inwardFtRequest.DebitAccount = (isCredit ? item.DfiAccountNumber : ralrimexGlAccount.GlAccountNumber);
                            inwardFtRequest.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency) item.BatchIn.Currency);
                            inwardFtRequest.InstrumentRoutingNumber = item.Branch.RoutingNumber;
                            inwardFtRequest.InternalBranchCode = cbsOtherInfo.RoutingNumber;
                            inwardFtRequest.IsChargeApplicable = false;
                            inwardFtRequest.IsForeginCurrencyItem = CommonUtils.IsForeginCurrency(inwardFtRequest.CurrencyName);
                            inwardFtRequest.IssueDate = item.SettlementDate;
                            var ownBankName = bankSettings[Settings.GetOwnBank()].ShortName;
                            inwardFtRequest.IssuingOrPresentingBankName = item.Branch.Bank.ShortName;
                            inwardFtRequest.SettlementDateTime = item.SettlementDate;
                            // The status update below follows whenever this call returns without
                            // throwing.
                            CbsMiddlewareRepository.SendInwardFtRequest(inwardFtRequest);
                        }
                        catch (Exception ex)
                        {
                            sent++;
                            continue;
                        }
                    }
                    
                    // Reached by every item not skipped above, which with integration off is every
                    // item not already accepted or rejected.
                    txrepo.UpdateEdrStatus(item, EFTInStatus.InwardMakerAccepted);
                    txrepo.AddLog(id + ": Honored", ActionType.Inward_Make, UserName);
                }

                // Reloading before the summary shows the new statuses; LoadItems does not clear
                // the panel, so the summary set next stays visible.
                LoadItems();

                // Only the CBS summary reports failures and missing GL accounts, since sent and
                // missing change only inside the CBS branch.
                if (Settings.NeedCBSIntegrationInward)
                {
                    ShowMessage(true, "CBS ::: " + (selected.Count - (sent+already+already_wreturned )) +
                    " item(s) succeed, " + already+ " item(s) already accepted, " +already_wreturned
            + " item(s) already marked as return and " +sent+ " item(s) failed" + (missing > 0 ? " (" + missing + " GL account not found)." : "."));
                }
                else
                {
                    ShowMessage(true, "STATUS ::: " + (selected.Count - (sent + already + already_wreturned)) +
                    " item(s) succeed, " + already + " item(s) already accepted, " + already_wreturned
            + " item(s) already marked as return.");
                }
            }
            else
            {
                ShowMessage(true, "Invalid Button: " + bt.ID);
                return;
            }
        }

        /// <summary>
        /// Unchecks every data-row checkbox and sets its visibility; rows without a
        /// creditMultiChecker control are left alone. Runs over the rows LoadItems has just bound.
        /// </summary>
        private void HideShowChecBox(bool isShow)
        {
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var check_box = (row.Cells[0].FindControl("creditMultiChecker")) as CheckBox;
                    if (check_box != null)
                    {
                         check_box.Checked = false;
                        check_box.Visible = isShow;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the ids held in the hiddenId field of each data row whose creditMultiChecker box
        /// is checked, in row order, taken from the rows the grid currently holds. The hidden field
        /// must exist and hold a whole number, or the lookup or conversion throws.
        /// </summary>
        protected List<long> GetSelected(GridView gridview, String hiddenId)
        {
            var lst = new List<long>();
            foreach (GridViewRow row in gridview.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var check_box = (row.Cells[0].FindControl("creditMultiChecker")) as CheckBox;
                    if (check_box != null && check_box.Checked)
                    {
                        var hidden = (HiddenField)(row.Cells[0].FindControl(hiddenId)); 
                        lst.Add(Convert.ToInt64(hidden.Value));
                    }
                }
            }
        
            return lst;
        }

        
    }
}
