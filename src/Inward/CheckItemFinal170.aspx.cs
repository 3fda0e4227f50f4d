/*
 * Drives a page where a checker reviews inward items for one settlement date, session, transaction
 * type and branch, and honors a checked set of them in bulk. Page_Load fills the filters once, and
 * LoadItems queries the repository and binds the grid. The list, bulk-honor and paging handlers
 * end by calling LoadItems, so the grid shows the current statuses. CreditBulkHonor_Click goes
 * through the selected item ids. Each one is either posted through the core banking middleware in
 * a validate-then-authorize pair or only has its status changed, and failure texts go back to
 * LoadItems to show on their rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using AjaxControlToolkit;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using System.Drawing;
using EFT_Proj.Mailer;

namespace EFT_Proj.Inward
{
    public class CheckItemFinal170 : SecuredPage
    {
        /// <summary>
        /// The DB context of this repository is handed to the branch, batch and settings
        /// repositories, so all reads and writes in a request go through one context.
        /// </summary>
        readonly InTransactionRepo txrepo = new InTransactionRepo();
        private readonly BranchRepo branchRepo;
        private readonly BatchRepository batchRepo;

        /// <summary>
        /// These are the page controls from the markup; the handlers below reach them through these
        /// fields.
        /// </summary>
        protected ScriptManager ScriptManager1;
        protected UpdatePanel downloadICE;
        protected HtmlGenericControl divEFTItemList;
        protected DropDownList ddlBranch;
        protected DropDownList ddTransactionType;
        protected DropDownList ddlSession;
        protected CalendarExtender CalendarExtender1;
        protected TextBox tbsettDate;
        protected System.Web.UI.WebControls.Image Image1;
        protected Button ButtonTxList;
        protected Panel PanelError;
        protected Label labelError;
        protected GridView gridviewTxList;
        protected Panel MultipleCreditHonorSection;
        protected RadioButton RadioButton2;
        protected RadioButton RadioButton1;
        protected Button CreditBulkHonor;
        protected LinkButton PostBack;
        protected UpdateProgress updateProgress;

        protected CheckItemFinal170()
        {
            // Field initializers run before this body, so txrepo and its DB already exist when the
            // context is shared here.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(txrepo.DB);
            batchRepo = RepositoryBase.GetNew<BatchRepository>(txrepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Filters are built and the grid is bound only on first load. The cutoff check below
            // also runs only on first load, so CreditBulkHonor_Click repeats it on postback.
            if (IsPostBack) return;
            if (!IsAdmin())
            {
                CheckOperationPermission();
            }
            // The default is the last working date as dd/MM/yyyy text, which is the same text box
            // LoadItems later parses.
            tbsettDate.Text = $"{LastWorkingDate:dd/MM/yyyy}";
            LoadBranches();
            ddTransactionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(TransactionType)), "name", "value");
            // An All entry with value -1 goes before the configured sessions; LoadItems passes -1
            // to the repository unchanged.
            var allSessions = new List<SessionEft>()
            {
                new SessionEft()
                {
                    Name = "All",
                    Value = -1
                }
            };
            allSessions.AddRange(Settings.Sessions);
            ddlSession.DataBindShortcut(allSessions, "Name", "Value");
            LoadItems();
            ShowMessage(false, "");
        }

        private void LoadBranches()
        {
            // Admins can pick any own active branch, starting on their own. Other users get a
            // single entry for their own branch, so LoadItems can only query that branch for them.
            if (IsAdmin())
            {
                var branches = branchRepo.GetOwnActiveBranches();
                ddlBranch.DataBindShortcut(branches, "BranchName", "BranchId");
                ddlBranch.SelectedValue = BranchId.ToString();
            }
            else
            {
                ddlBranch.Items.Clear();
                ddlBranch.Items.Add(new ListItem(BranchName, BranchId.ToString()));
            }
        }

        private void CheckOperationPermission()
        {
            var settingsRepo = new SettingsRepository() { DB = txrepo.DB };
            var branchOutRetTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                // The setting is read as hour:minute. A missing colon, a non-number, or an hour or
                // minute out of range throws, and the catch redirects too, so a bad setting locks
                // non-admins out.
                int hour = Convert.ToInt32(branchOutRetTime.Split(':')[0]);
                int min = Convert.ToInt32(branchOutRetTime.Split(':')[1]);
                var dtnow = new DateTime(1, 1, 1, hour, min, 0);
                // The comparison is strict and works to the second: with a 15:30 cutoff, 15:30:00
                // passes and 15:30:01 redirects.
                if (DateTime.Now.TimeOfDay > dtnow.TimeOfDay)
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

        private void LoadItems(bool resetPaging = true, Dictionary<long, string> errorMessages = null)
        {
            // A new search goes back to the first page; the honor and paging calls pass false to
            // stay on the current page.
            if (resetPaging) gridviewTxList.PageIndex = 0;
            var settDate = tbsettDate.Text.Trim().getDateFromString();
            var txType = (TransactionType)Convert.ToInt32(ddTransactionType.SelectedValue);
            // On an empty or unparseable date the grid keeps what it last showed, and
            // ResetCheckBox is skipped.
            if (settDate.Equals(DateTime.MinValue)) //wrong format or no date selected
            {
                return;
            }
            var session = Convert.ToInt32(ddlSession.SelectedValue);
            List<EdrBatchInWithCBSInfo> txs = new List<EdrBatchInWithCBSInfo>();
            // Three statuses are passed to the repository: InwardMakerReturned,
            // InwardMakerAccepted and Default, together with the date, session and branch filters.
            txs = txrepo.InwardItemsByTypeStatusSessionAndBranchFromIn(settDate, ItemType.In, EFTInStatus.InwardMakerReturned, txType, session, Convert.ToInt64(ddlBranch.SelectedValue), EFTInStatus.InwardMakerAccepted, EFTInStatus.Default).ToList();
            // Failure texts from a bulk honor are copied onto the rows whose EdrInId matches.
            // Items that succeeded or were skipped get none.
            if (errorMessages != null && errorMessages.Keys.Count > 0 && txs != null)
            {
                foreach (var e in txs)
                {
                    if (errorMessages.ContainsKey(e.EdrInId))
                    {
                        e.ErrorMessage = errorMessages[e.EdrInId];
                    }
                }
            }
            // ResetCheckBox runs after binding, because RowDataBound hides some checkboxes and the
            // radio buttons must be counted against the new rows.
            gridviewTxList.DataBindShortcut(txs);
            ResetCheckBox();

        }

        protected void refreshList(object sender, EventArgs e)
        {
            LoadItems();
        }

        protected void CreditBulkHonor_Click(object sender, EventArgs e)
        {
            // Page_Load skips the cutoff check on postbacks, so it is repeated here before any
            // item is changed.
            if (!IsAdmin()) CheckOperationPermission();
            var button = sender as Button;
            // Only the checked rows on the current grid page are returned.
            var selectedItems = GetSelected(gridviewTxList, "creditMultiCheckerHidden");
            if (selectedItems.Count <= 0)
            {
                ShowMessage(true, "Please Select at least one item.");
                return;
            }
            if (button.ID.Equals(CreditBulkHonor.ID))
            {
                var cbsError = false;
                var cbsFail = 0;
                var cbsSkip = 0;
                var email = 0;
                var yAlreadyAccepted = 0;
                var yAlreadyReturned = 0;
                var noglAccount = 0;
                var markedNew = 0;
                var errorMessages = new Dictionary<long, string>();
                foreach (var item in selectedItems)
                {
                    var edrDocument = txrepo.GetEdrInById(item);
                    // Each item is reloaded from the database, so its stored status, not the
                    // grid's, decides what happens. Maker-returned items are reset to NewItem and
                    // are not posted.
                    if(edrDocument.Status == (int)EFTInStatus.InwardMakerReturned)
                    {
                        txrepo.UpdateEdrStatus(edrDocument, EFTInStatus.NewItem);
                        txrepo.AddLog($"{item}: marker returned item marked as new", ActionType.Inward_Check, UserName);
                        markedNew++;
                        continue;
                    }
                    // Items already accepted, or already returned at confirmation, are only
                    // counted and left untouched.
                    if (edrDocument.Status == (int)EFTInStatus.InwardCheckerAccepted)
                    {
                        yAlreadyAccepted++;
                        continue;
                    }
                    if (edrDocument.Status == (int)EFTInStatus.InwardConfirmationReturned)
                    {
                        yAlreadyReturned++;
                        continue;
                    }
                    // With CBS integration on, cbsError only records that this path ran. It picks
                    // the CBS wording of the summary message and does not mean a failure.
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        cbsError = true;
                        try
                        {
                            // Debit items use the HonorCredit GL type and credit items use
                            // GenericCredit, in the batch currency. A missing account or number
                            // counts as a CBS failure.
                            var glAccount = CommonUtils.GetGlAccount170(edrDocument.BatchIn.Currency, edrDocument.AmountDr > 0 ? (int)GLType.HonorCredit : (int)GLType.GenericCredit);
                            if(glAccount == null || string.IsNullOrEmpty(glAccount.GlAccountNumber))
                            {
                                noglAccount++;
                                cbsFail++;
                                errorMessages.Add(edrDocument.EdrInId, "No GL Account found.");
                                continue;
                            }
                            var t24TxId = "";
                            // The GL account takes the side opposite the customer account. A debit
                            // item debits the customer and credits the GL, and a credit item does
                            // the reverse. The amount is written with two decimals, so 1250.5
                            // becomes 1250.50.
                            var isDebit = edrDocument.AmountDr > 0;
                            // When the originating bank has no receiving branch name, OtherBranch
                            // falls back to the literal text Truncation Point.
                            var truncationPoint = batchRepo.GetRecvBranchName(edrDocument.BatchIn.OrigBank);
                            var cbsReq = new DAL.Extra.CbsFtRequestModel
                            {
                                FtVersion = Settings.T_FtVersionMakeCheck,
                                FtMode = "0",
                                DebitAccount = isDebit ? edrDocument.DfiAccountNumber : glAccount.GlAccountNumber,
                                CreditAccount = isDebit ? glAccount.GlAccountNumber : edrDocument.DfiAccountNumber,
                                txId = edrDocument.EdrInId.ToString(),
                                CBSBranchOrCompanyId = glAccount.CompanyId,
                                CurrencyName = ((Currency)edrDocument.BatchIn.Currency).ToString(),
                                Amount = isDebit ? edrDocument.AmountDr.ToString("0.00") : edrDocument.AmountCr.ToString("0.00"),
                                PaymentDetailsOrInfo = edrDocument.PaymentInfo,
                                t24TxId = null,
                                IncludeChargeParams = false,
                                ShouldCharge = false,
                                TraceNumber = edrDocument.TraceNumber,
                                BankName = edrDocument.BatchIn.OrigBankName,
                                OtherBranch = string.IsNullOrWhiteSpace(truncationPoint) ? "Truncation Point" : truncationPoint,
                                Account = edrDocument.DfiAccountNumber,
                                Name = edrDocument.ReceiverName,
                                IsInward = true,
                                IsOneToMany = false
                            };
                            // FtMode 0 validates the transfer. Only if that succeeds is the same
                            // request sent again with FtMode 1 to authorize it. A failure at
                            // either step records the middleware's error text and counts one CBS
                            // failure.
                            var validateResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsReq, true, edrDocument.Branch.PrivateBranchCode, isDebit);
                            if (validateResult.Success)
                            {
                                cbsReq.FtMode = "1";
                                var authorizeResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsReq, true, edrDocument.Branch.PrivateBranchCode, isDebit);
                                if (authorizeResult.Success)
                                {
                                    // The status is set on the loaded entity here, while the
                                    // non-CBS path calls UpdateEdrStatus. The T24 id is stored
                                    // against the item and kept as the mail reference.
                                    edrDocument.Status = (int)EFTInStatus.InwardCheckerAccepted;
                                    txrepo.InsertOrUpdateCBSInfo(edrDocument.EdrInId, authorizeResult.T24TxId, false);
                                    txrepo.AddLog($"{item}: Honored", ActionType.Inward_Check, UserName);
                                    t24TxId = authorizeResult.T24TxId;
                                }
                                else
                                {
                                    cbsFail++;
                                    errorMessages.Add(edrDocument.EdrInId, authorizeResult.ErrorMessage);
                                    continue;
                                }
                            }
                            else
                            {
                                cbsFail++;
                                errorMessages.Add(edrDocument.EdrInId, validateResult.ErrorMessage);
                                continue;
                            }
                            // Mail is kept apart from posting because the item is already
                            // authorized. A failed balance query or send only raises the email
                            // count, and the item still counts as a success.
                            try
                            {
                                //send mail
                                if (edrDocument.AmountCr > 0)
                                {
                                    // Only credit items are mailed. The recipient address comes
                                    // from the balance query on the customer account.
                                    var rcvBank = branchRepo.GetBankByRoutingNumber(edrDocument.ReceivingBankRt);
                                    var queryResult = CbsMiddlewareRepository170.QueryBalance(edrDocument.DfiAccountNumber, true, edrDocument.Branch != null ? edrDocument.Branch.PrivateBranchCode : "");
                                    if(queryResult.Success)
                                    {
                                        MailDistributor.SendMailToSpecific(new MailingModel
                                        {
                                            TransactionId = edrDocument.TraceNumber,
                                            BankName = rcvBank != null ? rcvBank.BankName : "",
                                            BranchName = edrDocument.Branch != null ? edrDocument.Branch.BranchName : "",
                                            TransactionReceiverName = edrDocument.ReceiverName,
                                            TransectionAccountNumber = edrDocument.DfiAccountNumber,
                                            TransactionReference = t24TxId,
                                            TransactionAmount = edrDocument.AmountCr,
                                            TransactionCurrency = edrDocument.BatchIn.Currency,
                                            TransactionPaymentInfo = edrDocument.PaymentInfo,
                                            MailReceiverName = edrDocument.ReceiverName,
                                            MailReceiverAccountNumber = edrDocument.DfiAccountNumber,
                                            MailReceiverEmailAddress = queryResult.Email
                                        }, UserId, MailingType.SenderInCredit);
                                    }
                                    else
                                    {
                                        throw new Exception("Query Balance failed for: " + edrDocument.DfiAccountNumber);
                                    }
                                }
                            }
                            catch (Exception)
                            {
                                email++;
                            }
                            continue;
                        }
                        catch (Exception ex)
                        {
                            // Any other exception in the CBS step, such as one from the GL lookup
                            // or from building the request, is recorded with its full message and
                            // counted as a failure.
                            errorMessages.Add(edrDocument.EdrInId, ex.MessageFull());
                            cbsFail++;
                            continue;
                        }
                    }
                    else
                    {
                        // Without CBS integration, an item is accepted by a status change alone.
                        txrepo.UpdateEdrStatus(edrDocument, EFTInStatus.InwardCheckerAccepted);
                        txrepo.AddLog($"{item}: Honored", ActionType.Inward_Check, UserName);
                    }
                }
                //refresh gridview
                LoadItems(false, errorMessages);
                // Successes are worked out rather than counted: the number selected minus
                // failures, already accepted, already returned and marked-new items. With 10
                // selected, 2 failed, 1 already accepted and 3 marked new, 4 succeed. Email errors
                // do not lower this number.
                if (cbsError)
                {
                    ShowMessage(true, "CBS ::: " + (selectedItems.Count - (cbsFail + yAlreadyAccepted + yAlreadyReturned + markedNew)) + " item(s) succeed, " + yAlreadyAccepted + " item(s) already accepted, " + markedNew + " Maker returned item(s) marked as new, " + yAlreadyReturned + " item(s) already marked as return, " + cbsFail + " item(s) failed"
                    + (noglAccount > 0 ? " (" + noglAccount + " GL account not found)." : ".")
                    + " Email error: " + email);
                }
                else
                {
                    ShowMessage(true, "STATUS ::: " + (selectedItems.Count - (cbsFail + yAlreadyAccepted + yAlreadyReturned + markedNew)) + " item(s) succeed, " + yAlreadyAccepted + " item(s) already accepted, " + markedNew + " Maker returned item(s) marked as new, " + yAlreadyReturned + " item(s) already marked as return.");
                }
                return;
            }
            // This is reached only when the sender is a Button other than CreditBulkHonor.
            ShowMessage(true, "Invalid Button: " + button.ID);
        }

        protected List<long> GetSelected(GridView gridview, string hiddenId)
        {
            var list = new List<long>();

            foreach (GridViewRow gridViewRow in gridview.Rows)
            {
                if (gridViewRow.RowType == DataControlRowType.DataRow)
                {
                    // The checkbox and the hidden id are looked up in the first cell. The hidden
                    // value must parse as a long, or Convert.ToInt64 throws.
                    CheckBox cb = gridViewRow.Cells[0].FindControl("creditMultiChecker") as CheckBox;

                    if (cb != null && cb.Checked)
                    {
                        HiddenField id = (HiddenField)gridViewRow.Cells[0].FindControl(hiddenId);
                        list.Add(Convert.ToInt64(id.Value));
                    }
                }
            }
            return list;
        }

        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }


        protected void chkRow_CheckedChanged(object sender, EventArgs e)
        {
            ResetCheckBox();
        }

        private void ResetCheckBox()
        {
            // counter counts the visible checked boxes, and hiddenCounter counts the rows whose
            // box RowDataBound hid. RadioButton1 means every selectable row is checked,
            // RadioButton2 means none is, and neither means a partial selection.
            int counter = 0, hiddenCounter = 0;
            foreach (GridViewRow gridViewRow in gridviewTxList.Rows)
            {
                if (gridViewRow.RowType == DataControlRowType.DataRow)
                {
                    CheckBox cb = gridViewRow.Cells[0].FindControl("creditMultiChecker") as CheckBox;
                    if (cb != null)
                    {
                        if (!cb.Visible) hiddenCounter++;
                        else
                            if (cb.Checked) counter++;
                    }
                }
            }
            // For 5 rows with 2 hidden, 3 checked selects RadioButton1, 0 checked selects
            // RadioButton2, and 1 checked clears both. An empty grid, or one where every box is
            // hidden, matches here and selects RadioButton1.
            if (gridviewTxList.Rows.Count == counter + hiddenCounter)
            {
                RadioButton1.Checked = true;
                RadioButton2.Checked = false;
            }
            else
            {
                if (counter == 0)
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

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var dataItem = e.Row.DataItem as EdrBatchInWithCBSInfo;
                // Rows already posted and authorized in CBS (FtNo set and CBSAuthorized true, with
                // null read as false) lose their checkbox so they cannot be picked again. They
                // also skip the colouring below.
                if (!string.IsNullOrEmpty(dataItem.FtNo))
                {
                    if (dataItem.CBSAuthorized ?? false)
                    {
                        CheckBox cb = e.Row.Cells[0].FindControl("creditMultiChecker") as CheckBox;
                        if (cb != null)
                        {
                            cb.Checked = false;
                            cb.Visible = false;
                        }
                        return;
                    }
                }
                // Column 14 is found by position, so reordering the grid columns changes what is
                // tested. If the cell is not blank once the &nbsp; placeholder is removed, the row
                // turns red.
                if (!string.IsNullOrEmpty(e.Row.Cells[14].Text.Replace("&nbsp;", "")))
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }
            }
        }

        protected void RadioButton_CheckedChanged(object sender, EventArgs e)
        {
            foreach (GridViewRow gridViewRow in gridviewTxList.Rows)
            {
                if (gridViewRow.RowType == DataControlRowType.DataRow)
                {
                    CheckBox cb = gridViewRow.Cells[0].FindControl("creditMultiChecker") as CheckBox;
                    if (cb != null)
                    {
                        // Hidden boxes are left alone. Choosing RadioButton2 unchecks every
                        // visible box, because each one takes RadioButton1's state, which is then
                        // false.
                        if (cb.Visible) cb.Checked = RadioButton1.Checked;
                    }
                }
            }
        }

        protected void gridviewTxList_OnPageIndexChanging(object sender, GridViewPageEventArgs e)
        {
            // The new index is set first, and LoadItems rebinds with resetPaging false, so that
            // page is kept.
            gridviewTxList.PageIndex = e.NewPageIndex;
            LoadItems(false);
        }
    }
}
