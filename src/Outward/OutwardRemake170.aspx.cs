/*
 * Lets a maker reopen outward batches held in remake status, correct their items and send the
 * batch on. On first load PageStart either resumes a batch this user already holds locked in
 * MakerRemake status or lists the branch's unlocked ones; LockBatchForChecker locks one, after
 * which LoadItemsAndBatchDetails shows its header and remake items. EditItem fills the item form,
 * btUpdateItem_Click validates and saves it through UpdateEdrOut, which can also post credit items
 * to the core banking middleware, and ButtonYes_Click finalizes the whole batch. The batch id
 * travels between postbacks in LabelBatchID, and the item id in labelItemID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Extra;

namespace EFT_Proj.Outward
{
    public partial class OutwardRemake170 : SecuredPage
    {
        /// <summary>
        /// The other repositories are created from this one's DB in the constructor, and the page
        /// saves only through batchRepo.SaveChanges.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;
        ApplicationRepository appRepo;
        /// <summary>
        /// Set only in FillBatchDetails from the batch's Secc and ServiceClassCode; as an instance
        /// field it is rebuilt on each request that loads batch details rather than kept across
        /// postbacks.
        /// </summary>
        IEnumerable<TransactionDetail> transactionCodeList;

        protected OutwardRemake170()
        {
            // Passing batchRepo.DB puts branchRepo and appRepo on the same DB object as batchRepo.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Labels and panels are initialised only on the first request; postbacks keep them
            // through view state and leave the event handlers to decide what is shown.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);
                lbMaxSenderAcc.Text = Settings.OutSenderAcc;
                lbMaxSenderName.Text = Settings.OutSenderName;
                PageStart();
            }
        }

        private void PageStart()
        {
            // If the user already holds a batch locked in MakerRemake status, its items are shown
            // instead of the free list, so a fresh visit resumes the open batch.
            var lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerRemake);
            if (lockedBatch == null)
            {
                LoadRemakeBatches();
            }
            else
            {
                LoadItemsAndBatchDetails(lockedBatch.BatchOutId);
            }
        }

        /// <summary>
        /// edit edr_out item
        /// </summary>
        protected void EditItem(object sender, EventArgs e)
        {
            try
            {
                LinkButton lb = (LinkButton)sender;
                // The id comes from the hidden field in the same grid row as the clicked link, so
                // the link must share a naming container with hdEdrOutId.
                var filldId = (HiddenField)lb.Parent.FindControl("hdEdrOutId");

                var edrOutid = Convert.ToInt64(filldId.Value);
                var lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerRemake);
                var edrOutItem = batchRepo.GetEdrOutById(edrOutid);
                // The item is shown only if it belongs to the batch this user currently holds in
                // MakerRemake; an id posted for any other batch, or when no batch is locked, is
                // refused.
                if (lockedBatch == null || edrOutItem == null || edrOutItem.BatchOutIdFK != lockedBatch.BatchOutId)
                {
                    ShowMessage(true, "Item not found in the locked batch.");
                    return;
                }
                FillItemDetails(edrOutid);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void LockBatchForChecker(Object sender, EventArgs e)
        {
            try
            {
                LinkButton lb = (LinkButton)sender;
                var fg = (HiddenField)lb.Parent.FindControl("hdBatchID");
                var batchid = Convert.ToInt64(fg.Value);

                // MakerCanCheck is compared as text: only the exact value "false" enforces the
                // checker-access test, and any other value, such as "False", skips it.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchid, ActionType.Outward_Check, UserName))
                {
                    ShowMessage(true, "Sorry! You can't remake this batch.");
                    return;
                }

                BatchOut bout = batchRepo.GetBatchOutById(batchid);
                // The maker limit is looked up by the name of the batch's Currency enum value and
                // passed, with MakerCheckerLimit, to the lock call, whose failure message counts
                // an exceeded limit among its causes.
                var limit = UserLimitValue(((Currency)bout.Currency).ToString());
                decimal txLimit = limit.MakerLimit;

                if (batchRepo.LockOutwardBatch(batchid, UserName, BatchOutStatus.MakerRemake, (double)txLimit, Settings.MakerCheckerLimit))
                {
                    ShowMessage(true, "Successfully Locked.");
                    LoadItemsAndBatchDetails(batchid);
                }
                else
                {
                    ShowMessage(true, "Locking Failed. Already Locked or Limit Exceeded or Not Found.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, "Locking Failed: " + ex.Message);
            }
        }

        /// <summary>
        /// button Finalize Batch
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // The batch id is read back from LabelBatchID, which FillBatchDetails set when the
            // batch was loaded.
            long batchId = Convert.ToInt64(LabelBatchID.Text);
            string errMsg = "";
            if (batchRepo.FinalizeRemakeBatch(batchId, out errMsg))
            {
                // The log entry and the page reset happen only on success; on failure the batch
                // stays open and errMsg explains why.
                batchRepo.AddLog(batchId + "", ActionType.Outward_Make, UserName);
                PageStart();
            }
            // showConfirmation clears the message panel, so it must run before ShowMessage or
            // errMsg would be hidden again.
            showConfirmation(false, true);
            ShowMessage(true, errMsg);
        }

        protected void ButtonNo_Click(object sender, EventArgs e)
        {
            showConfirmation(false, true);
        }

        /// <summary>
        /// The first click only opens the confirmation panel and hides this button; ButtonYes_Click
        /// or ButtonNo_Click then closes the panel and shows the button again.
        /// </summary>
        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            showConfirmation(true, false);
        }

        /// <summary>
        /// Full reload after a lock or on resume: binds the remake items, refreshes the header
        /// fields and the transaction code list, switches to the items panel and hides the item
        /// form.
        /// </summary>
        private void LoadItemsAndBatchDetails(long batchid)
        {
            BatchOut bout;
            var items = batchRepo.GetItemsOfABatch(batchid, EDROutStatus.Remake, out bout);

            gridviewItems.DataBindShortcut(items);
            FillBatchDetails(bout);
            showPanels(false, true);
            CleartemDetails();
        }

        /// <summary>
        /// Lighter reload used after an item update: rebinds only the items and leaves the batch
        /// header and transaction code dropdown as they are.
        /// </summary>
        private void LoadItems(string batchid)
        {
            BatchOut bout;
            var items = batchRepo.GetItemsOfABatch(Convert.ToInt64(batchid), EDROutStatus.Remake, out bout);

            gridviewItems.DataBindShortcut(items);
            showPanels(false, true);
            CleartemDetails();
        }

        private void FillBatchDetails(BatchOut batchOut)
        {
            if (batchOut == null)
                return;

            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            tbDiscData.Text = batchOut.CompanyDiscretionaryData;
            tbDescription.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelCompanyName.Text = batchOut.CompanyName;

            // Maps the service class to an application type for the transaction code lookup: "225"
            // gives 1, "220" gives 2, and any other code gives 0.
            int applicationType = 0;
            if (batchOut.ServiceClassCode == "225")
            {
                applicationType = 1;
            }
            else if (batchOut.ServiceClassCode == "220")
            {
                applicationType = 2;
            }
            // Enum.Parse is case-insensitive here; a Secc with no matching EftSecCode member
            // throws ArgumentException, and a null Secc throws ArgumentNullException.
            transactionCodeList = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)Enum.Parse(typeof(EftSecCode), batchOut.Secc, true), applicationType);

            ddlTransectionType.DataBindShortcut(transactionCodeList, "Details", "Code");
        }

        private void FillItemDetails(long edrOutid)
        {
            EdrOut item = batchRepo.GetItemDetails(edrOutid);

            // An item holds one side only, so the non-zero amount is shown: AmountCr 0 and
            // AmountDr 250 displays 250, and if both are 0 then AmountDr's 0 is shown.
            tbAmount.Text = item.AmountCr == 0 ? item.AmountDr.ToString() : item.AmountCr.ToString();
            tbPaymentInfo.Text = item.PaymentInfo;
            tbRcvAccountNum.Text = item.DfiAccountNumber;
            tbRcvId.Text = item.ReceiverId;
            tbRcvName.Text = item.ReceiverName;
            labelItemID.Text = item.EdrOutId.ToString();
            labelTrace.Text = item.TraceNumber;
            // Written as branch, colon, routing number, the format UpdateEdrOut splits on ':' to
            // read them back, e.g. "Main:123456789".
            tbReceiveBankBranch.Text = item.RecvBranchName + ":" + item.ReceivingBankRt;
            ddlTransectionType.DropdownSelect(item.TransactionCode.ToString(), "");
            LabelSenderName.Text = item.SenderName ?? "";
            LabelSenderAcc.Text = item.AccountFrom ?? "";

            FsRemakeForm.Visible = true;
        }

        /// <summary>
        /// Empties the item form and hides it; the transaction type dropdown and the receiver bank
        /// text keep their values.
        /// </summary>
        private void CleartemDetails()
        {
            tbAmount.Text = "";
            tbPaymentInfo.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvId.Text = "";
            tbRcvName.Text = "";
            labelItemID.Text = "";
            labelTrace.Text = "";

            LabelSenderAcc.Text = LabelSenderName.Text = "";
            FsRemakeForm.Visible = false;
        }

        private void LoadRemakeBatches()
        {
            // Lists only batches of the user's branch that are in MakerRemake status and not
            // locked.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetUnlockedOutBatchWithStatus(BranchId, BatchOutStatus.MakerRemake));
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

        /// <summary>
        /// Any confirmation change also hides the current message, so callers that want a message
        /// must set it afterwards.
        /// </summary>
        private void showConfirmation(bool showConf, bool showFinalButton)
        {
            ShowMessage(false, "");
            PanelConfirmation.Visible = showConf;
            ButtonUpdateBatch.Visible = showFinalButton;
        }

        protected void btClose_Click(object sender, EventArgs e)
        {
            CleartemDetails();
        }

        protected void btUpdateItem_Click(object sender, EventArgs e)
        {
            try
            {
                // The item list is rebound only after a successful save; a validation or CBS error
                // skips the reload and leaves the form as it was, with the message shown.
                UpdateEdrOut();
                LoadItems(LabelBatchID.Text);
                CleartemDetails();
                FsRemakeForm.Visible = false;
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Validates the item form, writes it into the EdrOut entity, posts credit items to CBS
        /// when that integration is on, and then saves. Each failed check throws for
        /// btUpdateItem_Click to display, and SaveChanges in this method is reached only when every
        /// earlier step succeeded.
        /// </summary>
        protected void UpdateEdrOut()
        {
            int addendaCount = 0;
            int addendaIndicator = 0;
            // Any payment text marks the item as carrying one addenda record; empty text gives an
            // indicator and count of 0.
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                addendaIndicator = 1;
                addendaCount = 1;
            }
            var edrOut = batchRepo.GetEdrOutById(Convert.ToInt64(labelItemID.Text));

            string rcvBranch = "";
            string rcvRoutingNumber = "";

            try
            {
                // For "Main Branch:123456789" the branch is "Main Branch" and the routing number
                // "123456789"; text without a colon yields the whole text for both, which must
                // then pass the check digit and branch checks below.
                rcvBranch = tbReceiveBankBranch.Text.Split(':').FirstOrDefault();
                rcvRoutingNumber = tbReceiveBankBranch.Text.Split(':').LastOrDefault();
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            if (string.IsNullOrWhiteSpace(rcvRoutingNumber) || string.IsNullOrWhiteSpace(rcvBranch))
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

            // Transfers to the page's own bank are refused: a routing number starting with the
            // own-bank prefix from Settings throws.
            if (rcvRoutingNumber.StartsWith(Settings.GetOwnBank()))
                throw new Exception("Please select another Bank");

            if (!DALUtilities.VerifyCheckDigit(rcvRoutingNumber))
                throw new Exception("Invalid Receiver Routing No: " + rcvRoutingNumber);

            if (!batchRepo.CheckRecvBranch(rcvRoutingNumber, rcvBranch))
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

            var banks = (Dictionary<string, BankDetail>)Application["bank_details"];
            // The first three characters of the routing number key the bank table cached in
            // Application; a prefix missing from the table throws KeyNotFoundException, which is
            // reported like the other errors.
            var rcvBank = banks[rcvRoutingNumber.Substring(0, 3)].ShortName;

            // The debit flag of the selected transaction code decides which amount field is
            // filled, and the other is set to 0 so the item keeps one side, e.g. a debit code with
            // "150.50" gives AmountDr 150.5 and AmountCr 0.
            bool isDebit = DALUtilities.IsDebit(ddlTransectionType.SelectedValue, Application);
            if (isDebit)
            {
                try
                {
                    edrOut.AmountDr = Convert.ToDouble(tbAmount.Text);
                    if (edrOut.AmountDr <= 0)
                        throw new Exception("Invalid Amount: must be > 0");
                    edrOut.AmountCr = 0;
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
            }
            else
            {
                try
                {
                    edrOut.AmountCr = Convert.ToDouble(tbAmount.Text);
                    if (edrOut.AmountCr <= 0)
                        throw new Exception("Invalid Amount: must be > 0");
                    edrOut.AmountDr = 0;
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
            }
            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                throw new Exception("Required Field Missing: Receiver Account No");

            if (string.IsNullOrWhiteSpace(tbRcvName.Text))
                throw new Exception("Required Field Missing: Receiver Name");

            if (string.IsNullOrWhiteSpace(tbRcvId.Text))
                throw new Exception("Required Field Missing: Receiver ID");

            edrOut.DfiAccountNumber = tbRcvAccountNum.Text;
            edrOut.ReceivingBankRt = rcvRoutingNumber;
            edrOut.RecvBankName = rcvBank;
            edrOut.RecvBranchName = rcvBranch;
            edrOut.AdrCount = addendaCount;
            edrOut.AdrIndicator = addendaIndicator;
            // A corrected item is set to Finalized, so it no longer matches the Remake status the
            // item grid is loaded with.
            edrOut.Status = (int)EDROutStatus.Finalized;
            edrOut.TransactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            edrOut.ReceiverId = tbRcvId.Text;
            edrOut.ReceiverName = tbRcvName.Text;
            // The sender prefix is added once: with SenderName "X" the prefix is "Sender X: ",
            // text "Sender X: rent" is stripped to "rent" and rebuilt as "Sender X: rent", so
            // editing an item twice does not repeat it.
            var senderPrefix = "Sender " + edrOut.SenderName + ": ";
            var userPayInfo = tbPaymentInfo.Text.StartsWith(senderPrefix) ? tbPaymentInfo.Text.Substring(senderPrefix.Length) : tbPaymentInfo.Text;
            var payInfo = (senderPrefix + userPayInfo).subStringOurs(80);
            edrOut.PaymentInfo = payInfo;
            edrOut.CreationDate = DateTime.Now;
            // A new trace number is drawn on every update, before the CBS request below uses it as
            // both txId and TraceNumber.
            edrOut.TraceNumber = batchRepo.GetTraceNumber();

            // Only credit items go to CBS, and only when outward integration is enabled; debit
            // items are saved without it.
            if (Settings.NeedCBSIntegrationOutward && !isDebit)     //CBS integration
            {
                int currency = edrOut.BatchOut.Currency;
                GlAccount creditedGl = CommonUtils.GetGlAccount170(currency, 1);

                if (creditedGl == null || string.IsNullOrEmpty(creditedGl.GlAccountNumber))
                    throw new Exception("No Gl Account found for CBS.");

                try
                {
                    // PaymentDetailsOrInfo takes the raw text box value, not the prefixed
                    // PaymentInfo stored on the item.
                    CbsFtRequestModel cbsReq = new CbsFtRequestModel()
                    {
                        FtVersion = Settings.T_FtVersionAuth,
                        FtMode = "0",
                        CreditAccount = creditedGl.GlAccountNumber,
                        DebitAccount = edrOut.AccountFrom,
                        txId = edrOut.TraceNumber,
                        CBSBranchOrCompanyId = creditedGl.CompanyId,
                        CurrencyName = ((Currency)currency).ToString(),
                        Amount = edrOut.AmountCr.ToString("0.00"),
                        PaymentDetailsOrInfo = tbPaymentInfo.Text,
                        t24TxId = null,
                        IncludeChargeParams = false,
                        ShouldCharge = false,
                        TraceNumber = edrOut.TraceNumber,
                        BankName = edrOut.RecvBankName,
                        OtherBranch = edrOut.RecvBranchName,
                        Account = edrOut.DfiAccountNumber,
                        Name = edrOut.ReceiverName,
                        IsInward = false
                    };

                    // The request is first sent with FtMode "0"; only when that succeeds is the
                    // same request resent with FtMode "1", and the T24TxId from that second reply
                    // is stored on the item.
                    var resp = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsReq, false, "", false);
                    if (!resp.Success)
                    {
                        throw new Exception("Problem in CBS ::: " + resp.ErrorMessage);
                    }
                    else
                    {
                        cbsReq.FtMode = "1";
                        resp = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsReq, false, "", false);

                        if (!resp.Success)
                        {
                            throw new Exception("Problem in CBS ::: " + resp.ErrorMessage);
                        }
                        batchRepo.UpdateEdrOutCbsTxIdParking(edrOut.EdrOutId, resp.T24TxId);
                        // If storing the id fails, the repository reports it through IsError and
                        // the update stops before SaveChanges.
                        if (batchRepo.IsError)
                        {
                            throw new Exception("Update T24TxId Failed: " + batchRepo.Message);
                        }

                        var edrOutExtra = batchRepo.GetEdrOutExtraDataById(edrOut.EdrOutId);
                        // Maker id and time are set only when an extra-data row exists; the
                        // SaveChanges below persists them.
                        if (edrOutExtra != null)
                        {
                            edrOutExtra.MakerId = UserId;
                            edrOutExtra.MakerTime = DateTime.Now;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every exception from the block, including ones already prefixed above, is
                    // wrapped again with the same prefix.
                    throw new Exception("Problem in CBS ::: " + ex.Message);
                }
            }

            batchRepo.SaveChanges();

            ShowMessage(true, "Item Information Updated Successfully.");
        }

        /// <summary>
        /// Returns 0 when LabelBatchID is empty or not a number, so callers look up batch id 0
        /// instead of getting a format error.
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

        /// <summary>
        /// update m_batch_out information
        /// </summary>
        protected void ButtonAddUpdateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                // Only the description is mandatory; the discretionary data may be blank.
                if (string.IsNullOrWhiteSpace(tbDescription.Text))
                    throw new Exception("Mandatory Field Missing: Company Description");

                var batchOut = batchRepo.GetBatchOutById(getBatchIDFromLabel());
                batchOut.CompanyEntryDesc = tbDescription.Text;
                batchOut.CompanyDiscretionaryData = tbDiscData.Text;

                batchRepo.SaveChanges();

                ShowMessage(true, "Batch Deatails Information Updated Successfully.");
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        #region UnlockBatch
        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                string errorMsg = "";
                bool unlocked = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out errorMsg);
                if (unlocked)
                {
                    // Response.Redirect ends the response by default, so the message below is
                    // reached only when unlocking fails; on success the page reloads from scratch.
                    Response.Redirect("OutwardRemake170.aspx");
                }

                ShowMessage(true, errorMsg);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
        #endregion
    }
}
