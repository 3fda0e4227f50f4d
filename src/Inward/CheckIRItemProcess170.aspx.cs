/*
 * Shows one inward return (IR) item, chosen by the EDR id in the query string, and lets the user
 * mark it as a dishonored return, with a CBS credit step first when one is pending. FillEdrInfo
 * refuses items that are missing or are not unprocessed IR items. When outward CBS integration is
 * on and the parent has a positive AmountCr not yet marked ReturnProcessed, it shows ProcessCBS
 * and hides the reason dropdown and Return. ProcessCBS_Click posts the transfer through
 * CbsMiddlewareRepository170, stores the returned transaction id, mails the original sender and
 * then reveals Return. ProcessEdrItem validates the input and updates the status, as the Return
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Extra;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Mailer;
using EFT_Proj.Utilities;
using Settings = EFT_Proj.Utilities.Settings;

namespace EFT_Proj.Inward
{
    public partial class CheckIRItemProcess170 : SecuredPage
    {
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;

        protected CheckIRItemProcess170()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Reset on every request. Page_Load runs before the click handlers, so only messages
            // from this request appear.
            PanelError.Visible = false;

            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            if (IsPostBack) return;


            // The 000 placeholder makes an untouched dropdown fail ProcessEdrItem's check.
            // FillEdrInfo replaces this list only when the item passes its checks.
            var returnReasons = new List<ReturnReason> { new ReturnReason { Message = "Select a reason", Code = "000" } };
            returnReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
            comboRejectReasons.DataSource = returnReasons;
            comboRejectReasons.DataBind();


            // A non-numeric id makes Convert.ToInt64 throw here, before FillEdrInfo runs.
            var edrOutId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
            FillEdrInfo(edrOutId);
        }


        /// <summary>
        /// Checks the item first; a missing or already processed item gets a message, loses the
        /// reason dropdown and Return, and nothing is bound. Otherwise it decides whether the CBS
        /// step is pending, then fills both grids and rebinds the reasons.
        /// </summary>
        private void FillEdrInfo(long edrOutId)
        {
            var infos = new List<NameValue>();
            var originatorInfos = new List<NameValue>();

            chequecount.Text = "";
            var edrOut = _inTrxRepo.GetSingleTrxOut(edrOutId);

            if (edrOut == null)
            {
                ShowMessage(true, "Item not found.");
                ReturnReasonDD.Visible = Return.Visible = false;
                return;
            }

            // Uses the same state test as both click handlers, so an item they would refuse is
            // never offered.
            if (edrOut.ItemType != (int)ItemType.IR || edrOut.Status != (int)EDROutStatus.Unprocessed)
            {
                ShowMessage(true, "Item already processed. Please refresh item list.");
                ReturnReasonDD.Visible = Return.Visible = false;
                return;
            }

            EdrBatchOut edfOriginal = null;
            // With no parent id the message below is shown, but the page still renders, and the
            // dropdown and Return keep their markup visibility.
            if (edrOut.ParentEdrOut != null)
            {
                edfOriginal = _inTrxRepo.GetSingleTrxOut(edrOut.ParentEdrOut.Value);

            // The CBS step is offered only when integration is on, the parent was found, its
            // AmountCr is above zero and its extra record is absent or not ReturnProcessed. An
            // AmountCr of 0 or a ReturnProcessed record skips the step.
            if (Settings.NeedCBSIntegrationOutward && edfOriginal != null)
            {
                var extraItem = _inTrxRepo.GetEdroutExtraItemById(edfOriginal.EdrOutId);
                if ((extraItem == null || !extraItem.ReturnProcessed) && edfOriginal.AmountCr > 0)
                {
                    ProcessCBS.Visible = true;
                }
            }

            // Return and the reason dropdown are visible exactly when ProcessCBS is hidden, so the
            // dishonor can be chosen only after the CBS step or when none is needed. If the parent
            // lookup returned null, they are shown.
            ReturnReasonDD.Visible = Return.Visible = !ProcessCBS.Visible;
            }
            else
            {
                ShowMessage(true, "Parent Item not found.");
            }


            batchno.Text = "Batch No: " + edrOut.BatchNumberOut + " ID= " + edrOut.BatchOutId;
            try
            {
                LabelTraceNumber.Text = edrOut.TraceNumber;
                var itemType = (ItemType)edrOut.ItemType;
                if (itemType == ItemType.IR)
                {
                    LabelItemType.Text = "Inward Return Item";
                }
                else
                {
                    LabelItemType.Text = "Unknown";
                }
            }
            catch (Exception)
            {
            }

            LabelT24TxID.Text = edrOut.FtNo;

            // Kept in the hidden field so both click handlers can find the item on postback.
            cheque_id.Value = edrOutId.ToString();

            // Substring needs at least three characters in the routing number, and also in
            // OrigBank below, or it throws.
            var detailFromApplication = _branchRepo.GetBankDetailFromApplication(Application, edrOut.ReceivingBankRt.Substring(0, 3));
            infos.Add(new NameValue { Name = "Bank Name", Value = detailFromApplication.Name });
            infos.Add(new NameValue { Name = "Routing No", Value = edrOut.ReceivingBankRt });
            infos.Add(new NameValue { Name = "Receiver", Value = edrOut.ReceiverName });
            infos.Add(new NameValue { Name = "Service Class", Value = edrOut.ServiceClassCode });
            infos.Add(new NameValue { Name = "Account No", Value = edrOut.DfiAccountNumber });
            if (edfOriginal != null)
                infos.Add(new NameValue { Name = "Original Settlement Date", Value = edfOriginal.SettlementDate.ToString("dd-MMM-yyyy") });

            detailFromApplication = _branchRepo.GetBankDetailFromApplication(Application, edrOut.OrigBank.Substring(0, 3));
            originatorInfos.Add(new NameValue { Name = "Bank Name", Value = detailFromApplication.Name });
            originatorInfos.Add(new NameValue { Name = "Short Name", Value = detailFromApplication.ShortName });
            originatorInfos.Add(new NameValue { Name = "Company Name", Value = edrOut.CompanyName });
            originatorInfos.Add(new NameValue { Name = "CompanyId", Value = edrOut.CompanyId });

            originatorInfos.Add(new NameValue { Name = "Payment Info", Value = edrOut.PaymentInfo });
            originatorInfos.Add(new NameValue { Name = "AmountCr", Value = edrOut.AmountCr + "" });
            originatorInfos.Add(new NameValue { Name = "AmountDr", Value = edrOut.AmountDr + "" });

            // Replaces the Page_Load list with the dishonoured-return group and keeps the
            // placeholder first.
            var returnReasons = new List<ReturnReason> { new ReturnReason { Message = "Select a reason", Code = "000" } };
            returnReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("OB AUTOMATED DISHONOURED RETURN ENTRIES"));
            comboRejectReasons.DataSource = returnReasons;
            comboRejectReasons.DataBind();

            gridviewReceiver.DataSource = infos;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = originatorInfos;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Handles only the button with ID "Return". Exceptions, including a bad hidden id, are
        /// caught and shown as the message.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                var control = (Button)sender;
                var chequeId = Convert.ToInt64(cheque_id.Value);

                if (control.ID == "Return")
                {
                    // Re-reads the item so a stale page cannot dishonor an item that has already
                    // changed status.
                    var item = _inTrxRepo.GetSingleTrxOut(chequeId);
                    if (item == null || item.ItemType != (int)ItemType.IR || item.Status != (int)EDROutStatus.Unprocessed)
                    {
                        ShowMessage(true, "Item already processed. Please refresh item list.");
                        return;
                    }

                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    var fieldErrors = "";

                    if (comboRejectReasons.SelectedValue == "R69")
                    {
                        fieldErrors = GetFieldErrors();
                        if (string.IsNullOrWhiteSpace(fieldErrors))
                        {
                            ShowMessage(true, "Please select at least one Field Error.");
                            return;
                        }
                    }

                    int autoDishonorAdvice;
                    // Accepts only an int of 1 or more: "7" passes, while "0" and "x" fail.
                    var isValidAdvice = int.TryParse(tbAdviceNo.TrimmedText(), out autoDishonorAdvice);
                    if (!isValidAdvice || autoDishonorAdvice < 1)
                    {
                        ShowMessage(true, "Invalid Advice No.");
                        return;
                    }

                    _inTrxRepo.UpdateEdrOutStatus(chequeId, EDROutStatus.IRDoshonored, comboRejectReasons.SelectedValue, fieldErrors, autoDishonorAdvice);
                    ShowMessage(true, "IR Item marked as 'Dishonored return'.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Joins the codes of the checked boxes with '*' in box order, e.g. boxes 2, 3 and 7 give
        /// "02*03*07".
        /// </summary>
        private string GetFieldErrors()
        {
            var errors = new List<string>();

            if (CheckBox1.Checked)
                errors.Add("01");
            if (CheckBox2.Checked)
                errors.Add("02");
            if (CheckBox3.Checked)
                errors.Add("03");
            if (CheckBox4.Checked)
                errors.Add("04");
            if (CheckBox5.Checked)
                errors.Add("05");
            if (CheckBox6.Checked)
                errors.Add("06");
            if (CheckBox7.Checked)
                errors.Add("07");

            return string.Join("*", errors.ToArray());
        }

        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        protected void comboRejectReasons_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            FieldErrors.Visible = comboRejectReasons.SelectedValue == "R69";
        }

        /// <summary>
        /// Posts the parent's credit through the CBS middleware, records the result and mails the
        /// sender. A missing parent record, an AmountCr of zero or less, or integration switched
        /// off ends the handler with no message. This handler has no catch block.
        /// </summary>
        protected void ProcessCBS_Click(object sender, EventArgs e)
        {
            var control = (Button)sender;
            var chequeId = Convert.ToInt64(cheque_id.Value);
            var trx = _inTrxRepo.GetSingleTrxOut(chequeId);

            if (trx == null || trx.ItemType != (int)ItemType.IR || trx.Status != (int)EDROutStatus.Unprocessed)
            {
                ShowMessage(true, "Item already processed. Please refresh item list.");
                return;
            }

            // Gives a separate message so that a missing parent id is not reported as an already
            // processed item.
            if (trx.ParentEdrOut == null)
            {
                ShowMessage(true, "Parent Item Not Found.");
                return;
            }

            EdrBatchOut edfOriginal = null;
            if (trx.ParentEdrOut != null)
            {
                edfOriginal = _inTrxRepo.GetSingleTrxOut(trx.ParentEdrOut.Value);

                if (edfOriginal == null)
                {
                    return;
                }

                if (edfOriginal.AmountCr <= 0)
                {
                    return; 
                }

                if (Settings.NeedCBSIntegrationOutward)
                {
                    var existingExtra = _inTrxRepo.GetEdroutExtraItemById(edfOriginal.EdrOutId);
                    // Re-checks the flag FillEdrInfo used to offer the button, so a stale page
                    // cannot post the credit once the parent's extra record is ReturnProcessed.
                    if (existingExtra != null && existingExtra.ReturnProcessed)
                    {
                        ShowMessage(true, "Item already processed. Please refresh item list.");
                        return;
                    }

                    var paymentDetails = "EFT Return TXN";
                    // The debit account is the GL account found for the parent's currency under
                    // the CashAccountInTbtLcy rule. Its CompanyId also becomes the request's
                    // branch or company.
                    var gc = CommonUtils.GetGlAccount170(edfOriginal.Currency, (int)T24Structure.PrimaryGlIdentificationRules.CashAccountInTbtLcy);
                    if (gc == null || string.IsNullOrEmpty(gc.GlAccountNumber))
                    {
                        ShowMessage(true, "No Gl Account found for Parent Item : " + edfOriginal.EdrOutId);
                        return;
                    }

                    // Debits that GL account and credits the parent's AccountFrom with the
                    // parent's AmountCr in two-decimal form, e.g. 1500.5 becomes "1500.50" with
                    // the current culture's separator. The currency enum name is sent as text, and
                    // no charge is applied.
                    var model = new CbsFtRequestModel
                    {
                        FtVersion = Settings.T_FtVersionZero,
                        FtMode = "0",
                        DebitAccount = gc.GlAccountNumber,
                        CreditAccount = edfOriginal.AccountFrom,
                        txId = edfOriginal.TraceNumber,
                        CBSBranchOrCompanyId = gc.CompanyId,
                        CurrencyName = ((Currency)edfOriginal.Currency).ToString(),
                        Amount = edfOriginal.AmountCr.ToString("0.00"),
                        PaymentDetailsOrInfo = paymentDetails,
                        t24TxId = null,
                        IncludeChargeParams = false,
                        ShouldCharge = false,
                        TraceNumber = edfOriginal.TraceNumber,
                        BankName = edfOriginal.RecvBankName,
                        OtherBranch = edfOriginal.RecvBranchName,
                        Account = edfOriginal.DfiAccountNumber,
                        Name = edfOriginal.ReceiverName,
                        IsInward = false,
                        IsOneToMany = false
                    };
                

                // Sends the same model twice: first with FtMode "0", then, only if that succeeds,
                // with FtMode "1". A failure at either call shows the middleware's error and stops
                // before any local update.
                var response = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(model);
                if (!response.Success)
                {
                    ShowMessage(true, response.ErrorMessage);
                    return;
                }

                model.FtMode = "1";
                response = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(model);
                if (!response.Success)
                {
                    ShowMessage(true, response.ErrorMessage);
                    return;
                }

                var sendErrormail = false;
                var stringMessage = "";
                // Stores the second response's T24TxId against the parent. The out values say
                // whether an error message must follow the mail.
                _inTrxRepo.UpdateEdrOutCbsTxIdParking(edfOriginal.EdrOutId, response.T24TxId, out sendErrormail, out stringMessage);

                // Read after the update so the mail uses the current extra record's SenderEmail;
                // with no record the address is empty.
                var extraItem = _inTrxRepo.GetEdroutExtraItemById(edfOriginal.EdrOutId);

                // The mail goes out whatever sendErrormail holds, built from the parent's receiver
                // and amount details and the CBS transaction id.
                MailDistributor.SendMailToSpecific(new MailingModel
                {
                    TransactionId = model.txId,
                    BankName = edfOriginal.RecvBankName,
                    BranchName = edfOriginal.RecvBranchName,
                    TransactionReceiverName = edfOriginal.ReceiverName,
                    TransectionAccountNumber = edfOriginal.DfiAccountNumber,
                    TransactionReference = response.T24TxId,
                    InitiationDate = edfOriginal.CreationDate,
                    TransactionAmount = edfOriginal.AmountCr,
                    TransactionCurrency = edfOriginal.Currency,
                    TransactionPaymentInfo = edfOriginal.PaymentInfo,
                    MailReceiverName = edfOriginal.SenderName,
                    MailReceiverAccountNumber = edfOriginal.AccountFrom,
                    MailReceiverEmailAddress = extraItem == null ? "" : extraItem.SenderEmail
                }, UserId, MailingType.SenderInRetCredit);

                    // Both branches make the same extra-data call and hide ProcessCBS. Only the
                    // success branch reveals Return, so after an error the dishonor stays
                    // unavailable on this page.
                    if (sendErrormail)
                    {
                        _inTrxRepo.AddOrUpdateEdrOutExtraDataById(edfOriginal.EdrOutId, true);
                        ProcessCBS.Visible = false;
                        ShowMessage(true, "Error: "+ stringMessage);
                        return;
                    }
                    else
                    {
                        _inTrxRepo.AddOrUpdateEdrOutExtraDataById(edfOriginal.EdrOutId, true);
                        ProcessCBS.Visible = false;
                        Return.Visible = true;
                        ShowMessage(true, "CBS Transaction Success.");
                    }
                return;
                }

                
            }
        }
    }
}
