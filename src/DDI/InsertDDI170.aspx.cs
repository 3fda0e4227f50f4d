/*
 * Lets a maker build an outward DDI batch. The maker first enters the batch header (company,
 * payment type, dates, currency and frequency), then adds items, which can be edited or deleted
 * until the batch is closed for a checker or cancelled. The open batch's id is carried across
 * postbacks in LabelSelectedBatchID. On first load, and after each close, delete or cancel,
 * PageStart asks BatchRepository for the user's locked MakerNew batch and refills the form from
 * it, or resets the form if there is none. Both item creation and item update go through
 * CreateOrUpdateItem, which validates the form, builds a DDIOut and calls the repository. Two
 * static page methods return JSON for client-side lookups of a company name and sender account
 * data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Collections.Generic;
using System.Data;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities.T24Entities;
using System.Web.Services;

namespace EFT_Proj.DDI
{
    public partial class InsertDDI170 : SecuredPage
    {
        /// <summary>
        /// Owns the DB handle that the constructor hands to every other repository, so all of them
        /// work on one shared context.
        /// </summary>
        readonly BatchRepository _batchRepo = new BatchRepository();

        CustomerRepository custRepo;
        BranchRepo branchRepository;
        /// <summary>
        /// Set by PageStart and AddBatch during the current request only; the batch id that
        /// survives postbacks is the text of LabelSelectedBatchID.
        /// </summary>
        DDIBatchOut _LockedBatch;
        LogRepository logRepo;
        /// <summary>
        /// Field initializers run before this body, so _batchRepo and its DB already exist when the
        /// other repositories are created from it.
        /// </summary>
        protected InsertDDI170()
        {
            custRepo = RepositoryBase.GetNew<CustomerRepository>(_batchRepo.DB);
            branchRepository = RepositoryBase.GetNew<BranchRepo>(_batchRepo.DB);
            logRepo = RepositoryBase.GetNew<LogRepository>(_batchRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Setup runs only on the first GET; on postbacks the controls keep their values and
            // bindings through view state.
            if (!IsPostBack)
            {
                // These fields are marked readonly in the browser because the sender account
                // lookup fills them, not the user.
                tbSenderName.Attributes.Add("readonly", "readonly");
                SenderMobileNumber.Attributes.Add("readonly", "readonly");
                lblAvailableBalance.Attributes.Add("readonly", "readonly");
                
                LoadBanks();
                showBatchMessage(false, "");
                // Redirects to the unauthorized page when the configured make end time has passed,
                // so the rest of the setup never renders after the cut-off.
                CheckOperationPermission();

                rblFrequency.DataSource = DALUtilities.getNameValueFromEnum(typeof(DDITransactionFrequency));
                rblFrequency.DataTextField = "name";
                rblFrequency.DataValueField = "value";
                rblFrequency.DataBind();

                // The currency list depends on the session's branch_is_ad flag; Convert.ToBoolean
                // treats a missing session value (null) as false.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");

                tbSenderAcc.MaxLength = Convert.ToInt32(Settings.OutSenderAcc);

                tbSenderEmail.MaxLength = tbReceiverEmail.MaxLength = Convert.ToInt32(Settings.EmailMaxLength);

                // When OutSenderInfo is anything but "true" (case-insensitive), the sender name
                // and account fields are hidden entirely.
                if (!Settings.OutSenderInfo.ToLower().Equals("true"))
                {
                    lbMaxSenderName.Visible = lbMaxSenderAcc.Visible = tbSenderName.Visible = tbSenderAcc.Visible = false;
                }
                else
                {
                    lbMaxSenderAcc.Text = "Sender A/C ( " + tbSenderAcc.MaxLength + " )";
                    lbMaxSenderName.Text = "Sender Name ( " + Settings.OutSenderName + " )";
                }

                List<Enum2NameValue> applicationTypeList = new List<Enum2NameValue>();
                applicationTypeList.Add(new Enum2NameValue() { name = "Select a Type", value = -1 });
                applicationTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
                // Index 0 is the "Select a Type" placeholder, so this drops the fifth and sixth
                // enum values; it throws if the enum yields fewer than six values.
                applicationTypeList.RemoveRange(5, 2);
                eftApplicationType.DataBindShortcut(applicationTypeList, "name", "value");
                // Resumes an unclosed batch of this user if one exists; otherwise clears the form.
                PageStart("", true);
                // AddDays(0) leaves today's date, which becomes the default effective entry date
                // in dd/MM/yyyy form.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadBranches();
        }
        /// <summary>
        /// Fills the bank list with a "0" placeholder followed by every bank except the own bank,
        /// because items may only go to other banks (CreateOrUpdateItem enforces the same rule).
        /// </summary>
        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));

            string ownbank = Settings.GetOwnBank();

            foreach (Bank bank in branchRepository.GetAllBanks())
            {
                if (!ownbank.Equals(bank.BankCode))
                {
                    DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
                }
            }
            DropDownListBank.DataBind();
        }
        /// <summary>
        /// Rebinds branches for the selected bank; with the placeholder selected the repository is
        /// queried with "0".
        /// </summary>
        private void LoadBranches()
        {
            IEnumerable<BranchDetails> branches = branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);

            DropDownListBranch.DataSource = branches;
            DropDownListBranch.DataBind();
            // Refreshes the district label for whichever branch is now selected.
            ShowBranch();
            DropDownListBranch.Focus();
        }
        protected void DropDownListBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBranch();
            DropDownListBranch.Focus();
        }

        /// <summary>
        /// The routing number's characters at positions 3 and 4 are the key into the district
        /// dictionary held in Application state; for example, a routing value "123456789" looks up
        /// "45".
        /// </summary>
        private void ShowBranch()
        {
            try
            {
                labelDist.Text = (string)((Dictionary<String, String>)Application[Settings.DISTRICT])[DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                // Any failure (no selection, a value shorter than five characters, a missing
                // dictionary or key) shows "Not Found" instead of failing the postback.
                labelDist.Text = "Not Found";
            }
        }

        /// <summary>
        /// Reads the BranchOutMakeEndTime setting as "HH:mm" and compares only the time of day;
        /// with "17:30", any request after 17:30 is redirected.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository S = new SettingsRepository();
            S.DB = _batchRepo.DB;
            string timeStr = S.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            int Hour;
            int Min;
            DateTime endTime;

            try
            {
                Hour = Convert.ToInt32(timeStr.Split(':')[0]);
                Min = Convert.ToInt32(timeStr.Split(':')[1]);

                endTime = new DateTime(1, 1, 1, Hour, Min, 0);

                if (DateTime.Now.TimeOfDay > endTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception ex)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }
        /// <summary>
        /// Shows the given message only when it is non-blank and showMessage is true; a found batch
        /// with no message gets the default "Unclosed DDI Batch" notice instead.
        /// </summary>
        private void PageStart(string message = "", bool showMessage = true)
        {
            // The open batch is found by user name and MakerNew status, which matches the Locked
            // and UserName values AddBatch stores when it creates one.
            _LockedBatch = _batchRepo.GetLockedOutDDIBatchWithStatus(UserName, DDIBatchOutStatus.MakerNew);

            if (_LockedBatch != null)
            {
                FillBatchInformation(_LockedBatch);
                LoadBatchItems(_LockedBatch.DDIBatchOutId);

                // Close and Cancel are offered only while a batch is open.
                ButtonCloseBatch2.Visible = true;
                ButtonCancelBatch.Visible = true;

                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (showMessage)
                        showBatchMessage(true, message);
                }
                else
                {
                    if (showMessage)
                        showBatchMessage(true, "Unclosed DDI Batch: ID = " + _LockedBatch.DDIBatchOutId + "; No: " + _LockedBatch.BatchNumberOut);
                }
            }
            else
            {
                ButtonCloseBatch2.Visible = false;
                ButtonCancelBatch.Visible = false;
                ClearBatchData();
                CleartemDetails();
                // Binding null empties the grid when no batch is open.
                gridviewItems.DataBindShortcut(null);
                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (showMessage)
                        showBatchMessage(true, message);
                }
            }
        }

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        /// <summary>
        /// The label is the store for the current batch id across postbacks; empty or unparsable
        /// text yields 0, which every caller treats as "no batch".
        /// </summary>
        protected long GetBatchIDFromLabel()
        {
            try
            {
                if (String.IsNullOrEmpty(LabelSelectedBatchID.Text))
                    return 0;
                return Convert.ToInt64(LabelSelectedBatchID.Text);
            }
            catch
            {
                return 0;
            }
        }
     

        /// <summary>
        /// Re-checks the time window on the postback itself, because the page may have been loaded
        /// before the cut-off.
        /// </summary>
        protected void btCreateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                CheckOperationPermission();
                showBatchMessage(false, "");
                long batchId = GetBatchIDFromLabel();


                // A new batch is created only when no batch id is held; with an existing id the
                // panels are still switched and the success message is shown.
                if (batchId == 0)
                {
                    AddBatch();
                }

                // Locks the header panel and opens the item panel, so items can be entered only
                // once a batch exists.
                BatchInfoPanel.Enabled = false;
                SenderReceiverInfoPanel.Enabled = true;
                showBatchMessage(true, "Batch successfully created.");

            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                CreateOrUpdateItem();
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// DDIOutId 0 creates a new item in the current batch; any other value updates that item,
        /// which must belong to the current batch.
        /// </summary>
        private void CreateOrUpdateItem(long DDIOutId = 0)
        {
            DDIOut itemObj = _batchRepo.GetDDIOutByIdMemberWise(DDIOutId);

            long batchId = GetBatchIDFromLabel();
            if (batchId == 0)
            {
                throw new Exception("Unexpected Error. Batch id is 0.");
            }

            if (DDIOutId != 0 && !IsItemOfCurrentBatch(_batchRepo.GetDDIOutById(DDIOutId)))
            {
                throw new Exception("Failed to update the Item.");
            }

            int maxRow = Convert.ToInt32(Settings.MaxOutExcel);
            // Counts the batch's stored items, leaving out the item being edited, and throws only
            // when that count is above MaxOutExcel.
            int currentRow = _batchRepo.GetDDIBatchOutById(batchId).DDIOuts.Count() - (DDIOutId == 0 ? 0 : 1);

            if (currentRow > maxRow)
            {
                throw new Exception(string.Format("Max {0} items allowed in a batch", maxRow));
            }

            // new DateTime() is DateTime.MinValue, the same value the next check tests for.
            DateTime settlementDate = CommonExtensions.getDateFromString(new DateTime(), tbsettDate.Text);
            if (settlementDate == DateTime.MinValue)
            {
                throw new Exception("Effective Entry Date Error.");
            }

            DateTime validTillDate = CommonExtensions.getDateFromString(new DateTime(), tbsettTillDate.Text);
            if (validTillDate == DateTime.MinValue)
            {
                throw new Exception("Valid till Date Error.");
            }

            String bName = "";
            String rtNo = "";

            try
            {
                // The branch text's part before the first ':' is taken as the branch name; the
                // selected value is the receiver routing number.
                bName = DropDownListBranch.SelectedItem.Text.Split(':').FirstOrDefault();
                rtNo = DropDownListBranch.SelectedValue;
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            if (string.IsNullOrWhiteSpace(rtNo) || string.IsNullOrWhiteSpace(bName))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            // Routing numbers begin with the bank code, so this rejects the own bank, matching the
            // filter in LoadBanks.
            if (rtNo.StartsWith(Settings.GetOwnBank()))
            {
                throw new Exception("Please select another Bank");
            }

            if (!DALUtilities.VerifyCheckDigit(rtNo))
            {
                throw new Exception("Invalid Receiver Routing No: " + rtNo);
            }

            // Checks that the routing number and branch name belong together in the branch data.
            if (!_batchRepo.CheckRecvBranch(rtNo, bName))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            // Both lookups use the bank_details dictionary in Application state, keyed by bank
            // code; the receiver's code is the routing number's first three characters. A missing
            // key throws, and the caller shows the exception's message.
            string RtNumber = ((Dictionary<string, BankDetail>)Application["bank_details"])[Settings.GetOwnBank()].RoutingNo;
            string bankShortName = ((Dictionary<string, BankDetail>)Application["bank_details"])[rtNo.Substring(0, 3)].ShortName;

            if (string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                throw new Exception("Payment info can't be empty.");
            }

            if(!string.IsNullOrEmpty(tbSenderEmail.Text) && !IsValidEmail(tbSenderEmail.Text))
            {
                   throw new Exception("Invalid Sender Email Address.");
            }

            if(!string.IsNullOrEmpty(tbReceiverEmail.Text) && !IsValidEmail(tbReceiverEmail.Text))
            {
                throw new Exception("Invalid Receiver Email Address.");
            }

            // Payment info was already required above, so both values are always set to 1 here.
            int adrIndicator = 0;
            int AdrCount = 0;
            if (!string.IsNullOrEmpty(tbPaymentInfo.Text))
            {
                adrIndicator = 1;
                AdrCount = 1;
            }

            int trnCode = 0;
            try
            {
                // A placeholder or empty transaction type cannot be converted and is reported as
                // not set.
                trnCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
            }
            catch
            {
                throw new Exception("Transaction code is not set.");
            }

            int adviceNo = 1;
            bool parseString = true;

            if (!parseString || adviceNo < 1)
            {
                throw new Exception("Invalid Advice No.");
            }

            // Builds "Sender <name>: <info>" and passes it through subStringOurs(80);
            // FillItemInformationsToEdit later strips this prefix by the sender name's length.
            string desc = ("Sender " + tbSenderName.Text +": "+ tbPaymentInfo.Text).subStringOurs(80);

            DDIOut PayOutWardNormal = new DDIOut()
            {
                DfiAccountNumber = tbRcvAccountNum.Text,
                ReceivingBankRt = rtNo,
                AdrCount = AdrCount,

                AdrIndicator = adrIndicator,

                BranchIdFK = BranchId,
                Status = (short)DDIOutStatus.MakerNew,
                DDIBatchOutIdFK = batchId,
                TransactionCode = trnCode,
                ReceiverId = tbRcvId.Text,
                ReceiverName = tbRcvName.Text,
                PaymentInfo = desc,
                CreationDate = DateTime.Now,
                SettlementDate = settlementDate,

                RecvBankName = bankShortName,
                RecvBranchName = bName,

                SenderName = tbSenderName.Text.Trim(),
                AccountFrom = tbSenderAcc.Text.Trim(),
                AdviceNo = adviceNo,

                SenderEmail = tbSenderEmail.Text,
                ReceiverEmail = tbReceiverEmail.Text,
            };

            // The maker limit is looked up by the currency's display text, not its value.
            decimal makeCheckNLimit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
            string amountStr;
            int decimalCount;
            try
            {
                PayOutWardNormal.Amount = Convert.ToDouble(tbAmount.Text);
                if (PayOutWardNormal.Amount <= 0)
                {
                    throw new Exception("Invalid Amount: must be > 0");
                }
                // validate decimal
                amountStr = PayOutWardNormal.Amount.ToString().Replace(',', '.');
                decimalCount = amountStr.Split('.').Count() <= 1 ? 0 : amountStr.Split('.').ToList().ElementAt(1).Length;
                if (decimalCount > 2)
                {
                    throw new Exception("Amount More Than 2 Decimal Places:" + amountStr);
                }
                // The per-user limit applies only when MakerCheckerLimit is switched on.
                if (Settings.MakerCheckerLimit)
                {
                    if (PayOutWardNormal.Amount > (double)makeCheckNLimit)
                    {
                        throw new Exception("Make Limit Exceeded! Limit: " + makeCheckNLimit + " " + ddlCurrency.SelectedItem.Text);
                    }
                }
            }
            catch
            {
                throw;
            }
            // Receiver fields are checked after the amount, so an amount error is reported first.
            if (string.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
            {
                throw new Exception("Required Field Missing: Receiver Account No");
            }

            if (string.IsNullOrWhiteSpace(tbRcvName.Text))
            {
                throw new Exception("Required Field Missing: Receiver Name");
            }

            if (string.IsNullOrWhiteSpace(tbRcvId.Text))
            {
                throw new Exception("Required Field Missing: Receiver ID");
            }

            // Holds the new item id from CreateDDIOutward, or the edited id on update; 0 means
            // creation failed.
            long status=0;

            if (DDIOutId == 0)
            {
                status = _batchRepo.CreateDDIOutward(PayOutWardNormal, RtNumber);
            }
            else
            {
                status = PayOutWardNormal.DDIOutId = DDIOutId;
                // A null result from UpdateDDIOut means the update failed.
                PayOutWardNormal = _batchRepo.UpdateDDIOut(PayOutWardNormal);
                if (PayOutWardNormal == null)
                {
                    throw new Exception("Failed to update the Item.");
                }
            }

            if (status == 0)
            {
                throw new Exception("Item Creation Failed.");
            }

            if (DDIOutId == 0)
            {
                // OutAccUpdate must equal exactly "true" (case-sensitive here). The sender account
                // is saved only for new items, and a failed save is reported without undoing the
                // item.
                if (Settings.OutAccUpdate == "true")
                {
                    if (custRepo.AddAccount(tbSenderAcc.Text, tbSenderName.Text))
                    {
                        showBatchMessage(true, "Item Creation Successful with A/C update.");
                    }
                    else
                    {
                        showBatchMessage(true, "Item Creation Successful but account update (optional) failed.");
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
            if (!ButtonCloseBatch2.Visible)
            {
                ButtonCloseBatch2.Visible = true;
                ButtonCancelBatch.Visible = true;
            }
            // Relies on the returned item's DDIBatchOut navigation to count the batch's items
            // after the save.
            LabelItemCount.Text = "" + PayOutWardNormal.DDIBatchOut.DDIOuts.Count();
            LoadBatchItems(batchId);
        }

        /// <summary>
        /// Only MakerNew items are listed. totalDr is reset before binding because
        /// gridviewItems_RowDataBound adds each row's amount to it.
        /// </summary>
        private void LoadBatchItems(long batchid)
        {
            DDIBatchOut batch;
            IEnumerable<DDIOut> itemList = _batchRepo.GetDDIItemsOfABatch(batchid,DDIOutStatus.MakerNew, out batch);

            totalDr = 0;

            gridviewItems.DataBindShortcut(itemList);
            // Clears the item entry fields so the next item starts empty.
            CleartemDetails();
        }

        /// <summary>
        /// Resets every item field, puts the bank back to the placeholder and reloads its branches,
        /// then re-applies the payment-type rules.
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
            // The sender name, account and mobile number are cleared together.
            tbSenderName.Text = tbSenderAcc.Text = SenderMobileNumber.Text = "";
            DropDownListBank.SelectedIndex = 0;
            LoadBranches();
            PaymentTypeSelectionChangedTask();
            lblAvailableBalance.Text = "";
        }

        /// <summary>
        /// "0" in LabelSelectedBatchID marks that no batch is open; the header panel is unlocked
        /// and item entry is disabled until a batch is created.
        /// </summary>
        protected void ClearBatchData()
        {
            LabelSelectedBatchID.Text = "0";
            LabelItemCount.Text = "0";
            tbCompanyId.Text = "";
            tbCompanyName.Text = "";
            tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            tbsettTillDate.Text = "";
            tbDiscData.Text = "";
            tbDescription.Text = "";
            ddlCurrency.SelectedIndex = 0;
            eftApplicationType.SelectedIndex = 0;
            PaymentTypeSelectionChangedTask();

            BatchInfoPanel.Enabled = true;
            SenderReceiverInfoPanel.Enabled = false;
        }

        /// <summary>
        /// Restores the header from a stored batch and locks it; a null batch leaves the form
        /// untouched.
        /// </summary>
        private void FillBatchInformation(DDIBatchOut batch)
        {
            if (batch == null)
                return;

            LabelSelectedBatchID.Text = "" + batch.DDIBatchOutId;
            LabelItemCount.Text = "" + batch.DDIOuts.Count();
            tbCompanyId.Text = batch.CompanyId;
            tbCompanyName.Text = batch.CompanyName;
            tbDiscData.Text = batch.CompanyDiscretionaryData;
            tbDescription.Text = batch.CompanyEntryDesc;
            ddlCurrency.SelectedValue = batch.Currency.ToString();

            // The payment type is stored as its display text (AddBatch saves SelectedItem.Text),
            // so it is found by text; text missing from the list throws.
            eftApplicationType.SelectedValue = eftApplicationType.Items.FindByText( batch.Secc).Value;
            // Re-applies the receiver-name length and transaction-type list for the restored
            // payment type.
            PaymentTypeSelectionChangedTask();

            BatchInfoPanel.Enabled = false;
            SenderReceiverInfoPanel.Enabled = true;
            tbsettTillDate.Text = batch.ValidTillDate.ToString("dd/MM/yyyy");
            rblFrequency.SelectedValue = batch.Frequency.ToString();
        }
        /// <summary>
        /// Checks the header fields in order (dates, payment type, company id, company name,
        /// description) and throws on the first one that fails.
        /// </summary>
        private void ValidateBatch()
        {
            DateTime settlementDate = DateTime.MinValue;
            settlementDate = CommonExtensions.getDateFromString(settlementDate, tbsettDate.Text);

            DateTime validTillDate = DateTime.MinValue;
            // The settlement date, not MinValue, is passed as the first argument for the
            // valid-till date.
            validTillDate = CommonExtensions.getDateFromString(settlementDate, tbsettTillDate.Text);
            if (settlementDate == DateTime.MinValue)
            {
                throw new Exception("Mandatory Field Missing: Effective Entry Date");
            }
            if (validTillDate == DateTime.MinValue)
            {
                throw new Exception("Mandatory Field Missing: Valid till Date");
            }
            if (eftApplicationType.SelectedIndex == 0)
            {
                throw new Exception("Please select a Payment Type.");
            }

            if (string.IsNullOrWhiteSpace(tbCompanyId.Text))
            {
                throw new Exception("Mandatory Field Missing: CompanyId");
            }

            if (string.IsNullOrWhiteSpace(tbCompanyName.Text))
            {
                throw new Exception("Mandatory Field Missing: CompanyName");
            }

            if (string.IsNullOrWhiteSpace(tbDescription.Text))
            {
                throw new Exception("Mandatory Field Missing: Company Description");
            }
        }

        /// <summary>
        /// After ValidateBatch, checks the date order: the effective date must be today or later,
        /// and the valid-till date must be after both today and the effective date. Choosing today
        /// for both is rejected.
        /// </summary>
        private void AddBatch()
        {
            ValidateBatch();

            DateTime settlementDate = CommonExtensions.getDateFromString(new DateTime(), tbsettDate.Text);
            if (settlementDate.Date < (DateTime.Now.Date))
                throw new Exception("Effective Date can't be older than current date.");

            DateTime validTillDate = CommonExtensions.getDateFromString(new DateTime(), tbsettTillDate.Text);
            // Valid-till is stored as 23:59 of the chosen day; the checks below compare whole
            // dates only.
            validTillDate = validTillDate.AddHours(23).AddMinutes(59);
            if (validTillDate.Date <= DateTime.Now.Date)
                throw new Exception("Valid Till Date should be greater than current date.");
            if (validTillDate.Date <= settlementDate.Date)
                throw new Exception("Valid Till Date must be greater than Effective Date.");

            Dictionary<string, BankDetail> banks = DALUtilities.GetBankListFromApplication(Application);

            // Both the originating routing number and the short name come from the own bank's
            // entry in the bank list held in Application state.
            string RtNumber = banks[Settings.GetOwnBank()].RoutingNo;
            string bankShortName = banks[Settings.GetOwnBank()].ShortName;

            // Locked = true together with UserName and MakerNew status is what lets PageStart find
            // this batch again on later visits.
            _LockedBatch = new DDIBatchOut()
            {
                CompanyEntryDesc = tbDescription.Text,
                CompanyId = tbCompanyId.Text,
                CompanyName = tbCompanyName.Text,
                EffectiveEntryDate = settlementDate,
                ValidTillDate = validTillDate,
                OperationDate = (DateTime.Now),
                Secc = eftApplicationType.SelectedItem.Text,
                ServiceClassCode = DropDownListServiceClass.SelectedValue,
                OrigStatusCode = 1,
                OrigBank = RtNumber.subStringOurs(9),
                OrigBankName = bankShortName,

                BatchNumber = " ",
                Status = (short)DDIBatchOutStatus.MakerNew,
                BranchIdFK = BranchId,
                UserName = UserName,

                Locked = true,
                CompanyDiscretionaryData = tbDiscData.Text,
                Currency = Convert.ToInt32(ddlCurrency.SelectedValue),
                Frequency = Convert.ToByte(rblFrequency.SelectedValue),
            };

            long batchOutId = _batchRepo.CreateDDIBatchOutward(_LockedBatch);

            // On failure the label is reset to "0" so that no later step acts on a batch that does
            // not exist.
            if (batchOutId == 0)
            {
                LabelSelectedBatchID.Text = "0";
                throw new Exception("Batch creation failed.");
            }
            LabelSelectedBatchID.Text = "" + batchOutId;

        }
        /// <summary>
        /// Closes the open batch for the checker. If the close returns items, the action is logged
        /// and the message is shown; if it returns none, the batch is reported as deleted. In both
        /// cases PageStart reloads the form.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            long batchId = GetBatchIDFromLabel();

            if (batchId > 0)
            {
                List<DDIOut> PayOutWardNormals;             

                if (_batchRepo.CloseOutwardBatchDDI170(batchId, out PayOutWardNormals))
                {
                    if (PayOutWardNormals != null && PayOutWardNormals.Count > 0)
                    {
                        List<long> ids = new List<long>();
                        foreach (DDIOut itm in PayOutWardNormals)
                        {
                            ids.Add(itm.DDIOutId);
                        }
                        _batchRepo.AddLog("" + batchId, ActionType.Outward_DDIMake , UserName);
                        showBatchMessage(true, "Batch Ready for checker.");

                        // PageStart looks for an open MakerNew batch again and resets the form if
                        // none is found, showing the same message.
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
        /// Second step of deletion: the id comes from the hidden field set in
        /// gridviewItems_RowDeleting and must belong to the current batch before it is deleted.
        /// </summary>
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                PanelDeleteItem.Visible = false;
                PanelEditItem.Visible = false;

                long itemId = Convert.ToInt64(DeletedItemId.Value);
                DDIOut item = _batchRepo.GetDDIOutById(itemId);

                if (item != null && IsItemOfCurrentBatch(item))
                {
                    _batchRepo.DeleteDDIOutItemByObj(item);
                    PageStart("Item successfully deleted.");
                }
                else
                {
                    showBatchMessage(true, "Deletion Failed. Item not found.");
                }

                // The grid was disabled while the confirmation was showing; it is enabled again on
                // success and on failure.
                gridviewItems.Enabled = true;
            }
            catch (Exception ex)
            {
                gridviewItems.Enabled = true;
                showBatchMessage(true, ex.Message);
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
        /// First step of deletion: stores the row's key, shows the confirmation panel and disables
        /// the grid until Yes or No is clicked.
        /// </summary>
        protected void gridviewItems_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            long DDIOutId = Convert.ToInt64(gridviewItems.DataKeys[e.RowIndex].Value);
            DeletedItemId.Value = DDIOutId.ToString();
            PanelDeleteItem.Visible = true;
            PanelEditItem.Visible = false;
            gridviewItems.Enabled = false;
            labelDeleteItem.Text = string.Format("Are you sure to remove Item: {0} from this Batch.", DDIOutId);
            gridviewItems.Focus();
        }

        protected void DropDownListServiceClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            PaymentTypeSelectionChangedTask();
        }

        /// <summary>
        /// Applies the receiver-name length for the payment type: PPD and CCD allow 22, CTX 16 and
        /// CIE 15. For CTX and CIE, text already entered is cut to the new limit. The transaction
        /// types are then rebound for the selected type.
        /// </summary>
        private void PaymentTypeSelectionChangedTask()
        {
            switch (eftApplicationType.SelectedItem.Text)
            {
                case "PPD":
                case "CCD":
                    tbRcvName.MaxLength = 22;
                    break;
                case "CTX":
                    tbRcvName.MaxLength = 16;
                    tbRcvName.Text = tbRcvName.Text.subStringOurs(16);
                    break;
                case "CIE":
                    tbRcvName.MaxLength = 15;
                    tbRcvName.Text = tbRcvName.Text.subStringOurs(15);
                    break;
                default: break;
            }          

            //Bind Transaction Types
            if (ddlTransectionType.SelectedValue == "-1")
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
            }
            // Transaction codes are always requested with drcr = 1.
            int drcr = 1;
            ApplicationRepository appRepo = RepositoryBase.GetNew<ApplicationRepository>(_batchRepo.DB);
            int secCode = Convert.ToInt32(eftApplicationType.SelectedValue);
            // The "Select a Type" placeholder has value -1 and gets an empty transaction list.
            if (secCode != -1)
            {
                IEnumerable<TransactionDetail> trans = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)Convert.ToInt32(eftApplicationType.SelectedValue), drcr);
                ddlTransectionType.DataBindShortcut(trans, "Details", "Code");
                // The first code is preselected, so a transaction type is set whenever the payment
                // type offers any.
                ddlTransectionType.SelectedIndex = 0;
            }
            else
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
            }
        }

        /// <summary>
        /// Running sum of item amounts for the grid footer; LoadBatchItems resets it before each
        /// bind.
        /// </summary>
        double totalDr;
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                DDIOut data = e.Row.DataItem as DDIOut;
                // Adds each bound item's amount; the footer row is bound after the data rows, so
                // it sees the full sum.
                totalDr = totalDr + data.Amount;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                // Writes the total, rounded to two places, into column 6; for example, 100.5 plus
                // 20.25 shows 120.75.
                e.Row.Cells[6].Text = "" + Math.Round(totalDr, 2);
                e.Row.Cells[0].Text = "Total";
            }
        }

        /// <summary>
        /// When OutAccUpdate is "true", fills the sender name from the locally stored account and
        /// clears it if the account is unknown.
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
        /// Returns a JSON object with CompanyName when the company is found, an empty object "{}"
        /// when it is not, and null on any exception.
        /// </summary>
        [WebMethod]
        public static string GetCompanyInfoById(string companyId)
        {
            try
            {
                CompanyInfoRepo _compInfoRepo = new CompanyInfoRepo();
                CompanyInfo companyInfo = _compInfoRepo.GetCompanyInfoById(companyId);
                Dictionary<string, string> jData = new Dictionary<string, string>();
                if (companyInfo != null)
                {
                    jData.Add("CompanyName", companyInfo.CompanyName);
                }
                return Newtonsoft.Json.JsonConvert.SerializeObject(jData);
            }
            catch(Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Queries core-banking data for the account only when outward integration is on;
        /// otherwise, or on any exception, it returns null.
        /// </summary>
        [WebMethod]
        public static string GetSenderInfoByAccNum(string accountNum, string currencyCode)
        {
            if (Settings.NeedCBSIntegrationOutward)
            {
                try
                {
                    GetAccResponse response = CbsMiddlewareRepository170.QueryBalance(accountNum, false, "");
                    Dictionary<string, string> jSonData = new Dictionary<string, string>();
                    if (response != null)
                    {
                        int safeSenderNameSize = Convert.ToInt32(Settings.OutSenderName);
                        int safeEmailSize = Convert.ToInt32(Settings.EmailMaxLength);
                        // The name is cut to the OutSenderName length setting and the email to
                        // EmailMaxLength; for example, a 40-character name with a setting of 35
                        // keeps its first 35 characters.
                        jSonData.Add("SenderName", response.Name == null ? "" : response.Name.subStringOurs(response.Name.Length >= safeSenderNameSize ? safeSenderNameSize : response.Name.Length) ?? "");
                        jSonData.Add("SenderBalance", response.Balance ?? "N/A");
                        jSonData.Add("SenderEmail", response.Email == null ? "" : response.Email.subStringOurs(response.Email.Length >= safeEmailSize ? safeEmailSize : response.Email.Length) ?? "");
                        jSonData.Add("SenderMob", response.MobileNo ?? "");
                    }
                    else
                    {
                        // An empty response still returns every key, with blanks and "N/A", so the
                        // client always receives the same shape.
                        jSonData.Add("SenderName", "");
                        jSonData.Add("SenderBalance", "N/A");
                        jSonData.Add("SenderEmail", "");
                        jSonData.Add("SenderMob", "");
                    }
                    return Newtonsoft.Json.JsonConvert.SerializeObject(jSonData);
                }
                catch (Exception ex)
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
        /// Cancels the open batch. A batch with no items is cancelled directly; otherwise its items
        /// are collected first.
        /// </summary>
        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            long batchId = GetBatchIDFromLabel();
            if (batchId > 0)
            {
                DDIBatchOut bOut = _batchRepo.GetDDIBatchOutById(batchId);
                // DDIOuts is read here, before the null check on bOut below.
                if (bOut.DDIOuts.Count > 0)
                {
                    if (bOut != null)
                    {
                        List<DDIOut> itemsToRemove = new List<DDIOut>();
                        foreach (DDIOut PayOut in bOut.DDIOuts)
                        {
                            itemsToRemove.Add(PayOut);
                        }
                        // itemsToRemove receives every item of the batch, so the counts match and
                        // the whole batch is cancelled through CancelDDIOutwardBatch.
                        if (bOut.DDIOuts.Count == itemsToRemove.Count)
                        {
                            if (_batchRepo.CancelDDIOutwardBatch(batchId))
                            {
                                PageStart("Batch has been deleted.");
                            }
                            else
                            {
                                showBatchMessage(true, "Batch Canceling Error.");
                            }
                        }
                        else
                        {
                            if (itemsToRemove.Count > 0)
                            {
                                _batchRepo.DeleteDDIOutItemList(itemsToRemove);
                                PageStart("Some Items can't be deleted! Batch partially deleted.");
                            }
                        }
                    }
                }
                else
                {
                    if (_batchRepo.CancelDDIOutwardBatch(batchId))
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
        /// Loads a stored item back into the entry fields for editing, after checking that it
        /// belongs to the current batch.
        /// </summary>
        private void FillItemInformationsToEdit(long itemId)
        {
            try
            {
                DDIOut item = _batchRepo.GetDDIOutById(itemId);

                if (!IsItemOfCurrentBatch(item))
                {
                    throw new Exception("Item not found.");
                }

                // Drops the first SenderName.Length + 8 characters of the description, which lie
                // within the "Sender <name>: " prefix that CreateOrUpdateItem adds.
                string payInfo = item.PaymentInfo.Substring(item.SenderName.Length + 8);

                Bank bank = branchRepository.GetBankDetailsofBranch(item.ReceivingBankRt);

                tbRcvAccountNum.Text = item.DfiAccountNumber;
                tbAmount.Text = item.Amount.ToString();
                tbRcvId.Text = item.ReceiverId;
                tbRcvName.Text = item.ReceiverName;
                tbReceiverEmail.Text = item.ReceiverEmail;
                tbSenderAcc.Text = item.AccountFrom;
                tbSenderName.Text = item.SenderName;
                tbPaymentInfo.Text = payInfo;
                tbSenderEmail.Text = item.SenderEmail;

                // Selects the bank first and rebinds its branches, so the item's routing number
                // exists in the branch list before it is selected.
                DropDownListBank.SelectedValue = bank.BankCode;
                LoadBranches();
                DropDownListBranch.SelectedValue = item.ReceivingBankRt;
                ddlTransectionType.SelectedValue = item.TransactionCode.ToString();

                // Set to "1" while an item is being edited; the update and cancel handlers reset
                // it to "0".
                SenderAccTracer.Value = "1";

                if (Settings.NeedCBSIntegrationOutward)
                {
                    try
                    {
                        GetAccResponse response = CbsMiddlewareRepository170.QueryBalance(item.AccountFrom, false, "");

                        if (response != null)
                        {
                            SenderMobileNumber.Text = String.IsNullOrEmpty(response.MobileNo) ? "" : "Mobile: " + response.MobileNo;
                            lblAvailableBalance.Text = response.Balance;
                        }
                        else
                        {
                            SenderMobileNumber.Text = "";
                            lblAvailableBalance.Text = "N/A";
                        }
                    }
                    catch (Exception ex)
                    {
                        //cant throw error at this point as data has been edited partialy
                    }
                }

                string applicationUrl = string.Format(_batchRepo.GetSettingValueByKey("SignatureCardUrlFormat"), item.AccountFrom);
                string url2 = string.Format(applicationUrl, 1);
            }
            catch (Exception ex)
            {
                // Any failure, including an item from another batch, becomes one generic message
                // for the caller to show.
                throw new Exception("Problem in item edditing.");
            }
        }
        /// <summary>
        /// Confirmed edit: swaps the create button for the update panel and fills the form from the
        /// item whose id RowCommand stored in EditItemId.
        /// </summary>
        protected void ButtonEditItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                PanelEditItem.Visible = false;
                PanelDeleteItem.Visible = false;

                btCreateItem.Visible = false;
                updateBtnsPanel.Visible = true;

                long itemId = Convert.ToInt64(EditItemId.Value);
                FillItemInformationsToEdit(itemId);
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }

            SenderReceiverInfoPanel.Focus();
        }

        /// <summary>
        /// Declines the edit: clears the entry fields and reloads the batch quietly without showing
        /// a message.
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
        /// The create button is restored before saving, so the form leaves edit mode whether the
        /// update succeeds or fails; on failure the fields are cleared and the error is shown.
        /// </summary>
        protected void btnUpdateItem_Click(object sender, EventArgs e)
        {
            btCreateItem.Visible = true;
            updateBtnsPanel.Visible = false;

            try
            {
                CreateOrUpdateItem(Convert.ToInt64(EditItemId.Value));
            }
            catch (Exception ex)
            {
                CleartemDetails();
                showBatchMessage(true, ex.Message);
            }
            gridviewItems.Enabled = true;
            SenderAccTracer.Value = "0";
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Leaves edit mode without saving, clearing the entry fields and reloading the grid
        /// quietly.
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
        /// GridView raises RowCommand for every row button, including the built-in Delete, before
        /// RowDeleting. In the delete case RowDeleting then hides this panel again and shows the
        /// delete confirmation.
        /// </summary>
        protected void gridviewItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            EditItemId.Value = e.CommandArgument.ToString();
            PanelDeleteItem.Visible = false;
            PanelEditItem.Visible = true;
            gridviewItems.Enabled = false;
            labelEditItem.Text = string.Format("Are you sure to edit Item: {0} of this Batch.", EditItemId.Value);
            gridviewItems.Focus();
        }

        /// <summary>
        /// An item counts as part of the current batch only when it is non-null, a batch id is held
        /// and its foreign key matches that id.
        /// </summary>
        private bool IsItemOfCurrentBatch(DDIOut item)
        {
            long batchId = GetBatchIDFromLabel();
            return item != null && batchId > 0 && item.DDIBatchOutIdFK == batchId;
        }

        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
