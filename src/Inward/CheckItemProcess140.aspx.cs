/*
 * Code-behind for an inward EDR item review page, which shows one item's receiver, originator and
 * linked return or notification-of-change details and lets a maker accept or return it. On first
 * load, Page_Load binds the reason list and calls FillEdrInfo with the ID from the query string,
 * which also stores that ID in a hidden field. On a button postback, ProcessEdrItem reads the ID
 * back from that field, reloads the item and checks its status again. When CBS integration is on,
 * it sends a fund-transfer request before marking the item accepted. A CBS failure stops the
 * accept, so the status is only changed after the transfer call returns.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using BankDetail = EFT_Proj.DAL.Entities.BankDetail;

namespace EFT_Proj.Inward
{
    public class CheckItemProcess140 : SecuredPage
    {
        protected HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected UpdatePanel UPCheckItem;
        /// <summary>
        /// Holds the item ID rendered by FillEdrInfo; ProcessEdrItem relies on it because the query
        /// string is not re-read on postback.
        /// </summary>
        protected HtmlInputHidden cheque_id;
        protected HtmlInputHidden role_type;
        protected HtmlInputHidden bank_code;
        protected Label batchno;
        protected Label chequecount;
        protected Label LabelItemType;
        protected Label Label3;
        protected Label LabelTraceNumber;
        protected Label Label4;
        protected Label LabelOriginalTraceNumber;
        protected GridView gridviewReceiver;
        protected GridView gridviewOriginator;
        protected HtmlTable tableReturnEntry;
        protected GridView gridviewReturnGenerated;
        protected GridView gridviewMakerReturn;
        protected HtmlTable tableNOC;
        protected GridView gridviewNOCGenerated;
        protected Label Label1;
        protected DropDownList comboRejectReasons;
        protected Panel PanelDod;
        protected TextBox txtDod;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected Image Image1;
        protected Panel PanelError;
        protected Label labelError;
        protected Button Return;
        protected Button ButtonSendNOC;
        protected Button Accept;

        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        /// <summary>
        /// Only items whose status is in this list, which holds just 0, are treated as actionable,
        /// both when rendering and when processing a button.
        /// </summary>
        private readonly ReadOnlyCollection<int> StatusToCheck = new ReadOnlyCollection<int>(
            new[] { 0 });
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;

        /// <summary>
        /// The branch and application repositories are created over the transaction repository's DB
        /// object, so all three share one data context for this page instance.
        /// </summary>
        protected CheckItemProcess140()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The error panel is hidden at the start of every request, so a message set by
            // ShowMessage lasts for one round trip only.
            PanelError.Visible = false;
            // Without the EDR ID parameter nothing is bound and the grids stay empty.
            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            if (!IsPostBack)
            {
                // A placeholder with code "000" is put first; the Return branch rejects that code
                // as "no reason chosen".
                var reasonList = new List<ReturnReason>
                {
                    new ReturnReason{ Message = "Select a reason", Code="000"}
                };
                reasonList.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                comboRejectReasons.DataSource = reasonList;
                comboRejectReasons.DataBind();
                var trxId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                // FillEdrInfo rebinds the reason list again for a found, actionable item, so this
                // first binding only remains when the item is missing or has an invalid status.
                FillEdrInfo(trxId);
            }
        }

        /// <summary>
        /// Fills two name/value lists for the receiver and originator grids, and binds them at the
        /// end whatever branch was taken. A missing item puts an error row in both grids; an item
        /// with an invalid status puts one only in the receiver grid. canAct starts false and only
        /// becomes true for an original inward item. Any other item type hides the action buttons.
        /// </summary>
        private void FillEdrInfo(long edrInId)
        {
            var receiversData = new List<NameValue>();
            var originatorData = new List<NameValue>();
            chequecount.Text = "";
            var canAct = false;
            var edr = _inTrxRepo.GetSingleTrxWithCBSInfo(edrInId);
            if (edr == null)
            {
                receiversData.Add(new NameValue
                {
                    Name = "Error",
                    Value = "No Item Found; ID=" + edrInId
                });
                originatorData.Add(new NameValue
                {
                    Name = "Error",
                    Value = "No Item Found; ID=" + edrInId
                });
            }
            else if (!StatusToCheck.Any(x => x == edr.Status))
            {
                ButtonSendNOC.Visible = false;
                receiversData.Add(new NameValue
                {
                    Name = "Error",
                    Value = "Invalid Status of Item. Please refresh the item list."
                });
            }
            else
            {
                batchno.Text = "Batch No: " + edr.BatchNumber + " ID= " + edr.BatchInId;
                // Any exception while labelling the item type is caught and ignored, so the rest
                // of the item details still render; an unmatched type leaves the label unchanged.
                try
                {
                    LabelTraceNumber.Text = edr.TraceNumber;
                    switch ((ItemType)edr.ItemType)
                    {
                        case ItemType.In:
                            LabelItemType.Text = "Original Inward Item";
                            canAct = true;
                            break;
                        case ItemType.OR:
                            LabelItemType.Text = "Generated Return for Original Inward Item";
                            break;
                        case ItemType.IDR:
                            LabelItemType.Text = "Inward Dishonoured Return Item from OB";
                            break;
                        case ItemType.OCDR:
                            LabelItemType.Text = "Generated Contested Dishonoured Return";
                            break;
                        case ItemType.ONOC:
                            LabelItemType.Text = "Generated Notification of Change";
                            break;
                        case ItemType.IRNOC:
                            LabelItemType.Text = "Generated Refused Notification of Change";
                            break;
                    }
                }
                catch (Exception)
                {
                }
                cheque_id.Value = edrInId.ToString();
                bank_code.Value = edr.BankCode;
                // The bank is looked up by the first three characters of the receiving routing
                // number; a value shorter than three characters makes Substring throw.
                var tmpBank = _branchRepo.GetBankDetailFromApplication(Application, edr.ReceivingBankRt.Substring(0, 3));
                receiversData.Add(new NameValue { Name = "Bank Name", Value = tmpBank.Name });
                receiversData.Add(new NameValue { Name = "Routing No", Value = edr.ReceivingBankRt });
                receiversData.Add(new NameValue { Name = "Receiver", Value = edr.ReceiverName });
                receiversData.Add(new NameValue { Name = "Service Class", Value = edr.ServiceClassCode });
                receiversData.Add(new NameValue { Name = "A/C Title", Value = edr.AccountTitle });
                receiversData.Add(new NameValue { Name = "Account No", Value = edr.DfiAccountNumber });
                // The balance row is only added for debit items. With CBS integration off, balance
                // stays empty and is shown as "N/A", as it is when the query returns null or
                // throws.
                if (edr.AmountDr > 0.0)
                {
                    string balance = "";
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        try
                        {
                            var response = CbsMiddlewareRepository.QueryBalance(edr.DfiAccountNumber, edr.BranchCode);
                            balance = response != null ? response.AccountBalance.ToString() : "N/A";
                        }
                        catch (Exception)
                        {
                            balance = "N/A";
                        }
                    }
                    receiversData.Add(new NameValue { Name = "Balance", Value = string.IsNullOrEmpty(balance) ? "N/A" : balance });
                }
                // The originator bank uses the same three-character lookup on the originating bank
                // field.
                tmpBank = _branchRepo.GetBankDetailFromApplication(Application, edr.OrigBank.Substring(0, 3));
                originatorData.Add(new NameValue { Name = "Bank Name", Value = tmpBank.Name });
                originatorData.Add(new NameValue { Name = "Short Name", Value = tmpBank.ShortName });
                originatorData.Add(new NameValue { Name = "Company Name", Value = edr.CompanyName });
                originatorData.Add(new NameValue { Name = "CompanyId", Value = edr.CompanyId });
                originatorData.Add(new NameValue { Name = "Payment Info", Value = edr.PaymentInfo });
                originatorData.Add(new NameValue { Name = "AmountCr", Value = edr.AmountCr + " " + edr.CurrencyStr });
                originatorData.Add(new NameValue { Name = "AmountDr", Value = edr.AmountDr + " " + edr.CurrencyStr });
                // Return reasons are read from application state as a dictionary keyed by reason
                // code; indexing it with a code that is not present throws KeyNotFoundException.
                var returnReasons = (Dictionary<string, ReturnReason>)Application[Settings.RETURN_REASONS];
                //Maker Return
                if (!string.IsNullOrEmpty(edr.MakerReturnReason))
                {
                    var returnReason = returnReasons[edr.MakerReturnReason];
                    var increturnReason = new List<NameValue>
                    {
                        new NameValue { Name="Return Reason Code", Value = returnReason.Code},
                        new NameValue { Name="Transaction Type", Value = returnReason.Group},
                        new NameValue { Name="Return Reason", Value = returnReason.Message}
                    };
                    gridviewMakerReturn.DataSource = increturnReason;
                    gridviewMakerReturn.DataBind();
                }
                //Populate Drop Down for Return Reasons
                List<ReturnReason> reasons;
                // For an item with a parent EDR, the list is bound to the contested dishonoured
                // return group with no "000" placeholder, so the Return branch's placeholder check
                // cannot stop it.
                if (edr.ParentEdrIn != null)
                {
                    //DishonorReturn-So show avaliable options to users
                    comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
                    comboRejectReasons.DataBind();
                }
                else
                {
                    reasons = new List<ReturnReason>
                    {
                        new ReturnReason{ Message = "Select a reason", Code="000"}
                    };
                    reasons.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                    comboRejectReasons.DataSource = reasons;
                    comboRejectReasons.DataBind();
                }
                //Return Copy
                var relevantEdrInItems = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);
                if (relevantEdrInItems[ItemType.OR] != 0)
                {
                    tableReturnEntry.Visible = true;
                    var or = _inTrxRepo.GetEdrInById(relevantEdrInItems[ItemType.OR]);
                    // The generated return's stored reason code goes through the same dictionary
                    // as the maker reason, with the same throwing behaviour for an unknown code.
                    var returnReason = returnReasons[or.ReturnReason];
                    var returnGenerated = new List<NameValue>
                    {
                        new NameValue { Name="Return Reason Code", Value = returnReason.Code},
                        new NameValue { Name="Transaction Type", Value = returnReason.Group},
                        new NameValue { Name="Return Reason", Value = returnReason.Message}
                    };
                    gridviewReturnGenerated.DataSource = returnGenerated;
                    gridviewReturnGenerated.DataBind();
                }
                //IDR
                if (relevantEdrInItems[ItemType.IDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }
                //OCDR
                if (relevantEdrInItems[ItemType.OCDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }
                //NOC
                if (relevantEdrInItems[ItemType.ONOC] != 0)
                {
                    tableNOC.Visible = true;
                    var onoc = _inTrxRepo.GetEdrInById(relevantEdrInItems[ItemType.ONOC]);
                    // The change code of the generated NOC is resolved from application data to
                    // get its code and message.
                    var changecode = DALUtilities.GetChangeCodesFromApp(Application, onoc.ChangeCode);
                    var nocGenerated = new List<NameValue>
                    {
                        new NameValue { Name="Change Code", Value = changecode.Code},
                        new NameValue { Name="Message", Value = changecode.Message}
                    };
                    gridviewNOCGenerated.DataSource = nocGenerated;
                    gridviewNOCGenerated.DataBind();
                }
                if (relevantEdrInItems[ItemType.IRNOC] != 0)
                {
                    tableNOC.Visible = true;
                }
                if (!canAct)
                {
                    Return.Visible = false;
                    ButtonSendNOC.Visible = false;
                    Accept.Visible = false;
                }
            }
            //Now Bind the above list to grids
            gridviewReceiver.DataSource = receiversData;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = originatorData;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Handles both action buttons, chosen by button ID. The item is reloaded from the
        /// repository, so a status changed since the page rendered is caught. Already-accepted and
        /// already-returned items get their own messages before the general status check, and only
        /// original inward items may be processed. Any exception not caught inside is shown as its
        /// message.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                var btn = (Button)(sender);
                var edrInId = Convert.ToInt64(cheque_id.Value);
                var edrIn = _inTrxRepo.GetEdrInById(edrInId);
                if (edrIn == null)
                {
                    ShowMessage(true, "Item not found.");
                    return;
                }
                // These specific checks come before the StatusToCheck test so the user sees why
                // the item can no longer be processed rather than the generic invalid-status text.
                if (edrIn.Status == (int)EFTInStatus.InwardMakerAccepted)
                {
                    ShowMessage(true, "Item already Accepted.");
                    return;
                }
                if (edrIn.Status == (int)EFTInStatus.InwardMakerReturned)
                {
                    ShowMessage(true, "Item already marked as Return.");
                    return;
                }
                if (!StatusToCheck.Any(x => x == edrIn.Status))
                {
                    ShowMessage(true, "Invalid Status of Item. Please refresh the item list.");
                    return;
                }
                if ((ItemType)edrIn.ItemType != ItemType.In)
                {
                    ShowMessage(true, "No action allowed for this item.");
                    return;
                }
                if (btn.ID == "Accept")
                {
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        // The transfer direction follows the amount side. For example, with
                        // AmountDr 500 the request carries amount 500, debits the customer's DFI
                        // account and credits the GL account; for a credit item, AmountCr is moved
                        // from the GL account into the customer account.
                        var isCbDestined = edrIn.AmountDr > 0;
                        var gl = CommonUtils.GetGlAccount140(edrIn.BatchIn.Currency);
                        // Without a GL account for the batch currency, no transfer is attempted
                        // and the status is left unchanged.
                        if (gl == null || string.IsNullOrEmpty(gl.GlAccountNumber))
                        {
                            ShowMessage(true, "No Gl Account found for CBS.");
                            return;
                        }
                        try
                        {
                            var fundTransferRequest = new TallatorCbsFtRequest();
                            var bankList = DALUtilities.GetBankListFromApplication(Application);
                            // The session's branch ID is parsed here; a missing session value
                            // makes ToString or Parse throw, and the outer catch shows that
                            // message.
                            var branch = _branchRepo.GetBranchById(long.Parse(Session["branch_id"].ToString()));
                            fundTransferRequest.Amount = isCbDestined ? edrIn.AmountDr : edrIn.AmountCr;
                            fundTransferRequest.AccountTransactionCode = edrIn.TransactionCode.ToString();
                            fundTransferRequest.CallerTraceIdId = edrIn.EdrInId.ToString();
                            fundTransferRequest.ChargeAmount = 0.0;
                            fundTransferRequest.ChequeNo = edrIn.EdrInId.ToString();
                            fundTransferRequest.ClearingSession =
                                Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.ClearingSession.NORMAL;
                            fundTransferRequest.CreditAccount = isCbDestined ? gl.GlAccountNumber : edrIn.DfiAccountNumber;
                            fundTransferRequest.DebitAccount = isCbDestined ? edrIn.DfiAccountNumber : gl.GlAccountNumber;
                            fundTransferRequest.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency)edrIn.BatchIn.Currency);
                            fundTransferRequest.InstrumentRoutingNumber = edrIn.Branch.RoutingNumber;
                            fundTransferRequest.InternalBranchCode = branch.RoutingNumber;
                            fundTransferRequest.IsChargeApplicable = false;
                            fundTransferRequest.IsForeginCurrencyItem =
                                CommonUtils.IsForeginCurrency(fundTransferRequest.CurrencyName);
                            fundTransferRequest.IssueDate = edrIn.SettlementDate;
                            var remoteBankShortName = bankList[Settings.GetOwnBank()].ShortName;
                            fundTransferRequest.IssuingOrPresentingBankName = edrIn.Branch.Bank.ShortName;
                            fundTransferRequest.SettlementDateTime = edrIn.SettlementDate;
                            // If this call throws, the catch below returns before the status
                            // update, so the item stays in its actionable state and can be tried
                            // again.
                            CbsMiddlewareRepository.SendInwardFtRequest(fundTransferRequest);
                        }
                        catch (Exception ex)
                        {
                            ShowMessage(true, "Problem in CBS ::: " + ex.Message);
                            return;
                        }
                    }
                    // Reached with CBS integration off, or after the transfer request has
                    // returned; the accept is then written and logged under the current user.
                    _inTrxRepo.UpdateEdrStatus(edrIn, EFTInStatus.InwardMakerAccepted);
                    _inTrxRepo.AddLog(edrInId + ": Honored", ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item is accepted.");
                }
                else if (btn.ID == "Return")
                {
                    // "000" is the value of the placeholder entry added to the reason list.
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }
                    var dateOfDeath = DateTime.MinValue;
                    // Reason codes R14 and R15 need a date of death; the same two codes make the
                    // date panel visible in ddlRejectChanged.
                    if (comboRejectReasons.SelectedValue.Equals("R14") || comboRejectReasons.SelectedValue.Equals("R15"))
                    {
                        dateOfDeath = dateOfDeath.getDateFromString(txtDod.Text);
                        // A parse result equal to DateTime.MinValue is treated as no date given
                        // and blocks the return.
                        if (dateOfDeath == DateTime.MinValue)
                        {
                            ShowMessage(true, "Date of Death Required");
                            return;
                        }
                    }
                    int index = 1;
                    var isParseBatchSuccess = true;
                    if (!isParseBatchSuccess || index < 1)
                    {
                        ShowMessage(true, "Invalid Advice No.");
                        return;
                    }
                    // The selected reason code, the date of death (MinValue when not required) and
                    // the index are stored with the returned status.
                    _inTrxRepo.UpdateEdrStatus(edrInId, EFTInStatus.InwardMakerReturned, comboRejectReasons.SelectedValue,
                        dateOfDeath, index);
                    // The log entry uses the reason's display text, not its code.
                    _inTrxRepo.AddLog(edrInId + ": " + comboRejectReasons.SelectedItem.Text,
                        ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item marked as return.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        /// <summary>
        /// Every call shown passes true, so the panel is made visible with the given text;
        /// Page_Load hides it again on the next request.
        /// </summary>
        private void ShowMessage(bool isVisible, String message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Postback handler for the reason list; it shows the date-of-death input only while R14 or
        /// R15 is selected, matching the check in the Return branch.
        /// </summary>
        protected void ddlRejectChanged(object sender, EventArgs e)
        {
            if (comboRejectReasons.SelectedValue.Equals("R14") || comboRejectReasons.SelectedValue.Equals("R15"))
            {
                PanelDod.Visible = true;
            }
            else
            {
                PanelDod.Visible = false;
            }
        }

    }
}
