/*
 * Creates and queries outward and inward EFT batches and their entries through the shared DB
 * context. Outward batches get a batch number, and each outward entry gets a trace number made of
 * subStringOurs(8) of the originating routing number plus a seven-digit sequence value.
 * LockOutwardBatch claims an unlocked batch for a checker. In the 170 flow, ProcessCheckerBatch170
 * posts credit entries to the core banking middleware, and FinalizeCheckerBatch170 then moves the
 * batch to ReadyToSend or MakerRemake and unlocks it. FinalizeCheckerBatch140 posts and finalizes
 * in one call. The write methods catch every exception and report failure as 0, null or false.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Extra;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        /// <summary>
        /// Returns the new BatchOutId, which is filled in by SaveChanges, or 0 if no batch number
        /// was produced or any step threw. A caller must treat 0 as failure, not as an id.
        /// </summary>
        public long CreateBatchOutward(BatchOut eftOut)
        {
            try
            {
                string batchNumberOut = DALUtilities.GetBatchNumber(DB);
                // With no batch number, the batch is not added or saved at all.
                if (string.IsNullOrEmpty(batchNumberOut))
                    return 0;
                eftOut.BatchNumberOut = batchNumberOut;
                eftOut.FileNameBatch = "";
                DB.BatchOuts.Add(eftOut);

                DB.SaveChanges();
                return eftOut.BatchOutId;
            }
            catch
            { return 0; }
        }


        /// <summary>
        /// Builds the batch number itself instead of using DALUtilities. It joins the current day,
        /// abbreviated month and two-digit year, then the branch code, then the "BatchOut" sequence
        /// value padded to seven digits. For example, serial 123 becomes "0000123". PadLeft never
        /// truncates, so a serial longer than seven digits keeps all its digits.
        /// </summary>
        public long CreateBatchOutwardForApiParser(BatchOut eftOut, string branchCode)
        {
            try
            {
                string serial = (DB.GetSequenceNumber("BatchOut")).ToString();
                string batchNumberOut = $"{DateTime.Now:ddMMMyy}-{branchCode}-{serial.PadLeft(7,'0')}";
                if (string.IsNullOrEmpty(batchNumberOut))
                    return 0;
                eftOut.BatchNumberOut = batchNumberOut;
                eftOut.FileNameBatch = "";
                DB.BatchOuts.Add(eftOut);

                DB.SaveChanges();
                return eftOut.BatchOutId;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// Works like CreateBatchOutward but returns the saved entity, with its generated id, or
        /// null on failure.
        /// </summary>
        public BatchOut CreateBatchOutwardItem(BatchOut eftOut)
        {
            try
            {
                string batchNumberOut = DALUtilities.GetBatchNumber(DB);
                if (string.IsNullOrEmpty(batchNumberOut))
                    return null;
                eftOut.BatchNumberOut = batchNumberOut;
                eftOut.FileNameBatch = "";
                DB.BatchOuts.Add(eftOut);

                DB.SaveChanges();
                return eftOut;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Each call takes one value from the "edr_trace" sequence. For example, value 42 gives the
        /// trace-number suffix "0000042" after the first part taken from orginRT. Returns the
        /// generated EdrOutId, or 0 if anything throws.
        /// </summary>
        public long CreateEdrOutward(EdrOut edrOut, string orginRT)
        {
            try
            {
                var serialNumber = DB.GetSequenceNumber("edr_trace");
                edrOut.TraceNumber = orginRT.subStringOurs(8) + (serialNumber.ToString()).PadLeft(7, '0');
                DB.EdrOuts.Add(edrOut);
                DB.SaveChanges();
                return edrOut.EdrOutId;
            }
            catch
            { return 0; }
        }

        /// <summary>
        /// Same trace-number rule as CreateEdrOutward, but returns the saved entity or null.
        /// </summary>
        public EdrOut CreateEdrOutwardItem(EdrOut edrOut, string orginRT)
        {
            try
            {
                var serialNumber = DB.GetSequenceNumber("edr_trace");
                edrOut.TraceNumber = orginRT.subStringOurs(8) + (serialNumber.ToString()).PadLeft(7, '0');
                DB.EdrOuts.Add(edrOut);
                DB.SaveChanges();
                return edrOut;
            }
            catch
            { return null; }
        }

        /// <summary>
        /// Every item gets its own sequence value before the whole list is added and saved with one
        /// SaveChanges. An empty list adds nothing and still returns true.
        /// </summary>
        public bool CreateEdrOutwardList(List<EdrOut> edrOutItems, string orginRT)
        {
            try
            {
                foreach (var edrOut in edrOutItems)
                {
                    var serialNumber = DB.GetSequenceNumber("edr_trace");
                    edrOut.TraceNumber = orginRT.subStringOurs(8) + (serialNumber.ToString()).PadLeft(7, '0');
                }
                DB.EdrOuts.AddRange(edrOutItems);
                DB.SaveChanges();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Saves the entries first, so that EF fills in each EdrOutId. Only then can the extra-data
        /// rows refer to them.
        /// </summary>
        public bool CreateEdrOutwardListWithExtraData(List<EdrOut> edrOutItems, string orginRT, long makerId, long checkerId)
        {
            try
            {
                foreach (var edrOut in edrOutItems)
                {
                    var serialNumber = DB.GetSequenceNumber("edr_trace");
                    edrOut.TraceNumber = orginRT.subStringOurs(8) + (serialNumber.ToString()).PadLeft(7, '0');
                }
                DB.EdrOuts.AddRange(edrOutItems);
                // If a later step throws after this save, the entries stay stored but the method
                // returns false.
                DB.SaveChanges();

                int addedItem = 0;
                foreach (var edrOut in edrOutItems)
                {
                    // An extra-data row is written only when at least one of the two e-mail
                    // addresses is present. Maker and checker ids are kept only on such rows.
                    if (!string.IsNullOrEmpty(edrOut.SenderEmail) || !string.IsNullOrEmpty(edrOut.ReceiverEmail))
                    {
                        var edrOutExtraData = new EdrOutExtraData()
                        {
                            EdrOutId = edrOut.EdrOutId,
                            MakerId = makerId,
                            CheckerId = checkerId,
                            SenderEmail = edrOut.SenderEmail,
                            ReceiverEmail = edrOut.ReceiverEmail
                        };
                        DB.EdrOutExtraDatas.Add(edrOutExtraData);
                        addedItem++;
                    }
                }
                // The second save is skipped when no item had an e-mail address.
                if (addedItem > 0)
                {
                    DB.SaveChanges();
                }
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Returns null when no batch has the id.
        /// </summary>
        public BatchOut GetBatchOutById(long batchID)
        {
            return DB.BatchOuts.Where(b => b.BatchOutId == batchID).FirstOrDefault();
        }

        public BatchIn GetBatchInById(long batchID)
        {
            return DB.BatchIns.Where(b => b.BatchInId == batchID).FirstOrDefault();
        }

        /// <summary>
        /// Runs the query at once and returns a materialized list.
        /// </summary>
        internal IEnumerable<BatchOut> GetBatchOutByStatus(int status)
        {
            return DB.BatchOuts.Where(b => b.Status == status).ToList();
        }

        /// <summary>
        /// A branchid of 0 means every branch.
        /// </summary>
        internal IEnumerable<BatchOut> GetBatchOutByStatusAndBranch(long branchid, int status)
        {
            return DB.BatchOuts.Where(b => b.Status == status && (branchid == 0 || b.BranchIdFK == branchid)).ToList();
        }

        /// <summary>
        /// p is the branch id, and 0 means every branch. The end date is moved to midnight of the
        /// next day and compared with "&lt;", so the whole last day is included. Batches with
        /// Status 0 are left out. The result is an unexecuted query, ordered by branch and then
        /// status, and it runs only when it is enumerated.
        /// </summary>
        internal IOrderedQueryable<BatchOut> GetBatchOutByDateAndBranch(long p, DateTime effEntryDate, DateTime dateTo)
        {
            effEntryDate = effEntryDate.Date;
            dateTo = dateTo.Date.AddDays(1);
            return DB.BatchOuts.Where(b => (p == 0 || b.BranchIdFK == p) && (b.EffectiveEntryDate >= effEntryDate && b.EffectiveEntryDate < dateTo)
                                    && b.Status != 0).OrderBy(b => b.BranchIdFK).ThenBy(b => b.Status);
        }

        /// <summary>
        /// Uses the same whole-day range as above, for inward items only, filtered on
        /// SettlementDate.
        /// </summary>
        internal IEnumerable<EdrBatchIn> InwardItemsByDate(DateTime dateFrom, DateTime dateTo, long branchId)
        {
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date.AddDays(1);
            var type = (int)ItemType.In;
            return DB.EdrBatchIns.Where(e => (branchId == 0 || e.BranchIdFK == branchId) && e.ItemType == type
                                    && e.SettlementDate >= dateFrom && e.SettlementDate < dateTo).OrderBy(e => e.BranchIdFK).ToList();
        }

        /// <summary>
        /// Empty criteria are skipped: no date (MinValue), amounts 0, empty name or account, bank "0".
        /// The bank code is matched against the first digits of the other bank's routing number.
        /// </summary>
        internal IEnumerable<EdrBatchIn> SearchInwardItems(DateTime dateFrom, DateTime dateTo, double amntFrom, double amntTo,
            string recvName, string bankCode, string recvAcc, int type, int currency)
        {
            // The amount filter compares AmountCr + AmountDr with the bounds. If only amntFrom is
            // set and amntTo stays 0, the range is empty, so no item matches. For example, 100 to
            // 0 matches nothing.
            bool anyDate = dateFrom == DateTime.MinValue, anyAmount = amntFrom == 0 && amntTo == 0, anyBank = bankCode == "0";
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date.AddDays(1);
            return DB.EdrBatchIns.Where(e => e.ItemType == type && e.Currency == currency
                                    && (anyDate || (e.SettlementDate >= dateFrom && e.SettlementDate < dateTo))
                                    && (anyAmount || (e.AmountCr + e.AmountDr >= amntFrom && e.AmountCr + e.AmountDr <= amntTo))
                                    && (recvName == "" || e.ReceiverName.Contains(recvName))
                                    && (recvAcc == "" || e.DfiAccountNumber.Contains(recvAcc))
                                    && (anyBank || e.OrigBank.StartsWith(bankCode))).OrderBy(e => e.SettlementDate).ToList();
        }

        /// <summary>
        /// The outward counterpart of SearchInwardItems, with the same skipping rules. The bank
        /// code is matched against the first digits of ReceivingBankRt instead of OrigBank.
        /// </summary>
        internal IEnumerable<EdrBatchOut> SearchOutwardItems(DateTime dateFrom, DateTime dateTo, double amntFrom, double amntTo,
            string recvName, string bankCode, string recvAcc, int type, int currency)
        {
            bool anyDate = dateFrom == DateTime.MinValue, anyAmount = amntFrom == 0 && amntTo == 0, anyBank = bankCode == "0";
            dateFrom = dateFrom.Date;
            dateTo = dateTo.Date.AddDays(1);
            return DB.EdrBatchOuts.Where(e => e.ItemType == type && e.Currency == currency
                                    && (anyDate || (e.SettlementDate >= dateFrom && e.SettlementDate < dateTo))
                                    && (anyAmount || (e.AmountCr + e.AmountDr >= amntFrom && e.AmountCr + e.AmountDr <= amntTo))
                                    && (recvName == "" || e.ReceiverName.Contains(recvName))
                                    && (recvAcc == "" || e.DfiAccountNumber.Contains(recvAcc))
                                    && (anyBank || e.ReceivingBankRt.StartsWith(bankCode))).OrderBy(e => e.SettlementDate).ToList();
        }

        /// <summary>
        /// A negative newStatus leaves the status as it is and changes only the lock flag. An
        /// unknown batchID makes batch null, and the resulting exception is caught, so the method
        /// returns false.
        /// </summary>
        internal bool UpdateBatchOutStatus(long batchID, int newStatus, bool locked)
        {
            try
            {
                var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchID).FirstOrDefault();
                if (newStatus >= 0)
                {
                    batch.Status = newStatus;
                }
                batch.Locked = locked;
                this.SaveAll();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// Returns unlocked batches of exactly this branch. Here branchid 0 is not treated as "all
        /// branches".
        /// </summary>
        internal IEnumerable<BatchOut> GetUnlockedOutBatchWithStatus(long branchid, BatchOutStatus status)
        {
            return DB.BatchOuts.Where(b => b.BranchIdFK == branchid && b.Locked == false && b.Status == (int)status).ToList();
        }

        /// <summary>
        /// Returns the first locked batch in the given status held by this user, or null.
        /// </summary>
        internal BatchOut GetLockedOutBatchWithStatus(string username, BatchOutStatus status)
        {
            return DB.BatchOuts.Where(b => b.UserName.Equals(username) && b.Locked == true && b.Status == (int)status).FirstOrDefault();
        }

        /// <summary>
        /// A branchID of 0, the default, means every branch.
        /// </summary>
        internal IEnumerable<BatchOut> GetLockedOutBatch(long branchID = 0)
        {
            return DB.BatchOuts.Where(b => b.Locked == true && (branchID == 0 || b.BranchIdFK == branchID)).ToList();
        }

        /// <summary>
        /// The batch is found only if it is still unlocked and in the expected status. This keeps a
        /// second checker from claiming a batch that is already locked, and the caller gets false
        /// in that case.
        /// </summary>
        internal bool LockOutwardBatch(long batchid, string checkerName, BatchOutStatus status, double limit, bool checkLimit)
        {
            try
            {
                var batch = DB.BatchOuts.Where(b => b.BatchOutId == batchid && b.Locked == false && b.Status == (int)status).FirstOrDefault();
                if (batch == null)
                    return false;

                // With checkLimit set, one entry whose credit or debit exceeds the limit refuses
                // the lock. For example, limit 5000 with an entry of 6000 gives false. Without
                // checkLimit, the limit has no effect.
                if (batch.EdrOuts.Any(a => a.AmountCr > limit || a.AmountDr > limit))
                {
                    if (checkLimit)
                        return false;
                }

                // The checker's name is stored in UserName, and GetLockedOutBatchWithStatus later
                // finds the batch by it.
                batch.UserName = checkerName;
                batch.Locked = true;
                this.SaveAll();
                return true;
            }
            catch
            { return false; }
        }

        /// <summary>
        /// error starts with "Success: " and gets the outcome appended, or is replaced entirely on
        /// failure.
        /// </summary>
        internal bool FinalizeCheckerBatch140(long batchid, long checkerId, out string error)
        {
            error = "Success: ";
            try
            {
                // items is a query, not a list, so each Count() below runs a separate query
                // against the database.
                var items = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid);
                if (items.Count() == 0)
                {
                    // A batch with no entries is deleted, and this counts as success.
                    DeleteBatchOut(batchid);
                    error += "Empty Batch Deleted.";
                    return true; // This batch is deleted
                }
                var batch = GetBatchOutById(batchid);
                // One entry sent back for remake is enough to return the batch to the maker,
                // unlocked. No CBS call is made in that case.
                if (items.Where(i => i.Status == (int)EDROutStatus.MakerRemake).Count() > 0)
                {
                    batch.Status = (int)BatchOutStatus.MakerRemake;
                    batch.Locked = false;
                    error += BatchOutStatus.MakerRemake.ToString();
                }
                else
                {
                    #region Do CBS Integration if Applicable
                    if (Settings.NeedCBSIntegrationOutward)
                    {
                        int errorCount = 0;
                        string message = "Problem in CBS :::";

                        // Each credit entry gets an authorization request. The exception from one
                        // item is recorded and the loop goes on, so every failing item is listed
                        // in the message.
                        foreach(var item in batch.EdrOuts)
                        {
                            if (item.AmountCr > 0)
                            {
                                try
                                {
                                    var glCompanyId = CommonUtils.GetGlCompanyId140(batch.Currency);
                                    CbsMiddlewareRepository.SendAuthorizationRequest(item.EdrOutId.ToString(), glCompanyId);
                                }
                                catch(Exception ex)
                                {
                                    errorCount++;
                                    message += $" {errorCount}) For ItemId {item.EdrOutId}: {ex.Message}";
                                }
                            }
                        }

                        // On any failure, error becomes the collected CBS message, without the
                        // "Success: " prefix. This method does not save the batch, so its status
                        // and lock stay as they were.
                        if (errorCount > 0)
                        {
                            error = message;
                            return false;
                        }
                        else
                        {
                            // Runs only after every credit request succeeded.
                            AddMultipleEdrOutExtraDataForChecker(items.Select(x => x.EdrOutId).ToList(), checkerId, false);
                        }
                    }
                    #endregion

                    batch.Status = 30; //BatchOutStatus.ReadyToSend;
                    batch.Locked = false;
                    error += BatchOutStatus.ReadyToSend.ToString();
                }
                this.SaveAll();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Posts each credit entry with status CoreError, or as the maker left it (MakerNew), to the
        /// core banking system as a transfer from the sender's account to the GL account for the
        /// batch currency. An item that succeeds moves to CheckerFullyApproved, so a second run
        /// skips it. An item that fails is set back to CoreError and can be retried. Batch status
        /// and lock are left unchanged here. The method returns true even when some items failed;
        /// only the per-item statuses show which ones failed.
        /// </summary>
        internal bool ProcessCheckerBatch170(long batchid, long checkerId, string ownBankName, out string error)
        {
            // When CBS integration is off, nothing is processed and false is returned with an
            // explanatory message.
            error = "Success: ";
            try
            {
                // The entries are loaded once into a list, and their statuses are changed in
                // memory before SaveAll.
                var items = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid).ToList();
                var batch = GetBatchOutById(batchid);
                #region Do CBS Integration if Applicable
                if (Settings.NeedCBSIntegrationOutward)
                {
                    string message = string.Empty;

                    var currency = batch.Currency;
                    var glAccount = CommonUtils.GetGlAccount170(currency, 1);
                    // A missing GL account or account number throws, and the catch below turns
                    // that into false with "Failed: ".
                    if (glAccount == null || string.IsNullOrEmpty(glAccount.GlAccountNumber))
                        throw new Exception("No GL Account found for CBS.");

                    // Items as the maker left them are "ready for CBS"; FinalizeCheckerBatch170
                    // uses the same rule.
                    int cbsOk = (int)EDROutStatus.MakerNew;

                    // A debit-only entry (AmountCr of 0) matches the filter but is skipped by the
                    // check below, so its status never changes.
                    foreach (var item in items.Where(a => a.Status == (int)EdrEntryStatus.CoreError || a.Status == cbsOk))
                    {
                        if (item.AmountCr > 0)
                        {
                            bool isFtSuccess = false;
                            var reqModel = new CbsFtRequestModel();
                            reqModel.FtVersion = Settings.T_FtVersionMakeCheck;
                            reqModel.FtMode = "0";
                            reqModel.DebitAccount = item.AccountFrom;
                            reqModel.CreditAccount = glAccount.GlAccountNumber;
                            reqModel.txId = item.TraceNumber;
                            reqModel.CBSBranchOrCompanyId = glAccount.CompanyId;
                            reqModel.CurrencyName = ((Currency)currency).ToString();
                            reqModel.Amount = item.AmountCr.ToString("0.00");
                            // PaymentInfo, DfiAccountNumber and ReceiverName are trimmed without a
                            // null check. A null value throws, which aborts the rest of the loop;
                            // items posted before it are already saved.
                            reqModel.PaymentDetailsOrInfo = item.PaymentInfo.Trim();
                            reqModel.t24TxId = null;
                            reqModel.IncludeChargeParams = false;
                            reqModel.ShouldCharge = false;//if true charge otherwise not
                            reqModel.TraceNumber = item.TraceNumber;
                            reqModel.BankName = item.RecvBankName;
                            reqModel.OtherBranch = item.ReceivingBankRt;
                            reqModel.Account = item.DfiAccountNumber.Trim();
                            reqModel.Name = item.ReceiverName.Trim();
                            reqModel.IsInward = false;
                            reqModel.IsOneToMany = false;

                            // The same request is sent twice: first with FtMode "0", and only if
                            // that succeeds, again with FtMode "1". A failure at either step
                            // leaves isFtSuccess false, and the item becomes CoreError.
                            var cbsResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(reqModel, false,"",false);
                            if (!cbsResult.Success)
                            {
                                // These messages are gathered in a local variable only, and error
                                // is not changed by them.
                                message += $"Acc to Ho Parking-0 Failed  For ItemId {item.EdrOutId} : {cbsResult.ErrorMessage}";
                                isFtSuccess = false;
                            }
                            else
                            {
                                reqModel.FtMode = "1";
                                cbsResult = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(reqModel, false, "", false);
                                if (!cbsResult.Success)
                                {
                                    message += $"Acc to Ho Parking-1 Failed  For ItemId {item.EdrOutId} : {cbsResult.ErrorMessage}";
                                    isFtSuccess = false;
                                }
                                else
                                {
                                    isFtSuccess = true;
                                }
                            }

                            if (isFtSuccess)
                            {
                                item.Status = (int)EdrEntryStatus.CheckerFullyApproved; ;
                                // The T24 id is taken from the mode "1" response, which is the
                                // only successful result when this branch runs. The posted item is
                                // saved at once, so a later failure cannot have it posted again.
                                AddMultipleEdrOutExtraDataForCheckerAndFt(item, checkerId, cbsResult.T24TxId, true);

                                #region Mails
                                // The e-mail addresses come from the extra-data row. If there is
                                // none, an empty address is passed to the mailer.
                                var edrOutExtraData = GetEdrOutExtraDataById(item.EdrOutId);
                                var mailModel = new Mailer.MailingModel();
                                mailModel.TransactionId = item.TraceNumber;
                                mailModel.BankName = item.RecvBankName;
                                mailModel.BranchName = item.RecvBranchName;
                                mailModel.TransactionReceiverName = item.ReceiverName;
                                mailModel.TransectionAccountNumber = item.DfiAccountNumber;
                                mailModel.TransactionReference = item.FtNo;
                                mailModel.InitiationDate = item.CreationDate;
                                mailModel.TransactionAmount = item.AmountCr;
                                mailModel.TransactionCurrency = item.BatchOut.Currency;
                                mailModel.TransactionPaymentInfo = item.PaymentInfo;

                                mailModel.MailReceiverName = item.SenderName;
                                mailModel.MailReceiverEmailAddress = edrOutExtraData != null ? edrOutExtraData.SenderEmail : "";
                                Mailer.MailDistributor.SendMailToSpecific(mailModel, checkerId, MailingType.SenderOutCredit);

                                // The receiver's mail is built from the sender's model and then
                                // changes the originator to the own bank name and the recipient to
                                // the receiver.
                                var mailModelReceiver = new Mailer.MailingModel(mailModel);
                                mailModelReceiver.Originator = ownBankName;
                                mailModelReceiver.MailReceiverName = item.ReceiverName;
                                mailModelReceiver.MailReceiverEmailAddress = edrOutExtraData != null ? edrOutExtraData.ReceiverEmail : "";
                                Mailer.MailDistributor.SendMailToSpecific(mailModelReceiver, checkerId, MailingType.ReceiverOutCredit);
                                #endregion
                            }
                            else
                            {
                                item.Status = (int)EdrEntryStatus.CoreError;
                            }
                        }
                    }
                    // The CoreError statuses of failed items are saved here, at the end.
                    this.SaveAll();
                    // Returns true once the loop ends, whatever the number of items that failed.
                    return true;
                }
                else
                {
                    error = "Outward CBS integration is OFF.";
                    return false;
                }
                #endregion
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Finishes a batch after ProcessCheckerBatch170. A batch with no entries is deleted and
        /// reported as success; one with an item sent back goes to MakerRemake (11). With CBS
        /// integration on, every credit entry must have been posted, otherwise nothing changes and
        /// false is returned. On success the batch becomes ReadyToSend (30) and is unlocked.
        /// </summary>
        internal bool FinalizeCheckerBatch170(long batchid, long checkerId, string ownBankName, out string error)
        {
            error = "Success: ";
            try
            {
                // Unlike FinalizeCheckerBatch140, the entries are materialized once, so the checks
                // below run in memory.
                var items = DB.EdrOuts.Where(e => e.BatchOutIdFK == batchid).ToList();
                if (items.Count() == 0)
                {
                    DeleteBatchOut(batchid);
                    error += "Empty Batch Deleted.";
                    return true; // This batch is deleted
                }
                var batch = GetBatchOutById(batchid);
                // This case is checked before the CBS rule and saves at once, so a batch sent back
                // for remake is never blocked by unposted entries.
                if (items.Any(a => a.Status == (int)EDROutStatus.MakerRemake)) // goto maker remake
                {
                    batch.Status = (int)BatchOutStatus.MakerRemake;
                    batch.Locked = false;
                    error += BatchOutStatus.MakerRemake.ToString();
                    this.SaveAll();
                    return true;
                }

                #region Do CBS Integration if Applicable
                if (Settings.NeedCBSIntegrationOutward)
                {
                    // For example, a credit entry still in MakerNew or CoreError returns false
                    // without saving. A debit-only entry in those statuses does not block.
                    int cbsOk = (int)EDROutStatus.MakerNew;
                    // A credit item that ProcessCheckerBatch170 has not yet posted blocks the batch.
                    if (items.Any(a => a.AmountCr > 0 && (a.Status == cbsOk || a.Status == (int)EdrEntryStatus.CoreError)))
                    {
                        error = "There are still items with CBS Error/ CBS process pending.";
                        return false;
                    }
                }
                #endregion

                // The same ReadyToSend value as in FinalizeCheckerBatch140. It is reached either
                // with CBS integration off or with all credit entries posted.
                batch.Status = 30; //BatchOutStatus.ReadyToSend;
                batch.Locked = false;
                error += BatchOutStatus.ReadyToSend.ToString();
                this.SaveAll();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }

    }
}
