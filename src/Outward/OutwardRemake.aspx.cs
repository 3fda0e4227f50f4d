/*
 * Lets a maker pick an outward batch in remake status, lock it, correct its header and its
 * individual items, and then finalize it. Page_Load calls PageStart. PageStart either reopens the
 * batch this user already holds locked in MakerRemake status, or lists the branch's unlocked
 * remake batches. Locking a listed batch leads into the same item view. Between postbacks the open
 * batch is known only through LabelBatchID's text, which item saves, header saves, finalizing and
 * unlocking all read back. Item edits flow from FillItemDetails into the form and back through
 * UpdateEdrOut, which checks the form before anything is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class OutwardRemake : SecuredPage
    {
        /// <summary>
        /// Created first so that the branch and application repositories built in the constructor
        /// can be given its DB and work on the same context.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;
        private ApplicationRepository appRepo;
        /// <summary>
        /// Filled only by FillBatchDetails, from the batch's SEC code and debit/credit flag, and
        /// then bound to ddlTransectionType.
        /// </summary>
        private IEnumerable<TransactionDetail> transactionCodeList;

        protected OutwardRemake()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first load; on postbacks the event handlers below drive the
            // page.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);
                // The maximum lengths come from settings by way of the labels; Convert.ToInt32
                // throws if either setting is not whole-number text.
                lbMaxSenderAcc.Text = Settings.OutSenderAcc;
                tbSenderAcc.MaxLength = Convert.ToInt32(lbMaxSenderAcc.Text);
                lbMaxSenderName.Text = Settings.OutSenderName;
                tbSenderName.MaxLength = Convert.ToInt32(lbMaxSenderName.Text);
                PageStart();
            }
        }

        private void PageStart()
        {
            // A user who already holds a batch locked in MakerRemake status goes straight back to
            // its items; any other user sees the branch's unlocked remake batches.
            BatchOut lockedBatch = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerRemake);
            if (lockedBatch == null)
            {
                LoadRemakeBatches();
            }
            else
            {
                LoadItemsAndBatchDetails(lockedBatch.BatchOutId);
            }
        }

        protected void EditItem(object sender, EventArgs e)
        {
            try
            {
                var item = (LinkButton) sender;
                // The hidden field sits in the same row container as the clicked link. If it is
                // missing, hiddenEdrOutId is null and the resulting exception is shown as the
                // message.
                var hiddenEdrOutId = item.Parent.FindControl("hdEdrOutId") as HiddenField;
                var edrOutid = Convert.ToInt64(hiddenEdrOutId.Value);
                FillItemDetails(edrOutid);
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
                var item = (LinkButton) sender;
                var hdbatchId = item.Parent.FindControl("hdBatchID") as HiddenField;
                var batchId = Convert.ToInt64(hdbatchId.Value);
                // The checker-access test runs only when MakerCanCheck is exactly the lowercase
                // text "false"; any other value skips it.
                if (Settings.MakerCanCheck == "false")
                    if (!batchRepo.IsCheckerAccessible(batchId, ActionType.Outward_Check, UserName))
                    {
                        ShowMessage(true, "Sorry! You can't remake this batch.");
                        return;
                    }
                BatchOut batch = batchRepo.GetBatchOutById(batchId);
                // The lock is bounded by this user's maker limit for the batch's currency,
                // converted to double for LockOutwardBatch. A false result covers an existing
                // lock, an exceeded limit and a missing batch alike, so the message below cannot
                // tell them apart.
                decimal limit = UserLimitValue(((Currency)batch.Currency).ToString()).MakerLimit;
                bool isLocked = batchRepo.LockOutwardBatch(batchId, UserName, BatchOutStatus.MakerRemake,
                                                           Convert.ToDouble(limit), Settings.MakerCheckerLimit);
                if (isLocked)
                {
                    ShowMessage(true, "Successfully Locked.");
                    LoadItemsAndBatchDetails(batchId);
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

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            long id = Convert.ToInt64(LabelBatchID.Text);
            string message = "";
            // On success the action is logged and PageStart chooses the view again from the
            // batch's new state; the repository's message is shown either way.
            bool isUpdated = batchRepo.FinalizeRemakeBatch(id, out message);
            if (isUpdated)
            {
                batchRepo.AddLog(id + "", ActionType.Outward_Make, UserName);
                PageStart();
            }

            // showConfirmation clears the message panel, so it must run before ShowMessage or the
            // result would be hidden.
            showConfirmation(false, true);
            ShowMessage(true, message);
        }

        protected void ButtonNo_Click(object sender, EventArgs e)
        {
            showConfirmation(false, true);
        }

        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            // Hides ButtonUpdateBatch while the Yes/No panel is shown; both answers bring it back
            // through showConfirmation(false, true).
            showConfirmation(true, false);
        }

        private void LoadItemsAndBatchDetails(long batchid)
        {
			BatchOut batchOut;
            // Only items in Remake status are returned. The batch comes back through the out
            // parameter, and FillBatchDetails returns early if it is null.
            IEnumerable<EdrOut> items = batchRepo.GetItemsOfABatch(batchid, EDROutStatus.Remake, out batchOut);
            gridviewItems.DataBindShortcut(items);
            FillBatchDetails(batchOut);
            showPanels(false, true);
            // Clearing also hides the item form, so a freshly opened batch shows just its header
            // and its item grid.
            CleartemDetails();
        }

        /// <summary>
        /// Rebinds only the item grid after an item save. Unlike LoadItemsAndBatchDetails it leaves
        /// the header fields and the transaction-code list untouched, so header text typed but not
        /// yet saved stays in place.
        /// </summary>
        private void LoadItems(string batchid)
        {
			BatchOut batchOut;
            IEnumerable<EdrOut> items = batchRepo.GetItemsOfABatch(Convert.ToInt64(batchid), EDROutStatus.Remake, out batchOut);
            gridviewItems.DataBindShortcut(items);
            showPanels(false, true);
            CleartemDetails();
        }

        private void FillBatchDetails(BatchOut batchOut)
        {
            if (batchOut == null) return;
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            // Every later action reads the open batch's id back from this label.
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            tbCompanyName.Text = batchOut.CompanyName;
            tbCompanyId.Text = batchOut.CompanyId;
            tbDiscData.Text = batchOut.CompanyDiscretionaryData;
            tbDescription.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            // Maps the service class code to the flag passed to the transaction-code lookup: "225"
            // gives 1, "220" gives 2, and any other code leaves 0.
            int drCr = 0;
            if (batchOut.ServiceClassCode == "225")
                drCr = 1;
            else if (batchOut.ServiceClassCode == "220")
                drCr = 2;

            // Enum.Parse ignores case here, so letter case in Secc does not matter; a value that
            // names no EftSecCode member throws.
            transactionCodeList = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode) Enum.Parse(typeof (EftSecCode),batchOut.Secc,true), drCr);
            ddlTransectionType.DataBindShortcut(transactionCodeList, "Details", "Code");
        }

        private void FillItemDetails(long edrOutid)
        {
            var item = batchRepo.GetItemDetails(edrOutid);
            // UpdateEdrOut zeroes the side it does not use, so the credit is shown unless it is
            // zero: AmountCr 0 with AmountDr 150 shows 150.
            tbAmount.Text = item.AmountCr == 0 ? item.AmountDr.ToString() : item.AmountCr.ToString();
            tbPaymentInfo.Text = item.PaymentInfo;
            tbRcvAccountNum.Text = item.DfiAccountNumber;
            tbRcvId.Text = item.ReceiverId;
            tbRcvName.Text = item.ReceiverName;
            labelItemID.Text = item.EdrOutId.ToString();
            labelTrace.Text = item.TraceNumber;
            // Joined as branch name, colon, routing number, which is the shape UpdateEdrOut splits
            // apart again on save.
            tbReceiveBankBranch.Text = item.RecvBranchName + ":" + item.ReceivingBankRt;
            ddlTransectionType.DropdownSelect(item.TransactionCode.ToString(), "");
            tbSenderName.Text = item.SenderName ?? "";
            tbSenderAcc.Text = item.AccountFrom ?? "";
            FsRemakeForm.Visible = true;
        }

        private void CleartemDetails()
        {
            tbAmount.Text = "";
            tbPaymentInfo.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvId.Text = "";
            tbRcvName.Text = "";
            labelItemID.Text = "";
            labelTrace.Text = "";
            tbSenderAcc.Text = tbSenderName.Text = "";
            // Hiding FsRemakeForm ends the edit; only FillItemDetails, reached from EditItem,
            // shows it again.
            FsRemakeForm.Visible = false;
        }

        private void LoadRemakeBatches()
        {
            // Lists the unlocked MakerRemake batches of the user's own branch, and swaps the list
            // panel in for the item panel.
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

        protected void UpdateEdrOut()
        {
            // adrIndicator and adrCount both become 1 when payment info is present, and both stay
            // 0 otherwise.
            int adrIndicator = 0;
            int adrCount = 0;

            if (string.IsNullOrEmpty(tbPaymentInfo.Text) == false)
            {
                adrIndicator = 1;
                adrCount = 1;
            }
            // The item to change is loaded by the id that FillItemDetails stored in labelItemID.
            // An empty label makes Convert.ToInt64 throw, and the caller shows the error.
            EdrOut edrOut = batchRepo.GetEdrOutById(Convert.ToInt64(labelItemID.Text));
            string BranchName = "";
            string receiveBankRt = "";
            try
            {
                // Splits the branch text at colons: "Main:123456789" gives branch "Main" and
                // routing "123456789". Text with no colon gives the whole text for both, and the
                // routing checks below then judge it.
                BranchName = tbReceiveBankBranch.Text.Split(':').FirstOrDefault();
                receiveBankRt = tbReceiveBankBranch.Text.Split(':').LastOrDefault();
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }
            if (string.IsNullOrWhiteSpace(receiveBankRt) || string.IsNullOrWhiteSpace(BranchName))
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

            // A routing number that begins with the own bank's code is rejected, so an outward
            // item cannot target the sending bank.
            if (receiveBankRt.StartsWith(Settings.GetOwnBank()))
                throw new Exception("Please select another Bank");

            // The check digit is tested locally first; only then does the repository check that
            // the branch name and routing number belong together.
            if (DALUtilities.VerifyCheckDigit(receiveBankRt) == false)
                throw new Exception("Invalid Receiver Routing No: " + receiveBankRt);

            var isRecieverBranchInfoValid = batchRepo.CheckRecvBranch(receiveBankRt, BranchName);
            if (isRecieverBranchInfoValid == false)
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            // The bank table lives in application state and is keyed by the first three characters
            // of the routing number, so "123456789" reads entry "123"; a missing entry throws.
            var bankDetails = (Dictionary<string, BankDetail>) Application["bank_details"];
            string BankName = bankDetails[receiveBankRt.Substring(0, 3)].ShortName;
            // The selected transaction code decides which side holds the amount, and the other
            // side is set to 0. Any failure inside either try block, a non-positive amount
            // included, reaches the caller as the format message.
            if (DALUtilities.IsDebit(ddlTransectionType.SelectedValue, Application))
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
            // Sender account and name are required only when OutSenderInfo reads "true" in any
            // letter case.
            if (Settings.OutSenderInfo.ToLower().Equals("true")) {
                if (string.IsNullOrWhiteSpace(tbSenderAcc.Text) || string.IsNullOrWhiteSpace(tbSenderName.Text))
                    throw new Exception("Required Field Missing: Sender Info");
            }

            edrOut.SenderName = tbSenderName.Text;
            edrOut.AccountFrom = tbSenderAcc.Text;
            edrOut.DfiAccountNumber = tbRcvAccountNum.Text;
            edrOut.ReceivingBankRt = receiveBankRt;
            edrOut.RecvBankName = BankName;
            edrOut.RecvBranchName = BranchName;
            edrOut.AdrCount = adrCount;
            edrOut.AdrIndicator = adrIndicator;
            edrOut.Status = 2;
            edrOut.TransactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            edrOut.ReceiverId = tbRcvId.Text;
            edrOut.ReceiverName = tbRcvName.Text;
            edrOut.PaymentInfo = tbPaymentInfo.Text;
            // CreationDate is overwritten with the current time on every edit.
            edrOut.CreationDate = DateTime.Now;
            // Nothing is saved before this point, so a validation exception above leaves the
            // stored item as it was.
            batchRepo.SaveChanges();
            ShowMessage(true, "Item Information Updated Successfully.");
        }

        /// <summary>
        /// Returns 0 when LabelBatchID holds no valid number, for example before any batch has been
        /// opened.
        /// </summary>
        protected long getBatchIDFromLabel()
        {
            long batchId;
            try
            {
                batchId = Convert.ToInt64(LabelBatchID.Text);
                return batchId;
            }
            catch
            {
                return 0;
            }
        }

        protected void ButtonAddUpdateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                // Company id, name and description are required; discretionary data may be left
                // empty.
                if (string.IsNullOrWhiteSpace(tbCompanyId.Text))
                    throw new Exception("Mandatory Field Missing: CompanyId");
                if (string.IsNullOrWhiteSpace(tbCompanyName.Text))
                    throw new Exception("Mandatory Field Missing: CompanyName");
                if (string.IsNullOrWhiteSpace(tbDescription.Text))
                    throw new Exception("Mandatory Field Missing: Company Description");
                BatchOut batch = batchRepo.GetBatchOutById(getBatchIDFromLabel());
                batch.CompanyId = tbCompanyId.Text;
                batch.CompanyName = tbCompanyName.Text;
                batch.CompanyEntryDesc = tbDescription.Text;
                batch.CompanyDiscretionaryData = tbDiscData.Text;
                batchRepo.SaveChanges();
                ShowMessage(true, "Batch Deatails Information Updated Successfully.");
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                string message = "";
                // On success Response.Redirect reloads the page from scratch and PageStart
                // rebuilds the view, so the message line below is reached only when unlocking
                // fails.
                bool isUnlocked = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out message);
                if (isUnlocked)
                {
                    Response.Redirect("OutwardRemake.aspx");
                }
                ShowMessage(true, message);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
    }
}
