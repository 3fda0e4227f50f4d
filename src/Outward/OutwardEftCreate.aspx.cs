/*
 * Runs a maker screen for outward EFT payments: a user fills a batch header, adds payment items
 * one at a time, and then closes the batch so it goes to a checker. The batch id is kept in
 * LabelSelectedBatchID between postbacks; the value "0" means no batch is open yet, and the first
 * item added creates the batch. PageStart restores the user's unclosed MakerNew batch or clears
 * the form, and it runs again after every close or delete. Item creation runs a chain of checks
 * (cut-off time, item count, receiver bank and branch, amount, limits and required fields) and
 * shows any failure message in PanelError. The grid footer shows debit and credit totals that are
 * summed while the rows are bound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Outward
{
    public partial class OutwardEftCreate : SecuredPage
    {
        /// <summary>
        /// Owns the DB object that the other repositories built in the constructor, and the
        /// SettingsRepository in CheckOperationPermission, are created from.
        /// </summary>
        readonly BatchRepository _batchRepo = new BatchRepository();
        readonly CustomerRepository custRepo;
        readonly BranchRepo branchRepository;

        protected OutwardEftCreate()
        {
            custRepo = _batchRepo.DB.GetNew<CustomerRepository>();
            branchRepository = _batchRepo.DB.GetNew<BranchRepo>();
        }


        /// <summary>
        /// Set by PageStart or AddBatch during a single request; a page instance lives for one
        /// request, so this does not carry over between postbacks.
        /// </summary>
        BatchOut _LockedBatch;
        /// <summary>
        /// Running totals filled by gridviewItems_RowDataBound and written into the footer;
        /// LoadBatchItems sets them to zero before each bind.
        /// </summary>
        double totalDr;
        double totalCr;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadBanks();

                showBatchMessage(false, "");
                CheckOperationPermission();
                // Which currencies are offered depends on the branch_is_ad flag kept in session.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])),"name","value");
                tbSenderAcc.MaxLength = Convert.ToInt32(Settings.OutSenderAcc);
                tbSenderName.MaxLength = Convert.ToInt32(Settings.OutSenderName);

                // Sender fields are shown only when OutSenderInfo equals "true", ignoring case;
                // any other value hides both boxes and their labels.
                if (!Settings.OutSenderInfo.ToLower().Equals("true"))
                {
                    lbMaxSenderName.Visible = lbMaxSenderAcc.Visible = tbSenderName.Visible = tbSenderAcc.Visible = false;
                }
                else
                {
                    lbMaxSenderAcc.Text = "Sender A/C ( " + tbSenderAcc.MaxLength + " )";
                    lbMaxSenderName.Text = "Sender Name ( " + tbSenderName.MaxLength + " )";
                }
                var serviceTypeList = new List<Enum2NameValue>();
                // The placeholder uses value -1, which
                // DropDownListServiceClass_SelectedIndexChanged checks for before it loads
                // transaction codes.
                serviceTypeList.Add(new Enum2NameValue() { name = "Select a Type", value = -1 });
                serviceTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
                // Removes two enum entries, starting at index 5 of this list (the placeholder is
                // at index 0), so they cannot be chosen as a payment type.
                serviceTypeList.RemoveRange(5, 2);
                eftApplicationType.DataBindShortcut(serviceTypeList, "name", "value");
                PageStart();
                // Defaults the effective date to today; AddBatch rejects earlier dates.
                tbsettDate.Text = $"{DateTime.Now.AddDays(0):dd/MM/yyyy}";
            }
        }

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadBranches();
        }

        private void LoadBanks()
        {
            // The list is cleared first so that a second call does not add the placeholder and
            // banks twice.
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            String ownBank = Settings.GetOwnBank();
            var bankLists = branchRepository.GetAllBanks();
            foreach (var bank in bankLists)
            {
                // The page's own bank is left out of the list, so payments can only go to other
                // banks; btCreateItem_Click checks this again on the routing number.
                if (ownBank.Equals(bank.BankCode))
                    continue;
                DropDownListBank.Items.Add(new ListItem(bank.BankName + " - " + bank.BankCode, bank.BankCode));
            }

            DropDownListBank.DataBind();
        }

        private void LoadBranches()
        {
            // The selected value is a bank code, and the branch list bound here supplies routing
            // numbers as the item values that btCreateItem_Click reads.
            var bankList = this.branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = bankList;
            DropDownListBranch.DataBind();
            ShowBranch();
            DropDownListBranch.Focus();
        }

        protected void DropDownListBranch_SelectedIndexChanged(object sender, EventArgs e)
        {
            ShowBranch();
            DropDownListBranch.Focus();
        }

        private void ShowBranch()
        {
            try
            {
                // Characters 3 and 4 of the routing number are the key into the application-level
                // district map; for example, "123456789" gives the key "45". A short value, a
                // missing key or a missing map all end up showing "Not Found".
                labelDist.Text = ((Dictionary<string, string>)Application[Settings.DISTRICT])[DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                labelDist.Text = "Not Found";
            }
        }

        private void CheckOperationPermission()
        {
            var settingsRepository = new SettingsRepository() { DB = _batchRepo.DB };
            // The setting is expected in "H:mm" form. For example, "16:30" gives SHour 16 and SMin
            // 30, and any request after 16:30 server time is redirected.
            string times = settingsRepository.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            int SHour, SMin;
            DateTime time;
            try
            {
                SHour = Convert.ToInt32(times.Split(':')[0]);
                SMin = Convert.ToInt32(times.Split(':')[1]);
                // Year 1 is only a placeholder, because only TimeOfDay is compared on the next
                // line.
                time = new DateTime(1, 1, 1, SHour, SMin, 0);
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

        private void PageStart(string message = "")
        {
            // Finds this user's batch that is still locked with MakerNew status, which lets a
            // maker continue an unfinished batch on a later visit.
            _LockedBatch = _batchRepo.GetLockedOutBatchWithStatus(this.UserName, BatchOutStatus.MakerNew);
            if (_LockedBatch != null)
            {
                FillBatchInformation(_LockedBatch);
                LoadBatchItems(_LockedBatch.BatchOutId);
                ButtonCloseBatch2.Visible = true;
                showBatchMessage(true, "Unclosed Batch: ID = " + _LockedBatch.BatchOutId + "; No: " + _LockedBatch.BatchNumberOut);
            }
            else
            {
                ButtonCloseBatch2.Visible = false;
                ClearBatchData();
                CleartemDetails();
                // Binding null empties the grid when no batch is open.
                gridviewItems.DataBindShortcut(null);
                if (!String.IsNullOrWhiteSpace(message))
                {
                    showBatchMessage(true, message);
                }
            }
        }

        private void showBatchMessage(bool isVisible, String message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        /// <summary>
        /// Returns 0 for an empty label or text that is not a number, and callers read 0 as "no
        /// batch yet".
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

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
            try
            {
                // Checks the cut-off time again on each submission, because the form may have been
                // loaded before the cut-off.
                CheckOperationPermission();
                showBatchMessage(false, "");
                Int64 batchOutId = GetBatchIDFromLabel();
                if (batchOutId == 0)
                {
                    // The first item creates the batch from the header fields; AddBatch throws if
                    // they are invalid, and when it succeeds it writes the new id into the label
                    // that is read again on the next line.
                    AddBatch();
                    batchOutId = GetBatchIDFromLabel();
                }

                if (batchOutId == 0)
                {
                    throw new Exception("Unexpected Error. Batch id is 0.");
                }

                var maxExcelCnt = Convert.ToInt32(Settings.MaxOutExcel);
                var batch = _batchRepo.GetBatchOutById(batchOutId);
                // The batch is loaded from the repository so that the count reflects items already
                // saved, which may include items from earlier visits.
                var cnt = batch.EdrOuts.Count();
                if (cnt >= maxExcelCnt)
                    throw new Exception($"Max {maxExcelCnt} items allowed in a batch");

                DateTime effDate = CommonExtensions.getDateFromString(default(DateTime), tbsettDate.Text);
                if (effDate == DateTime.MinValue)
                {
                    throw new Exception("Effective Entry Date Error.");
                }
                var recvBranchName = "";
                var recvBankRt = "";
                try
                {
                    // The branch item text holds the branch name before the first ':', and the
                    // item value is the routing number.
                    recvBranchName = DropDownListBranch.SelectedItem.Text.Split(':').FirstOrDefault();
                    recvBankRt = DropDownListBranch.SelectedValue;
                }
                catch
                {
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
                }
                if (String.IsNullOrWhiteSpace(recvBankRt) || String.IsNullOrWhiteSpace(recvBranchName))
                {
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
                }

                // A routing number that begins with the page's own bank code is rejected.
                if (recvBankRt.StartsWith(Settings.GetOwnBank()))
                {
                    throw new Exception("Please select another Bank");
                }

                if (!DALUtilities.VerifyCheckDigit(recvBankRt))
                {
                    throw new Exception("Invalid Receiver Routing No: " + recvBankRt);
                }

                // Checks with the repository that the routing number and branch name belong
                // together, so a mismatched text and value pair is refused.
                if (!_batchRepo.CheckRecvBranch(recvBankRt, recvBranchName))
                {
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
                }

                var bankList = (Dictionary<string, BankDetail>)Application["bank_details"];
                // The application-level bank map is keyed by bank code; the receiver's bank is
                // found from the first three characters of its routing number. A code that is not
                // in the map throws, and the message is shown to the user.
                var OrigBank = bankList[Settings.GetOwnBank()].RoutingNo;
                var recvBankName = bankList[recvBankRt.Substring(0, 3)].ShortName;

                // aditional record: 1 record
                int aditionalInfoCnt = 0, addindicator = 0;
                // Any payment text sets both the count and the indicator fields of the item to 1;
                // an empty text leaves both at 0.
                if (!String.IsNullOrEmpty(tbPaymentInfo.Text))
                {
                    aditionalInfoCnt = 1;
                    addindicator = 1;
                }


                int transactionCode = 0;
                try
                {
                    transactionCode = Convert.ToInt32(ddlTransectionType.SelectedValue);
                }
                catch
                {
                    throw new Exception("Transaction code is not set.");
                }
                int adviceNo = 1;

                var isAAccurate = true;
                if (!isAAccurate || adviceNo < 1)
                {
                    throw new Exception("Invalid Advice No.");
                }

                // The sender name and the payment text are joined as "Sender <name>: <info>" and
                // passed through subStringOurs with a limit of 80.
                var payInfo = CommonExtensions.subStringOurs("Sender " + tbSenderName.Text.Trim() + ": " + tbPaymentInfo.Text.Trim(), 80);
                var edrout = new EdrOut
                {
                    DfiAccountNumber = tbRcvAccountNum.Text.Trim(),
                    ReceivingBankRt = recvBankRt,
                    AdrCount = addindicator,
                    AdrIndicator = aditionalInfoCnt,
                    BranchIdFK = this.BranchId,
                    Status = 1,
                    BatchOutIdFK = batchOutId,
                    TransactionCode = transactionCode,
                    ReceiverId = tbRcvId.Text.Trim(),
                    ReceiverName = tbRcvName.Text.Trim(),
                    PaymentInfo = payInfo.Trim(),
                    CreationDate = DateTime.Now,
                    SettlementDate = effDate,
                    RecvBankName = recvBankName,
                    RecvBranchName = recvBranchName,
                    SenderName = tbSenderName.Text.Trim(),
                    AccountFrom = tbSenderAcc.Text.Trim(),
                    AdviceNo = adviceNo
                };
                // The maker limit is looked up by the currency name that is displayed, not by its
                // value.
                var amt = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
                // The transaction code decides whether the amount goes into AmountDr or AmountCr;
                // the other field keeps its default value.
                if (DALUtilities.IsDebit(transactionCode, Application))
                {
                    try
                    {
                        edrout.AmountDr = Convert.ToDouble(tbAmount.Text);
                        if (edrout.AmountDr <= 0)
                        {
                            throw new Exception("Invalid Amount: must be > 0");
                        }
                        string num = edrout.AmountDr.ToString().Replace(',', '.');
                        // Counts the digits after the decimal separator, with ',' first turned
                        // into '.'. For example, 12.345 becomes "12.345", which splits into "12"
                        // and "345", giving a count of 3 and an error; 12.5 gives 1 and passes; 12
                        // has no separator and gives 0.
                        int count = ((num.Split('.').Count() <= 1) == true ? 0 : num.Split('.').ToList().ElementAt(1).Length);
                        if (count > 2)
                        {
                            throw new Exception("Amount More Than 2 Decimal Places:" + num);
                        }
                        // The limit applies only when MakerCheckerLimit is on. Equal to the limit
                        // is allowed; only a larger amount fails.
                        if (Settings.MakerCheckerLimit && edrout.AmountDr > (double)amt)
                        {
                            throw new Exception("Make Limit Exceeded! Limit: " + amt + " " + ddlCurrency.SelectedItem.Text);
                        }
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
                        // Same checks as the debit branch, applied to the credit amount.
                        edrout.AmountCr = Convert.ToDouble(tbAmount.Text);
                        if (edrout.AmountCr <= 0)
                        {
                            throw new Exception("Invalid Amount: must be > 0");
                        }

                        string num = edrout.AmountCr.ToString().Replace(',', '.');
                        int count = ((num.Split('.').Count() <= 1) == true ? 0 : num.Split('.').ToList().ElementAt(1).Length);
                        if (count > 2)
                        {
                            throw new Exception("Amount More Than 2 Decimal Places:" + num);
                        }
                        if (Settings.MakerCheckerLimit && edrout.AmountCr > (double)amt)
                        {
                            throw new Exception("Make Limit Exceeded! Limit: " + amt + " " + ddlCurrency.SelectedItem.Text);
                        }
                    }
                    catch
                    {
                        throw;
                    }
                }

                // The required fields are checked only after the amount, so an amount error is
                // reported before a missing field.
                if (String.IsNullOrWhiteSpace(tbRcvAccountNum.Text))
                {
                    throw new Exception("Required Field Missing: Receiver Account No");
                }
                if (String.IsNullOrWhiteSpace(tbRcvName.Text))
                {
                    throw new Exception("Required Field Missing: Receiver Name");
                }
                if (String.IsNullOrWhiteSpace(tbRcvId.Text))
                {
                    throw new Exception("Required Field Missing: Receiver ID");
                }
                // validation end

                var createdEdr = _batchRepo.CreateEdrOutward(edrout, OrigBank);
                // CreateEdrOutward returns 0 on failure; any other value means the item was
                // stored.
                if (createdEdr == 0)
                {
                    throw new Exception("Item Creation Failed.");
                }
                else if (Settings.OutAccUpdate == "true")
                {
                    // When OutAccUpdate is "true", the sender account and name are also saved
                    // through custRepo. If that fails, the item is still kept and only the message
                    // changes.
                    showBatchMessage(true, custRepo.AddAccount(tbSenderAcc.Text, tbSenderName.Text) ? "Item Creation Successful with A/C update." : "Item Creation Successful but account update (optional) failed.");
                }
                else
                {
                    showBatchMessage(true, "Item Creation Successful.");
                }
                // The count is read through the new item's BatchOut, so it includes the item just
                // added.
                this.LabelItemCount.Text = edrout.BatchOut.EdrOuts.Count() + "";
                LoadBatchItems(batchOutId);
                CleartemDetails();
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }
        private void LoadBatchItems(Int64 batchid)
        {
            BatchOut itemsBatch;
            // Only items in MakerNew status are listed, so the grid and its totals show the items
            // still being made.
            var items = this._batchRepo.GetItemsOfABatch(batchid, EDROutStatus.MakerNew, out itemsBatch);
            // Totals must be zero before binding, because RowDataBound adds each row to them and
            // writes them into the footer after the data rows.
            totalDr = 0;
            totalCr = 0;
            gridviewItems.DataBindShortcut(items);
            CleartemDetails();
        }

        private void CleartemDetails()
        {
            this.tbAmount.Text = "";
            this.tbPaymentInfo.Text = "";
            this.tbRcvAccountNum.Text = "";
            this.tbRcvId.Text = "";
            this.tbRcvName.Text = "";
            this.tbSenderName.Text = this.tbSenderAcc.Text = "";
        }

        protected void ClearBatchData()
        {
            // "0" is the value GetBatchIDFromLabel treats as "no batch", so the next item starts a
            // new batch.
            this.LabelSelectedBatchID.Text = "0";
            this.LabelItemCount.Text = "0";
            this.tbCompanyId.Text = "";
            this.tbCompanyName.Text = "";
            this.tbDiscData.Text = "";
            this.tbDescription.Text = "";
        }

        private void FillBatchInformation(EFT_Proj.DAL.EFTModel.BatchOut batch)
        {
            if (batch == null)
            {
                return;
            }
            this.LabelSelectedBatchID.Text = "" + batch.BatchOutId;
            this.LabelItemCount.Text = "" + batch.EdrOuts.Count();
            this.tbCompanyId.Text = batch.CompanyId;
            this.tbCompanyName.Text = batch.CompanyName;
            this.tbDiscData.Text = batch.CompanyDiscretionaryData;
            this.tbDescription.Text = batch.CompanyEntryDesc;
        }

        private void ValidateBatch()
        {
            // A date that cannot be parsed comes back as DateTime.MinValue, and that case is
            // reported here as a missing field.
            DateTime effDate = new DateTime();
            effDate = CommonExtensions.getDateFromString(effDate, tbsettDate.Text);
            if (effDate == DateTime.MinValue)
            {
                throw new Exception("Mandatory Field Missing: Effective Entry Date");
            }
            // Index 0 in both lists is the "Select" placeholder, so the user has to pick a real
            // entry.
            if (eftApplicationType.SelectedIndex == 0)
            {
                throw new Exception("Please select a Payment Type.");
            }

            if (DropDownListServiceClass.SelectedIndex == 0)
            {
                throw new Exception("Please select a Payment Type.");
            }
            if (String.IsNullOrWhiteSpace(tbCompanyId.Text))
            {
                throw new Exception("Mandatory Field Missing: CompanyId");
            }
            if (String.IsNullOrWhiteSpace(tbCompanyName.Text))
            {
                throw new Exception("Mandatory Field Missing: CompanyName");
            }
            if (String.IsNullOrWhiteSpace(tbDescription.Text))
            {
                throw new Exception("Mandatory Field Missing: Company Description");
            }
        }

        private void AddBatch()
        {
            ValidateBatch();
            DateTime effDate = CommonExtensions.getDateFromString(default(DateTime), tbsettDate.Text);
            // Only the date part is compared, so today is accepted and yesterday or earlier is
            // refused.
            if (effDate.Date < DateTime.Now.Date)
            {
                throw new Exception("Older date not allowed.");
            }
            var bankList = DALUtilities.GetBankListFromApplication(Application);
            var OrigBank = bankList[Settings.GetOwnBank()].RoutingNo;
            var OrigBankName = bankList[Settings.GetOwnBank()].ShortName;

            // The batch is saved as Locked under this user's name, which is how PageStart can find
            // it again by UserName until it is closed.
            _LockedBatch = new BatchOut
            {
                CompanyEntryDesc = tbDescription.Text.Trim(),
                CompanyId = tbCompanyId.Text.Trim(),
                CompanyName = tbCompanyName.Text.Trim(),
                EffectiveEntryDate = effDate,
                OperationDate = DateTime.Now,
                Secc = eftApplicationType.SelectedItem.Text,
                ServiceClassCode = DropDownListServiceClass.SelectedValue,
                OrigStatusCode = 1,
                OrigBank = CommonExtensions.subStringOurs(OrigBank, 9),
                OrigBankName = OrigBankName,
                BatchNumber = " ",
                Status = 10,
                BranchIdFK = this.BranchId,
                UserName = this.UserName,
                Locked = true,
                CompanyDiscretionaryData = tbDiscData.Text.Trim(),
                Currency = Convert.ToInt32(ddlCurrency.SelectedValue)
            };
            var batchCreated = _batchRepo.CreateBatchOutward(_LockedBatch);
            // CreateBatchOutward returns the new id, or 0 on failure. On failure the label is set
            // back to "0" so that a later attempt tries to create the batch again.
            if (batchCreated == 0)
            {
                this.LabelSelectedBatchID.Text = "0";
                throw new Exception("Batch creation failed.");
            }
            this.ButtonCloseBatch2.Visible = true;
            // btCreateItem_Click reads the new id back from this label straight after this method
            // returns.
            this.LabelSelectedBatchID.Text = "" + batchCreated;
        }

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            var batchid = GetBatchIDFromLabel();
            if (batchid > 0)
            {
                // After a close succeeds, the action is logged and PageStart reloads the form; the
                // message is shown if no open batch is found for the user.
                if (_batchRepo.CloseOutwardBatch(batchid))
                {
                    _batchRepo.AddLog("" + batchid, ActionType.Outward_Make, UserName);
                    showBatchMessage(true, "Batch Ready for checker.");
                    PageStart("Batch Ready for checker.");
                }
                else
                {
                    showBatchMessage(true, "Batch Closing Error.");
                }
            }
        }

        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                this.PanelDeleteItem.Visible = false;
                var itemId = Convert.ToInt64(this.DeletedItemId.Value);
                // The id comes from a hidden field, so it is only deleted if it matches one of the
                // item keys in the grid that is currently bound to this batch.
                if (!gridviewItems.DataKeys.Cast<DataKey>().Any(k => Convert.ToInt64(k.Value) == itemId))
                {
                    throw new Exception("Item not found in this Batch.");
                }
                _batchRepo.DeleteEdrOutItem(itemId);
                // PageStart rebinds the grid and refreshes the batch header and item count after
                // the delete.
                PageStart();
            }
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
        }

        protected void ButtonDeleteItemNo_Click(object sender, EventArgs e)
        {
            this.PanelDeleteItem.Visible = false;
        }

        protected void gridviewItems_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            // Nothing is deleted here; the item id is stored and the confirmation panel is shown,
            // and the delete runs only if ButtonDeleteItemYes_Click follows.
            var eftid = Convert.ToInt64(gridviewItems.DataKeys[e.RowIndex].Value);
            this.DeletedItemId.Value = eftid.ToString();
            this.PanelDeleteItem.Visible = true;
            this.labelDeleteItem.Text = String.Format("Are you sure to remove Item: {0} from this Batch.", eftid);
        }

        protected void DropDownListServiceClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Sets the receiver name length allowed for each payment type. For CIE and CTX the
            // text already typed is also passed through subStringOurs with the new limit of 15 or
            // 16.
            switch (eftApplicationType.SelectedItem.Text)
            {
                case "PPD":
                case "CCD":
                    tbRcvName.MaxLength = 22;
                    break;
                case "CIE":
                    tbRcvName.MaxLength = 15;
                    tbRcvName.Text = CommonExtensions.subStringOurs(tbRcvName.Text, 15);
                    break;
                case "CTX":
                    tbRcvName.MaxLength = 16;
                    tbRcvName.Text = CommonExtensions.subStringOurs(tbRcvName.Text, 16);
                    break;
                default:
                    break;
            }
            // While either list still holds the -1 placeholder, the transaction list is emptied,
            // so btCreateItem_Click fails with "Transaction code is not set."
            if (ddlTransectionType.SelectedValue == "-1" || DropDownListServiceClass.SelectedValue == "-1")
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
                return;// blank
            }


            var debitOrCredit = this.DropDownListServiceClass.SelectedItem.Text;
            // The text "Debit" gives 1 and "Credit" gives 2; any other text stays 0 and is passed
            // on as 0.
            int dr_cr = 0;
            if (debitOrCredit == "Debit")
            {
                dr_cr = 1;
            }
            else if (debitOrCredit == "Credit")
            {
                dr_cr = 2;
            }
            var applicationRepository = _batchRepo.DB.GetNew<ApplicationRepository>();
            if (Convert.ToInt32(eftApplicationType.SelectedValue) != -1)
            {
                // The transaction codes offered depend on both the payment type and the debit or
                // credit choice.
                var validTransCodes = applicationRepository.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)Convert.ToInt32(eftApplicationType.SelectedValue), dr_cr);
                ddlTransectionType.DataBindShortcut(validTransCodes, "Details", "Code");
            }
            else
            {
                ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
            }
        }

        protected void eftApplicationType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var item = e.Row.DataItem as EdrOut;
                // Every data row adds to both totals, and only one of the two amounts on each item
                // is set from the entered amount.
                totalCr += item.AmountCr;
                totalDr += item.AmountDr;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                // The footer comes after the data rows, so the totals are complete at this point;
                // cells 4 and 5 hold the debit and credit columns.
                e.Row.Cells[4].Text = "" + Math.Round(totalDr, 2);
                e.Row.Cells[5].Text = "" + Math.Round(totalCr, 2);
                e.Row.Cells[0].Text = "Total";
            }
        }

        protected void tbSenderAcc_TextChanged(object sender, EventArgs e)
        {
            // When account updating is on, a known sender account fills in the saved name, and an
            // unknown one clears the name box; btCreateItem_Click saves new pairs through
            // AddAccount.
            if (Settings.OutAccUpdate == "true")
            {
                var acc = custRepo.GetAccount(tbSenderAcc.Text);
                if (acc != null)
                {
                    tbSenderName.Text = acc.Name;
                }
                else
                {
                    tbSenderName.Text = "";
                }
            }
            tbSenderName.Focus();

        }
    }
}
