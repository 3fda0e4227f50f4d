/*
 * Lets an operator post selected outward DDI items to the core banking system (CBS). Loading takes
 * a branch and two date ranges, checks them, and stores the four bounds in session; every grid
 * reload reads them from there, so a load must happen before processing. Each ticked item is sent
 * through the middleware twice: first in mode "0", then in mode "1" only if that call succeeds.
 * The T24 ids returned are saved together at the end. Items that fail are listed with their error
 * message after the grid reloads. Rows that already carry an FtNo lose their checkbox, and two
 * radio buttons act as a select-all that tracks the checkboxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities.T24Entities;
using EFT_Proj.DAL.Extra;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Mailer;
using EFT_Proj.Utilities;

namespace EFT_Proj.DDI
{
    public partial class ProcssPendingDDI170 : SecuredPage
    {
        readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;

        protected ProcssPendingDDI170()
        {
            this.branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Resets the stored dates to an empty list, so any reload before a successful date
                // load reports invalid dates instead of using values from an earlier page visit.
                Session["SessionDDICBSDateTrList"] = new List<DateTime>();
                ShowMessage(false, "");
                CheckOperationPermission();
                loadBranchList();
            }
        }

        protected void LoadDDIItemsClick(object sender, EventArgs e)
        {
            var mtFrom = default(DateTime);
            var mtTo = default(DateTime);
            var stFrom = default(DateTime);
            var stTo = default(DateTime);
            // The grid is emptied before validation, so a rejected input leaves no stale rows.
            gridviewItems.DataBindShortcut(null);
            try
            {
                if (string.IsNullOrEmpty(sendingDateFrom.Text))
                {
                    ShowMessage(true,"Please select Settlement From date.");
                    return;
                }

                if (string.IsNullOrEmpty(sendingDateTo.Text))
                {
                    ShowMessage(true,"Please select Settlement To Date.");
                    return;
                }
                // Any parse failure from either range ends in the catch below as "Invalid Date
                // format."
                mtFrom = CommonExtensions.getDateFromString(new DateTime(), sendingDateFrom.Text);
                mtTo = CommonExtensions.getDateFromString(new DateTime(), sendingDateTo.Text);
                // Moves the upper bound to 23:59 of its day, so choosing the same day for From and
                // To passes the check below and covers that whole day.
                mtTo = mtTo.AddHours(23).AddMinutes(59);

                // From equal to or after To (after the extension) is rejected.
                if (mtFrom >= mtTo)
                {
                    ShowMessage(true,"Settlement From Date should be less than Settlement To Date.");
                    return;
                }

                if (string.IsNullOrEmpty(settlementDateFrom.Text))
                {
                    ShowMessage(true,"Please select Settlement Return From date.");
                    return;
                }
                if (string.IsNullOrEmpty(settlementDateTo.Text))
                {
                    ShowMessage(true,"Please select Settlement Return To Date.");
                    return;
                }
                stFrom = CommonExtensions.getDateFromString(new DateTime(), settlementDateFrom.Text);
                stTo = CommonExtensions.getDateFromString(new DateTime(), settlementDateTo.Text);
                stTo = stTo.AddHours(23).AddMinutes(59);

                if (stFrom >= stTo)
                {
                    ShowMessage(true,"Settlement Return From Date should be less than Settlement Return To Date.");
                    return;
                }
                ShowMessage(false,"");
            }
            catch (Exception)
            {
                ShowMessage(true,"Invalid Date format.");
                return;
            }
          
            // The order here (settlement from/to, then return from/to) is the index order
            // LoadValidItems relies on.
            Session["SessionDDICBSDateTrList"] = new List<DateTime> { mtFrom, mtTo, stFrom, stTo };

            LoadValidItems(null);
        }

        /// <summary>
        /// ErrorMessages maps an EdrOutId to the text shown on that row; it is null on a plain
        /// load.
        /// </summary>
        private void LoadValidItems(Dictionary<long,string> ErrorMessages)
        {
            var dates = (List<DateTime>)Session["SessionDDICBSDateTrList"];
            if (dates == null || dates.Count != 4)
            {
                ShowMessage(true, "Invalid Date to load Items.");
                return;
            }
            // The branch is read from the dropdown at reload time, not when the dates were stored,
            // so changing the branch and then processing reloads a different branch.
            var edrOuts = batchRepo.GetEdrOutForDDIByBranchAndDateForCBS(Convert.ToInt64(ddlBranch.SelectedValue), dates[0], dates[1], dates[2], dates[3]);
            // Only items returned by this reload can show an error; messages for ids that are no
            // longer returned are dropped.
            if (ErrorMessages != null && ErrorMessages.Keys.Count > 0)
            {
                foreach (var item in edrOuts)
                {
                    if (ErrorMessages.Keys.Any(x=>x==item.EdrOutId))
                    {
                        item.ErrorMsg = ErrorMessages[item.EdrOutId];
                    }
                }
            }

            gridviewItems.DataBindShortcut(edrOuts);
            // Rebinding recreates the checkboxes, so the select-all radios must be recomputed
            // afterwards.
            ResetCheckBox();

        }

        /// <summary>
        /// Same cut-off check as on first load; past the configured end time, or if the setting
        /// cannot be parsed, the user is redirected.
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

        /// <summary>
        /// Checks the cut-off again, since the page may have been loaded before it passed.
        /// </summary>
        protected void CallCbsForEdrItems_Click(object sender, EventArgs e)
        {
            CheckOperationPermission();
            var cbsForEdrList = GetCbsForEdrList();
            if (cbsForEdrList.Count > 0)
            {
                // Works from fresh database rows for the ticked ids, not from the grid's cell
                // text.
                var edrOutList = batchRepo.GetEdrOutListByIdList(cbsForEdrList);
                //Need to Send to CBS
                if (Settings.NeedCBSIntegrationOutward)
                {
                    Dictionary<string,string>edrT24TxDic = new Dictionary<string, string>();
                    Dictionary<long,string> errorDic = new Dictionary<long, string>();
                    try
                    {
                    foreach (var item in edrOutList)
                    {
                        // Each item's batch gives the currency used to choose the GL account and
                        // to name the currency in the request.
                        var batchOut = batchRepo.GetBatchOutById(item.BatchOutIdFK);
                        if (batchOut == null)
                        {
                            errorDic.Add(item.EdrOutId,"Batch Not Found");
                            continue;
                        }
                        GlAccount bankGlAccount = CommonUtils.GetGlAccount170(batchOut.Currency, 4);

                        // An item with no GL account, or with a blank account number, is skipped
                        // with an error and nothing is sent for it.
                        if (bankGlAccount == null || string.IsNullOrEmpty(bankGlAccount.GlAccountNumber))
                        {
                            errorDic.Add(item.EdrOutId,"No Gl Account found for CBS");
                            continue;
                        }

                        CbsFtRequestModel ft = new CbsFtRequestModel();
                        ft.FtVersion = Settings.T_FtVersionZero;
                        // Mode "0" is the first pass; the same model is sent again below with mode
                        // "1", and only when this pass succeeds.
                        ft.FtMode = "0";
                        // Debits the bank's GL account and credits the item's AccountFrom.
                        ft.DebitAccount = bankGlAccount.GlAccountNumber;
                        ft.CreditAccount = item.AccountFrom;
                        ft.txId = item.TraceNumber;
                        ft.CBSBranchOrCompanyId = bankGlAccount.CompanyId;
                        ft.CurrencyName = ((Currency)batchOut.Currency).ToString();
                        // Two fixed decimals, for example 1250.5 becomes "1250.50".
                        ft.Amount = item.AmountDr.ToString("0.00");
                        ft.PaymentDetailsOrInfo = item.PaymentInfo;
                        ft.t24TxId = null;
                        ft.IncludeChargeParams = false;
                        ft.ShouldCharge = false;
                        ft.TraceNumber = item.TraceNumber;
                        ft.BankName = item.RecvBankName;
                        ft.OtherBranch = item.RecvBranchName;
                        ft.Account = item.DfiAccountNumber;
                        ft.Name = item.ReceiverName;
                        
                        ft.IsInward = false;// is Outward
                        ft.IsOneToMany = false;


                        var validateResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(ft, false, "", false);
                        if (validateResult.Success == false)
                        {
                            // Each failure is keyed by EdrOutId and the loop moves on, so one bad
                            // item does not stop the rest.
                            errorDic.Add(item.EdrOutId,validateResult.ErrorMessage);
                            continue;
                        }

                        // Reuses the model from the first pass with only the mode changed.
                        ft.FtMode = "1";
                        var cbsResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(ft, false, "", false);
                        if (cbsResult.Success == false)
                        {
                            errorDic.Add(item.EdrOutId, cbsResult.ErrorMessage);
                            continue;
                        }
                        else
                        {
                            // Transaction ids are only collected here and saved in one update
                            // after the loop. The update also runs if the loop throws partway, so
                            // items already posted in the CBS keep their stored id.
                            edrT24TxDic.Add(item.EdrOutId.ToString(), cbsResult.T24TxId);
                            // The mail goes to the sender's stored email; without extra data the
                            // address is left empty.
                            var edrExtra = batchRepo.GetEdrOutExtraDataById(item.EdrOutId);
                            MailDistributor.SendMailToSpecific(
                                new MailingModel
                                {
                                    TransactionId = ft.txId,
                                    BankName = item.RecvBankName,
                                    BranchName = item.RecvBranchName,
                                    TransactionReceiverName = item.ReceiverName,
                                    TransectionAccountNumber = item.DfiAccountNumber,
                                    TransactionReference = cbsResult.T24TxId,
                                    InitiationDate = item.CreationDate,
                                    TransactionAmount = item.AmountDr,
                                    TransactionCurrency = item.BatchOut.Currency,
                                    TransactionPaymentInfo = item.PaymentInfo,
                                    MailReceiverName = item.SenderName,
                                    MailReceiverAccountNumber = item.AccountFrom,
                                    MailReceiverEmailAddress = edrExtra != null ? edrExtra.SenderEmail : ""
                                }, UserId, MailingType.SenderOutDebit);
                        }
                    }

                    }
                    finally
                    {
                        if (edrT24TxDic.Keys.Count > 0)
                        {
                            // Saves every collected T24 id in one repository call, also when an
                            // exception is leaving the loop.
                            batchRepo.UpdateEdrOutCbsTxIdParkingForMultipleItems(edrT24TxDic, false);
                        }
                    }
                    // Reached only when the loop completes; the reload shows the errors for the
                    // items that failed.
                    LoadValidItems(errorDic);
                }

                // Clears the message panel; failures are shown on their grid rows instead. When
                // CBS integration is off, this is all the button does.
                ShowMessage(false,"");
            }
            else
            {
                ShowMessage(true, "Please Select at least on item.");
            }
        }

        private void loadBranchList()
        {
            ddlBranch.Items.Clear();
            if (IsAdmin())
            {
                var branches = branchRepo.GetOwnActiveBranches().ToList();
                var branchesList = branches != null ? branches.ToList() : new List<Branch>();
                if (branchesList != null)
                {
                    branchesList.Insert(0, new Branch { BranchName = "All Branches", BranchId = 0 });
                    branchesList.AsEnumerable();
                }

                ddlBranch.DataBindShortcut(branchesList, "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId+  "";

            }
            else
            {
                ddlBranch.Items.Add(new ListItem(BranchName, BranchId + ""));
            }

        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Rows with an FtNo lose their checkbox. Other rows whose 16th cell has text are
        /// highlighted red.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // The data item is cast to EdrOut; the code goes on to read its FtNo.
                var rowItem = e.Row.DataItem as EdrOut;
                if (!string.IsNullOrEmpty(rowItem.FtNo))
                {
                    var chkbx = e.Row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkbx != null)
                    {
                        chkbx.Checked = false;
                        chkbx.Visible = false;
                    }
                }
                else if (!string.IsNullOrEmpty(e.Row.Cells[15].Text.Replace("&nbsp;","")))
                {
                    // GridView shows empty cells as "&nbsp;", which is removed above so that empty
                    // cells do not count as text.
                    e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FE7070");
                }
            }
        }

        /// <summary>
        /// Copies RadioButton1's state onto every visible checkbox; rows whose checkbox is hidden
        /// are left unchanged.
        /// </summary>
        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chkbx = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkbx != null && chkbx.Visible)
                    {
                        chkbx.Checked = RadioButton1.Checked;
                    }
                }
            }
        }

        /// <summary>
        /// Collects the ids of ticked rows for processing; hidden checkboxes are never ticked,
        /// since RowDataBound unchecks them.
        /// </summary>
        private List<long> GetCbsForEdrList()
        {
            var cbsForEdrList = new List<long>();
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chkbx = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkbx != null && chkbx.Checked)
                    {
                        // The id is read from the third cell's text; a cell that is not numeric
                        // makes this conversion throw.
                        var itemId = Convert.ToInt64(row.Cells[2].Text);
                        cbsForEdrList.Add(itemId);
                    }
                }
            }
            return cbsForEdrList;
        }

        protected void chkRow_CheckedChanged(object sender, EventArgs e)
        {
            ResetCheckBox();
        }

        /// <summary>
        /// Hidden rows count as covered. With 5 rows, 2 hidden and 3 ticked, 5 equals 3+2, so
        /// RadioButton1 is set. With none ticked, only RadioButton2 is set. A mix of ticked and
        /// unticked boxes clears both. An empty grid gives 0 equal to 0, so RadioButton1 is set.
        /// </summary>
        private void ResetCheckBox()
        {
            var checkedRecordsCount = 0;
            var hiddenItemsCount = 0;
            foreach (GridViewRow row in gridviewItems.Rows)
            {
                if (row.RowType == DataControlRowType.DataRow)
                {
                    var chkbx = row.Cells[0].FindControl("chkRow") as CheckBox;
                    if (chkbx != null)
                    {
                        if (!chkbx.Visible)
                        {
                            hiddenItemsCount++;
                            continue;
                        }

                        if (chkbx.Checked)
                        {
                            checkedRecordsCount++;
                        }
                    }
                }
            }
            if (gridviewItems.Rows.Count == checkedRecordsCount+hiddenItemsCount)
            {
                RadioButton1.Checked = true;
                RadioButton2.Checked = false;
            }
            else if (checkedRecordsCount == 0)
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


    }
}
