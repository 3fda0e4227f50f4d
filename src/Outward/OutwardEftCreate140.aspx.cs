/*
 * Lets a logged-in user build a batch of outgoing EFT payment items, check each item, and then
 * close the batch for a checker or cancel it. The user's single unclosed batch (status MakerNew,
 * locked to the user name) is found again on every page start, and its id is kept in
 * LabelSelectedBatchID across postbacks, with 0 meaning no batch. Items are created or edited
 * through one shared routine. Each item is stored before the core-banking call is made, and the
 * stored change is undone when that call fails. Deletes work the other way round: the core-banking
 * delete runs first, and the local row is removed only after it succeeds. Grid clicks go through a
 * two-step confirm, with the item id held in hidden fields between postbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration;
using System.Web.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EFT_Proj.Outward
{
    public partial class OutwardEftCreate140 : SecuredPage
    {
        /// <summary>
        /// The repository fields are built over the batch repository's DB object, so entities
        /// loaded through any one of them belong to the same data context.
        /// </summary>
        CustomerRepository custRepo;
        BranchRepo branchRepository;

        private readonly BatchRepository _batchRepo = new BatchRepository();
        private BatchOut _LockedBatch;
        /// <summary>
        /// Running sums for the grid footer. RowDataBound adds to them for each data row, and
        /// LoadBatchItems resets them to 0 before each bind.
        /// </summary>
        double totalDr, totalCr;

        /// <summary>
        /// Builds the customer and branch repositories over _batchRepo.DB, so all three
        /// repositories use one context within the request.
        /// </summary>
        protected OutwardEftCreate140()
        {
            custRepo = RepositoryBase.GetNew<CustomerRepository>(_batchRepo.DB);
            branchRepository = RepositoryBase.GetNew<BranchRepo>(_batchRepo.DB);
        }

        /// <summary>
        /// First-load setup only. The drop-down lists, lengths and labels set here survive later
        /// postbacks through view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadBanks();
                showBatchMessage(false, "");
                // Redirects away when the maker cut-off time has passed, before any batch data is
                // shown.
                CheckOperationPermission();
                // The allowed currencies depend on the branch_is_ad session flag, read as a
                // boolean.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                tbSenderAcc.MaxLength = Convert.ToInt32(Settings.OutSenderAcc);
                tbSenderName.MaxLength = Convert.ToInt32(Settings.OutSenderName);
                // Sender account and name inputs are shown only when the OutSenderInfo setting is
                // "true" (compared case-insensitively). In that case the labels show the
                // configured maximum lengths, for example "Sender A/C ( 20 )" when OutSenderAcc is
                // 20.
                if (!Settings.OutSenderInfo.ToLower().Equals("true"))
                {
                    lbMaxSenderName.Visible = lbMaxSenderAcc.Visible = tbSenderName.Visible = tbSenderAcc.Visible = false;
                }
                else
                {
                    lbMaxSenderAcc.Text = "Sender A/C ( " + tbSenderAcc.MaxLength + " )";
                    lbMaxSenderName.Text = "Sender Name ( " + tbSenderName.MaxLength + " )";
                }
                // Index 0 is the placeholder with value -1, and the enum entries follow it.
                // RemoveRange(5, 2) therefore drops list positions 5 and 6, which are the fifth
                // and sixth enum entries.
                var vv = new List<Enum2NameValue> { new Enum2NameValue { name = "Select a Type", value = -1 } };
                vv.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
                vv.RemoveRange(5, 2);
                eftApplicationType.DataBindShortcut(vv, "name", "value");

                // Reloads the user's unclosed batch, if one exists, and shows its items and an
                // "Unclosed Batch" message.
                PageStart("", true);
                // Defaults the effective entry date to today in dd/MM/yyyy form; AddDays(0) leaves
                // the date unchanged.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        #region branch Selection-----------------------

        protected void DropDownListBank_SelectedIndexChanged(object sender, EventArgs e)
        {
            LoadBranches();
        }

        /// <summary>
        /// Fills the bank list with "Name - Code" entries, each with the bank code as its value.
        /// The own bank is left out, so items cannot be addressed to it; the placeholder "Select a
        /// Bank" has the value "0".
        /// </summary>
        private void LoadBanks()
        {
            DropDownListBank.Items.Clear();
            DropDownListBank.Items.Add(new ListItem("Select a Bank", "0"));
            string ownBank = Settings.GetOwnBank();
            var AllBanks = branchRepository.GetAllBanks();
            foreach (Bank b in AllBanks)
            {
                if (!ownBank.Equals(b.BankCode))
                {
                    DropDownListBank.Items.Add(new ListItem(b.BankName + " - " + b.BankCode, b.BankCode));
                }
            }
            DropDownListBank.DataBind();
        }

        /// <summary>
        /// Rebinds the branch list for the selected bank. The district label is then refreshed,
        /// because the first branch becomes the selection.
        /// </summary>
        private void LoadBranches()
        {
            var result = branchRepository.GetBranchDetailsByBank(DropDownListBank.SelectedValue);
            DropDownListBranch.DataSource = result;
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
        /// Uses characters 3 and 4 of the selected branch value as the key into the DISTRICT
        /// dictionary held in application state. For a value "123456789", the key is "45". A value
        /// that is too short, a missing key or no selection all end in "Not Found".
        /// </summary>
        private void ShowBranch()
        {
            try
            {
                var districsList = (Dictionary<string, string>)Application[Settings.DISTRICT];
                labelDist.Text = districsList[DropDownListBranch.SelectedValue.Substring(3, 2)];
            }
            catch
            {
                labelDist.Text = "Not Found";
            }
        }

        #endregion

        #region Check operation permission in currently running batch --------------------

        /// <summary>
        /// Reads the BranchOutMakeEndTime setting as "HH:mm". With "17:30", any time of day after
        /// 17:30:00 redirects to the unauthorized page. A setting that is missing or cannot be
        /// parsed also redirects, so items cannot be made unless a valid cut-off is configured.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository repo = new SettingsRepository { DB = _batchRepo.DB };
            string checkTime = repo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            try
            {
                int hour = Convert.ToInt32(checkTime.Split(new char[] { ':' })[0]);
                int minute = Convert.ToInt32(checkTime.Split(new char[] { ':' })[1]);
                DateTime endTime = new DateTime(1, 1, 1, hour, minute, 0);
                if (DateTime.Now.TimeOfDay > endTime.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }

            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        #endregion

        #region sending batch---------------------------------

        /// <summary>
        /// Rebuilds the page from the database. When the user has a locked MakerNew batch, its
        /// header and items are shown and the close and cancel buttons appear. With no batch, all
        /// fields and the grid are cleared and the batch id label goes back to "0". When message is
        /// empty and a batch exists, an "Unclosed Batch: ID = …; No: …" notice is shown instead.
        /// </summary>
        private void PageStart(string message = "", bool showMessage = true)
        {
            // The result is kept in _LockedBatch, which AddBatch also sets when it creates a new
            // batch.
            _LockedBatch = _batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerNew);
            if (_LockedBatch != null)
            {
                FillBatchInformation(_LockedBatch);
                LoadBatchItems(_LockedBatch.BatchOutId);
                ButtonCloseBatch2.Visible = true;
                ButtonCancelBatch.Visible = true;
                if (!string.IsNullOrWhiteSpace(message))
                {
                    if (showMessage) showBatchMessage(true, message);
                }
                else
                {
                    if (showMessage)
                        showBatchMessage(true, "Unclosed Batch: ID = " + _LockedBatch.BatchOutId + "; No: " + _LockedBatch.BatchNumberOut);
                }
            }
            else
            {
                ButtonCloseBatch2.Visible = false;
                ButtonCancelBatch.Visible = false;
                ClearBatchData();
                CleartemDetails();
                gridviewItems.DataBindShortcut(null);
                if (!string.IsNullOrWhiteSpace(message) && showMessage) showBatchMessage(true, message);
            }

        }

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Queries the locked batch again on each call, so an item passes only if it belongs to the
        /// user's current MakerNew batch. Null, or an item of another batch or user, gives false.
        /// </summary>
        private bool IsItemOfLockedBatch(EdrOut item)
        {
            if (item == null) return false;
            BatchOut lockedBatch = _batchRepo.GetLockedOutBatchWithStatus(UserName, BatchOutStatus.MakerNew);
            return lockedBatch != null && item.BatchOutIdFK == lockedBatch.BatchOutId;
        }

        /// <summary>
        /// Returns the batch id stored in the label. An empty label or text that is not a number
        /// gives 0, which callers treat as "no batch".
        /// </summary>
        protected long GetBatchIDFromLabel()
        {

            try
            {
                if (String.IsNullOrEmpty(LabelSelectedBatchID.Text))
                {
                    return 0;
                }
                return Convert.ToInt64(LabelSelectedBatchID.Text);
            }
            catch
            {
                return 0;
            }

        }
        #endregion

        #region batch wise operation

        /// <summary>
        /// Checks the time cut-off again, because the page may have been left open past it. An
        /// existing batch id on the label is reused; otherwise a new batch is validated and stored.
        /// Either way the header panel is locked and the item panel unlocked.
        /// </summary>
        protected void btCreateBatch_Click(object sender, EventArgs e)
        {
            try
            {
                CheckOperationPermission();
                showBatchMessage(false, "");
                long id = GetBatchIDFromLabel();
                if (id == 0)
                {
                    AddBatch();
                }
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
        /// Shared create/edit path: edrOutId 0 creates a new item, and any other value updates that
        /// item. Each check throws an Exception, and the button handlers show its message. Nothing
        /// is written until every check has passed.
        /// </summary>
        private void CreateOrUpdateItem(long edrOutId = 0)
        {
            // The stored state from before the edit is read first, so it can be written back if
            // the core-banking call fails later.
            EdrOut _preEdrOut = this._batchRepo.GetEdrOutByIdMemberWise(edrOutId);

            long batchId = GetBatchIDFromLabel();
            if (batchId == 0)
            {
                throw new Exception("Unexpected Error. Batch id is 0.");
            }

            // An edit is allowed only for an item that belongs to both the user's locked batch and
            // the batch shown on the label.
            if (edrOutId != 0 && (!IsItemOfLockedBatch(_preEdrOut) || _preEdrOut.BatchOutIdFK != batchId))
            {
                throw new Exception("Item not found.");
            }

            int maxIregulerPayment = Convert.ToInt32(Settings.MaxOutExcel);

            // When editing, the item being edited is already counted, so one is subtracted. With
            // MaxOutExcel 100 and 100 stored items, a new item gives 100 >= 100 and is rejected,
            // while an edit gives 99 and passes.
            int curnt = this._batchRepo.GetBatchOutById(batchId).EdrOuts.Count() - ((edrOutId == 0) ? 0 : 1);

            if ((curnt) >= maxIregulerPayment)
            {
                throw new Exception(string.Format("Max {0} items allowed in a batch", maxIregulerPayment));
            }

            //Settlement Date Validation Code.
            DateTime settlementDate = CommonExtensions.getDateFromString(new DateTime(), this.tbsettDate.Text);

            // new DateTime() equals DateTime.MinValue. A result still equal to that default is
            // treated as a date that could not be read.
            if (settlementDate == DateTime.MinValue)
            {
                throw new Exception("Effective Entry Date Error.");
            }
            //Settlement Date Validation Code ends.
            string recvBranch = "";
            string recvBank = "";
            try
            {
                // The branch display text is split on ':' and its first part is taken as the
                // branch name, untrimmed; "X:Y" gives "X". The value is the routing number. With
                // no selected item, SelectedItem is null and the catch reports an invalid branch.
                recvBranch = DropDownListBranch.SelectedItem.Text.Split(new char[] { ':' }).FirstOrDefault();
                recvBank = DropDownListBranch.SelectedValue;
            }
            catch
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            if (string.IsNullOrWhiteSpace(recvBank) || string.IsNullOrWhiteSpace(recvBranch))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }
            // The routing number must not begin with the own bank code; this repeats, at item
            // level, the own-bank filter of LoadBanks.
            if (recvBank.StartsWith(Settings.GetOwnBank()))
            {
                throw new Exception("Please select another Bank");
            }

            if (!DALUtilities.VerifyCheckDigit(recvBank))
            {
                throw new Exception("Invalid Receiver Routing No: " + recvBank);
            }

            //check if valid
            if (!_batchRepo.CheckRecvBranch(recvBank, recvBranch))
            {
                throw new Exception("Invalid Receiver Branch Name and/or Routing No: ");
            }

            Dictionary<string, BankDetail> bankList = (Dictionary<string, BankDetail>)Application["bank_details"];

            // Both look-ups index the bank_details dictionary in application state: the own bank
            // code gives the originating routing number, and the first three characters of the
            // receiver routing number give the receiving bank's short name. A missing key throws
            // KeyNotFoundException.
            string InstituteRoutingNumber = bankList[Settings.GetOwnBank()].RoutingNo;
            string ReceivingBankName = bankList[recvBank.Substring(0, 3)].ShortName;

            int fixAdr = 0;
            int ttlAdr = 0;
            // When payment info is entered, one addenda record is marked (indicator 1, count 1);
            // otherwise both stay 0.
            if (string.IsNullOrEmpty(tbPaymentInfo.Text) == false)
            {
                fixAdr = 1;
                ttlAdr = 1;
            }

            int trnsCode = 0;
            try
            {
                trnsCode = Convert.ToInt32(this.ddlTransectionType.SelectedValue);
            }
            catch
            {
                throw new Exception("Transaction code is not set.");
            }

            #region AdviceNo Removed...
            int adviceNo = 1;
            bool isAdviceNoOk = true;
            if (!isAdviceNoOk || adviceNo < 1)
            {
                throw new Exception("Invalid Advice No.");
            }
            #endregion

            // The stored payment info is "Sender " + name + ": " + text, cut to 80 characters and
            // then trimmed. With name "Ali" and text "Rent", it becomes "Sender Ali: Rent".
            // FillItemInformationsToEdit strips this prefix again.
            string paymentInfo = ("Sender " + tbSenderName.Text.Trim() + ": " + this.tbPaymentInfo.Text.Trim()).subStringOurs(80);

            var outw = new EdrOut
            {
                DfiAccountNumber = tbRcvAccountNum.Text.Trim(),
                ReceivingBankRt = recvBank,
                AdrCount = ttlAdr,
                AdrIndicator = fixAdr,
                BranchIdFK = this.BranchId,
                Status = (int)EDROutStatus.MakerNew,
                BatchOutIdFK = batchId,
                TransactionCode = trnsCode,
                ReceiverId = this.tbRcvId.Text.Trim(),
                ReceiverName = this.tbRcvName.Text.Trim(),
                PaymentInfo = paymentInfo.Trim(),
                CreationDate = DateTime.Now,
                SettlementDate = settlementDate,
                RecvBankName = ReceivingBankName,
                RecvBranchName = recvBranch,
                SenderName = this.tbSenderName.Text.Trim(),
                AccountFrom = this.tbSenderAcc.Text.Trim(),
                AdviceNo = adviceNo,
            };

            // The maker limit is looked up by the currency's display text. It is enforced below
            // only when Settings.MakerCheckerLimit is set.
            decimal limit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
            // The transaction code decides the side: a debit code fills AmountDr, and any other
            // code fills AmountCr. The other side keeps its default value.
            bool isDebit = DALUtilities.IsDebit(trnsCode, Application);
            if (isDebit)
            {
                try
                {
                    outw.AmountDr = Convert.ToDouble(this.tbAmount.Text);
                    if (outw.AmountDr <= 0)
                    {
                        throw new Exception("Invalid Amount: must be > 0");
                    }
                    // Counts the decimals by converting the parsed double back to text, with ','
                    // normalised to '.'. "150.255" has a fraction "255" of length 3 and is
                    // rejected; "150.25" gives 2 and "150" gives 0, and both pass.
                    var aa = outw.AmountDr.ToString().Replace(',', '.');
                    var fractionalPartLengthDr = aa.Split(new char[] { '.' }).Count() <= 1 ? 0 : aa.Split(new char[] { '.' }).ToList().ElementAt(1).Length;
                    if (fractionalPartLengthDr > 2)
                    {
                        throw new Exception("Amount More Than 2 Decimal Places:" + aa);
                    }
                    if (Settings.MakerCheckerLimit && outw.AmountDr > (double)limit)
                    {
                        throw new Exception("Make Limit Exceeded! Limit: " + limit + " " + ddlCurrency.SelectedItem.Text);
                    }
                }
                catch { throw; }
            }
            else
            {
                try
                {
                    outw.AmountCr = Convert.ToDouble(this.tbAmount.Text);
                    if (outw.AmountCr <= 0)
                    {
                        throw new Exception("Invalid Amount: must be > 0");
                    }
                    var aa = outw.AmountCr.ToString().Replace(',', '.');
                    var fractionalPartLengthCr = aa.Split(new char[] { '.' }).Count() <= 1 ? 0 : aa.Split(new char[] { '.' }).ToList().ElementAt(1).Length;
                    if (fractionalPartLengthCr > 2)
                    {
                        throw new Exception("Amount More Than 2 Decimal Places:" + aa);
                    }
                    if (Settings.MakerCheckerLimit && outw.AmountCr > (double)limit)
                    {
                        throw new Exception("Make Limit Exceeded! Limit: " + limit + " " + ddlCurrency.SelectedItem.Text);
                    }
                }
                catch { throw; }

            }
            // The required receiver fields are checked after the amount, so amount errors are
            // reported first.
            if (string.IsNullOrWhiteSpace(this.tbRcvAccountNum.Text))
            {
                throw new Exception("Required Field Missing: Receiver Account No");
            }

            if (string.IsNullOrWhiteSpace(this.tbRcvName.Text))
            {
                throw new Exception("Required Field Missing: Receiver Name");
            }

            if (string.IsNullOrWhiteSpace(this.tbRcvId.Text))
            {
                throw new Exception("Required Field Missing: Receiver ID");
            }


            long isSuccess = 0;

            // A new item gets its id from CreateEdrOutward, where 0 means failure. For an edit,
            // the known id is set on the new object and reported as success, and UpdateEdrOut
            // signals failure by returning null.
            if (edrOutId == 0)
            {
                isSuccess = _batchRepo.CreateEdrOutward(outw, InstituteRoutingNumber);
            }
            else
            {
                isSuccess = outw.EdrOutId = edrOutId;
                outw = this._batchRepo.UpdateEdrOut(outw);
                if (outw == null)
                {
                    throw new Exception("Failed to update the Item.");
                }
            }
            if (isSuccess == 0)
            {
                throw new Exception("Item Creation Failed.");
            }

            #region CBS Communication

            // The core-banking transfer is sent only for credit items, and only when outward
            // integration is on. A missing GL account for the currency undoes the stored change: a
            // new item is deleted, and an edited item gets its earlier state written back.
            if (Settings.NeedCBSIntegrationOutward && !isDebit)
            {
                int selectedCurrency = Convert.ToInt32(ddlCurrency.SelectedItem.Value);
                GlAccount glAccount = CommonUtils.GetGlAccount140(selectedCurrency);
                if (glAccount == null || string.IsNullOrEmpty(glAccount.GlAccountNumber))
                {
                    if (edrOutId == 0)
                    {
                        this._batchRepo.DeleteEdrOutItem(outw.EdrOutId);
                    }
                    else
                    {
                        this._batchRepo.UpdateEdrOut(_preEdrOut);
                    }
                    throw new Exception("No Gl Account found for CBS.");
                }

                try
                {
                    // The item id serves as both the trace id and the cheque number, which ties
                    // the core-banking entry to the id that the delete requests later send. Money
                    // moves from the sender account (AccountFrom) to the currency's GL account.
                    MblCbsFtRequest request = new MblCbsFtRequest();
                    request.Amount = outw.AmountCr;
                    request.AccountTransactionCode = outw.TransactionCode.ToString();
                    request.CallerTraceIdId = "" + outw.EdrOutId;
                    request.ChargeAmount = 0d;
                    request.ChequeNo = "" + outw.EdrOutId;
                    request.ClearingSession = ClearingSession.RegularClearing;
                    request.CreditAccount = glAccount.GlAccountNumber;
                    request.DebitAccount = outw.AccountFrom;
                    request.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency)selectedCurrency);
                    request.InstrumentRoutingNumber = outw.ReceivingBankRt;
                    request.InternalBranchCode = glAccount.CompanyId ?? "";
                    request.IsChargeApplicable = false;
                    request.IsForeginCurrencyItem = CommonUtils.IsForeginCurrency(request.CurrencyName);
                    request.IssueDate = outw.CreationDate;
                    request.IssuingOrPresentingBankName = outw.RecvBankName;
                    request.SettlementDateTime = outw.SettlementDate;
                    // A new item sends a create request, and an edit sends an edit request for the
                    // same trace id.
                    if (edrOutId == 0)
                    {
                        CbsMiddlewareRepository.SendFtRequest(request);
                    }
                    else
                    {
                        CbsMiddlewareRepository.SendFtEditRequest(request);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure in building or sending the request undoes the stored change, as
                    // in the GL check above. The error is then reported with the core-banking
                    // message appended.
                    if (edrOutId == 0)
                    {
                        this._batchRepo.DeleteEdrOutItem(outw.EdrOutId);
                    }
                    else
                    {
                        this._batchRepo.UpdateEdrOut(_preEdrOut);
                    }
                    throw new Exception("Problem in CBS ::: " + ex.Message);
                }
            }
            #endregion

            if (edrOutId == 0)
            {
                // When OutAccUpdate is "true", the sender account and name are saved for later
                // look-up by tbSenderAcc_TextChanged. A failure there changes only the message;
                // the item stays created.
                if (Settings.OutAccUpdate == "true")
                {
                    showBatchMessage(true, (custRepo.AddAccount(this.tbSenderAcc.Text, this.tbSenderName.Text) == true) ? "Item Creation Successful with A/C update." : "Item Creation Successful but account update (optional) failed.");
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
            if (!this.ButtonCloseBatch2.Visible)
            {
                this.ButtonCloseBatch2.Visible = true;
                this.ButtonCancelBatch.Visible = true;
            }
            // The count is read through the saved item's BatchOut navigation, so it includes the
            // item just added.
            this.LabelItemCount.Text = "" + outw.BatchOut.EdrOuts.Count();
            // Rebinding also clears the item form, through CleartemDetails.
            LoadBatchItems(batchId);
        }

        /// <summary>
        /// Only items in MakerNew status are shown. Both totals are reset before the bind because
        /// RowDataBound adds to them row by row and writes the footer in the same bind.
        /// </summary>
        private void LoadBatchItems(long batchid)
        {
            BatchOut batchOut;
            IEnumerable<EdrOut> results = this._batchRepo.GetItemsOfABatch(batchid, EDROutStatus.MakerNew, out batchOut);
            totalDr = totalCr = 0;
            gridviewItems.DataBindShortcut(results);
            CleartemDetails();
        }

        /// <summary>
        /// Resets the item form to an empty state: the bank goes back to the placeholder, the
        /// branch list is reloaded for it, the transaction types are rebound, and the signature
        /// image state returns to image 1.
        /// </summary>
        private void CleartemDetails()
        {
            this.tbAmount.Text = "";
            this.tbPaymentInfo.Text = "";
            this.tbRcvAccountNum.Text = "";
            this.tbRcvId.Text = "";
            this.tbRcvName.Text = "";
            this.tbSenderName.Text = this.tbSenderAcc.Text = "";
            this.DropDownListBank.SelectedIndex = 0;
            this.LoadBranches();
            this.PaymentTypeSelectionChangedTask();
            this.lblAvailableBalance.Text = "";
            hdImageUrlTemplate.Value = "";
            cbsImage.ImageUrl = "";
            curImgIndex.Value = "1";
        }

        /// <summary>
        /// Puts the page in "no batch" state: the label reads "0", so GetBatchIDFromLabel returns
        /// 0; the header panel is open, and item entry is closed.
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
        /// Shows a stored batch and locks its header. The payment type is matched by text because
        /// AddBatch stores the selected type's display text in Secc.
        /// </summary>
        private void FillBatchInformation(BatchOut batch)
        {
            if (batch == null) return;
            LabelSelectedBatchID.Text = "" + batch.BatchOutId;
            LabelItemCount.Text = "" + batch.EdrOuts.Count();
            tbCompanyId.Text = batch.CompanyId;
            tbCompanyName.Text = batch.CompanyName;
            tbDiscData.Text = batch.CompanyDiscretionaryData;
            tbDescription.Text = batch.CompanyEntryDesc;
            ddlCurrency.SelectedValue = batch.Currency.ToString();
            this.eftApplicationType.SelectedValue = this.eftApplicationType.Items.FindByText(batch.Secc).Value;
            this.DropDownListServiceClass.SelectedValue = batch.ServiceClassCode;
            // Rebinds the transaction types for the restored payment type and service class.
            PaymentTypeSelectionChangedTask();
            BatchInfoPanel.Enabled = false;
            SenderReceiverInfoPanel.Enabled = true;
        }
        /// <summary>
        /// The two drop-down checks reject index 0, the placeholder, and both report the same
        /// message.
        /// </summary>
        private void ValidateBatch()
        {
            DateTime settlementDate = new DateTime();
            settlementDate = CommonExtensions.getDateFromString(settlementDate, this.tbsettDate.Text); ;
            if (settlementDate == DateTime.MinValue)
            {
                throw new Exception("Mandatory Field Missing: Effective Entry Date");
            }

            if (this.eftApplicationType.SelectedIndex == 0)
            {
                throw new Exception("Please select a Payment Type.");
            }
            if (this.DropDownListServiceClass.SelectedIndex == 0)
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
        /// Besides ValidateBatch, the effective date must not be before today; today itself is
        /// allowed. The new batch is saved as locked to the current user with status MakerNew,
        /// which is how PageStart and IsItemOfLockedBatch find it later.
        /// </summary>
        private void AddBatch()
        {
            ValidateBatch();

            DateTime settlementDate = CommonExtensions.getDateFromString(new DateTime(), this.tbsettDate.Text);
            if (settlementDate.Date < DateTime.Now.Date)
            {
                throw new Exception("Older date not allowed.");
            }

            Dictionary<string, BankDetail> bankList = DALUtilities.GetBankListFromApplication(Application);
            // The originating routing number is cut to 9 characters, and the own bank's short name
            // becomes the originator bank name.
            string OwnRoutingNo = bankList[Settings.GetOwnBank()].RoutingNo;
            string compEntryDesc = bankList[Settings.GetOwnBank()].ShortName;
            _LockedBatch = new BatchOut()
            {
                CompanyEntryDesc = tbDescription.Text.Trim(),
                CompanyId = tbCompanyId.Text.Trim(),
                CompanyName = tbCompanyName.Text.Trim(),
                EffectiveEntryDate = settlementDate,
                OperationDate = DateTime.Now,
                Secc = eftApplicationType.SelectedItem.Text,
                ServiceClassCode = (DropDownListServiceClass.SelectedValue),
                OrigStatusCode = 1,
                OrigBank = OwnRoutingNo.subStringOurs(9),
                OrigBankName = compEntryDesc,
                BatchNumber = " ", //For sql server not allow null or empty
                Status = (int)BatchOutStatus.MakerNew,
                BranchIdFK = this.BranchId,
                UserName = UserName,
                Locked = true,
                CompanyDiscretionaryData = tbDiscData.Text.Trim(),
                Currency = Convert.ToInt32(ddlCurrency.SelectedValue)
            };
            // A returned id of 0 means failure. The label is then reset, so the next attempt tries
            // to create a batch again.
            long batchId = _batchRepo.CreateBatchOutward(_LockedBatch);
            if (batchId == 0)
            {
                this.LabelSelectedBatchID.Text = "0";
                throw new Exception("Batch creation failed.");
            }
            this.LabelSelectedBatchID.Text = "" + batchId;

        }

        /// <summary>
        /// Closes the batch on the label and returns a list of EdrOut items. A non-empty list gets
        /// extra maker data saved for its ids and an Outward_Make log entry, and is reported as
        /// ready for the checker. An empty list is reported as an empty batch that was deleted.
        /// PageStart then reloads, and since the batch is no longer a locked MakerNew batch, the
        /// form usually comes back cleared.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            long batchId = GetBatchIDFromLabel();
            if (batchId > 0)
            {
                List<EdrOut> rejectedEdrOuts;
                var isSuccess = _batchRepo.CloseOutwardBatch(batchId, out rejectedEdrOuts);
                if (isSuccess)
                {
                    if (rejectedEdrOuts != null && rejectedEdrOuts.Count > 0)
                    {
                        List<long> rejedctedEdrIdList = new List<long>();
                        foreach (var rejedctedEdr in rejectedEdrOuts)
                            rejedctedEdrIdList.Add(rejedctedEdr.EdrOutId);

                        _batchRepo.AddMultipleEdrOutExtraDataForMaker(rejedctedEdrIdList, UserId);

                        _batchRepo.AddLog(batchId + "", ActionType.Outward_Make, UserName);
                        showBatchMessage(true, "Batch Ready for checker.");

                        PageStart("Batch Ready for checker.", true);
                    }
                    else
                    {
                        showBatchMessage(true, "Empty Batch Deleted.");
                        PageStart("Empty Batch Deleted.", true);
                    }
                }
                else
                {
                    showBatchMessage(true, "Batch Closing Error.");
                }
            }

        }

        /// <summary>
        /// Second step of a delete, using the id that gridviewItems_RowDeleting stored in the
        /// hidden field. The item must belong to the user's locked batch. For a credit item under
        /// core-banking integration, the delete request is sent first, and the local row is removed
        /// only if that request succeeds. If it fails, the item stays.
        /// </summary>
        protected void ButtonDeleteItemYes_Click(object sender, EventArgs e)
        {
            try
            {
                PanelDeleteItem.Visible = false;
                PanelEditItem.Visible = false;

                long itemId = Convert.ToInt64(DeletedItemId.Value);
                EdrOut outDebit = this._batchRepo.GetEdrOutById(itemId);
                if (outDebit != null && IsItemOfLockedBatch(outDebit))
                {
                    var isDebit = DALUtilities.IsDebit(outDebit.TransactionCode, this.Application);
                    if (Settings.NeedCBSIntegrationOutward && !isDebit)
                    {
                        try
                        {
                            var companyIdOfGlAccount = CommonUtils.GetGlCompanyId140(outDebit.BatchOut.Currency);
                            CbsMiddlewareRepository.SendFtDeleteRequest("" + itemId, companyIdOfGlAccount);
                            this._batchRepo.DeleteEdrOutItemByObj(outDebit);
                            PageStart("Item successfully deleted.", true);
                        }
                        catch (Exception ex)
                        {
                            showBatchMessage(true, "Problem in CBS Deletion ::: " + ex.Message);
                        }
                    }
                    else
                    {
                        this._batchRepo.DeleteEdrOutItemByObj(outDebit);
                        PageStart("Item successfully deleted.", true);
                    }

                }
                else
                {
                    showBatchMessage(true, "Deletion Failed. Item not found.");
                }
                // The grid was disabled while the confirm panel was open, and is enabled again on
                // every outcome.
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
        /// First step of a delete: the row's data key is stored in a hidden field, the confirm
        /// panel is shown, and the grid is disabled until the user answers.
        /// </summary>
        protected void gridviewItems_RowDeleting(object sender, GridViewDeleteEventArgs e)
        {
            var itemId = Convert.ToInt64(gridviewItems.DataKeys[e.RowIndex].Value);
            DeletedItemId.Value = itemId.ToString();
            PanelDeleteItem.Visible = true;
            PanelEditItem.Visible = false;
            gridviewItems.Enabled = false;
            labelDeleteItem.Text = string.Format("Are you sure to remove Item: {0} from this Batch.", itemId);
            gridviewItems.Focus();
        }

        #endregion

        protected void DropDownListServiceClass_SelectedIndexChanged(object sender, EventArgs e)
        {
            PaymentTypeSelectionChangedTask();
        }

        /// <summary>
        /// Sets the receiver name's maximum length by payment type: CCD and PPD 22, CIE 15 and CTX
        /// 16. For the last two, existing text is also cut to fit, and other types keep the current
        /// limit. Then the transaction type list is rebound to match the payment type and the
        /// debit/credit service class.
        /// </summary>
        private void PaymentTypeSelectionChangedTask()
        {
            #region NACHA text-length limits for MaxLength property.
            switch (this.eftApplicationType.SelectedItem.Text)
            {
                case "CCD": this.tbRcvName.MaxLength = 22; break;
                case "CIE":
                    this.tbRcvName.MaxLength = 15;
                    this.tbRcvName.Text = this.tbRcvName.Text.subStringOurs(15);
                    break;
                case "CTX":
                    this.tbRcvName.MaxLength = 16;
                    this.tbRcvName.Text = this.tbRcvName.Text.subStringOurs(16);
                    break;
                case "PPD": this.tbRcvName.MaxLength = 22; break;
            }
            #endregion

            // A placeholder (-1) in either list empties the transaction types. The CBS manual
            // panel is hidden only when the service class is the placeholder.
            if (this.ddlTransectionType.SelectedValue == "-1" || this.DropDownListServiceClass.SelectedValue == "-1")
            {
                this.ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
                if (DropDownListServiceClass.SelectedValue == "-1")
                {
                    this.CBSManualTransection.Visible = false;
                }
                return;
            }
            string drCr = this.DropDownListServiceClass.SelectedItem.Text;

            // The service class text is mapped to 1 for "Debit", 2 for "Credit" and 0 for anything
            // else. The CBS manual panel is visible only for Debit with integration on.
            int drCrVal = 0;
            if (drCr == "Debit")
            {
                this.CBSManualTransection.Visible = Settings.NeedCBSIntegrationOutward;
                drCrVal = 1;
            }
            else if (drCr == "Credit")
            {
                this.CBSManualTransection.Visible = false;
                drCrVal = 2;
            }
            else this.CBSManualTransection.Visible = false;

            ApplicationRepository repo = RepositoryBase.GetNew<ApplicationRepository>(_batchRepo.DB);
            int type = Convert.ToInt32(this.eftApplicationType.SelectedValue);
            if (type != -1)
            {
                var list = repo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)Convert.ToInt32(this.eftApplicationType.SelectedValue), drCrVal);
                this.ddlTransectionType.DataBindShortcut(list, "Details", "Code");
                this.ddlTransectionType.SelectedIndex = 0;
            }
            else
                this.ddlTransectionType.DataBindShortcut(new List<TransactionDetail>(), "Details", "Code");
        }

        /// <summary>
        /// Adds each data row's amounts to the running totals and writes them into footer cells 5
        /// and 6, rounded to 2 places. Rows of 1.1 and 2.2 add up to 3.3000000000000003 as doubles,
        /// and the footer shows 3.3.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var item = (e.Row.DataItem as EdrOut);
                this.totalCr += item.AmountCr;
                this.totalDr += item.AmountDr;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[5].Text = "" + Math.Round(totalDr, 2);
                e.Row.Cells[6].Text = "" + Math.Round(totalCr, 2);
                e.Row.Cells[0].Text = "Total";
            }
        }

        /// <summary>
        /// When OutAccUpdate is "true", the sender name is filled from the stored customer record
        /// for the typed account, and cleared when no record exists.
        /// </summary>
        protected void tbSenderAcc_TextChanged(object sender, EventArgs e)
        {
            if (Settings.OutAccUpdate == "true")
            {
                var AccountInfo = custRepo.GetAccount(tbSenderAcc.Text);
                if (AccountInfo != null)
                {
                    this.tbSenderName.Text = AccountInfo.Name;
                }
                else
                {
                    this.tbSenderName.Text = "";
                }
            }
            tbSenderName.Focus();
        }

        /// <summary>
        /// Page method called from client script. It returns JSON, {"CompanyName":"…"} for a known
        /// company or {} otherwise, and null on any exception.
        /// </summary>
        [WebMethod]
        public static string GetCompanyInfoById(string companyId)
        {
            try
            {
                CompanyInfoRepo repo = new CompanyInfoRepo();

                CompanyInfo companyInfo = repo.GetCompanyInfoById(companyId);

                Dictionary<string, string> retObj = new Dictionary<string, string>();

                if (companyInfo != null)
                {
                    retObj.Add("CompanyName", companyInfo.CompanyName);
                }

                string jsonp = JsonConvert.SerializeObject(retObj);

                return jsonp;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Page method that returns null unless outward integration is on. It queries the
        /// core-banking balance, using the company id of the currency's GL account. The holder name
        /// is cut to the OutSenderName length: with a limit of 35, a 40-character name keeps 35
        /// characters and a 20-character name stays whole. Any exception, including a missing GL
        /// account, also returns null.
        /// </summary>
        [WebMethod]
        public static string GetSenderInfoByAccNum(string accountNum, string currencyCode)
        {
            if (Settings.NeedCBSIntegrationOutward)
            {
                try
                {
                    int selectedCurrency = Convert.ToInt32(currencyCode);
                    GlAccount glAccount = CommonUtils.GetGlAccount140(selectedCurrency);
                    MblBalanceQueryResponse request = CbsMiddlewareRepository.QueryBalance(accountNum, glAccount.CompanyId);

                    Dictionary<string, string> retObj = new Dictionary<string, string>();

                    if (request != null)
                    {
                        var customerNameMinLength = Convert.ToInt32(Settings.OutSenderName);
                        var customerName = request.AccountHolderName.subStringOurs(request.AccountHolderName.Length >= customerNameMinLength ? customerNameMinLength : request.AccountHolderName.Length);
                        retObj.Add("SenderName", customerName?? "");
                        retObj.Add("SenderBalance", request.AccountBalance);
                    }
                    else
                    {
                        retObj.Add("SenderName", "");
                        retObj.Add("SenderBalance", "N/A");
                    }
                    var repo = new BatchRepository();
                    // The SignatureCardUrlFormat setting is formatted with the account number.
                    // That result is used again as a format string with 1, which gives the first
                    // image's URL. Both the template and the first URL are returned.
                    var hdSignatureImage = string.Format(repo.GetSettingValueByKey("SignatureCardUrlFormat"), accountNum);
                    retObj.Add("HdSignatureImage", hdSignatureImage);
                    var firstSignatureImage = string.Format(hdSignatureImage, 1);
                    retObj.Add("FirstSignatureImage", firstSignatureImage);
                    string jsonp = JsonConvert.SerializeObject(retObj);
                    return jsonp;
                }
                catch (Exception)
                {
                    return null;
                }
            }
            else return null;           
        }

        /// <summary>
        /// Cancels the whole batch. Credit items under integration first need a core-banking
        /// delete; the loop stops at the first one that fails. When every item was handled, the
        /// batch is cancelled. Otherwise only the items handled before the failure are deleted, and
        /// the batch stays with the rest. When the very first delete fails, nothing is removed and
        /// the error message remains.
        /// </summary>
        protected void ButtonCancel_Click(object sender, EventArgs e)
        {
            showBatchMessage(false, "");
            long batchId = GetBatchIDFromLabel();
            if (batchId > 0)
            {
                BatchOut batch = this._batchRepo.GetBatchOutById(batchId);
                if (batch.EdrOuts.Count > 0)
                {
                    if (batch != null)
                    {
                        List<EdrOut> edrsToBeDeleted = new List<EdrOut>();
                        foreach (var edr in batch.EdrOuts)
                        {
                            bool isDebit = DALUtilities.IsDebit(edr.TransactionCode, this.Application);
                            if (Settings.NeedCBSIntegrationOutward && !isDebit)
                            {
                                try
                                {
                                    var companyIdOfGlAccount = CommonUtils.GetGlCompanyId140((int)batch.Currency);
                                    CbsMiddlewareRepository.SendFtDeleteRequest("" + edr.EdrOutId, companyIdOfGlAccount);
                                    edrsToBeDeleted.Add(edr);
                                }
                                catch (Exception ex)
                                {
                                    showBatchMessage(true, "Problem in CBS Deletion ::: " + ex.Message);
                                    break;
                                }
                            }
                            else
                            {
                                edrsToBeDeleted.Add(edr);
                            }
                        }
                        if (batch.EdrOuts.Count == edrsToBeDeleted.Count)
                        {
                            if (this._batchRepo.CancelOutwardBatch(batchId))
                            {
                                PageStart("Batch has been deleted.", true);
                            }
                            else
                            {
                                showBatchMessage(true, "Batch Canceling Error.");
                            }
                        }
                        else if (edrsToBeDeleted.Count > 0)
                        {
                            this._batchRepo.DeleteEdrOutItemList(edrsToBeDeleted);
                            PageStart("Some Items can't be deleted! Batch partially deleted.", true);
                        }
                    }
                }
                else
                {
                    if (this._batchRepo.CancelOutwardBatch(batchId))
                    {
                        PageStart("Empty Batch deleted.", true);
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
        /// Loads a stored item into the item form for editing. Any failure, including an item that
        /// is not in the locked batch, becomes one "Problem in item edditing." message.
        /// </summary>
        private void FillItemInformationsToEdit(long itemId)
        {
            try
            {
                //Preapare data for editing process
                EdrOut itemInfo = this._batchRepo.GetEdrOutById(itemId);
                if (!IsItemOfLockedBatch(itemInfo))
                {
                    throw new Exception("Item not found.");
                }
                // Strips the "Sender <name>:" part, which is name length + 8 characters, leaving
                // the space that followed it. For "Sender Ali: Rent", this gives " Rent", and
                // CreateOrUpdateItem trims it on save. With no payment text, the stored "Sender
                // Ali:" gives "".
                string paymentInfoWithoutSenderPrefix = itemInfo.PaymentInfo.Substring(((itemInfo.SenderName).Length) + 8);
                Bank bank = branchRepository.GetBankDetailsofBranch(itemInfo.ReceivingBankRt);
                var isDebit = DALUtilities.IsDebit(itemInfo.TransactionCode, this.Application);
                //End Prepare data

                tbRcvAccountNum.Text = itemInfo.DfiAccountNumber;
                tbAmount.Text = isDebit? itemInfo.AmountDr.ToString(): itemInfo.AmountCr.ToString();
                tbRcvId.Text = itemInfo.ReceiverId;
                tbRcvName.Text = itemInfo.ReceiverName;

                tbSenderAcc.Text = itemInfo.AccountFrom;
                tbSenderName.Text = itemInfo.SenderName;
                tbPaymentInfo.Text = paymentInfoWithoutSenderPrefix;

                // The bank must be set and the branches reloaded before the branch is selected,
                // because the branch list depends on the bank.
                DropDownListBank.SelectedValue = bank.BankCode;
                LoadBranches();
                DropDownListBranch.SelectedValue = itemInfo.ReceivingBankRt;
                ddlTransectionType.SelectedValue = itemInfo.TransactionCode.ToString();

                // Marks the form as being in edit mode. The update and cancel-update handlers set
                // it back to "0".
                SenderAccTracer.Value = "1";

                // A balance query that fails is ignored, so the edit form still loads; a null
                // response shows "N/A".
                if (Settings.NeedCBSIntegrationOutward)
                {
                    try
                    {
                        int selectedCurrency = Convert.ToInt32(ddlCurrency.SelectedValue);
                        string companyIdOfGlAccount = CommonUtils.GetGlCompanyId140(selectedCurrency);
                        MblBalanceQueryResponse request = CbsMiddlewareRepository.QueryBalance(itemInfo.AccountFrom, companyIdOfGlAccount);
                        if (request != null)
                        {
                            lblAvailableBalance.Text = request.AccountBalance;
                        }
                        else
                        {
                            lblAvailableBalance.Text = "N/A";
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Sets up the signature image the same way as GetSenderInfoByAccNum, and starts at
                // image 1.
                var hdSignatureImage = string.Format(this._batchRepo.GetSettingValueByKey("SignatureCardUrlFormat"), itemInfo.AccountFrom);
                hdImageUrlTemplate.Value = hdSignatureImage;
                var firstSignatureImage = string.Format(hdSignatureImage , 1);
                cbsImage.ImageUrl = firstSignatureImage;
                curImgIndex.Value = "1";
            }
            catch (Exception)
            {
                throw new Exception("Problem in item edditing.");
            }
        }

        /// <summary>
        /// Second step of an edit: the create button is swapped for the update/cancel buttons and
        /// the item is loaded. The grid stays disabled from gridviewItems_RowCommand until the
        /// update is saved or cancelled.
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
            catch (Exception ex)
            {
                showBatchMessage(true, ex.Message);
            }
            SenderReceiverInfoPanel.Focus();
        }

        /// <summary>
        /// Declines the edit: the form is cleared and the batch is reloaded without a message.
        /// </summary>
        protected void ButtonEditItemNo_Click(object sender, EventArgs e)
        {
            PanelEditItem.Visible = false;
            PanelDeleteItem.Visible = false;
            gridviewItems.Enabled = true;
            this.CleartemDetails();
            PageStart("", false);
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// The buttons return to create mode before the save is tried, so a failed update also ends
        /// edit mode, and the form is cleared.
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
                this.CleartemDetails();
                showBatchMessage(true, ex.Message);
            }
            gridviewItems.Enabled = true;
            SenderAccTracer.Value = "0";
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// Leaves edit mode without saving, and reloads the batch so the grid shows the stored
        /// values.
        /// </summary>
        protected void btnCancelUpdateItem_Click(object sender, EventArgs e)
        {
            btCreateItem.Visible = true;
            updateBtnsPanel.Visible = false;
            gridviewItems.Enabled = true;
            SenderAccTracer.Value = "0";
            this.CleartemDetails();
            PageStart("", false);
            ButtonCloseBatch2.Focus();
        }

        /// <summary>
        /// GridView raises RowCommand for every row command, including Delete, before RowDeleting.
        /// On a delete click this handler shows the edit panel first, and gridviewItems_RowDeleting
        /// then hides it again.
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

    }
}
