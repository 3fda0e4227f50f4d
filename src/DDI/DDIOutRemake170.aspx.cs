/*
 * A maker's web page for reworking outward DDI batches in MakerRemake status. On first load it
 * resumes a batch this user already has locked in that status, or else lists the unlocked remake
 * batches of the user's branch. Locking a batch from that list opens its item grid, subject to
 * maker/checker access and the user's amount limit. Editing an item fills a form, and saving
 * validates the receiver bank, branch, amount and required fields before writing the item back. A
 * two-step confirmation then finalizes the batch. The current batch ID is carried between
 * postbacks in the LabelBatchID text.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EFT_Proj.DDI
{
    public partial class DDIOutRemake170 : SecuredPage
    {

        readonly BranchRepo branchRepo;  //Readonly Field can be set only on look up initialization or constructor
        /// <summary>
        /// Field initializers run before the constructor body, so batchRepo and its DB already
        /// exist when the constructor hands that DB to the other repositories.
        /// </summary>
        readonly BatchRepository batchRepo = new BatchRepository();
        ApplicationRepository appRepo;
        /// <summary>
        /// Filled by FillBatchDetails during the request that binds the batch; it is a plain field,
        /// so it is not kept across postbacks.
        /// </summary>
        IEnumerable<TransactionDetail> transactionCodeList;

        protected DDIOutRemake170()
        {
            // Both repositories are built over batchRepo's DB object, so they work with the same
            // DB object as batchRepo.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB); //now batchRepo.DB is the same
            appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first request; postbacks rely on the controls' posted state.
            if (!IsPostBack)
            {
                ShowMessage(false, "");
                // Hides the confirmation panel, shows the finalize button and also clears the
                // message.
                showConfirmation(false, true);
                lbMaxSenderAcc.Text = Settings.OutSenderAcc;
                lbMaxSenderName.Text = Settings.OutSenderName;
                PageStart();
            }
        }

        private void PageStart()
        {
            // A batch already locked by this user in MakerRemake status takes priority, so the
            // user returns to it instead of the open list.
            var currentActiveBatch = batchRepo.GetLockedOutDDIBatchWithStatus(UserName, DDIBatchOutStatus.MakerRemake);
            if (currentActiveBatch == null)
            {
                LoadRemakeBatches();
            }
            else
            {
                LoadItemsAndBatchDetails(currentActiveBatch.DDIBatchOutId);
            }
        }

        protected void EditItem(object sender, EventArgs e)
        {
            try
            {
                var button = (System.Web.UI.WebControls.LinkButton)sender;
                // The hidden field sits in the same grid row as the clicked link, so its value is
                // that row's item ID.
                var hdnDDIOutid = (System.Web.UI.WebControls.HiddenField)button.Parent.FindControl("hdEdrOutId");
                var DDIOutid = Convert.ToInt64(hdnDDIOutid.Value);
                var lockedBatch = batchRepo.GetLockedOutDDIBatchWithStatus(UserName, DDIBatchOutStatus.MakerRemake);
                var ddiOut = batchRepo.GetDDIOutById(DDIOutid);
                // Rejects an item ID that does not belong to the batch this user currently holds
                // locked.
                if (lockedBatch == null || ddiOut == null || ddiOut.DDIBatchOutIdFK != lockedBatch.DDIBatchOutId)
                {
                    this.ShowMessage(true, "Item not found in the locked batch.");
                    return;
                }
                FillItemDetails(DDIOutid);
            }
            catch (Exception ex)
            {
                this.ShowMessage(true, ex.Message);
            }
        }

        protected void LockBatchForChecker(object sender, EventArgs e)
        {
            try
            {
                var button = (System.Web.UI.WebControls.LinkButton)sender;
                var hdnBatchId = (System.Web.UI.WebControls.HiddenField)button.Parent.FindControl("hdBatchID");
                var batchId = Convert.ToInt64(hdnBatchId.Value);
                // The extra checker-access test runs only when the setting is exactly the string
                // "false"; the == comparison is case-sensitive.
                if (Settings.MakerCanCheck == "false" && !batchRepo.IsCheckerAccessible(batchId, ActionType.Outward_DDICheck, UserName))
                {
                    ShowMessage(true, "Sorry! You can't remake this batch.");
                    return;
                }
                var b = batchRepo.GetDDIBatchOutById(batchId);
                // The batch currency is cast to the Currency enum, and its name selects the user's
                // limit; the maker limit is used for the lock.
                var amountLimit = UserLimitValue(((Currency)b.Currency).ToString()).MakerLimit;
                // A false result covers the cases named in the failure message: already locked,
                // limit exceeded or not found.
                if (batchRepo.LockOutwardDDIBatch(batchId, UserName, DDIBatchOutStatus.MakerRemake, (double)amountLimit, Settings.MakerCheckerLimit))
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
            // The ID comes from the label that FillBatchDetails set when the batch was bound.
            var batchId = Convert.ToInt64(LabelBatchID.Text);
            string output;
            // The output text is shown whether finalizing succeeds or fails; only success is
            // logged and reruns PageStart to choose the panel again.
            var status = batchRepo.FinalizeRemakeDDIBatch(batchId, out output);
            if (status)
            {
                batchRepo.AddLog("" + batchId, ActionType.Outward_DDIMake, UserName);
                PageStart();
            }
            // showConfirmation clears the message, so the output must be set after it.
            showConfirmation(false, true);
            ShowMessage(true, output);
        }

        protected void ButtonNo_Click(object sender, EventArgs e)
        {
            showConfirmation(false, true);
        }

        protected void ButtonUpdateBatch_Click(object sender, EventArgs e)
        {
            // First step of finalizing: shows the Yes/No panel and hides this button until
            // ButtonYes_Click or ButtonNo_Click restores it.
            showConfirmation(true, false);
        }

        //DataBinding _____________________________________________________
        private void LoadItemsAndBatchDetails(long batchid)
        {
            DDIBatchOut batchOut;
            // Also returns the batch header through batchOut, which fills the batch fields and the
            // transaction code list.
            var itemList = batchRepo.GetDDIItemsOfABatch(batchid, DDIOutStatus.MakerRemake, out batchOut);
            gridviewItems.DataBindShortcut(itemList);
            FillBatchDetails(batchOut);
            showPanels(false, true);
            CleartemDetails();
        }

        /// <summary>
        /// Rebinds only the item grid and leaves the batch fields and dropdown as they were posted.
        /// </summary>
        private void LoadItems(string batchid)
        {
            DDIBatchOut temp;
            var ItemList = batchRepo.GetDDIItemsOfABatch(Convert.ToInt64(batchid), DDIOutStatus.MakerRemake, out temp);
            gridviewItems.DataBindShortcut(ItemList);
            showPanels(false, true);
            CleartemDetails();
        }

        private void FillBatchDetails(DDIBatchOut batchOut)
        {

            if (batchOut == null) return;
            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.DDIBatchOutId.ToString();
            tbDiscData.Text = batchOut.CompanyDiscretionaryData;
            tbDescription.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelCompanyName.Text = batchOut.CompanyName;
            //fill transections DDL
            var applicationType = 0;
            // Maps the service class code to an application type: "225" gives 1, "220" gives 2,
            // and any other code stays 0.
            if (batchOut.ServiceClassCode == "225")
                applicationType = 1;
            else if (batchOut.ServiceClassCode == "220")
                applicationType = 2;

            // Secc is parsed case-insensitively into EftSecCode; Enum.Parse throws if it names no
            // member.
            transactionCodeList = appRepo.GetTransactionCodesByApplicationTypeNDrCr(
                (EftSecCode)Enum.Parse(typeof(EftSecCode), batchOut.Secc, true), applicationType);

            // Each entry shows its Details text and posts its Code as the value.
            ddlTransectionType.DataBindShortcut(transactionCodeList, "Details", "Code");
        }

        private void FillItemDetails(long DDIOutid)
        {
            var item = batchRepo.GetDDIItemDetails(DDIOutid);
            tbAmount.Text = item.Amount.ToString();
            tbPaymentInfo.Text = item.PaymentInfo;
            tbRcvAccountNum.Text = item.DfiAccountNumber;
            tbRcvId.Text = item.ReceiverId;
            tbRcvName.Text = item.ReceiverName;
            labelItemID.Text = item.DDIOutId.ToString();
            labelTrace.Text = item.TraceNumber;
            // Branch name and routing number are joined with ':' so that UpdateDDIOut can split
            // them apart again.
            tbReceiveBankBranch.Text = item.RecvBranchName + ":" + item.ReceivingBankRt;
            // Preselects the item's current transaction code in the dropdown.
            ddlTransectionType.DropdownSelect(item.TransactionCode.ToString(), "");
            LabelSenderName.Text = item.SenderName ?? "";
            LabelSenderAcc.Text = item.AccountFrom ?? "";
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

        private void LoadRemakeBatches()
        {
            // Only batches of the user's branch are listed.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetUnlockedOutDDIBatchWithStatus(BranchId, DDIBatchOutStatus.MakerRemake));
            showPanels(true, false);
        }

        //Visibility Controlling_____________________________________
        private void showPanels(bool freeBatchesPanel, bool itemsPanel)
        {
            freeBatches.Visible = freeBatchesPanel; 
            itemList.Visible = itemsPanel;
        }

        //Feedback Form
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void showConfirmation(bool showConf, bool showFinalButton)
        {
            // Every call clears any message that is shown.
            ShowMessage(false, "");
            PanelConfirmation.Visible = showConf;
            ButtonUpdateBatch.Visible = showFinalButton;
        }

        //DataHandling___________________________________________________

        protected void btClose_Click(object sender, EventArgs e)
        {
            CleartemDetails();
        }

        protected void btUpdateItem_Click(object sender, EventArgs e)
        {
            try
            {
                UpdateDDIOut();
                // Reloads the grid for the batch in LabelBatchID, then hides the edit form.
                LoadItems(LabelBatchID.Text);
                CleartemDetails();
                FsRemakeForm.Visible = false;
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

        protected void UpdateDDIOut()
        {
            // When payment info is present, the item carries one addenda record, so both the count
            // and the indicator become 1; otherwise both stay 0.
            int AdrCount = 0, AdrIndicator = 0;
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                AdrIndicator = 1;
                AdrCount = 1;
            }
            DDIOut ddiItem = batchRepo.GetDDIOutById(Convert.ToInt64(labelItemID.Text));

            var tempRecvBranchName = "";
            var tempRecvRoutingNo = "";
            try
            {
                // The first and last ':' parts are taken. "Main:123456789" gives the name "Main"
                // and the routing number "123456789". Text with no ':' yields the same string for
                // both, and any middle parts are dropped.
                tempRecvBranchName = tbReceiveBankBranch.Text.Split(':').FirstOrDefault();
                tempRecvRoutingNo = tbReceiveBankBranch.Text.Split(':').LastOrDefault();
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            if (string.IsNullOrWhiteSpace(tempRecvRoutingNo) || string.IsNullOrWhiteSpace(tempRecvBranchName))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            // Routing numbers that start with the own-bank prefix are refused.
            if (tempRecvRoutingNo.StartsWith(Settings.GetOwnBank()))
            {
                throw new Exception("Please select another Bank");
            }
            if (!tempRecvRoutingNo.VerifyCheckDigit())
            {
                throw new Exception("Invalid Receiver Routing No: " + tempRecvRoutingNo);
            }
            // The branch name and the routing number must also match each other in the
            // repository's branch data.
            if (!batchRepo.CheckRecvBranch(tempRecvRoutingNo, tempRecvBranchName))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            // The first three routing digits key the application-wide bank_details map. A missing
            // key throws, and btUpdateItem_Click shows that message.
            var bnk = ((Dictionary<string, BankDetail>)Application["bank_details"])[tempRecvRoutingNo.Substring(0, 3)];

            try
            {
                ddiItem.Amount = Convert.ToDouble(tbAmount.Text);
            }
            catch
            {
                throw new Exception("Amount Field was not in a correct format.");
            }
            // A zero or negative amount is refused.
            if (ddiItem.Amount <= 0)
                throw new Exception("Invalid Amount: must be > 0");

            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                throw new Exception("Required Field Missing: Receiver Account No");
            if (string.IsNullOrWhiteSpace(tbRcvName.Text))
                throw new Exception("Required Field Missing: Receiver Name");
            if (string.IsNullOrWhiteSpace(tbRcvId.Text))
                throw new Exception("Required Field Missing: Receiver ID");

            ddiItem.DfiAccountNumber = tbRcvAccountNum.Text;

            ddiItem.ReceivingBankRt = tempRecvRoutingNo;
            ddiItem.RecvBankName = bnk.ShortName;
            ddiItem.RecvBranchName = tempRecvBranchName;
            ddiItem.AdrCount = AdrCount;
            ddiItem.AdrIndicator = AdrIndicator;
            // The saved item's status is set to MakerNew.
            ddiItem.Status = (int)DDIOutStatus.MakerNew;
            ddiItem.TransactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue); ;
            ddiItem.ReceiverId = tbRcvId.Text;
            ddiItem.ReceiverName = tbRcvName.Text;
            ddiItem.PaymentInfo = tbPaymentInfo.Text;
            // CreationDate is overwritten with the time of this edit.
            ddiItem.CreationDate = DateTime.Now;
            // Changes to the tracked item are written only here, so any exception above leaves the
            // stored item unchanged.
            batchRepo.SaveChanges();
            ShowMessage(true, "Item Information Updated Successfully.");
        }

        protected long getBatchIDFromLabel()
        {
            try
            {
                // An empty or non-numeric label yields 0 instead of throwing.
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
                // The company description is mandatory; discretionary data may be empty.
                if (string.IsNullOrWhiteSpace(tbDescription.Text))
                {
                    throw new Exception("Mandatory Field Missing: Company Description");
                }
                var batchId = getBatchIDFromLabel();
                var batchOut = batchRepo.GetDDIBatchOutById(batchId);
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

        protected void ButtonUnlockBatch_Click(object sender, EventArgs e)
        {
            try
            {
                string Output;
                // On success the page redirects to itself, so the fresh load runs PageStart again.
                // On failure the repository's output is shown.
                var status = batchRepo.UnlockDDIBatchOut(getBatchIDFromLabel(), out Output);
                if (status)
                {
                    Response.Redirect("DDIOutRemake170.aspx");
                }
                ShowMessage(true, Output);
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }

    }
}
