/*
 * Runs a maker screen for outward EFT batches: a user opens one batch header, then adds, edits or
 * deletes entry items in it, and finally closes it for a checker or cancels it. Across postbacks,
 * the open batch is known only by the number in LabelSelectedBatchID. On a fresh load, it is found
 * by asking the repository for this user's locked batch in MakerNew status. Item saves go through
 * CreateOrUpdateItem, which checks routing, amount, limits and, for debits, a pending mandate
 * before it writes the item and its email data, then rebinds the grid. All repositories share one
 * DB object, and two static web methods return JSON lookups to client script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities.T24Entities;
using Newtonsoft.Json;

namespace EFT_Proj.Outward
{
    public partial class OutwardEftCreate170 : SecuredPage
    {
        /// <summary>
        /// Owns the DB object that the constructor hands to every other repository, so all reads
        /// and writes on this page go through one context.
        /// </summary>
        private readonly BatchRepository _batchRepo = new BatchRepository();
        private CustomerRepository custRepo;
        private BranchRepo branchRepository;
        /// <summary>
        /// Set by PageStart when a locked MakerNew batch exists, and by AddBatch when a new one is
        /// built. Later handlers read the batch id from LabelSelectedBatchID instead of this field.
        /// </summary>
        private BatchOut _LockedBatch;
        private LogRepository logRepo;

        /// <summary>
        /// Running sums filled by gridviewItems_RowDataBound while rows bind. The footer row prints
        /// them, so LoadBatchItems zeroes them before each bind.
        /// </summary>
        double totalDr;
        double totalCr;

        /// <summary>
        /// Builds the customer, branch and log repositories on _batchRepo.DB so that they share its
        /// context instead of opening their own.
        /// </summary>
        protected OutwardEftCreate170()
        {
            custRepo = RepositoryBase.GetNew<CustomerRepository>(_batchRepo.DB);
            branchRepository = RepositoryBase.GetNew<BranchRepo>(_batchRepo.DB);
            logRepo = RepositoryBase.GetNew<LogRepository>(_batchRepo.DB);
        }

        /// <summary>
        /// All setup runs only on the first request. Postbacks rely on control state and on the
        /// event handlers below.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Sender name, mobile and balance are made read-only because they are filled from
                // lookups (tbSenderAcc_TextChanged, the web methods, FillItemInformationsToEdit)
                // rather than typed.
                tbSenderName.Attributes.Add("readonly", "readonly");
                SenderMobileNumber.Attributes.Add("readonly", "readonly");
                lblAvailableBalance.Attributes.Add("readonly", "readonly");
                LoadBanks();
                showBatchMessage(false, "");
                // May redirect away before the rest of the setup runs if the maker cut-off time
                // has passed.
                CheckOperationPermission();
                
                // The allowed currency list depends on the branch_is_ad session flag. The list
                // comes back as name and value pairs.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                tbSenderAcc.MaxLength = Convert.ToInt32(Settings.OutSenderAcc);
                tbSenderEmail.MaxLength = tbReceiverEmail.MaxLength = Convert.ToInt32(Settings.EmailMaxLength);

                // Sender fields are shown only when OutSenderInfo reads "true" in any letter case.
                // Any other value hides both the inputs and their labels.
                if (!Settings.OutSenderInfo.ToLower().Equals("true"))
                {
                    lbMaxSenderName.Visible = lbMaxSenderAcc.Visible = tbSenderName.Visible = tbSenderAcc.Visible = false;
                }
                else
                {
                    // The labels show the allowed length. For example, an OutSenderAcc of 13 gives
                    // "Sender A/C ( 13 )".
                    lbMaxSenderAcc.Text = "Sender A/C ( " + tbSenderAcc.MaxLength + " )";
                    lbMaxSenderName.Text = "Sender Name ( " + Settings.OutSenderName + " )";
                }


                // Index 0 is the "Select a Type" entry with value -1. ValidateBatch relies on this
                // placeholder being at index 0.
                List<Enum2NameValue> eftTypeList = new List<Enum2NameValue> { new Enum2NameValue { name = "Select a Type", value = -1 } };
                eftTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
                // The list holds the placeholder first, so this drops the two entries at positions
                // 5 and 6, which are the fifth and sixth enum values.
                eftTypeList.RemoveRange(5, 2);
                eftApplicationType.DataBindShortcut(eftTypeList, "name", "value");
                // Restores an unclosed batch of this user, if any, and shows its id and number.
                // Otherwise it clears the form.
                PageStart("", true);
                // The effective entry date defaults to today in dd/MM/yyyy, which is also the
                // earliest date AddBatch accepts.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadBranches();
        }

        /// <summary>
        /// Fills the bank list with every bank except the page's own bank. Each item's value is its
        /// bank code, and "0" marks the placeholder.
        /// </summary>
        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            String OwnBankCode = Settings.GetOwnBank();
            var banks = branchRepository.GetAllBanks();
            foreach (var bank in banks)
            {
                if (!OwnBankCode.Equals(bank.BankCode))
                {
                    DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
                }
            }
            DropDownListBank.DataBind();
        }

        private void LoadBranches()
        {
            // The selected bank code picks the branches. With the placeholder "0" this returns
            // whatever the repository gives for that code.
            IEnumerable<BranchDetails> brans = branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);

            DropDownListBranch.DataSource = brans;
            DropDownListBranch.DataBind();
            ShowBranch();
            DropDownListBranch.Focus();
        }

        protected void DropDownListBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBranch();
            DropDownListBranch.Focus();
        }

        /// <summary>
        /// The district is looked up by characters 4 and 5 of the branch value. For example,
        /// "123456789" gives key "45". A short value, a missing key or a missing application
        /// dictionary all end in "Not Found".
        /// </summary>
        private void ShowBranch()
        {
            try
            {
                labelDist.Text = (Application[Settings.DISTRICT] as Dictionary<string, string>)
                [DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                labelDist.Text = "Not Found";
            }
        }

        /// <summary>
        /// Reads the maker end time as "H:mm" from settings. For example, "16:30" blocks every
        /// request after 16:30:00 today. A missing or malformed value also redirects, so the page
        /// works only when the setting parses.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository repo = new SettingsRepository { DB = _batchRepo.DB };
            string StrEndTime = repo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            try
            {
                int hour = Convert.ToInt32(StrEndTime.Split(':')[0]);
                int min = Convert.ToInt32(StrEndTime.Split(':')[1]);
                // Only the time of day is compared, so year 1 is used just to hold hour and
                // minute.
                DateTime time = new DateTime(1, 1, 1, hour, min, 0);
                if (DateTime.Now.TimeOfDay > time.TimeOfDay)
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
        /// Re-syncs the whole screen with the database. If the user has a locked MakerNew batch,
        /// its header and items are shown with the close and cancel buttons. If not, every batch
        /// and item field is reset and the grid is emptied. A non-empty message wins over the
        /// default "Unclosed Batch" text, and showMessage false suppresses both.
        /// </summary>
        private void PageStart(string message = "", bool showMessage = true)
        {
            _LockedBatch = _batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerNew);


            if (_LockedBatch != null)
            {
                FillBatchInformation(_LockedBatch);
                LoadBatchItems(_LockedBatch.BatchOutId);
                ButtonCloseBatch2.Visible = true;
                ButtonCancelBatch.Visible = true;
                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (showMessage)
                    {
                        showBatchMessage(true, message);
                    }
                }
                else
                {
                    if (showMessage)
                    {
                        showBatchMessage(true, "Unclosed Batch: ID = " + _LockedBatch.BatchOutId + "; No: " + _LockedBatch.BatchNumberOut);
                    }
                }
            }
            else
            {
                ButtonCloseBatch2.Visible = false;
                ButtonCancelBatch.Visible = false;

                // ClearBatchData sets the batch label to "0", so later handlers see no open batch.
                ClearBatchData();
                CleartemDetails();
                gridviewItems.DataBindShortcut(null);

                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (showMessage)
                    {
                        showBatchMessage(true, message);
                    }
                }
            }
        }

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// The batch label is the page's only record of the open batch between postbacks. An empty
        /// or non-numeric label yields 0, which every caller treats as "no batch".
        /// </summary>
        protected long GetBatchIDFromLabel()
        {
            try
            {
                if (string.IsNullOrEmpty(LabelSelectedBatchID.Text))
                    return 0;
                return Convert.ToInt64(LabelSelectedBatchID.Text);
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Creates a batch only when none is open. If the label already holds an id, it just
        /// re-locks the header panel and unlocks item entry.
        /// </summary>
        protected void btCreateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks the cut-off again on the postback, since the page may have been opened
                // before the end time.
                CheckOperationPermission();
                showBatchMessage(false, "");

                var batchid = GetBatchIDFromLabel();
                if (batchid == 0)
                {
                    AddBatch();
                }
                BatchInfoPanel.Enabled = false;
                SenderReceiverInfoPanel.Enabled = true;
                showBatchMessage(true, "Batch successfully created.");
            }
            catch (Exception exc)
            {
                showBatchMessage(true, exc.Message);
            }
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                CreateOrUpdateItem();
            }
            catch (Exception exc)
            {
                showBatchMessage(true, exc.Message);
            }
        }

        /// <summary>
        /// A shared path for new items (edrOutId 0) and edits. It validates every input and throws
        /// an Exception whose message the caller shows. Then it writes the item and its email data,
        /// and rolls back if the email write fails. It finally reloads the grid, which also clears
        /// the item inputs.
        /// </summary>
        private void CreateOrUpdateItem(long edrOutId = 0)
        {
            // The original item is fetched before any change, so the catch after
            // AddOrUpdateEroutExtraData can restore it.
            EdrOut _oriEdrOut = _batchRepo.GetEdrOutByIdMemberWise(edrOutId);

            var batchid = GetBatchIDFromLabel();
            if (batchid == 0)
                throw new Exception("Unexpected Error. Batch id is 0.");

            // An edit must target an item that still exists and belongs to the batch shown on
            // screen.
            if (edrOutId != 0 && (_oriEdrOut == null || _oriEdrOut.BatchOutIdFK != batchid))
                throw new Exception("Failed to update the Item.");

            int MaxItemInExcel = Convert.ToInt32(Settings.MaxOutExcel);
            int itemsCnt = _batchRepo.GetBatchOutById(batchid).EdrOuts.Count();
            // For an update, the item being edited is already in the count, so one is subtracted.
            // For example, with MaxOutExcel 3 and 4 stored items, a new item gives 4 > 3 and is
            // refused.
            int extra = (edrOutId == 0) ? itemsCnt + 0 : itemsCnt - 1;
            if (extra > MaxItemInExcel)
            {
                throw new Exception(string.Format("Max {0} items allowed in a batch", MaxItemInExcel));
            }

            // A result equal to DateTime.MinValue is treated as an unreadable date.
            DateTime settleDate = CommonExtensions.getDateFromString(new DateTime(), tbsettDate.Text);

            if (settleDate == DateTime.MinValue)
                throw new Exception("Effective Entry Date Error.");

            string BranchNameFound = "";
            string RcvBranchRoutingNo = "";

            try
            {
                // The branch text is split on ':' and its first part is taken as the branch name.
                // The value holds the routing number.
                BranchNameFound = DropDownListBranch.SelectedItem.Text.Split(':').FirstOrDefault();
                RcvBranchRoutingNo = DropDownListBranch.SelectedValue;
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }


            if (string.IsNullOrWhiteSpace(RcvBranchRoutingNo) ||
                string.IsNullOrWhiteSpace(BranchNameFound))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            // Routing numbers that begin with the own bank code are refused, so items always go to
            // another bank.
            if (RcvBranchRoutingNo.StartsWith(Settings.GetOwnBank()))
            {
                throw new Exception("Please select another Bank");
            }

            if (!DALUtilities.VerifyCheckDigit(RcvBranchRoutingNo))
                throw new Exception("Invalid Receiver Routing No: " + RcvBranchRoutingNo);

            if (!_batchRepo.CheckRecvBranch(RcvBranchRoutingNo, BranchNameFound))
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");

            // Both lookups read the application-level bank_details dictionary. The receiver's bank
            // is keyed by the first three characters of its routing number, so "123456789" looks
            // up "123".
            string OwnRoutingNo = (Application["bank_details"] as Dictionary<string, BankDetail>)[Settings.GetOwnBank()].RoutingNo;

            string RcvBankShortName = (Application["bank_details"] as Dictionary<string, BankDetail>)[RcvBranchRoutingNo.Substring(0, 3)].ShortName;


            if (string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                throw new Exception("Payment info can't be empty.");
            }

            if (!(string.IsNullOrEmpty(tbSenderEmail.Text)) && !IsValidEmail(tbSenderEmail.Text))
            {
                throw new Exception("Invalid Sender Email Address.");
            }

            if (!(string.IsNullOrEmpty(tbReceiverEmail.Text)) && !IsValidEmail(tbReceiverEmail.Text))
            {
                throw new Exception("Invalid Receiver Email Address.");
            }

            int isAddendaPresent = 0;
            int addendaCnt = 0;

            // Empty payment info was already rejected above, so every item that gets here carries
            // one addenda record.
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                isAddendaPresent = 1;
                addendaCnt = 1;
            }

            int tranCode = 0;
            try
            {
                // A blank or non-numeric transaction type, such as an empty list, ends here with a
                // readable message.
                tranCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            }
            catch
            {
                throw new Exception("Transaction code is not set.");
            }

            int adviceNo = 1;
            bool isInt = true;
            if (!isInt || adviceNo < 1)
                throw new Exception("Invalid Advice No.");

            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
            {
                throw new Exception("Required Field Missing: Receiver Account No");
            }
            if (string.IsNullOrWhiteSpace(tbRcvName.Text))
            {
                throw new Exception("Required Field Missing: Receiver Name");
            }
            // Receiver account, name and id are all required. Name and id are later stripped by
            // Settings.regexSpecialChar, while the account number is kept as typed apart from
            // trimming.
            if (string.IsNullOrWhiteSpace(tbRcvId.Text))
            {
                throw new Exception("Required Field Missing: Receiver ID");
            }


            String tmpSndrName = tbSenderName.Text.Trim();
            // Payment info is stored as "Sender <name>: <text>", cut by subStringOurs with 80, and
            // commas are removed when the item is built. FillItemInformationsToEdit recovers the
            // typed text by cutting a prefix whose length depends on the stored sender name.
            string finalVal = CommonExtensions.subStringOurs("Sender " + tmpSndrName + ": " + tbPaymentInfo.Text.Trim(), 80);

            EdrOut edrOut = new EdrOut
            {
                DfiAccountNumber = tbRcvAccountNum.Text.Trim(),
                ReceivingBankRt = RcvBranchRoutingNo,
                AdrCount = addendaCnt,
                AdrIndicator = isAddendaPresent,
                BranchIdFK = this.BranchId,
                Status = 1,
                BatchOutIdFK = batchid,
                TransactionCode = tranCode,
                ReceiverId = Settings.regexSpecialChar.Replace(tbRcvId.Text.Trim(), ""),
                ReceiverName = Settings.regexSpecialChar.Replace(tbRcvName.Text.Trim(), ""),
                PaymentInfo = finalVal.Trim().Replace(",", ""),
                CreationDate = DateTime.Now,
                SettlementDate = settleDate,
                RecvBankName = RcvBankShortName,
                RecvBranchName = BranchNameFound,
                SenderName = Settings.regexSpecialChar.Replace(tbSenderName.Text.Trim(), ""),
                AccountFrom = tbSenderAcc.Text.Trim(),
                AdviceNo = adviceNo
            };

            // The maker limit is looked up by the currency's display text, not its value.
            decimal _MakerLimit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
            // Whether the transaction code is a debit decides whether the amount goes to AmountDr
            // or AmountCr. The other amount stays at its default.
            bool isDebit = DALUtilities.IsDebit(tranCode, this.Application);
            //DDI Debit Validation
            if (isDebit)
            {
                try
                {
                    edrOut.AmountDr = Convert.ToDouble(tbAmount.Text);
                    if (edrOut.AmountDr <= 0)
                        throw new Exception("Invalid Amount: must be > 0");

                    double _tempAmt = edrOut.AmountDr;
                    // Decimal places are counted from the number's string form, with a comma
                    // turned into a dot so a comma-decimal culture counts the same. For example,
                    // 150.255 gives 3 places and is refused, and 150.5 gives 1 and is accepted.
                    string amt = _tempAmt.ToString().Replace(',', '.');
                    int cnt = amt.Split('.').Count() > 1 ? amt.Split('.').ToList().ElementAt(1).Length : 0;

                    if (cnt > 2)
                    {
                        throw new Exception("Amount More Than 2 Decimal Places:" + amt);
                    }
                    // The per-user maker limit is enforced only when Settings.MakerCheckerLimit is
                    // true.
                    if(Settings.MakerCheckerLimit == true)
                    {
                        if (edrOut.AmountDr > (double)_MakerLimit)
                            throw new Exception("Make Limit Exceeded! Limit: " + _MakerLimit + " " + ddlCurrency.SelectedItem.Text);
                    }
                    

                    // A debit item is accepted only if a pending DDI item of this branch has the
                    // same sender account, receiver account and receiving routing number.
                    var MndLst = _batchRepo.GetPendingDDIBatchOutItemsByBranchIdForOutwardDebit(this.BranchId);
                    var mandate = MndLst.Where(x => x.AccountFrom == edrOut.AccountFrom && x.DfiAccountNumber == edrOut.DfiAccountNumber && x.ReceivingBankRt == edrOut.ReceivingBankRt).FirstOrDefault();
                    if (mandate == null)
                        throw new Exception("No Mandate setup found for this debit item!");
                }
                catch
                {
                   
                    throw;
                }
            }
            else
            {
                try
                {
                    edrOut.AmountCr = Convert.ToDouble(tbAmount.Text);
                    if (edrOut.AmountCr <= 0)
                        throw new Exception("Invalid Amount: must be > 0");
                    string amt = edrOut.AmountCr.ToString().Replace(',', '.');

                    int cnt = amt.Split('.').Count() > 1 ? amt.Split('.').ToList().ElementAt(1).Length : 0;

                    if (cnt > 2)
                    {
                        throw new Exception("Amount More Than 2 Decimal Places:" + amt);
                    }
                    if(Settings.MakerCheckerLimit == true)
                    {
                        if (edrOut.AmountCr > (double)_MakerLimit)
                            throw new Exception("Make Limit Exceeded! Limit: " + _MakerLimit + " " + ddlCurrency.SelectedItem.Text);
                    }
                    
                }
                catch
                {
                    throw;
                }
            }

            // id stays 0 only if creation returns 0, which is then reported as a failure.
            long id = 0;
            if (edrOutId == 0)
            {
                id = _batchRepo.CreateEdrOutward(edrOut, OwnRoutingNo);
            }
            else
            {
                // For an update, the new object takes the existing id so the repository overwrites
                // that row.
                id = edrOut.EdrOutId = edrOutId;
                edrOut = _batchRepo.UpdateEdrOut(edrOut);
                if (edrOut == null)
                    throw new Exception("Failed to update the Item.");
            }

            if (id == 0)
                throw new Exception("Item Creation Failed.");

            // Sender and receiver emails are stored apart from the item. If that write fails, a
            // new item is deleted or an edited item is put back to its original values, so the
            // item and its email data stay in step.
            try
            { _batchRepo.AddOrUpdateEroutExtraData(id, tbSenderEmail.Text, tbReceiverEmail.Text); }
            catch (Exception ex)
            {
                if (edrOutId == 0)
                    _batchRepo.DeleteEdrOutItem(edrOut.EdrOutId);
                else
                    _batchRepo.UpdateEdrOut(_oriEdrOut);
                throw new Exception("ERROR ::: " + ex.StackTrace);
            }
            if (edrOutId == 0)
            {
                // The sender account is saved to the customer table only for new items, and only
                // when OutAccUpdate is exactly "true". A failure there still counts as a created
                // item and changes only the message.
                if (Settings.OutAccUpdate == "true")
                {
                    if (!custRepo.AddAccount(tbSenderAcc.Text, tbSenderName.Text))
                    {
                        showBatchMessage(true, "Item Creation Successful but account update (optional) failed.");
                    }
                    else
                    {
                        showBatchMessage(true, "Item Creation Successful with A/C update.");
                    }
                }
                else
                {
                    showBatchMessage(true, "Item Creation Successful.");
                }
            }
            else
            {
                showBatchMessage(true, "Item Successfully updated.");
            }

            // The first saved item in a batch opened without items makes the close and cancel
            // buttons visible.
            if (ButtonCloseBatch2.Visible == false)
            {
                ButtonCloseBatch2.Visible = true;
                ButtonCancelBatch.Visible = true;
            }

            // The count comes through the saved item's BatchOut navigation, so it includes the
            // item just written.
            LabelItemCount.Text = edrOut.BatchOut.EdrOuts.Count() + "";
            LoadBatchItems(batchid);
        }

        /// <summary>
        /// Binds the batch's MakerNew items. Totals are zeroed first, because RowDataBound adds to
        /// them for every row, and the item inputs are cleared after the bind.
        /// </summary>
        private void LoadBatchItems(long batchid)
        {
            BatchOut bat;
            var items = _batchRepo.GetItemsOfABatch170(batchid, EDROutStatus.MakerNew, out bat);
            totalDr = totalCr = 0;
            gridviewItems.DataBindShortcut(items);
            CleartemDetails();
        }

        /// <summary>
        /// Resets every item input and the bank to its placeholder, which reloads branches and
        /// district. It also re-runs the payment type logic, so receiver-name length and the
        /// transaction codes match the batch.
        /// </summary>
        private void CleartemDetails()
        {
            tbAmount.Text = "";
            tbPaymentInfo.Text = "";
            tbRcvAccountNum.Text = "";
            tbRcvId.Text = "";
            tbRcvName.Text = "";
            tbSenderEmail.Text = "";
            tbReceiverEmail.Text = "";
            tbSenderName.Text = tbSenderAcc.Text = SenderMobileNumber.Text = "";
            DropDownListBank.SelectedIndex = 0;
            LoadBranches();
            PaymentTypeSelectionChangedTask();
            lblAvailableBalance.Text = "";
        }

        /// <summary>
        /// A label of "0" marks that no batch is open. Header entry is unlocked and item entry
        /// locked until a batch is created or restored.
        /// </summary>
        protected void ClearBatchData()
        {
            LabelSelectedBatchID.Text = "0";
            LabelItemCount.Text = "0";
            tbCompanyId.Text = "";
            tbCompanyName.Text = "";
            tbDiscData.Text = "";
            tbDescription.Text = "";
            ddlCurrency.SelectedIndex = 0;

            eftApplicationType.SelectedIndex = 0;
            DropDownListServiceClass.SelectedIndex = 0;
            PaymentTypeSelectionChangedTask();

            BatchInfoPanel.Enabled = true;
            SenderReceiverInfoPanel.Enabled = false;
        }

        /// <summary>
        /// Copies a stored batch into the header fields and locks them. The payment type is matched
        /// by text because AddBatch stores the dropdown's display text in Secc.
        /// </summary>
        private void FillBatchInformation(BatchOut batch)
        {
            if (batch == null)
                return;

            LabelSelectedBatchID.Text = batch.BatchOutId + "";
            LabelItemCount.Text = batch.EdrOuts.Count() + "";
            tbCompanyId.Text = batch.CompanyId;
            tbCompanyName.Text = batch.CompanyName;
            tbDiscData.Text = batch.CompanyDiscretionaryData;
            tbDescription.Text = batch.CompanyEntryDesc;
            ddlCurrency.SelectedValue = batch.Currency.ToString();

            eftApplicationType.SelectedValue = eftApplicationType.Items.FindByText(batch.Secc).Value;
            DropDownListServiceClass.SelectedValue = batch.ServiceClassCode;
            PaymentTypeSelectionChangedTask();

            BatchInfoPanel.Enabled = false;
            SenderReceiverInfoPanel.Enabled = true;
         }

        /// <summary>
        /// Checks only the header fields. Company id, name and description are tested after special
        /// characters are stripped, so input made only of such characters counts as missing.
        /// </summary>
        private void ValidateBatch()
        {
            DateTime setDate = default(DateTime);
            setDate = CommonExtensions.getDateFromString(setDate, tbsettDate.Text);
            if (setDate == DateTime.MinValue)
                throw new Exception("Mandatory Field Missing: Effective Entry Date");

            // Index 0 is the "Select a Type" placeholder, and service class -1 is its own
            // placeholder. Both give the same message.
            if (eftApplicationType.SelectedIndex == 0)
            {
                throw new Exception("Please select a Payment Type.");
            }
            else if (Convert.ToInt32(DropDownListServiceClass.SelectedValue) == -1)
            {
                throw new Exception("Please select a Payment Type.");
            }

            string tmp = Settings.regexSpecialChar.Replace(tbCompanyId.TrimmedText(), "");
            if (string.IsNullOrWhiteSpace(tmp))
            {
                throw new Exception("Mandatory Field Missing: CompanyId");
            }
            tmp = Settings.regexSpecialChar.Replace(tbCompanyName.TrimmedText(), "");
            if (string.IsNullOrWhiteSpace(tmp))
            {
                throw new Exception("Mandatory Field Missing: CompanyName");
            }
            tmp = Settings.regexSpecialChar.Replace(tbDescription.TrimmedText(), "");
            if (string.IsNullOrWhiteSpace(tmp))
            {
                throw new Exception("Mandatory Field Missing: Company Description");
            }
        }

        /// <summary>
        /// Validates the header, builds a locked MakerNew batch tied to this user and branch, and
        /// stores its new id in the label. A date before today is refused, while today is allowed.
        /// </summary>
        private void AddBatch()
        {
            ValidateBatch();
            DateTime setDate = CommonExtensions.getDateFromString(new DateTime(), tbsettDate.Text);

            if (setDate.Date < DateTime.Now.Date)
                throw new Exception("Older date not allowed.");

            // The originating routing number and short name come from the own bank's entry in the
            // application bank list.
            Dictionary<string, BankDetail> banks = DALUtilities.GetBankListFromApplication(Application);
            string XferRoutingNo = banks[Settings.GetOwnBank()].RoutingNo;
            string XferBankShortName = banks[Settings.GetOwnBank()].ShortName;

            _LockedBatch = new BatchOut
            {
                CompanyEntryDesc = Settings.regexSpecialChar.Replace(tbDescription.Text.Trim(), ""),
                CompanyId = Settings.regexSpecialChar.Replace(tbCompanyId.Text.Trim(), ""),
                CompanyName = Settings.regexSpecialChar.Replace(tbCompanyName.Text.Trim(), ""),
                EffectiveEntryDate = setDate,
                OperationDate = DateTime.Now,
                Secc = eftApplicationType.SelectedItem.Text,
                ServiceClassCode = DropDownListServiceClass.SelectedValue,
                OrigStatusCode = 1,
                OrigBank = XferRoutingNo.subStringOurs(9),
                OrigBankName = XferBankShortName,
                BatchNumber = " ",
                Status = (int)BatchOutStatus.MakerNew,
                BranchIdFK = this.BranchId,
                UserName = this.UserName,
                Locked = true,
                CompanyDiscretionaryData = Settings.regexSpecialChar.Replace(tbDiscData.Text.Trim(), ""),
                Currency = Convert.ToInt32(ddlCurrency.SelectedValue)
            };

            // An id of 0 means the insert failed. The label is set back to "0" so no item can be
            // added to a batch that does not exist.
            var batchid = _batchRepo.CreateBatchOutward(_LockedBatch);
            if (batchid == 0)
            {
                LabelSelectedBatchID.Text = "0";
                throw new Exception("Batch creation failed.");
            }

            LabelSelectedBatchID.Text = batchid + "";
        }

        /// <summary>
        /// Confirms closing. CloseOutwardBatch returns the items it moved on. If there are none,
        /// the batch is reported as deleted and empty. Otherwise maker extra data and a log entry
        /// are written, and PageStart clears the screen because no locked batch remains.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            var batchid = GetBatchIDFromLabel();
            if (batchid > 0)
            {
                List<EdrOut> back;
                bool success = _batchRepo.CloseOutwardBatch(batchid, out back);
                if (success)
                {
                    if (back != null && back.Count > 0)
                    {
                        List<long> ids = new List<long>();
                        foreach (var item in back)
                        {
                            ids.Add(item.EdrOutId);
                        }
                        _batchRepo.AddMultipleEdrOutExtraDataForMaker(ids, this.UserId);
                        _batchRepo.AddLog("" + batchid, Utilities.ActionType.Outward_Make, this.UserName);
                        showBatchMessage(true, "Batch Ready for checker.");
                        PageStart("Batch Ready for checker.");
                    }
                    else
                    {
                        showBatchMessage(true, "Empty Batch Deleted.");
                        PageStart("Empty Batch Deleted.");
                    }
                }
                else
                {
                    showBatchMessage(true, "Batch Closing Error.");
                }
            }
        }

        /// <summary>
        /// Deletes the item whose id was stored by gridviewItems_RowDeleting, but only if it
        /// belongs to the batch shown. PageStart then reloads the batch and its totals.
        /// </summary>
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                PanelDeleteItem.Visible = false;
                PanelEditItem.Visible = false;
                long id = Convert.ToInt64(DeletedItemId.Value);
                EdrOut edrout = _batchRepo.GetEdrOutById(id);
                long batchid = GetBatchIDFromLabel();
                if (edrout != null && batchid > 0 && edrout.BatchOutIdFK == batchid)
                {
                    _batchRepo.DeleteEdrOutItemByObj(edrout);
                    PageStart("Item successfully deleted.");
                }
                else
                {
                    showBatchMessage(true, "Deletion Failed. Item not found.");
                }

                gridviewItems.Enabled = true;
            }
            catch (Exception exc)
            {
                gridviewItems.Enabled = true;
                showBatchMessage(true, exc.Message);
            }
            ButtonCloseBatch2.Focus();
        }

        protected void ButtonDeleteItemNo_Click(object sender, EventArgs e)
        {
            PanelDeleteItem.Visible = false;
            PanelEditItem.Visible = false;
            gridviewItems.Enabled = true;
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Does not delete yet. It stores the row's data key and shows a confirmation panel, and
        /// keeps the grid disabled until Yes or No is clicked.
        /// </summary>
        protected void gridviewItems_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            var id = Convert.ToInt64(gridviewItems.DataKeys[e.RowIndex].Value);
            DeletedItemId.Value = id + "";
            PanelDeleteItem.Visible = true;
            PanelEditItem.Visible = false;
            gridviewItems.Enabled = false;
            labelDeleteItem.Text = string.Format("Are you sure to remove Item: {0} from this Batch.", id);
            gridviewItems.Focus();
        }

        protected void DropDownListServiceClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            PaymentTypeSelectionChangedTask();
        }

        /// <summary>
        /// Sets the receiver-name length by payment type: 22 for CCD or PPD, 15 for CIE and 16 for
        /// CTX. For CIE and CTX, any existing text is also cut to fit. It then rebuilds the
        /// transaction-code list for the chosen type and service class.
        /// </summary>
        private void PaymentTypeSelectionChangedTask()
        {
            switch (eftApplicationType.SelectedItem.Text)
            {
                case "CCD":
                case "PPD":
                    tbRcvName.MaxLength = 22;
                    break;
                case "CIE":
                    tbRcvName.MaxLength = 15;
                    tbRcvName.Text = tbRcvName.Text.subStringOurs(15);
                    break;
                case "CTX":
                    tbRcvName.MaxLength = 16;
                    tbRcvName.Text = tbRcvName.Text.subStringOurs(16);
                    break;
            }


            // When no transaction code or no service class is chosen, the code list is emptied.
            // The manual CBS control is hidden only when the service class is missing.
            if (ddlTransectionType.SelectedValue == "-1" || DropDownListServiceClass.SelectedValue == "-1")
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
                if (DropDownListServiceClass.SelectedValue == "-1")
                    CBSManualTransection.Visible = false;
                return;
            }

            string servClassSelectedText = DropDownListServiceClass.SelectedItem.Text;
            int svcClass = 0;
            // Service class text maps to 1 for "Debit" and 2 for "Credit", and to 0 for anything
            // else. The CBS control can appear only for debit, and only when
            // NeedCBSIntegrationOutward is set.
            if (servClassSelectedText == "Debit")
            {
                CBSManualTransection.Visible = Settings.NeedCBSIntegrationOutward;
                svcClass = 1;
            }
            else if (servClassSelectedText == "Credit")
            {
                CBSManualTransection.Visible = false;
                svcClass = 2;
            }
            else
            {
                CBSManualTransection.Visible = false;
            }
            ApplicationRepository repoAppType = RepositoryBase.GetNew<ApplicationRepository>(_batchRepo.DB);
            IEnumerable<TransactionDetail> transList;
            int tmpService = Convert.ToInt32(eftApplicationType.SelectedValue);
            if (tmpService != -1)
            {
                transList = repoAppType.GetTransactionCodesByApplicationTypeNDrCr(
                   (EftSecCode)Convert.ToInt32(eftApplicationType.SelectedValue), svcClass);

                ddlTransectionType.DataBindShortcut(transList, "Details", "Code");
                // The first code is preselected, so CreateOrUpdateItem finds a value without a
                // further choice.
                if (transList.Count() > 0)
                {
                    ddlTransectionType.SelectedIndex = 0;
                }
            }
            else
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
            }
        }

        /// <summary>
        /// Data rows add to the page-level totals as they bind, and the footer, bound last, prints
        /// them rounded to 2 places in cells 5 and 6.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOut edr = e.Row.DataItem as EdrOut;
                totalCr += edr.AmountCr;
                totalDr += edr.AmountDr;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[5].Text = Math.Round(totalDr, 2) + "";
                e.Row.Cells[6].Text = Math.Round(totalCr, 2) + "";
                e.Row.Cells[0].Text = "Total";
            }
        }

        /// <summary>
        /// When account updating is enabled, typing a sender account fills the sender name from the
        /// stored customer account, or blanks it if none is found.
        /// </summary>
        protected void tbSenderAcc_TextChanged(object sender, EventArgs e)
        {
            if (Settings.OutAccUpdate == "true")
            {
                Account account = custRepo.GetAccount(tbSenderAcc.Text);
                if (account != null)
                {
                    tbSenderName.Text = account.Name;
                }
                else
                {
                    tbSenderName.Text = "";
                }
            }
            tbSenderName.Focus();
        }

        /// <summary>
        /// A page method called from client script. It returns a JSON object with CompanyName when
        /// the company exists, "{}" when it does not, and null on any error.
        /// </summary>
        [WebMethod]
        public static string GetCompanyInfoById(string companyId)
        {
            try
            {
                CompanyInfoRepo repo = new CompanyInfoRepo();
                CompanyInfo companyInfo = repo.GetCompanyInfoById(companyId);
                Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                if (companyInfo != null)
                {
                    dicInfo.Add("CompanyName", companyInfo.CompanyName);
                }
                return JsonConvert.SerializeObject(dicInfo);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns sender details as JSON only when CBS integration is on, otherwise null. A null
        /// CBS response gives empty strings and a balance of "N/A", and any error also gives null.
        /// </summary>
        [WebMethod]
        public static string GetSenderInfoByAccNum(string accountNum, string currencyCode)
        {
            if (Settings.NeedCBSIntegrationOutward)
            {
                try
                {
                    GetAccResponse accResponse = CbsMiddlewareRepository170.QueryBalance(accountNum, false, "");
                    Dictionary<string, string> dicInfo = new Dictionary<string, string>();
                    if (accResponse != null)
                    {
                        int senderNameLength = Convert.ToInt32(Settings.OutSenderName);
                        int emailLength = Convert.ToInt32(Settings.EmailMaxLength);
                        // Name and email are cut to their configured lengths. For example, with
                        // OutSenderName 35 a 50-character name keeps 35 characters, and a
                        // 20-character name is kept whole.
                        dicInfo.Add("SenderName", accResponse.Name == null ? "" : (accResponse.Name.subStringOurs(accResponse.Name.Length >= senderNameLength ? senderNameLength : accResponse.Name.Length) ?? ""));
                        dicInfo.Add("SenderBalance", accResponse.Balance == null ? "N/A" : accResponse.Balance);
                        dicInfo.Add("SenderEmail", accResponse.Email == null ? "" : (accResponse.Email.subStringOurs(accResponse.Email.Length >= emailLength ? emailLength : accResponse.Email.Length) ?? ""));
                        dicInfo.Add("SenderMob", accResponse.MobileNo ?? "");
                    }
                    else
                    {
                        dicInfo.Add("SenderName", "");
                        dicInfo.Add("SenderBalance", "N/A");
                        dicInfo.Add("SenderEmail", "");
                        dicInfo.Add("SenderMob", "");
                    }
                    return JsonConvert.SerializeObject(dicInfo);
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Cancels the open batch. When it has items, each one is copied into notDeletedItemList,
        /// so the two counts are equal and the whole batch goes to CancelOutwardBatch. An empty
        /// batch is cancelled directly, and a label of 0 only shows an error.
        /// </summary>
        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            long BatchID = GetBatchIDFromLabel();
            if (BatchID > 0)
            {
                BatchOut batch = _batchRepo.GetBatchOutById(BatchID);
                if (batch.EdrOuts.Count > 0)
                {
                    if (batch != null)
                    {
                        List<EdrOut> notDeletedItemList = new List<EdrOut>();
                        foreach (var item in batch.EdrOuts)
                        {
                            notDeletedItemList.Add(item);
                        }

                        if (batch.EdrOuts.Count == notDeletedItemList.Count)
                        {
                            bool success = _batchRepo.CancelOutwardBatch(BatchID);
                            if (success)
                            {
                                PageStart("Batch has been deleted.");
                            }
                            else
                            {
                                showBatchMessage(true, "Batch Canceling Error.");
                            }
                        }
                        else if (notDeletedItemList.Count > 0)
                        {
                            _batchRepo.DeleteEdrOutItemList(notDeletedItemList);
                            PageStart("Some Items can't be deleted! Batch partially deleted.");
                        }
                    }
                }
                else
                {
                    bool success = _batchRepo.CancelOutwardBatch(BatchID);
                    if (success)
                    {
                        PageStart("Empty Batch deleted.");
                    }
                    else
                    {
                        showBatchMessage(true, "Batch Canceling Error.");
                    }
                }
            }
            else
            {
                showBatchMessage(true, "Batch Canceling Error.");
            }
        }

        /// <summary>
        /// Loads a stored item into the inputs for editing, after checking that it belongs to the
        /// open batch. Every failure, including lookup and parse errors, comes out as the same
        /// "Problem in item edditing." message.
        /// </summary>
        private void FillItemInformationsToEdit(long itemId)
        {
            try
            {
                EdrOut edrOut = _batchRepo.GetEdrOutById(itemId);
                long batchid = GetBatchIDFromLabel();
                if (edrOut == null || batchid == 0 || edrOut.BatchOutIdFK != batchid)
                    throw new Exception("Problem in item edditing.");
                EdrOutExtraData edrOutExtraData = _batchRepo.GetEdrOutExtraDataById(itemId);
                // Drops the stored "Sender <name>: " prefix based on the stored sender name's
                // length, to get back the text the user typed.
                string paymentInfo = edrOut.PaymentInfo.Substring(edrOut.SenderName.Length + 8);
                Bank banks = branchRepository.GetBankDetailsofBranch(edrOut.ReceivingBankRt);
                bool isDebit = DALUtilities.IsDebit(edrOut.TransactionCode, this.Application);

                tbRcvAccountNum.Text = edrOut.DfiAccountNumber;
                tbAmount.Text = isDebit ? edrOut.AmountDr.ToString() : edrOut.AmountCr.ToString();
                tbRcvId.Text = edrOut.ReceiverId;
                tbRcvName.Text = edrOut.ReceiverName;
                tbReceiverEmail.Text = (edrOutExtraData == null) ? "" : edrOutExtraData.ReceiverEmail;
                tbSenderAcc.Text = edrOut.AccountFrom;
                tbSenderName.Text = edrOut.SenderName;
                tbPaymentInfo.Text = paymentInfo;
                tbSenderEmail.Text = (edrOutExtraData == null) ? "" : edrOutExtraData.SenderEmail;
                // The bank must be set and the branches reloaded before the branch value can be
                // selected, because the branch list depends on the bank.
                DropDownListBank.SelectedValue = banks.BankCode;
                LoadBranches();
                DropDownListBranch.SelectedValue = edrOut.ReceivingBankRt;
                ddlTransectionType.SelectedValue = edrOut.TransactionCode + "";

                GetAccResponse accResponse;
                // Set to "1" while an item is being edited. btnUpdateItem_Click and
                // btnCancelUpdateItem_Click set it back to "0".
                SenderAccTracer.Value = "1";
                // Balance and mobile are refreshed from CBS only when integration is on. A CBS
                // error leaves those fields as they were.
                if (Settings.NeedCBSIntegrationOutward)
                {
                    try
                    {
                        accResponse = CbsMiddlewareRepository170.QueryBalance(edrOut.AccountFrom, false, "");
                        if (accResponse != null)
                        {
                            SenderMobileNumber.Text = (string.IsNullOrEmpty(accResponse.MobileNo)) ? "" : "Mobile: " + accResponse.MobileNo;
                            lblAvailableBalance.Text = accResponse.Balance;
                        }
                        else
                        {
                            SenderMobileNumber.Text = "";
                            lblAvailableBalance.Text = "N/A";
                        }
                    }
                    catch (Exception) { }
                }

                string link = _batchRepo.GetSettingValueByKey("SignatureCardUrlFormat");
                string formattedAccount = string.Format(link, edrOut.AccountFrom);
            }
            catch (Exception)
            {
                throw new Exception("Problem in item edditing.");
            }
        }

        /// <summary>
        /// Swaps the create button for the update panel before loading the item, so the next save
        /// goes through btnUpdateItem_Click with EditItemId.
        /// </summary>
        protected void ButtonEditItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                PanelEditItem.Visible = false;
                PanelDeleteItem.Visible = false;
                btCreateItem.Visible = false;
                updateBtnsPanel.Visible = true;
                FillItemInformationsToEdit(Convert.ToInt64(EditItemId.Value));
            }
            catch (Exception exc)
            {
                showBatchMessage(true, exc.Message);
            }
            SenderReceiverInfoPanel.Focus();

        }

        /// <summary>
        /// Declining an edit clears the inputs and re-syncs the screen without a message.
        /// </summary>
        protected void ButtonEditItemNo_Click(object sender, EventArgs e)
        {
            PanelEditItem.Visible = false;
            PanelDeleteItem.Visible = false;
            gridviewItems.Enabled = true;
            CleartemDetails();
            PageStart("", false);
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Restores the create button first, so the form returns to create mode whether the update
        /// works or fails. On failure, the inputs are cleared before the error is shown.
        /// </summary>
        protected void btnUpdateItem_Click(object sender, EventArgs e)
        {
            btCreateItem.Visible = true;
            updateBtnsPanel.Visible = false;
            try
            {
                CreateOrUpdateItem(Convert.ToInt64(EditItemId.Value));
            }
            catch (Exception exc)
            {
                CleartemDetails();
                showBatchMessage(true, exc.Message);
            }
            gridviewItems.Enabled = true;

            SenderAccTracer.Value = "0";
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Drops the edit: buttons, tracer and grid go back to create mode, and the screen is
        /// reloaded from the database.
        /// </summary>
        protected void btnCancelUpdateItem_Click(object sender, EventArgs e)
        {
            btCreateItem.Visible = true;
            updateBtnsPanel.Visible = false;
            gridviewItems.Enabled = true;
            SenderAccTracer.Value = "0";
            CleartemDetails();
            PageStart("", false);
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Any row command is handled as an edit request, and its CommandArgument is stored as the
        /// item id for ButtonEditItemYes_Click.
        /// </summary>
        protected void gridviewItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            EditItemId.Value = e.CommandArgument + "";
            PanelDeleteItem.Visible = false;
            PanelEditItem.Visible = true;
            gridviewItems.Enabled = false;
            labelEditItem.Text = string.Format("Are you sure to edit Item: {0} of this Batch.", EditItemId.Value);
            gridviewItems.Focus();
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                MailAddress addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
