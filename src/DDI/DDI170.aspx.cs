/*
 * Lets a branch user amend or remove direct debit batches that are still ReadyForTransaction for
 * the user's branch. The first load lists those batches. Choosing one fills the batch header and
 * binds its items, and choosing an item fills the item form. Saving the header or an item writes
 * the entity through batchRepo and moves the batch to CheckerReady, which queues it for
 * authorization. Postbacks read the current batch and item ids back from LabelBatchID and
 * labelItemID, so a batch has to be loaded before any item can be edited. Deleting a batch, or
 * closing one with no items, redirects to a fresh page whose msgType value 1 or 2 Page_Load turns
 * into a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.Utilities;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities;
using System.Net.Mail;
using Newtonsoft.Json;

namespace EFT_Proj.DDI {
    public class AmendOrDeleteDDI170 : SecuredPage {
        readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// Built in the constructor on batchRepo's DB object, so it works against the same data
        /// context as batchRepo.
        /// </summary>
        readonly BranchRepo branchRepo;
        /// <summary>
        /// Also built on batchRepo's DB object; it supplies the transaction codes for the item
        /// dropdown.
        /// </summary>
        private ApplicationRepository appRepo;
        /// <summary>
        /// Set by FillBatchDetails for the loaded batch and bound to ddlTransectionType; as an
        /// instance field it only lives for the current request.
        /// </summary>
        private IEnumerable<TransactionDetail> transactionCodeList;
        #region DesignerCode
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
        protected TextBox tbRcvEmail;
        protected TextBox tbPaymentInfo;
        protected Label lbMaxSenderAcc;
        protected Label LabelSenderAcc;
        protected Label lbMaxSenderName;
        protected Label LabelSenderName;
        protected TextBox tbSenderEmail;
        protected Button btUpdateItem;
        protected Button btClose;
        protected Button ButtonCloseBatch;
        #endregion
        protected AmendOrDeleteDDI170() {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e) {
            if (!IsPostBack) {
                // Convert.ToInt32 of a missing query value gives 0, so a plain visit shows no
                // message; only 1 and 2 have texts.
                int msgType = Convert.ToInt32(Page.Request.QueryString[Settings.Message_Type]); ;
                showConfirmation(false, true);
                if (msgType == 1) {
                    ShowMessage(true, "Batch successfully deleted.");
                } else if(msgType == 2) {
                    ShowMessage(true, "Empty Batch deleted.");
                }
                lbMaxSenderAcc.Text = Settings.OutSenderAcc;
                lbMaxSenderName.Text = Settings.OutSenderName;
                // Both email boxes get the same configured maximum length.
                tbSenderEmail.MaxLength = tbRcvEmail.MaxLength = Convert.ToInt32(Settings.EmailMaxLength);
                PageStart();
            }
        }
        private void PageStart() {
            // Lists only the user's branch batches whose status is ReadyForTransaction; the same
            // query guards DeleteBatch_Click.
            gridviewOpenBatches.DataBindShortcut(batchRepo.GetActiveDDIBatchWithStatus(BranchId, DDIBatchOutStatus.ReadyForTransaction));
            showPanels(true, false);
        }

        /// <summary>
        /// Rebinds the item grid from the repository, switches to the items panel and hides the
        /// item form; called after an item has been saved or changed.
        /// </summary>
        private void LoadItems(string batchid) {
            gridviewItems.DataBindShortcut(batchRepo.GetDDIItemsOfABatch(Convert.ToInt64(batchid)));
            showPanels(false, true);
            CleartemDetails();
        }

        private void FillBatchDetails(DDIBatchOut batchOut) {
            if (batchOut == null) return;

            LabelBatchNumber.Text = batchOut.BatchNumberOut;
            LabelBatchID.Text = batchOut.DDIBatchOutId.ToString();
            tbDiscData.Text = batchOut.CompanyDiscretionaryData;
            tbDescription.Text = batchOut.CompanyEntryDesc;
            LabelType.Text = batchOut.Secc;
            LabelCompanyId.Text = batchOut.CompanyId;
            LabelCompanyName.Text = batchOut.CompanyName;
            // The service class code picks the application type: "225" gives 1, "220" gives 2, and
            // any other code leaves 0.
            int appType = 0;
            if (batchOut.ServiceClassCode == "225") {
                appType = 1;
            } else if (batchOut.ServiceClassCode == "220") {
                appType = 2;
            }
            // Secc is parsed case-insensitively as an EftSecCode; a value that is not a member
            // name throws, and EditBatch_Click shows the exception text.
            transactionCodeList = appRepo.GetTransactionCodesByApplicationTypeNDrCr(((EftSecCode)System.Enum.Parse(typeof(EftSecCode), batchOut.Secc, true)), appType);
            // The dropdown shows each code's Details text and posts its Code as the value that
            // UpdateDDIOut stores.
            ddlTransectionType.DataBindShortcut(transactionCodeList, "Details", "Code");
        }

        private void FillItemDetails(long DDIOutid) {
            DDIOut ddiOut = batchRepo.GetDDIItemDetails(DDIOutid);
            tbAmount.Text = ddiOut.Amount.ToString();
            tbPaymentInfo.Text = ddiOut.PaymentInfo;
            tbRcvAccountNum.Text = ddiOut.DfiAccountNumber;
            tbRcvId.Text = ddiOut.ReceiverId;
            tbRcvName.Text = ddiOut.ReceiverName;
            this.labelItemID.Text = ddiOut.DDIOutId.ToString();
            this.labelTrace.Text = ddiOut.TraceNumber;
            // Branch and routing number are joined as "name:routing", for example "City:1201";
            // UpdateDDIOut splits the text on ':' to get them back.
            this.tbReceiveBankBranch.Text = ddiOut.RecvBranchName + ":" + ddiOut.ReceivingBankRt;
            this.ddlTransectionType.DropdownSelect(ddiOut.TransactionCode.ToString(), "");
            LabelSenderName.Text = ddiOut.SenderName ?? "";
            LabelSenderAcc.Text = ddiOut.AccountFrom ?? "";
            tbRcvEmail.Text = ddiOut.ReceiverEmail;
            tbSenderEmail.Text = ddiOut.SenderEmail;
            FsRemakeForm.Visible = true;
        }

        /// <summary>
        /// Resets the item fields and hides the form; the branch text box and the dropdown
        /// selection keep their values.
        /// </summary>
        private void CleartemDetails() {
            tbAmount.Text = "";
            tbPaymentInfo.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvId.Text = "";
            tbRcvName.Text = "";
            this.labelItemID.Text = "";
            this.labelTrace.Text = "";
            LabelSenderAcc.Text = LabelSenderName.Text = "";
            tbRcvEmail.Text = "";
            tbSenderEmail.Text = "";
            this.FsRemakeForm.Visible = false;
        }

        private void showPanels(bool freeBatchesPanel, bool itemsPanel) {
            freeBatches.Visible = freeBatchesPanel;
            itemList.Visible = itemsPanel;
        }

        private void ShowMessage(bool isVisible, string message) {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Clears any message and sets whether ButtonCloseBatch is visible.
        /// </summary>
        private void showConfirmation(bool showConf, bool showFinalButton) {
            this.ShowMessage(false, "");   
            this.ButtonCloseBatch.Visible = showFinalButton;
        }

        /// <summary>
        /// Validates the item form in order and throws an Exception carrying the text the user
        /// sees, which btUpdateItem_Click displays. The tracked entity is written only by the
        /// SaveChanges call at the end.
        /// </summary>
        protected void UpdateDDIOut() {
            int addendaCount = 0;
            int addendaIndicator = 0;
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text)) {
                addendaIndicator = 1;
                addendaCount = 1;
            }
            DDIOut dDIOut = batchRepo.GetDDIOutById(Convert.ToInt64(this.labelItemID.Text));
            string branch_name = "";
            string receiver_routingnumber = "";
            try {
                // FirstOrDefault takes the text before the first ':' and LastOrDefault the text
                // after the last one. "City:1201" gives "City" and "1201"; text with no colon
                // gives the same string for both parts.
                branch_name = this.tbReceiveBankBranch.Text.Split(new char[]{':'}).FirstOrDefault();
                receiver_routingnumber = this.tbReceiveBankBranch.Text.Split(new char[]{':'}).LastOrDefault();
            } catch {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }
            if (String.IsNullOrWhiteSpace(receiver_routingnumber) || String.IsNullOrWhiteSpace(branch_name)) {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }
            // Routing numbers that begin with this bank's own prefix are refused.
            if (receiver_routingnumber.StartsWith(Settings.GetOwnBank())) {
                throw new Exception("Please select another Bank");
            }
            if (!DALUtilities.VerifyCheckDigit(receiver_routingnumber)) {
                throw new Exception("Invalid Receiver Routing No: " + receiver_routingnumber);
            }
            // The branch name and routing number have to exist together as a pair, not just each
            // on its own.
            if (!batchRepo.CheckRecvBranch(receiver_routingnumber, branch_name)) {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }
            Dictionary<string, BankDetail> bank_detail = (Dictionary<string, BankDetail>)Application["bank_details"];
            // The application-level bank table is keyed by the first three characters, so "1201"
            // looks up "120". A key that is missing, or a routing number shorter than three
            // characters, throws, and the exception text is shown.
            string recvBankName = bank_detail[receiver_routingnumber.Substring(0, 3)].ShortName;
            try {
                dDIOut.Amount = Convert.ToDouble(tbAmount.Text);
            } catch {
                throw new Exception("Amount Field was not in a correct format.");
            }
            // Zero and negative amounts are refused after parsing.
            if (dDIOut.Amount <= 0) {
                throw new Exception("Invalid Amount: must be > 0");
            }
            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text)) {
                throw new Exception("Required Field Missing: Receiver Account No");
            }
            if (string.IsNullOrWhiteSpace(tbRcvName.Text)) {
                throw new Exception("Required Field Missing: Receiver Name");
            }
            if (string.IsNullOrWhiteSpace(tbRcvId.Text)) {
                throw new Exception("Required Field Missing: Receiver ID");
            }
            if (string.IsNullOrEmpty(tbPaymentInfo.Text)) {
                throw new Exception("Payment info can't be empty.");
            }
            // Email addresses are optional and are only checked when something was typed.
            if (!String.IsNullOrEmpty(tbRcvEmail.Text) && !IsValidEmail(tbRcvEmail.Text)) {
                throw new Exception("Invalid Receiver Email Address.");
            }
            if(!String.IsNullOrEmpty(tbSenderEmail.Text) && !IsValidEmail(tbSenderEmail.Text)) {
                throw new Exception("Invalid Sender Email Address.");
            }
            dDIOut.DfiAccountNumber = tbRcvAccountNum.Text;
            dDIOut.ReceivingBankRt = receiver_routingnumber;
            dDIOut.RecvBankName = recvBankName;
            dDIOut.RecvBranchName = branch_name;
            dDIOut.AdrCount = addendaCount;
            dDIOut.AdrIndicator = addendaIndicator;

            dDIOut.Status = (int)DDIOutStatus.MakerNew;

            dDIOut.TransactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            dDIOut.ReceiverId = tbRcvId.Text;
            dDIOut.ReceiverName = tbRcvName.Text;
            dDIOut.PaymentInfo = tbPaymentInfo.Text;
            dDIOut.ReceiverEmail = tbRcvEmail.Text;
            dDIOut.SenderEmail = tbSenderEmail.Text;
            dDIOut.DDIBatchOut.Status = (int)DDIBatchOutStatus.CheckerReady;
            batchRepo.SaveChanges();
            ShowMessage(true, "Sent to Checker for authorization.");
        }

        /// <summary>
        /// Gives 0 when the label is empty or not numeric, for example before any batch has been
        /// loaded.
        /// </summary>
        protected Int64 getBatchIDFromLabel() {
            try {
                return Convert.ToInt64(LabelBatchID.Text);
            } catch {
                return 0;
            }
        }

        /// <summary>
        /// The hdBatchID hidden field sits in the same grid row as the clicked LinkButton, so the
        /// button's parent is searched for it.
        /// </summary>
        protected void EditBatch_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdBatchID");
                long batchid = Convert.ToInt64(field.Value);
                DDIBatchOut batchOut = batchRepo.GetDDIBatchOutById(batchid);
                if (batchOut != null) {
                    // Items are bound from the batch's DDIOuts navigation property here, while
                    // LoadItems queries GetDDIItemsOfABatch.
                    gridviewItems.DataBindShortcut(batchOut.DDIOuts);
                    FillBatchDetails(batchOut);
                    showPanels(false, true);
                    CleartemDetails();
                    ShowMessage(true, "Batch successfully loaded.");
                } else {
                    ShowMessage(true, "Batch Not Found.");
                }
            } catch (Exception ex) {
                ShowMessage(true, "ERROR: " + ex.Message);
            }
        }

        protected void DeleteBatch_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdBatchID");
                long batchid = Convert.ToInt64(field.Value);
                var batchOut = batchRepo.GetDDIBatchOutById(batchid);
                // The id comes from the posted page, so the code checks again that the batch is
                // still among this branch's ReadyForTransaction batches before it deletes
                // anything.
                if (batchOut != null && batchRepo.GetActiveDDIBatchWithStatus(BranchId, DDIBatchOutStatus.ReadyForTransaction).Any(b => b.DDIBatchOutId == batchid)) {
                    batchRepo.DeleteDDIBatchOut(batchid);
                    // The redirect reloads the page with msgType=1, which Page_Load shows as the
                    // deletion message.
                    Response.Redirect("AmendOrDeleteDDI170.aspx?msgType=1");
                } else {
                    ShowMessage(true, "Batch Not Found.");
                }
            } catch (Exception ex) {
                ShowMessage(true, "ERROR: " + ex.Message);
            }
        }
        /// <summary>
        /// Saves the header of the batch named in LabelBatchID and sends it to the checker. The
        /// description is required and the discretionary data may be empty.
        /// </summary>
        protected void ButtonAddUpdateBatch_Click(object sender, EventArgs e) {
            try {
                if (string.IsNullOrWhiteSpace(tbDescription.Text)) {
                    throw new Exception("Mandatory Field Missing: Company Description");
                }
                DDIBatchOut batch = batchRepo.GetDDIBatchOutById(getBatchIDFromLabel());
                batch.CompanyEntryDesc = tbDescription.Text;
                batch.CompanyDiscretionaryData = tbDiscData.Text;
                batch.Status = (int)DDIBatchOutStatus.CheckerReady;
                batchRepo.SaveChanges();
                ShowMessage(true, "Sent to Checker for authorization.");
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        protected void EditItem_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                // The item id is read from the hdEdrOutId hidden field in the clicked row.
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdEdrOutId");
                long itemid = Convert.ToInt64(field.Value);
                this.FillItemDetails(itemid);
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Removes nothing from the database: it marks the item MakerNew and its batch
        /// CheckerReady, then reloads the items. This only happens when the item belongs to the
        /// batch currently shown in LabelBatchID.
        /// </summary>
        protected void DeleteItem_Click(object sender, EventArgs e) {
            try {
                LinkButton btn = (LinkButton)sender;
                HiddenField field = (HiddenField)btn.Parent.FindControl("hdEdrOutId");
                long itemid = Convert.ToInt64(field.Value);
                DDIOut dDIOut = batchRepo.GetDDIOutById(itemid);
                if (dDIOut != null && dDIOut.DDIBatchOutIdFK == getBatchIDFromLabel()) {
                    long batchid = dDIOut.DDIBatchOutIdFK;
                    dDIOut.Status = (int)DDIOutStatus.MakerNew;
                    dDIOut.DDIBatchOut.Status = (int)DDIBatchOutStatus.CheckerReady;
                    batchRepo.SaveChanges();
                    LoadItems(batchid.ToString());
                    ShowMessage(true, "Sent to Checker for authorization.");
                } else {
                    ShowMessage(true, "Invalid item or not found.");
                }
            } catch (Exception ex) {
                ShowMessage(true, "ERROR: " + ex.Message);
            }
        }

        /// <summary>
        /// If validation or saving throws, the item form stays open with the entered values and the
        /// message is shown.
        /// </summary>
        protected void btUpdateItem_Click(object sender, EventArgs e) {
            try {
                UpdateDDIOut();
                LoadItems(LabelBatchID.Text);
                this.FsRemakeForm.Visible = false;
            } catch (Exception ex) {
                ShowMessage(true, ex.Message);
            }
        }

        protected void btClose_Click(object sender, EventArgs e) {
            CleartemDetails();
        }

        /// <summary>
        /// A batch with no items is deleted and the page reloads with msgType=2. Any other batch
        /// only leaves the edit view through a plain reload.
        /// </summary>
        protected void ButtonCloseBatch_Click(object sender, EventArgs e) {
            try {
                var batchId = Convert.ToInt64(LabelBatchID.Text);
                var batch = batchRepo.GetDDIBatchOutById(batchId);
                if (batch != null && (batch.DDIOuts == null || batch.DDIOuts.Count == 0)) {
                    batchRepo.DeleteDDIBatchOut(batchId);
                    Response.Redirect("AmendOrDeleteDDI170.aspx?msgType=2");
                } else {
                    Response.Redirect("AmendOrDeleteDDI170.aspx");
                }
            } catch (Exception ex) {
                ShowMessage(true, "ERROR: " + ex.Message);
            }
        }

        private bool IsValidEmail(string email) {
            try {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            } catch {
                return false;
            }
        }
    }
}
