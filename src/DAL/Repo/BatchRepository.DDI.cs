/*
 * Runs the DDI batch workflow: checker and maker status changes, the schedule of due runs, and
 * turning each due run into an outgoing batch with its entries. LockOutwardDDIBatch lets a checker
 * claim an unlocked batch. FinalizeCheckerBatchDDI170 then sends it to MakerRemake or
 * ReadyForTransaction, and FinalizeRemakeDDIBatch returns remade batches to CheckerReady, with
 * each step clearing the lock. For ReadyForTransaction batches,
 * GetPendingDDIBatchOutItemsForCurrentDateByBranchId counts the periods elapsed since the last
 * run, or since the effective date if there was none. It lists the batch once per due run, and the
 * Get/Insert pending methods consume that list. InsertBatchItemsFromDDI stamps
 * LastTransactionDate, creates a BatchOut with one EdrOut per DDI item, and undoes its own writes
 * if any creation fails.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public partial class BatchRepository : RepositoryBase
    {
        /// <summary>
        /// Loads the item, stores the enum as its int status and persists through SaveAll. Success
        /// and failure both come back as plain text, either the new status name or the exception
        /// message, so callers can tell them apart only by reading the string.
        /// </summary>
        internal string UpdateDDIOutStatus(long DDIOutId, DDIOutStatus DDIOutStatus)
        {
            try
            {
                var ddi = GetDDIOutById(DDIOutId);
                ddi.Status = (int)DDIOutStatus;
                SaveAll();
                return "Status Updated to " + DDIOutStatus.ToString();
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Lists a branch's unlocked batches in the given status. ToList runs the query at once, so
        /// later changes to the context do not change the result.
        /// </summary>
        internal IEnumerable<DDIBatchOut> GetUnlockedOutDDIBatchWithStatus(long branchid, DDIBatchOutStatus status)
        {
            return DB.DDIBatchOuts.Where(b => b.BranchIdFK == branchid && b.Locked == false && b.Status == (int)status).ToList();
        }
        /// <summary>
        /// Same filter as the unlocked lookup, but it also drops batches whose ValidTillDate is
        /// earlier than the current local time.
        /// </summary>
        internal IEnumerable<DDIBatchOut> GetActiveDDIBatchWithStatus(long branchid, DDIBatchOutStatus status)
        {
            return DB.DDIBatchOuts.Where(b => b.BranchIdFK == branchid && b.Locked == false && b.Status == (int)status && b.ValidTillDate >= DateTime.Now).ToList();
        }



        /// <summary>
        /// Lets a checker claim a batch. It returns false if no unlocked batch with this id has the
        /// expected status, if any step throws, or if checkLimit is true and an item exceeds limit.
        /// For example, with limit 5000, an item of 6000 and checkLimit true, the batch is left
        /// untouched. With checkLimit false, over-limit items are ignored.
        /// </summary>
        internal bool LockOutwardDDIBatch(long DDIbatchid, string checkerName, DDIBatchOutStatus status, double limit, bool checkLimit)
        {
            try
            {
                var batch = DB.DDIBatchOuts.Where(b => b.DDIBatchOutId == DDIbatchid && b.Locked == false && b.Status == (int)status).FirstOrDefault();
                if (batch == null)
                {
                    return false;
                }
                var items = batch.DDIOuts;
                if (items.Any(a => a.Amount > limit))
                {
                    if (checkLimit)
                    {
                        return false;
                    }
                }
                // The checker name and the lock are saved together. Once saved, a second call for
                // the same batch no longer matches the Locked == false filter and returns false.
                batch.UserName = checkerName;
                batch.Locked = true;
                SaveAll();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Closes the checker's review of a batch. The out string starts with "Success: " followed
        /// by the outcome, or is replaced by "Failed: " plus the exception message when the method
        /// returns false.
        /// </summary>
        internal bool FinalizeCheckerBatchDDI170(long DDIbatchid, long checkerId, out string error)
        {
            error = "Success: ";
            try
            {
                var items = DB.DDIOuts.Where(e => e.DDIBatchOutIdFK == DDIbatchid);
                // A batch with no items is deleted instead of given a new status, and this still
                // counts as success.
                if (items.Count() == 0)
                {
                    DeleteDDIBatchOut(DDIbatchid);
                    error += "Empty Batch Deleted.";
                    return true;
                }
                var batch = GetDDIBatchOutById(DDIbatchid);
                // A single item flagged CheckerRemake sends the whole batch back to the maker;
                // otherwise the batch becomes ready for transaction. Both branches clear the lock
                // so the next role can claim the batch.
                if (items.Where(i => i.Status == (int)DDIOutStatus.CheckerRemake).Count() > 0)
                {
                    batch.Status = (int)DDIBatchOutStatus.MakerRemake;
                    batch.Locked = false;
                    error += DDIBatchOutStatus.MakerRemake.ToString();
                }
                else
                {
                    batch.Status = (int)DDIBatchOutStatus.ReadyForTransaction;
                    batch.Locked = false;
                    error += DDIBatchOutStatus.ReadyForTransaction.ToString();
                }
                SaveAll();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Clears only the lock and leaves the status as it is. If the lookup or the save throws,
        /// the method returns false with the exception message.
        /// </summary>
        public bool UnlockDDIBatchOut(long DDIbatchOutId, out string error)
        {
            error = "Success: ";
            try
            {
                var batch = GetDDIBatchOutById(DDIbatchOutId);
                batch.Locked = false;
                DB.SaveChanges();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed:" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Runs after the maker has reworked items. While any item is still CheckerRemake it
        /// refuses and returns false; otherwise it moves the batch to CheckerReady, unlocked. The
        /// batch is reached through the navigation property of its first item.
        /// </summary>
        internal bool FinalizeRemakeDDIBatch(long DDIbatchid, out string error)
        {
            error = "Success: ";
            try
            {
                var items = DB.DDIOuts.Where(e => e.DDIBatchOutIdFK == DDIbatchid);
                var batch = items.FirstOrDefault().DDIBatchOut;
                if (items.Where(i => i.Status == (int)DDIOutStatus.CheckerRemake).Count() > 0)
                {
                    error = "There are still items to Remake";
                    return false;
                }
                batch.Status = (int)DDIBatchOutStatus.CheckerReady;
                batch.Locked = false;
                SaveAll();
                error += BatchOutStatus.CheckerReady.ToString();
                return true;
            }
            catch (Exception ex)
            {
                error = "Failed: " + ex.Message;
                return false;
            }
        }
        /// <summary>
        /// Returns null when no item has this id.
        /// </summary>
        internal DDIOut GetDDIItemDetails(long DDIOutid)
        {
            return DB.DDIOuts.Where(b => b.DDIOutId == DDIOutid).FirstOrDefault();
        }
        /// <summary>
        /// Materialized with ToList, so an unknown batch id gives an empty list, not null.
        /// </summary>
        internal IEnumerable<DDIOut> GetDDIItemsOfABatch(long DDIbatchid)
        {
            return DB.DDIOuts.Where(b => b.DDIBatchOutIdFK == DDIbatchid).ToList();
        }

        /// <summary>
        /// Lists items of Report-frequency batches that are ready for transaction and not yet past
        /// ValidTillDate. A branchId of 0 turns off the branch filter.
        /// </summary>
        internal List<DDIOut> GetPendingDDIBatchOutItemsByBranchIdForOutwardDebit(long branchId)
        {
            return DB.DDIOuts.Where(x => x.DDIBatchOut.Status == (int)DDIBatchOutStatus.ReadyForTransaction
                && x.DDIBatchOut.Frequency == (int)DDITransactionFrequency.Report
                && x.DDIBatchOut.ValidTillDate > DateTime.Now
                && (branchId == 0 || x.DDIBatchOut.BranchIdFK == branchId)).ToList();
        }

        /// <summary>
        /// Lists each ready, unexpired batch once per run that is due now. A branchId of 0 means
        /// all branches.
        /// </summary>
        internal List<DDIBatchOut> GetPendingDDIBatchOutItemsForCurrentDateByBranchId(long branchId)
        {
            var batchOuts = DB.DDIBatchOuts
                .Where(x => x.Status == (int)DDIBatchOutStatus.ReadyForTransaction
                && x.ValidTillDate > DateTime.Now
                && (branchId == 0 || x.BranchIdFK == branchId)).ToList();
            var items = new List<DDIBatchOut>();
            foreach (var batchOut in batchOuts)
            {
                int count = 0;
                // After a first run, the count is the number of whole periods elapsed since
                // LastTransactionDate. For example, a weekly batch last run 15 days ago gives
                // floor(15 / 7) = 2.
                if (batchOut.LastTransactionDate != null)
                {
                    switch ((DDITransactionFrequency)batchOut.Frequency)
                    {
                        case DDITransactionFrequency.Weekly:
                            count = (int)Math.Floor((DateTime.Now - (DateTime)(batchOut.LastTransactionDate)).TotalDays / 7);
                            break;
                        case DDITransactionFrequency.Fortnightly:
                            count = (int)Math.Floor((DateTime.Now - (DateTime)(batchOut.LastTransactionDate)).TotalDays / 14);
                            break;
                        case DDITransactionFrequency.Motnthly:
                            // Month-based frequencies use the years and months returned by
                            // DateTimeSpan.CompareDates, not total days. For example, 1 year 3
                            // months gives 12 + 3 = 15 monthly runs.
                            var duration = DateTimeSpan.CompareDates((DateTime)batchOut.LastTransactionDate, DateTime.Now);
                            count = ((duration.Years * 12) + duration.Months);
                            break;
                        case DDITransactionFrequency.HalfYearly:
                            var halfduration = DateTimeSpan.CompareDates((DateTime)batchOut.LastTransactionDate, DateTime.Now);
                            // Two runs per full year, plus one for each full six months in the
                            // remaining months. For example, 1 year 7 months gives 2 + 7 / 6 = 3.
                            count = (halfduration.Years * 2) + (halfduration.Months / 6);
                            break;
                        case DDITransactionFrequency.Yearly:
                            var yearduration = DateTimeSpan.CompareDates((DateTime)batchOut.LastTransactionDate, DateTime.Now);
                            count = yearduration.Years;
                            break;
                        // Any other frequency, Report included, leaves count at 0, so the batch
                        // never enters the list.
                        default:
                            break;
                    }
                }
                else
                {
                    // With no earlier run, extracount adds one run for the effective entry date
                    // itself once that date is today or earlier. For example, a weekly batch whose
                    // effective date was 10 days ago gives floor(10 / 7) + 1 = 2.
                    int extracount = 0;
                    if (batchOut.EffectiveEntryDate.Date <= DateTime.Now.Date)
                    {
                        extracount += 1;
                    }
                    switch ((DDITransactionFrequency)batchOut.Frequency)
                    {
                        case DDITransactionFrequency.Weekly:
                            count = (int)Math.Floor((DateTime.Now - (DateTime)(batchOut.EffectiveEntryDate)).TotalDays / 7) + extracount;
                            break;
                        case DDITransactionFrequency.Fortnightly:
                            count = (int)Math.Floor((DateTime.Now - (DateTime)(batchOut.EffectiveEntryDate)).TotalDays / 14) + extracount;
                            break;
                        case DDITransactionFrequency.Motnthly:
                            var duration = DateTimeSpan.CompareDates((DateTime)(batchOut.EffectiveEntryDate), DateTime.Now);
                            count = ((duration.Years * 12) + duration.Months) + extracount;
                            break;
                        case DDITransactionFrequency.HalfYearly:
                            var halfduration = DateTimeSpan.CompareDates((DateTime)(batchOut.EffectiveEntryDate), DateTime.Now);
                            count = ((halfduration.Years * 2) + (halfduration.Months / 6)) + extracount;
                            break;
                        case DDITransactionFrequency.Yearly:
                            var yearduration = DateTimeSpan.CompareDates((DateTime)(batchOut.EffectiveEntryDate), DateTime.Now);
                            count = yearduration.Years + extracount;
                            break;
                        default:
                            break;
                    }
                }
                // The same batch object is added count times, so one batch can appear several
                // times in the result.
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        items.Add(batchOut);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Collects the items of every due batch. A batch due twice adds its items twice.
        /// </summary>
        internal List<DDIOut> GetPendingDDIItemsForCurrentDateByBranchId(long branchId)
        {
            var batchOuts = GetPendingDDIBatchOutItemsForCurrentDateByBranchId(branchId);
            var items = new List<DDIOut>();
            if (batchOuts != null && batchOuts.Count > 0)
            {
                foreach (var batchOut in batchOuts)
                {
                    if (batchOut.DDIOuts != null && batchOut.DDIOuts.Count > 0)
                    {
                        items.AddRange(batchOut.DDIOuts);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Creates one outgoing batch for each entry in the due list. An exception from the
        /// conversion ends the loop and reaches the caller, so no partial list is returned.
        /// </summary>
        internal List<BatchOut> InsertPendingDDIBatchOutForCurrentDateByBranchId(long branchId, string insertedByUserName,string ownBankShortName, string ownDefaultRoutingNo)
        {
            var batchOuts = GetPendingDDIBatchOutItemsForCurrentDateByBranchId(branchId);
            var items = new List<BatchOut>();
            if (batchOuts != null && batchOuts.Count > 0)
            {
                foreach (var batchOut in batchOuts)
                {
                    var batch = InsertBatchItemsFromDDI(batchOut, insertedByUserName, ownBankShortName, ownDefaultRoutingNo);
                    items.Add(batch);
                }
            }
            return items;
        }

        /// <summary>
        /// Copies a DDI batch into a new BatchOut with one EdrOut per DDI item. The BatchNumber
        /// "DDI" marks these batches for GetEdrOutForDDIByBranchAndDateForCBS.
        /// </summary>
        private BatchOut InsertBatchItemsFromDDI(DDIBatchOut item, string insertedByUserName, string ownBankShortName, string ownDefaultRoutingNo)
        {
            try
            {
                // Saves the previous run date, with DateTime.MinValue standing for null, so the
                // failure paths can restore it exactly.
                var oldLastDate = item.LastTransactionDate ?? DateTime.MinValue;
                // Stamped with today's date before anything is created, so the next scheduling
                // pass counts periods from today.
                item.LastTransactionDate = DateTime.Now.Date;
                BatchOut batchOut = new BatchOut()
                {
                    CompanyEntryDesc = item.CompanyEntryDesc,
                    CompanyId = item.CompanyId,
                    CompanyName = item.CompanyName,
                    EffectiveEntryDate = DateTime.Now,
                    OperationDate = DateTime.Now,
                    Secc = item.Secc,
                    ServiceClassCode = item.ServiceClassCode,
                    OrigStatusCode = (int)BatchInfoOrigStatusCodes.Reserved,
                    OrigBank = ownDefaultRoutingNo.subStringOurs(9),
                    OrigBankName = ownBankShortName,
                    BatchNumber = "DDI",
                    Status = (int)BatchOutStatus.OpenedForActions,
                    BranchIdFK = item.BranchIdFK,
                    UserName = insertedByUserName,
                    Locked = false,
                    CompanyDiscretionaryData = item.CompanyDiscretionaryData,
                    Currency = item.Currency,
                };
                // A null result or an id of 0 means creation failed. In that case the previous run
                // date is restored and saved before the method throws.
                batchOut = CreateBatchOutwardItem(batchOut);
                if (batchOut == null || batchOut.BatchOutId == 0)
                {
                    if (oldLastDate == DateTime.MinValue)
                    {
                        item.LastTransactionDate = null;
                    }
                    else
                    {
                        item.LastTransactionDate = oldLastDate;
                    }
                    DB.SaveChanges();
                    throw new Exception("Batch creation failed.");
                }
                // Entries and extra data created so far are kept in these lists so they can be
                // removed if a later item fails.
                List<EdrOut> iem = new List<EdrOut>();
                List<EdrOutExtraData> extData = new List<EdrOutExtraData>();
                foreach (var dd in item.DDIOuts)
                {
                    EdrOut d1 = new EdrOut()
                    {
                        DfiAccountNumber = dd.DfiAccountNumber,
                        ReceivingBankRt = dd.ReceivingBankRt,
                        AdrCount = dd.AdrCount,
                        AdrIndicator = dd.AdrIndicator,
                        BranchIdFK = dd.BranchIdFK,
                        Status = (int)EdrStatus.ReadyForExport,
                        BatchOutIdFK = batchOut.BatchOutId,
                        TransactionCode = dd.TransactionCode,
                        ReceiverId = dd.ReceiverId,
                        ReceiverName = dd.ReceiverName,
                        PaymentInfo = dd.PaymentInfo,
                        CreationDate = DateTime.Now,
                        SettlementDate = DateTime.Now.Date,
                        RecvBankName = dd.RecvBankName,
                        RecvBranchName = dd.RecvBranchName,
                        SenderName = dd.SenderName,
                        AccountFrom = dd.AccountFrom,
                        AdviceNo = dd.AdviceNo,
                        AmountDr = dd.Amount,
                    };
                    d1 = CreateEdrOutwardItem(d1, ownDefaultRoutingNo);
                    if (d1 != null)
                    {
                        // Extra data is written only when the DDI item has a sender or receiver
                        // email. Otherwise the call returns null and nothing is added.
                        var d2 = AddOrUpdateEroutExtraData(d1.EdrOutId, dd.SenderEmail, dd.ReceiverEmail);
                        if (d2 != null)
                        {
                            extData.Add(d2);
                        }
                        iem.Add(d1);
                    }
                    else
                    {
                        // Rollback: restores the run date, removes the new batch along with the
                        // entries and extra data already created, saves, then throws.
                        if (oldLastDate == DateTime.MinValue)
                        {
                            item.LastTransactionDate = null;
                        }
                        else
                        {
                            item.LastTransactionDate = oldLastDate;
                        }
                        DB.BatchOuts.Remove(batchOut);
                        DB.EdrOuts.RemoveRange(iem);
                        DB.EdrOutExtraDatas.RemoveRange(extData);
                        DB.SaveChanges();
                        throw new Exception("EDR item creation failed.");
                    }
                }
                return batchOut;
            }
            catch (Exception ex)
            {
                // Every failure, including the two exceptions thrown above, reaches callers as
                // this one generic message with no inner exception attached.
                throw new Exception("DDI Batch conversion failed.");
            }
        }

        /// <summary>
        /// Returns entries of ReadyForTransaction "DDI" batches whose settlement date falls
        /// inclusively within fromDate to toDate. An entry is included if it has no related EdrOut1
        /// rows, or if at least one of those rows settles between retFromDate and retToDate. A
        /// branchid of 0 matches every branch.
        /// </summary>
        internal IEnumerable<EdrOut> GetEdrOutForDDIByBranchAndDateForCBS(long branchid, DateTime fromDate, DateTime toDate, 
            DateTime retFromDate, DateTime retToDate)
        {
            return DB.EdrOuts.Where
                (x => x.BatchOut.BatchNumber.Equals("DDI")
                    && x.BatchOut.Status==(int)BatchOutStatus.ReadyForTransaction
                && (branchid == 0 || x.BatchOut.BranchIdFK == branchid)
                && (x.SettlementDate >= fromDate && x.SettlementDate <= toDate)
                && (x.EdrOut1.Count == 0 || x.EdrOut1.Any(y => y.SettlementDate >= retFromDate && y.SettlementDate <= retToDate))
    ).ToList();
        }

        /// <summary>
        /// Stores one extra-data row per EdrOutId, updating the existing row or adding a new one,
        /// and saves at once. If both emails are null or empty it writes nothing and returns null.
        /// An update overwrites both fields, so an empty argument clears the stored value.
        /// </summary>
        public EdrOutExtraData AddOrUpdateEroutExtraData(long edroutId, string senderMail, string receiverMail)
        {
            if (string.IsNullOrEmpty(senderMail) && string.IsNullOrEmpty(receiverMail))
            {
                return null;
            }
            var old = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == edroutId).FirstOrDefault();
            if (old != null)
            {
                old.SenderEmail = senderMail;
                old.ReceiverEmail = receiverMail;
                DB.SaveChanges();
                return old;
            }
            var ret = new EdrOutExtraData()
            {
                EdrOutId = edroutId,
                SenderEmail = senderMail,
                ReceiverEmail = receiverMail,
            };
            DB.EdrOutExtraDatas.Add(ret);
            DB.SaveChanges();
            return ret;
        }
    }
}
