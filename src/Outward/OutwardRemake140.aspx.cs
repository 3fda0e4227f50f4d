/*
 * Runs the maker's remake screen for outward batches. A user sees the unlocked remake batches of
 * their branch, or, once they hold a lock on one, that batch's remake items with forms to edit
 * them. LockBatchForChecker takes the lock. After that, every item or batch-header write first
 * checks through IsInLockedBatch that its target belongs to the batch this user has locked.
 * EditItem loads an item into the form, and UpdateEdrOut validates it, may send a CBS edit request
 * for credit items, then saves. The confirmation panel finalizes the batch; unlock releases it and
 * reloads the page.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

#endregion

namespace EFT_Proj.Outward
{
    public class OutwardRemake140 : SecuredPage
    {
        /// <summary>
        /// Main data access for the page; the other two repositories are created from its DB in the
        /// constructor.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private readonly BranchRepo branchRepo;
        private ApplicationRepository appRepo;
        /// <summary>
        /// Filled only by FillBatchDetails, so it holds a value only during requests that call that
        /// method; the dropdown keeps its items across postbacks on its own.
        /// </summary>
        private IEnumerable<TransactionDetail> transactionCodeList;

        protected HtmlGenericControl freeBatches;
        protected Label LabelBank;
        protected GridView gridviewOpenBatches;
        protected Panel PanelError;
        protected Label labelError;
        protected HtmlGenericControl itemList;
        protected Label Label1;
        protected Label LabelBatchID;
        protected Label LabelBatchNumber;
        protected Label LabelType;
        protected Label LabelCompanyId;
        protected Label LabelCompanyName;
        protected TextBox tbDescription;
        protected TextBox tbDiscData;
        protected Button ButtonAddUpdateBatch;
        protected GridView gridviewItems;
        protected HtmlGenericControl FsRemakeForm;
        protected Label Label4;
        protected Image Image3;
        protected Label labelItemID;
        protected Label labelTrace;
        protected TextBox tbReceiveBankBranch;
        protected DropDownList ddlTransectionType;
        protected TextBox tbRcvAccountNum;
        protected TextBox tbAmount;
        protected Label labelAmountWord;
        protected TextBox tbRcvId;
        protected TextBox tbRcvName;
        protected TextBox tbPaymentInfo;
        protected Label lbMaxSenderAcc;
        protected Label LabelSenderAcc;
        protected Label lbMaxSenderName;
        protected Label LabelSenderName;
        protected Button btUpdateItem;
        protected Button btClose;
        protected Button ButtonUpdateBatch;
        protected Button ButtonUnlockBatch;
        protected Panel PanelConfirmation;
        protected Label label2;
        protected Button ButtonYes;
        protected Button ButtonNo;

        protected OutwardRemake140()
        {
            // Both repositories are built from batchRepo.DB rather than opened separately.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks rely on the controls' saved state.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                showConfirmation(false, true);
                // The limit labels are set once here and show configured values, not data from any
                // item.
                lbMaxSenderAcc.Text = Settings.OutSenderAcc;
                lbMaxSenderName.Text = Settings.OutSenderName;
                PageStart();
            }
        }

        private void PageStart()
        {
            // A user who already holds a remake lock goes straight back to that batch's items;
            // otherwise the list of free batches is shown.
            var obj = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerRemake);
            if (obj == null) LoadRemakeBatches(); else LoadItemsAndBatchDetails(obj.BatchOutId);
        }

        protected void EditItem(object sender, EventArgs e)
        {
            try
            {
                var button = (LinkButton)sender;
                // The item id comes from a hidden field in the clicked row, so it is checked
                // against the user's locked batch before the form is filled.
                var hdEdrOutId = (HiddenField)button.Parent.FindControl("hdEdrOutId");
                long edrOutid = Convert.ToInt64(hdEdrOutId.Value);
                var edrOut = batchRepo.GetEdrOutById(edrOutid);
                if (edrOut == null || edrOut.BatchOut == null || !IsInLockedBatch(edrOut.BatchOut.BatchOutId))
                {
                    throw new Exception("Item not found in the locked batch.");
                }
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
                var button = (LinkButton)sender;
                var hdBatchID = (HiddenField)button.Parent.FindControl("hdBatchID");
                long batchID = Convert.ToInt64(hdBatchID.Value);
                
                // The checker-access test applies only when the setting is the exact string
                // "false"; any other value skips it.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchID, ActionType.Outward_Check, UserName))
                {
                    ShowMessage(true, "Sorry! You can't remake this batch.");
                    return;
                }
                
                var b = batchRepo.GetBatchOutById(batchID);
                // The maker limit is looked up for the batch's currency, converted from its stored
                // number to the Currency enum name.
                var maximamLimit = UserLimitValue(((Currency)b.Currency).ToString()).MakerLimit;

                // The lock call receives the user's maker limit and the global maker-checker
                // limit; a false result covers an existing lock, an exceeded limit or a missing
                // batch, as the message says.
                if (batchRepo.LockOutwardBatch(batchID, UserName, BatchOutStatus.MakerRemake, (double)maximamLimit, Settings.MakerCheckerLimit))
                {
                    ShowMessage(true, "Successfully Locked.");
                    LoadItemsAndBatchDetails(batchID);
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

        #region Layout Panel Event

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // The batch id is read back from the label that FillBatchDetails filled when the batch
            // was loaded.
            var batchID = Convert.ToInt64(LabelBatchID.Text);
            string message;
            if (batchRepo.FinalizeRemakeBatch(batchID, out message))
            {
                batchRepo.AddLog(batchID + "", ActionType.Outward_Make, UserName);
                // On success the page is rebuilt from PageStart, which chooses between the
                // free-batch list and a still-locked batch.
                PageStart();
            }
            // showConfirmation clears the message panel, so the result message must be set after
            // it.
            showConfirmation(false, true);
            ShowMessage(true, message);
        }

        protected void ButtonNo_Click(object sender, EventArgs e)
        {
            showConfirmation(false, true);
        }

        /// <summary>
        /// Showing the confirmation hides the final update button until Yes or No is clicked.
        /// </summary>
        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            showConfirmation(true, false);
        }

        #endregion

        #region UI Data Loader

        private void LoadItemsAndBatchDetails(long batchid)
        {
            BatchOut batchOut;
            // Only items with status Remake are returned; the batch header comes back through the
            // out parameter.
            var edrOutList = batchRepo.GetItemsOfABatch(batchid, EDROutStatus.Remake, out batchOut);
            gridviewItems.DataBindShortcut(edrOutList);
            FillBatchDetails(batchOut);
            showPanels(false, true);
            CleartemDetails();
        }

        /// <summary>
        /// Unlike LoadItemsAndBatchDetails, this rebinds only the item grid and leaves the batch
        /// labels and transaction dropdown as they were.
        /// </summary>
        private void LoadItems(string batchid)
        {
            BatchOut batchOut;
            var edrOutList = batchRepo.GetItemsOfABatch(Convert.ToInt64(batchid), EDROutStatus.Remake, out batchOut);
            gridviewItems.DataBindShortcut(edrOutList);
            showPanels(false, true);
            CleartemDetails();
        }

        private void FillBatchDetails(BatchOut batchOut)
        {
            // With no batch the labels keep their earlier values and the transaction dropdown is
            // not rebound.
            if (batchOut == null) return;
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.BatchOutId.ToString();
            tbDiscData.Text = batchOut.CompanyDiscretionaryData;
            tbDescription.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelCompanyName.Text = batchOut.CompanyName;
            
            // Service class "225" selects type 1, "220" selects type 2, and any other code stays
            // 0; for example "220" loads the type-2 transaction codes for this SEC code.
            var transactionAppType = 0;
            if (batchOut.ServiceClassCode == "225")
            {
                transactionAppType = 1;
            }
            else if (batchOut.ServiceClassCode == "220")
            {
                transactionAppType = 2;
            }

            // Secc is parsed case-insensitively as an EftSecCode name; a value that names no
            // member makes Enum.Parse throw.
            transactionCodeList = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode) Enum.Parse(typeof(EftSecCode), batchOut.Secc, true), transactionAppType);
            ddlTransectionType.DataBindShortcut(transactionCodeList, "Details", "Code");
        }

        private void FillItemDetails(long edrOutid)
        {
            var edrOut = batchRepo.GetItemDetails(edrOutid);
            // Each item carries one side of the amount: a credit of 0 means the debit amount is
            // shown, so Cr 0 and Dr 150 displays 150.
            tbAmount.Text = (edrOut.AmountCr == 0? edrOut.AmountDr : edrOut.AmountCr).ToString();
            tbPaymentInfo.Text = edrOut.PaymentInfo;
            tbRcvAccountNum.Text = edrOut.DfiAccountNumber;
            tbRcvId.Text = edrOut.ReceiverId;
            tbRcvName.Text = edrOut.ReceiverName;
            labelItemID.Text = edrOut.EdrOutId.ToString();
            labelTrace.Text = edrOut.TraceNumber;
            // Branch and routing number are joined as "name:routing", the same format UpdateEdrOut
            // splits apart again.
            tbReceiveBankBranch.Text = edrOut.RecvBranchName + ":" + edrOut.ReceivingBankRt;
            // Selecting the code relies on the dropdown having been bound by FillBatchDetails
            // earlier.
            ddlTransectionType.DropdownSelect(edrOut.TransactionCode.ToString());
            LabelSenderName.Text = edrOut.SenderName ?? "";
            LabelSenderAcc.Text = edrOut.AccountFrom ?? ""; 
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
            LabelSenderAcc.Text = LabelSenderName.Text = "";
            FsRemakeForm.Visible = false;
        }

        #endregion

        #region Helper Methods

        private void LoadRemakeBatches()
        {
            // Lists unlocked remake batches for the user's branch, not for the user.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetUnlockedOutBatchWithStatus( BranchId, BatchOutStatus.MakerRemake));
            showPanels(true, false);
        }

        /// <summary>
        /// Queries the lock again on every call instead of trusting the ids posted by the page.
        /// </summary>
        private bool IsInLockedBatch(long batchOutId)
        {
            var locked = batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerRemake);
            return locked != null && locked.BatchOutId == batchOutId;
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

        #endregion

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
            var adrCount = 0;
            var adrInd = 0;
            // Non-empty payment info sets both the indicator and the count to 1; empty info leaves
            // both 0.
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                adrInd = 1;
                adrCount = 1;
            }

            var edroutou = batchRepo.GetEdrOutById(Convert.ToInt64(labelItemID.Text));
            // Same locked-batch check as EditItem, repeated because the item id is read from a
            // label posted back with the form.
            if (edroutou == null || edroutou.BatchOut == null || !IsInLockedBatch(edroutou.BatchOut.BatchOutId))
            {
                throw new Exception("Item not found in the locked batch.");
            }
            var rcvBranchName = "";
            var recBankRout = "";

            try
            {
                // For "Central:246801357" the branch is "Central" and the routing number
                // "246801357"; text without a colon gives the whole text for both.
                rcvBranchName = tbReceiveBankBranch.Text.Split(':').FirstOrDefault();
                recBankRout = tbReceiveBankBranch.Text.Split(':').LastOrDefault();
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            if (string.IsNullOrWhiteSpace(recBankRout) || string.IsNullOrWhiteSpace(rcvBranchName)) throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            // Routing numbers that start with the own bank's prefix are refused, so an item cannot
            // point back at the sending bank.
            if (recBankRout.StartsWith(Settings.GetOwnBank())) throw new Exception("Please select another Bank");
            if (!DALUtilities.VerifyCheckDigit(recBankRout)) throw new Exception("Invalid Receiver Routing No: " + recBankRout);
            if (!batchRepo.CheckRecvBranch(recBankRout, rcvBranchName)) throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

            // The bank name is looked up in the application-wide dictionary by the first three
            // characters of the routing number, for example "246" above; a missing key makes the
            // indexer throw.
            var bankName = (((Dictionary<string, BankDetail>)Application["bank_details"]))[recBankRout.Substring(0, 3)].ShortName;

            // Whether the chosen transaction code is a debit decides which amount field is filled
            // and whether the CBS request is sent.
            var debit = DALUtilities.IsDebit(ddlTransectionType.SelectedValue, Application);

            if (debit)
            {
                try
                {
                    // The opposite amount is set to 0 so only one side holds a value, matching how
                    // FillItemDetails reads it back.
                    edroutou.AmountDr = Convert.ToDouble(tbAmount.Text);
                    if (edroutou.AmountDr <= 0) throw new Exception("Invalid Amount: must be > 0");
                    edroutou.AmountCr = 0;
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
                    edroutou.AmountCr = Convert.ToDouble(tbAmount.Text);
                    if (edroutou.AmountCr <= 0) throw new Exception("Invalid Amount: must be > 0");
                    edroutou.AmountDr = 0;
                }
                catch
                {
                    throw new Exception("Amount Field was not in a correct format.");
                }
            }

            // The required-field checks come after the entity's amounts were changed, but any
            // throw here stops before SaveChanges.
            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text)) throw new Exception("Required Field Missing: Receiver Account No");
            if (string.IsNullOrWhiteSpace(tbRcvName.Text)) throw new Exception("Required Field Missing: Receiver Name");
            if (string.IsNullOrWhiteSpace(tbRcvId.Text)) throw new Exception("Required Field Missing: Receiver ID");

            edroutou.DfiAccountNumber = tbRcvAccountNum.Text;
            edroutou.ReceivingBankRt = recBankRout;
            edroutou.RecvBankName = bankName;
            edroutou.RecvBranchName = rcvBranchName;
            edroutou.AdrCount = adrCount;
            edroutou.AdrIndicator = adrInd;
            edroutou.Status = 2;
            edroutou.TransactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            edroutou.ReceiverId = tbRcvId.Text;
            edroutou.ReceiverName = tbRcvName.Text;
            edroutou.PaymentInfo = tbPaymentInfo.Text;
            // CreationDate is reset to now on every update and is then sent as the CBS issue date.
            edroutou.CreationDate = DateTime.Now;

            if (Settings.NeedCBSIntegrationOutward)
            {
                // Only credit items go to CBS; debits are saved without a request.
                if (!debit)
                {
                    var currency = edroutou.BatchOut.Currency;
                    var glAcoount = CommonUtils.GetGlAccount140(currency);
                    if (glAcoount == null || string.IsNullOrEmpty(glAcoount.GlAccountNumber))
                    {
                        throw new Exception("No Gl Account found for CBS.");
                    }
                    try
                    {
                        MblCbsFtRequest mblrequest = new MblCbsFtRequest();
                        mblrequest.Amount = edroutou.AmountCr;
                        mblrequest.AccountTransactionCode = edroutou.TransactionCode.ToString();
                        mblrequest.CallerTraceIdId = edroutou.EdrOutId.ToString();
                        mblrequest.ChargeAmount = 0.0;
                        mblrequest.ChequeNo = edroutou.EdrOutId.ToString();
                        mblrequest.ClearingSession = ClearingSession.Day;
                        // Funds move from the item's sender account to the GL account for the
                        // batch currency.
                        mblrequest.CreditAccount = glAcoount.GlAccountNumber;
                        mblrequest.DebitAccount = edroutou.AccountFrom;
                        mblrequest.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency)currency);
                        mblrequest.InstrumentRoutingNumber = edroutou.ReceivingBankRt;
                        mblrequest.InternalBranchCode = glAcoount.CompanyId ?? "";
                        mblrequest.IsChargeApplicable = false;
                        mblrequest.IsForeginCurrencyItem = CommonUtils.IsForeginCurrency(mblrequest.CurrencyName);
                        mblrequest.IssueDate = edroutou.CreationDate;
                        mblrequest.IssuingOrPresentingBankName = edroutou.RecvBankName;
                        mblrequest.SettlementDateTime = edroutou.SettlementDate;
                        CbsMiddlewareRepository.SendFtEditRequest(mblrequest);

                        // Maker id and time are stamped on the extra data, which is stored by the
                        // SaveChanges call at the end.
                        var extraData = batchRepo.GetEdrOutExtraDataById(edroutou.EdrOutId);
                        if (extraData != null)
                        {
                            extraData.MakerId = UserId;
                            extraData.MakerTime = DateTime.Now;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any CBS or extra-data failure is rethrown with a prefix, so SaveChanges
                        // below is not reached.
                        throw new Exception("Problem in CBS ::: " + ex.Message);
                    }
                }
            }
            batchRepo.SaveChanges();
            ShowMessage(true, "Item Information Updated Successfully.");
        }

        /// <summary>
        /// Returns 0 when the label is empty or not a number, and that 0 is passed on to the
        /// repository calls.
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

        protected void ButtonAddUpdateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                // The company description is mandatory; the discretionary data may be empty.
                if (string.IsNullOrWhiteSpace(tbDescription.Text)) throw new Exception("Mandatory Field Missing: Company Description");

                var batchout = batchRepo.GetBatchOutById(getBatchIDFromLabel());
                // Header edits are allowed only on the batch this user currently has locked.
                if (batchout == null || !IsInLockedBatch(batchout.BatchOutId)) throw new Exception("Batch not found in the locked batch.");
                batchout.CompanyEntryDesc = tbDescription.Text;
                batchout.CompanyDiscretionaryData = tbDiscData.Text;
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
                string message;
                var isSuccess = batchRepo.UnlockBatchOut(getBatchIDFromLabel(), out message);
                // On success the page is requested afresh, so PageStart runs again and shows the
                // free-batch list.
                if (isSuccess) Response.Redirect("OutwardRemake140.aspx");
                ShowMessage(true, message);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
    }
}
