/*
 * Lists inward items for a settlement date, session, branch and transaction type in a paged grid,
 * and lets the user honor checked items in bulk through a two-step CBS transfer. Page_Load fills
 * the filters once, and LoadItems binds the grid. During binding, gridviewItems_RowDataBound hides
 * the checkbox of items that already carry an FT number and colours other rows whose cell at index
 * 14 has text. The bulk handler collects a message per failed item id and passes that dictionary
 * back into LoadItems, which copies the messages onto the matching rows before binding. Two radio
 * buttons act as select-all and select-none, and ResetCheckBox keeps them in step with the row
 * checkboxes after each bind or checkbox change.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Extra;
using System.Drawing;

namespace EFT_Proj.Inward
{
    public class CheckItem170 : SecuredPage
    {
        protected const int PageSize = 10;

        /// <summary>
        /// Item repository whose DB context is shared with branchRepo and the settings repository.
        /// </summary>
        InTransactionRepo txrepo = new InTransactionRepo();
        private readonly BranchRepo branchRepo;

        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.UpdatePanel downloadICE;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divEFTItemList;
        protected global::System.Web.UI.WebControls.DropDownList ddlBranch;
        protected global::System.Web.UI.WebControls.DropDownList ddTransactionType;
        protected global::System.Web.UI.WebControls.DropDownList ddlSession;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Button ButtonTxList;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.GridView gridviewTxList;
        protected global::System.Web.UI.WebControls.Panel MultipleCreditHonorSection;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton2;
        protected global::System.Web.UI.WebControls.RadioButton RadioButton1;
        protected global::System.Web.UI.WebControls.Button CreditBulkHonor;
        protected global::System.Web.UI.WebControls.LinkButton PostBack;
        protected global::System.Web.UI.UpdateProgress updateProgress;

        protected CheckItem170()
        {
            // branchRepo reuses txrepo.DB; field initializers run before this body, so txrepo is
            // already set.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Filters are filled only on the first request; postbacks keep their posted values.
            if (IsPostBack) return;
            if (!IsAdmin())
            {
                CheckOperationPermission();
            }
            // LoadItems parses this text back and binds nothing if it is not a date.
            tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", LastWorkingDate);
            LoadBranches();
            ddTransactionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(TransactionType)), "name", "value");
            // The list starts with an "All" entry of value -1 followed by the configured sessions;
            // LoadItems passes the selected value unchanged to the query, so -1 is what it
            // receives for "All".
            var sessions = new List<SessionEft> { new SessionEft { Name = "All", Value = -1 } };
            sessions.AddRange(Settings.Sessions);
            ddlSession.DataBindShortcut(sessions, "Name", "Value");
            LoadItems();
            ShowMessage(false, "");
        }

        /// <summary>
        /// Admins choose among GetOwnActiveBranches, starting on their own branch; other users only
        /// get their own branch. The selected value is always passed to the query as a long.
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
        /// Single place that shows or hides the status panel.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Redirects to the unauthorized page when the current server time of day is strictly past
        /// the "hour:minute" value of BranchOutRetTime. Example: setting "17:00" and a request at
        /// 17:00:30 redirects. Any value that cannot be split, parsed or turned into a valid time
        /// also redirects.
        /// </summary>
        private void CheckOperationPermission()
        {
            var settingRepo = new SettingsRepository() { DB = txrepo.DB };
            string outRetTime = settingRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            int hour, min;
            DateTime date;
            try
            {
                hour = Convert.ToInt32(outRetTime.Split(':')[0]);
                min = Convert.ToInt32(outRetTime.Split(':')[1]);
                date = new DateTime(1, 1, 1, hour, min, 0);
                if (DateTime.Now.TimeOfDay > date.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);

                }
            }
            catch (Exception ex)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        protected void ButtonTxList_Click(object sender, EventArgs e)
        {
            LoadItems(); ;
        }

        /// <summary>
        /// resetPaging true (the default, used by the list button and the first load) moves to page
        /// 0. Paging, the link-button postback and the bulk handler pass false to stay on the
        /// current page. errorMessages maps EdrInId to text that is copied onto matching items'
        /// ErrorMessage before binding; items without an entry are left as loaded.
        /// </summary>
        private void LoadItems(bool resetPaging = true, Dictionary<long, string> errorMessages = null)
        {
            if (resetPaging)
                gridviewTxList.PageIndex = 0;
            var type = (TransactionType)Convert.ToInt32(ddTransactionType.SelectedValue);
            var date = tbsettDate.Text.Trim().getDateFromString();
            // An unparsable date stops here with nothing bound, after PageIndex has already been
            // reset.
            if (date == DateTime.MinValue) return;
            var session = Convert.ToInt32(ddlSession.SelectedValue);
            // The earliest allowed date is OutRetMaxDay + 1 days before LastWorkingDate. Example:
            // OutRetMaxDay 2 gives LastWorkingDate minus 3 days, which passes, while one day
            // earlier is rejected with the message below.
            var comparableMinWorkingDay = LastWorkingDate.AddDays(Settings.OutRetMaxDay * -1 - 1);
            if (date < comparableMinWorkingDay)
            {
                ShowMessage(true, string.Format("Return allowed for last {0} day(s)", Settings.OutRetMaxDay));
                return;
            }

            var inwardItems = new List<EdrBatchInWithCBSInfo>();
            // One query filters by date, status NewItem, type, session and branch; ToList lets the
            // loop below set ErrorMessage on the same objects that are then bound.
            inwardItems = txrepo.InwardItemsByTypeStatusSessionAndBranchFromIn(date, ItemType.In, EFTInStatus.NewItem, type, session, Convert.ToInt64(ddlBranch.SelectedValue), EFTInStatus.Default, EFTInStatus.Default).ToList();
            if (errorMessages != null && errorMessages.Keys.Count > 0 && inwardItems != null)
            {
                foreach (var inwardItem in inwardItems)
                {
                    if (errorMessages.ContainsKey(inwardItem.EdrInId))
                    {
                        inwardItem.ErrorMessage = errorMessages[inwardItem.EdrInId];
                    }
                }
            }

            gridviewTxList.DataBindShortcut(inwardItems);

            // Runs after binding, so the radio buttons reflect the checkboxes RowDataBound has
            // just hidden.
            ResetCheckBox();
        }

        protected void pb_Click(object sender, EventArgs e)
        {
            // Keeps the current page when the link button posts back.
            LoadItems(false);
        }

        /// <summary>
        /// Honors each checked id and shows a count summary. The cut-off check runs again for
        /// non-admins, so a postback after the configured time is redirected as well. Items already
        /// accepted or returned are counted and skipped. With CBS integration on, an item also
        /// fails when it already has an FT number, has no GL account, fails either transfer step or
        /// throws. Each failure adds its EdrInId and reason to errorMessages for display in the
        /// grid.
        /// </summary>
        protected void CreditBulkHonor_Click(object sender, EventArgs e)
        {
            if (!IsAdmin()) CheckOperationPermission();
            var errorMessages = new Dictionary<long, string>();
            var bt = sender as Button;
            var selected = GetSelected(gridviewTxList, "creditMultiCheckerHidden");
            // An empty selection ends here without reloading the grid.
            if (selected.Count <= 0)
            {
                ShowMessage(true, "Please Select at least one item.");
                return;
            }

            if (bt.ID.Equals(CreditBulkHonor.ID))
            {
                // Becomes true only once an item reaches the CBS step, so a run where every item
                // was skipped prints the STATUS summary even with integration on.
                bool statusUpdateViaCbs = false;
                // failed includes missing, and success is selected.Count minus failed, accepted
                // and returned. Example: 6 selected, 1 accepted, 1 returned and 2 failed report 2
                // succeeded.
                int failed = 0, missing = 0, accepted = 0, returned = 0;
                foreach (var id in selected)
                {
                    var item = txrepo.GetEdrInById(id);
                    if (item.Status == (int)EFTInStatus.InwardMakerAccepted || item.Status == (int)EFTInStatus.BatchResponseAccepted)
                    {
                        accepted++;
                        continue;
                    }
                    if (Int32.Equals(item.Status, (int)EFTInStatus.InwardMakerRejected))
                    {
                        returned++;
                        continue;
                    }
                    // A debit amount above zero makes the item a credit item, which decides both
                    // the amount and the account direction below.
                    bool isCredit = item.AmountDr > 0;
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        statusUpdateViaCbs = true;
                        // An existing FT number counts the item as failed with a message and
                        // leaves its status alone, so the transfer is not sent again.
                        var CbsInfo = txrepo.GetEdrInCBSInfoById(id);
                        if (CbsInfo != null && !string.IsNullOrEmpty(CbsInfo.FtNo))
                        {
                            errorMessages.Add(item.EdrInId, "CBS transaction already done.");
                            failed++;
                            continue;
                        }
                        // The GL account depends on the batch currency and on isCredit; a null
                        // result or empty number counts as both missing and failed.
                        GlAccount ralrimexGlAccount = CommonUtils.GetGlAccount170(item.BatchIn.Currency, isCredit ? 5 : 2);

                        if (ralrimexGlAccount == null || String.IsNullOrEmpty(ralrimexGlAccount.GlAccountNumber))
                        {
                            missing++;
                            failed++;
                            errorMessages.Add(item.EdrInId, "No Gl Account found.");
                            continue;
                        }
                        try
                        {
                            var request = new CbsFtRequestModel();

                            // setup fields for FT Api 
                            request.FtVersion = Settings.T_FtVersionAuth;
                            // The request first goes out with FtMode "0"; only if that succeeds is
                            // the same object resent with FtMode "1".
                            request.FtMode = "0";
                            // For credit items the customer account DfiAccountNumber is debited
                            // and the GL account credited; for debit items it is the reverse.
                            request.DebitAccount = isCredit ? item.DfiAccountNumber : ralrimexGlAccount.GlAccountNumber;
                            request.CreditAccount = isCredit ? ralrimexGlAccount.GlAccountNumber : item.DfiAccountNumber;
                            request.txId = "" + item.EdrInId;
                            request.CBSBranchOrCompanyId = ralrimexGlAccount.CompanyId;
                            request.CurrencyName = ((Currency)item.BatchIn.Currency).ToString(); ;
                            // Two-decimal text of AmountDr for credit items or AmountCr otherwise,
                            // e.g. 1500 becomes "1500.00"; the decimal separator follows the
                            // current culture.
                            request.Amount = isCredit ? item.AmountDr.ToString("0.00") : item.AmountCr.ToString("0.00");
                            request.PaymentDetailsOrInfo = item.PaymentInfo;
                            request.t24TxId = null;
                            request.IncludeChargeParams = false;
                            request.ShouldCharge = false;
                            request.TraceNumber = item.TraceNumber;

                            request.BankName = item.Branch.Bank.ShortName;
                            request.OtherBranch = item.Branch.BranchName;
                            request.Account = item.DfiAccountNumber;
                            request.Name = item.ReceiverName;
                            request.IsInward = true;

                            request.IsOneToMany = false;

                            // send FT to CBS 
                            var ftResponse = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(request, isInward: true, item.Branch.PrivateBranchCode, isCredit);
                            // A failed first step stores the middleware's ErrorMessage and skips
                            // the second call.
                            if (!ftResponse.Success)
                            {
                                failed++;
                                errorMessages.Add(item.EdrInId, ftResponse.ErrorMessage);
                                continue;
                            }
                            // Same request, now with FtMode "1"; its response replaces the first
                            // one.
                            request.FtMode = "1";
                            ftResponse = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(request, isInward: true, item.Branch.PrivateBranchCode, isCredit);
                            if (!ftResponse.Success)
                            {
                                failed++;
                                errorMessages.Add(item.EdrInId, ftResponse.ErrorMessage);
                                continue;
                            }

                            // The T24TxId from the second response is stored with the item before
                            // its status changes.
                            txrepo.InsertOrUpdateCBSInfo(item.EdrInId, ftResponse.T24TxId, true);
                        }
                        catch (Exception ex)
                        {
                            // Any exception in building or sending counts as a failure, and its
                            // message is shown on the row.
                            failed++;
                            errorMessages.Add(item.EdrInId, ex.Message);
                            continue;
                        }
                    }

                    // Reached by every item not skipped, which with integration off is every item
                    // not already accepted or returned.
                    txrepo.UpdateEdrStatus(item, EFTInStatus.InwardMakerAccepted);
                    txrepo.AddLog(id + ": Honored", ActionType.Inward_Make, UserName);
                }

                // Rebinds on the current page with the collected messages before the summary is
                // shown.
                LoadItems(false, errorMessages);
                if (statusUpdateViaCbs)
                {
                    ShowMessage(true, "CBS ::: " + (selected.Count - (failed + accepted + returned)) +
                    " item(s) succeed, " + accepted + " item(s) already accepted, "
            + returned + " item(s) already marked as return and " + failed + " item(s) failed"
            + (missing > 0 ? " (" + missing + " GL account not found)." : "."));
                }
                else
                {
                    ShowMessage(true, "STATUS ::: " + (selected.Count - (failed + accepted + returned)) +
                    " item(s) succeed, " + accepted + " item(s) already accepted, "
            + returned + " item(s) already marked as return.");
                }

            }
            else
            {
                ShowMessage(true, "Invalid Button: " + bt.ID);
                return;
            }
        }

        /// <summary>
        /// Returns the ids in the hiddenId field of each data row whose creditMultiChecker box is
        /// checked, in row order. A missing hidden field or a value that is not a whole number
        /// throws.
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

        /// <summary>
        /// Runs once per bound row. An item with an FT number gets its checkbox unchecked and
        /// hidden, so it cannot be selected again and is never coloured. Otherwise, a row whose
        /// cell at index 14 holds text other than &amp;nbsp; (GridView's filler for empty cells,
        /// hence the Replace) is painted #FE7070.
        /// </summary>
        protected void gridviewItems_RowDataBound(Object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow &&
                e.Row.DataItem is EdrBatchInWithCBSInfo item)
            {
                if (!string.IsNullOrEmpty(item.FtNo))
                {

                    var check_box = (e.Row.Cells[0].FindControl("creditMultiChecker")) as CheckBox;
                    if (check_box != null)
                    {
                        check_box.Checked = false;
                        check_box.Visible = false;
                    }
                }
                else if (!string.IsNullOrEmpty(e.Row.Cells[14].Text.Replace("&nbsp;", "")))
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }
            }
        }

        /// <summary>
        /// Shared by both radio buttons: visible checkboxes become checked when RadioButton1 is
        /// checked and unchecked otherwise, and hidden ones are not touched.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var check_box = (row.Cells[0].FindControl("creditMultiChecker")) as CheckBox;
                    if (check_box != null && check_box.Visible)
                    {
                        check_box.Checked = RadioButton1.Checked;
                    }
                }
            }
        }
        protected void chkRow_CheckedChanged(object sender, EventArgs e)
        {
            // Recomputes the radio buttons after a single row checkbox changes.
            ResetCheckBox();
        }

        /// <summary>
        /// Counts checked visible checkboxes (total) and hidden checkboxes (hidden) among the
        /// grid's current rows. If they add up to Rows.Count, RadioButton1 is set; with none
        /// checked, RadioButton2; otherwise neither. Example: 10 rows, 3 hidden and 7 checked
        /// selects RadioButton1, and 3 hidden with 0 checked selects RadioButton2. An empty grid,
        /// or one whose rows are all hidden, matches the first test and selects RadioButton1.
        /// </summary>
        private void ResetCheckBox()
        {
            int total = 0;
            int hidden = 0;
            foreach (GridViewRow row in gridviewTxList.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {

                    var check_box = (row.Cells[0].FindControl("creditMultiChecker")) as CheckBox;
                    if (check_box != null)
                    {
                        if (!check_box.Visible)
                        {
                            hidden++;
                        }
                        else if (check_box.Checked)
                        {
                            total++;
                        }
                    }
                }
            }

            if (gridviewTxList.Rows.Count == total + hidden)
            {
                RadioButton1.Checked = true;
                RadioButton2.Checked = false;
            }
            else if (total == 0)
            {
                RadioButton1.Checked = false;
                RadioButton2.Checked = true;
            }
            else
            {
                RadioButton1.Checked = false;
                RadioButton2.Checked = false;
            }
        }
        protected void gridviewTxList_OnPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            gridviewTxList.PageIndex = e.NewPageIndex;
            // Passing false keeps the index just set instead of resetting it to 0.
            LoadItems(false);
        }
    }

}
