/*
 * Reads and updates inward (EdrIn) and outward (EdrOut) entry records, their batch views and CBS
 * and extra-data rows, all through the DB context and save helpers inherited from RepositoryBase.
 * Most list queries limit one settlement day with a half-open range from midnight to the next
 * midnight, match item type and status as stored integers, and often treat a branch id of 0 as
 * every branch. Status updates load the row, set fields and save at once. The creation methods
 * build return, outward dishonour and notification-of-change entries linked to a parent entry,
 * each with a trace number made from the first eight characters of the own bank's routing number
 * and a seven-digit sequence value. Bank details are read from the HttpApplicationState the caller
 * passes in. AddLog writes action log rows; IsCheckerAccessible reads action log rows to decide
 * access.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web;
using EFT_Proj.Utilities;
using System.Data.Entity;
using System.Data.Entity.Validation;

namespace EFT_Proj.DAL.Repo
{
    /// <summary>
    /// DB, SaveAll and SaveChanges used throughout come from RepositoryBase, so each method works
    /// on the context that base class exposes.
    /// </summary>
    public class InTransactionRepo : RepositoryBase
    {
        /// <summary>
        /// Finds the inward entry by id and returns the batch reached through its BatchIn
        /// navigation property.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.BatchIn GetBatchInByEdrIn(long edrinid)
        {
            return DB.EdrIns.FirstOrDefault(b => b.EdrInId == edrinid).BatchIn;
        }

        /// <summary>
        /// Outward counterpart: finds the outward entry by id and returns its BatchOut.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.BatchOut GetBatchOutByEdrOut(long edroutid)
        {
            return DB.EdrOuts.FirstOrDefault(b => b.EdrOutId == edroutid).BatchOut;
        }

        /// <summary>
        /// Loads every row of the inward batch view into memory.
        /// </summary>
        public List<EFT_Proj.DAL.EFTModel.EdrBatchIn> GetTrx()
        {
            List<EFT_Proj.DAL.EFTModel.EdrBatchIn> all;
            // Any exception during the query yields an empty list, so a caller sees a failed load
            // the same way as a view with no rows.
            try
            {
                all = DB.EdrBatchIns.Select(edrView => edrView).ToList();
            }
            catch
            {
                all = new List<EFT_Proj.DAL.EFTModel.EdrBatchIn>();
            }
            return all;
        }

        /// <summary>
        /// Returns the view row for the inward entry id, or null when there is none.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.EdrBatchIn GetSingleTrx(long edrId)
        {
            return DB.EdrBatchIns.Where(edrView => edrView.EdrInId == edrId).FirstOrDefault();
        }

        /// <summary>
        /// Same lookup against the view that also carries CBS columns.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.EdrBatchInWithCBSInfo GetSingleTrxWithCBSInfo(long edrId)
        {
            return DB.EdrBatchInWithCBSInfoes.Where(edrView => edrView.EdrInId == edrId).FirstOrDefault();
        }

        public EFT_Proj.DAL.EFTModel.EdrBatchOut GetSingleTrxOut(long edrOutId)
        {
            return DB.EdrBatchOuts.FirstOrDefault(edrView => edrView.EdrOutId == edrOutId);
        }

        public EFT_Proj.DAL.EFTModel.EdrOut GetSingleEdrOut(long edrOutId)
        {
            return DB.EdrOuts.Where(edrOut => edrOut.EdrOutId == edrOutId).FirstOrDefault();
        }

        public void CheckReturnType(EFT_Proj.DAL.EFTModel.EdrBatchIn edr)
        {
            int returnCode = Convert.ToInt32(edr.TransactionCode);
        }

        public void CheckReturn(HttpApplicationState application, EFT_Proj.DAL.EFTModel.EdrBatchIn edr)
        {
            var returnReason = (Dictionary<string, EFT_Proj.DAL.EFTModel.ReturnReason>)application[Settings.RETURN_REASONS];
            var returnList = DB.TransactionCodes.Where(o => o.IsReturn).Select(o => o.Code).ToList();

            if (edr.AdrIndicator == 1)
            {
                var no_of_addenda = edr.AdrCount;
                var addenda = DB.AdrIns.Where(o => o.edr_in_id == edr.EdrInId).FirstOrDefault();

                var reason_code = addenda.return_reason;
            }
        }

        /// <summary>
        /// Time of day is dropped and the range runs to the next midnight exclusive. For example,
        /// 14:30 on a day covers that day's 00:00 up to, but not including, the following 00:00.
        /// Rows are also limited to the given bank code.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsAllByTypeFromIn(DateTime settDate, ItemType type, string ownBank)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            // The enum is cast to int because ItemType is compared against an integer column.
            int typeInt = (int)type;

            return DB.EdrBatchIns.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && i.BankCode == ownBank).ToList();
        }

        /// <summary>
        /// Same day and type filter as above, but limited to one branch by exact BranchIdFK match;
        /// 0 here matches only rows whose BranchIdFK is 0.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsByTypeFromIn(DateTime settDate, long branch_id, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            return DB.EdrBatchIns.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && i.BranchIdFK == branch_id).ToList();
        }

        /// <summary>
        /// Projects outward view rows into ItemEntity inside the query, so only the listed columns
        /// are fetched. FROM is always set to "-".
        /// </summary>
        public IEnumerable<ItemEntity> InwardItemEntityByTypeFromOut(DateTime settDate, long branch_id, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            var query = DB.EdrBatchOuts.Where(edrBatch => edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next &&
                                edrBatch.ItemType == typeInt && edrBatch.BranchIdFK == branch_id).Select(edrBatch => new ItemEntity
                                {
                                    ID = edrBatch.EdrOutId,
                                    ItemTypeInt = edrBatch.ItemType,
                                    Credit = edrBatch.AmountCr,
                                    Debit = edrBatch.AmountDr,
                                    TraceNumber = edrBatch.TraceNumber,
                                    SettlementDate = edrBatch.SettlementDate,
                                    FROM = "-"
                                });

            return query.ToList();
        }

        /// <summary>
        /// branch_id 0 drops the branch filter. A row passes if its status equals any of the three
        /// values. Omitted optional statuses default to EFTInStatus.Default, so rows in that status
        /// are also returned.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsByTypeAndStatusFromIn(DateTime settDate, long branch_id, ItemType type, EFTInStatus status, EFTInStatus optionalStatus1 = EFTInStatus.Default, EFTInStatus optionalStatus2 = EFTInStatus.Default)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;
            int optionalStatusInt1 = (int)optionalStatus1;
            int optionalStatusInt2 = (int)optionalStatus2;

            return DB.EdrBatchIns.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && (branch_id == 0 || i.BranchIdFK == branch_id) &&
                                (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2)).ToList();
        }

        /// <summary>
        /// session -1 and branch_id 0 each drop their filter. Debit keeps rows with AmountDr &gt;
        /// 0. Credit and any other TransactionType keep rows with AmountCr &gt; 0, so a row with
        /// both amounts at zero is never returned.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchInWithCBSInfo> InwardItemsByTypeStatusSessionAndBranchFromIn(DateTime settDate,
                                            ItemType type,
                                            EFTInStatus status, TransactionType transactionType, int session = -1, long branch_id = 0, EFTInStatus optionalStatus1 = EFTInStatus.Default, EFTInStatus optionalStatus2 = EFTInStatus.Default)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;
            int optionalStatusInt1 = (int)optionalStatus1;
            int optionalStatusInt2 = (int)optionalStatus2;
            switch (transactionType)
            {
                case TransactionType.Debit:
                    {
                        // Debit branch: same filters as the credit branch except that it tests
                        // AmountDr instead of AmountCr.
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && (branch_id == 0 || i.BranchIdFK == branch_id) && i.AmountDr > 0 &&
                               (session == -1 || i.SessionEft == session) &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        // ToList runs the query here, before the method returns.
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }
                    
                case TransactionType.Credit:
                default:
                    {
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && (branch_id == 0 || i.BranchIdFK == branch_id) && i.AmountCr > 0 &&
                               (session == -1 || i.SessionEft == session) &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }
                   
            }
        }

        /// <summary>
        /// Like the session-aware overload, but the branch must match exactly (0 is not a wildcard)
        /// and there is no session filter.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchInWithCBSInfo> InwardItemsByTypeAndStatusFromIn(DateTime settDate, long branch_id, ItemType type, EFTInStatus status, TransactionType transactionType, EFTInStatus optionalStatus1 = EFTInStatus.Default, EFTInStatus optionalStatus2 = EFTInStatus.Default)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;
            int optionalStatusInt1 = (int)optionalStatus1;
            int optionalStatusInt2 = (int)optionalStatus2;
            switch (transactionType)
            {
                case TransactionType.Debit:
                    {
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && i.BranchIdFK == branch_id && i.AmountDr > 0 &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }

                case TransactionType.Credit:
                default:
                    {
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && i.BranchIdFK == branch_id && i.AmountCr > 0 &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }

            }
        }

        /// <summary>
        /// Same day, type and three-way status match over every branch.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsByTypeAndStatusFromIn(DateTime settDate, ItemType type, EFTInStatus status, EFTInStatus optionalStatus1 = EFTInStatus.Default, EFTInStatus optionalStatus2 = EFTInStatus.Default)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;
            int optionalStatusInt1 = (int)optionalStatus1;
            int optionalStatusInt2 = (int)optionalStatus2;

            return DB.EdrBatchIns.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt &&
                                (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2)).ToList();
        }

        /// <summary>
        /// Every branch on the day, split into debit or credit rows in the same way as the other
        /// CBS-view overloads.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchInWithCBSInfo> InwardItemsByTypeAndStatusFromIn(DateTime settDate, ItemType type, EFTInStatus status, TransactionType transactionType, EFTInStatus optionalStatus1 = EFTInStatus.Default, EFTInStatus optionalStatus2 = EFTInStatus.Default)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;
            int optionalStatusInt1 = (int)optionalStatus1;
            int optionalStatusInt2 = (int)optionalStatus2;
            switch (transactionType)
            {
                case TransactionType.Debit:
                    {
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && i.AmountDr > 0 &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }

                case TransactionType.Credit:
                default:
                    {
                        var allItems = DB.EdrBatchInWithCBSInfoes.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                               i.ItemType == typeInt && i.AmountCr > 0 &&
                               (i.Status == statusInt || i.Status == optionalStatusInt1 || i.Status == optionalStatusInt2));
                        var allItemsList = allItems.ToList();
                        return allItemsList;
                    }

            }
        }

        /// <summary>
        /// No date filter: every inward row of this type and single status, across all dates and
        /// branches.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsByTypeAndStatusFromIn(ItemType type, EFTInStatus status)
        {
            int typeInt = (int)type;
            int statusInt = (int)status;

            return DB.EdrBatchIns.Where(i => i.ItemType == typeInt && i.Status == statusInt).ToList();
        }

        /// <summary>
        /// No date filter. branch_id 0 includes all branches.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> InwardItemsByTypeAndStatusFromIn(long branch_id, ItemType type, EFTInStatus status)
        {
            int typeInt = (int)type;
            int statusInt = (int)status;

            return DB.EdrBatchIns.Where(i => i.ItemType == typeInt && (branch_id == 0 || i.BranchIdFK == branch_id) && i.Status == statusInt).ToList();
        }

        /// <summary>
        /// Outward view rows for one day, type and EDROutStatus. branch_id 0 includes all branches.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchOut> InwardItemsByTypeAndStatusFromOut(DateTime settDate, long branch_id, ItemType type, EDROutStatus status)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;
            int statusInt = (int)status;

            return DB.EdrBatchOuts.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && (branch_id == 0 || i.BranchIdFK == branch_id) && i.Status == statusInt).ToList();
        }

        /// <summary>
        /// Outward rows for one day and type, with an exact branch match.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchOut> InwardItemsByTypeFromOut(DateTime settDate, long branch_id, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            return DB.EdrBatchOuts.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && i.BranchIdFK == branch_id).ToList();
        }

        /// <summary>
        /// Returns the query without ToList, so it runs each time the caller enumerates it and
        /// needs the context to still be usable then.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchOut> InwardItemsAllByTypeFromOut(DateTime settDate, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            var allItems = DB.EdrBatchOuts.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt);

            return allItems;
        }

        /// <summary>
        /// The count is computed by the database. The int result is widened to long.
        /// </summary>
        public long InwardItemsCountByTypeFromIn(DateTime settDate, long branch_id, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            return DB.EdrBatchIns.Count(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && i.BranchIdFK == branch_id);
        }

        /// <summary>
        /// Lists the distinct BranchId values of IN items settled on the day. This filter uses
        /// BranchId, not BranchIdFK.
        /// </summary>
        public List<long> BranchesGotInwardItems(DateTime settDate)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)ItemType.IN;
            List<long> branchIds = DB.EdrBatchIns.Where(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt).Select(s => s.BranchId).Distinct().ToList();

            return branchIds;
        }

        /// <summary>
        /// Outward counterpart of the count above, with the same exact branch match.
        /// </summary>
        public long InwardItemsCountByTypeFromOut(DateTime settDate, long branch_id, ItemType type)
        {
            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            int typeInt = (int)type;

            return DB.EdrBatchOuts.Count(i => i.SettlementDate >= settDate && i.SettlementDate < next &&
                                i.ItemType == typeInt && i.BranchIdFK == branch_id);
        }

        /// <summary>
        /// Sets status, maker return reason and advice number, then saves. adviceNo defaults to 0,
        /// so omitting it overwrites any stored advice number with 0.
        /// </summary>
        public void UpdateEdrStatus(long edrId, Utilities.EFTInStatus status, string returnReason, DateTime dod, int adviceNo = 0)
        {
            var edrIn = DB.EdrIns.Where(o => o.EdrInId == edrId).FirstOrDefault();
            edrIn.Status = (int)status;
            edrIn.MakerReturnReason = returnReason;
            edrIn.AdviceNo = adviceNo;


            // DateTime.MinValue means "no date of death given" and leaves the stored value
            // unchanged.
            if (dod != DateTime.MinValue)
            {
                edrIn.DataOfDeath = dod;
            }

            SaveAll();
        }

        /// <summary>
        /// Writes status, maker return reason, advice number and addenda text on the outward entry,
        /// then saves at once.
        /// </summary>
        public void UpdateEdrOutStatus(long edrId, Utilities.EDROutStatus status, string returnReason, string addendaInfo, int adviceNo = 0)
        {
            var edrOut = DB.EdrOuts.Where(o => o.EdrOutId == edrId).FirstOrDefault();
            edrOut.Status = (int)status;
            edrOut.MakerReturnReason = returnReason;
            edrOut.AdviceNo = adviceNo;
            edrOut.AddendaInformation = addendaInfo;

            SaveAll();
        }

        /// <summary>
        /// A missing id returns without saving anything.
        /// </summary>
        public void UpdateEdrStatus(long edrId, EFTInStatus status)
        {
            var edrIn = DB.EdrIns.Where(o => o.EdrInId == edrId).FirstOrDefault();
            if (edrIn == null)
                return;
            edrIn.Status = (int)status;
            SaveAll();
        }

        /// <summary>
        /// Works on the entity the caller passes in, so the change is stored only if that entity is
        /// tracked by the context SaveAll saves.
        /// </summary>
        public void UpdateEdrStatus(EdrIn edrIn, EFTInStatus status)
        {
            if (edrIn == null)
                return;
            edrIn.Status = (int)status;
            SaveAll();
        }

        /// <summary>
        /// Creates the return entry for an inward IN or IDR item and marks the original as
        /// Checker_Return_Generated. Every exception, including the EftExceptions raised inside, is
        /// rethrown as a new EftException whose message is prefixed and whose inner exception is
        /// not attached. For example, a missing original surfaces as "Return item creation failed.
        /// Original item not found."
        /// </summary>
        public EdrIn CreateEdrReturnEntry(long edrId, HttpApplicationState application)
        {
            try
            {
                var edrOriginal = DB.EdrIns.FirstOrDefault(o => o.EdrInId == edrId);

                if (edrOriginal == null)
                    throw new EftException("Original item not found.");

                // Only IN and IDR items can be returned; any other type stops before anything is
                // written.
                if ((edrOriginal.ItemType != (int)EFT_Proj.Utilities.ItemType.IN) &&
                    (edrOriginal.ItemType != (int)EFT_Proj.Utilities.ItemType.IDR))
                    throw new EftException("Item type Error! Should be In or IDR.");

                // An IDR original produces an OCDR child; an IN original produces an OR child.
                bool isIDR = edrOriginal.ItemType == (int)EFT_Proj.Utilities.ItemType.IDR;


                // Already a return is generated
                EdrIn exitingRet = null;
                // Looks for a child of the matching return type that already points at this entry
                // through ParentEdrIn.
                if (isIDR)
                    exitingRet = DB.EdrIns.FirstOrDefault(o => o.ParentEdrIn == edrId && o.ItemType == (int)ItemType.OCDR);
                else
                    exitingRet = DB.EdrIns.FirstOrDefault(o => o.ParentEdrIn == edrId && o.ItemType == (int)ItemType.OR);

                if (exitingRet != null)
                {
                    // A child in Checker_Return_Not_Originated is handed back for reuse. A child
                    // in any other status blocks a second return and reports its id.
                    if (exitingRet.Status == (int)EFTInStatus.Checker_Return_Not_Originated) return exitingRet;
                    else throw new EftException("Return item is already generated. ID=" + exitingRet.EdrInId);

                }

                // An IDR keeps its own transaction code. An IN uses the ReturnCode of the matching
                // TransactionCodes row, which is later parsed with Convert.ToInt32.
                var returnCodeString = isIDR ? edrOriginal.TransactionCode : DB.TransactionCodes.FirstOrDefault(o => o.Code == edrOriginal.TransactionCode).ReturnCode;
                var bankList = (Dictionary<string, EFT_Proj.DAL.Entities.BankDetail>)application["bank_details"];


                // Takes the next "edr_trace" sequence value, which makes the trace number unique
                // per entry.
                long traceIdBase = DB.GetSequenceNumber("edr_trace", 1);
                // For example, sequence value 42 gives the routing prefix followed by "0000042",
                // 15 characters in all. The routing number must have at least eight characters or
                // Substring throws.
                string trace = bankList[EFT_Proj.Utilities.Settings.GetOwnBank()].RoutingNo.Substring(0, 8) + string.Format("{0:0000000}", traceIdBase);

                // The return gets a new batch that copies the original batch header, with today's
                // settlement date and session 0.
                var batchin = new BatchIn
                {
                    BatchNumber = edrOriginal.BatchIn.BatchNumber,
                    CompanyDiscretionaryData = edrOriginal.BatchIn.CompanyDiscretionaryData,
                    CompanyEntryDesc = edrOriginal.BatchIn.CompanyEntryDesc,
                    CompanyId = edrOriginal.BatchIn.CompanyId,
                    CompanyName = edrOriginal.BatchIn.CompanyName,
                    EffectiveEntryDate = edrOriginal.BatchIn.EffectiveEntryDate,
                    FileNameBatch = edrOriginal.BatchIn.FileNameBatch,
                    OrigBank = edrOriginal.BatchIn.OrigBank,
                    OrigBankName = edrOriginal.BatchIn.OrigBankName,
                    OrigStatusCode = edrOriginal.BatchIn.OrigStatusCode,
                    Secc = edrOriginal.BatchIn.Secc,
                    ServiceClassCode = edrOriginal.BatchIn.ServiceClassCode,
                    SettlementDate = DateTime.Now.Date,
                    Currency = edrOriginal.BatchIn.Currency,
                    SessionEft = 0
                };
                // The entry is addressed back to the originating bank. AdviceRT keeps the original
                // receiving bank. The maker's return reason becomes the entry's ReturnReason, and
                // the amounts are copied unchanged.
                var edr = new EdrIn
                {
                    TransactionCode = Convert.ToInt32(returnCodeString),
                    ReceivingBankRt = edrOriginal.BatchIn.OrigBank,
                    AdviceRT = edrOriginal.ReceivingBankRt,
                    DfiAccountNumber = edrOriginal.DfiAccountNumber,
                    AmountCr = edrOriginal.AmountCr,
                    AmountDr = edrOriginal.AmountDr,
                    ReceiverId = edrOriginal.ReceiverId,
                    ReceiverName = edrOriginal.ReceiverName,
                    DiscretionaryData = edrOriginal.DiscretionaryData,
                    AdrIndicator = 1,
                    TraceNumber = trace,
                    AdrCount = 1,
                    SettlementDate = DateTime.Now,
                    CreationDate = DateTime.Now,
                    Status = (int)EFTInStatus.Checker_Return_Generated,
                    ReturnReason = edrOriginal.MakerReturnReason,
                    EdrInParent = edrOriginal,
                    Branch = edrOriginal.Branch,
                    BatchIn = batchin,
                    ItemType = isIDR ? (int)ItemType.OCDR : (int)ItemType.OR,
                    AdviceNo = edrOriginal.AdviceNo
                };

                // One SaveChanges stores the new batch, the new entry and the parent's status
                // change together.
                DB.EdrIns.Add(edr);
                edrOriginal.Status = (int)EFTInStatus.Checker_Return_Generated;
                DB.SaveChanges();

                return edr;
            }
            catch (Exception ex)
            {
                throw new EftException("Return item creation failed. " + ex.Message);
            }
        }

        /// <summary>
        /// Creates an outward dishonour (OUTDIS) child for an outward entry. If one already exists,
        /// it returns that child whatever its status. Any failure is rethrown as EftException with
        /// a prefixed message only.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.EdrOut CreateOutDisReturnEntry(long edrId, HttpApplicationState application)
        {
            try
            {
                // The existence check and the fetch are two separate queries against the same
                // condition.
                if (DB.EdrOuts.Any(o => o.ParentEdrOut == edrId && o.ItemType == (int)EdrOut.ItemTypes.OUTDIS))
                    return DB.EdrOuts.FirstOrDefault(o => o.ParentEdrOut == edrId && o.ItemType == (int)EdrOut.ItemTypes.OUTDIS);

                var edrOriginal = DB.EdrOuts.FirstOrDefault(o => o.EdrOutId == edrId);

                if (edrOriginal == null)
                    throw new EftException("Original item not found.");

                var bankList = (Dictionary<string, EFT_Proj.DAL.Entities.BankDetail>)application["bank_details"];


                // Trace number built the same way as for inward returns: eight routing characters
                // plus a seven-digit sequence value.
                long traceIdBase = DB.GetSequenceNumber("edr_trace", 1);
                string trace = bankList[EFT_Proj.Utilities.Settings.GetOwnBank()].RoutingNo.Substring(0, 8) + string.Format("{0:0000000}", traceIdBase);

                // Unlike the inward return, the child reuses the original's BatchOut instead of
                // creating a new batch. Parent and child both take ATTEMTPED_OUTWARD_DISHONOR.
                EFT_Proj.DAL.EFTModel.EdrOut edr = new EdrOut
                {
                    TransactionCode = edrOriginal.TransactionCode,
                    ReceivingBankRt = edrOriginal.BatchOut.OrigBank,
                    RecvBankName = edrOriginal.RecvBankName,

                    DfiAccountNumber = edrOriginal.DfiAccountNumber,
                    AmountCr = edrOriginal.AmountCr,
                    AmountDr = edrOriginal.AmountDr,
                    ReceiverId = edrOriginal.ReceiverId,
                    ReceiverName = edrOriginal.ReceiverName,
                    DiscretionaryData = edrOriginal.DiscretionaryData,
                    AdrIndicator = 1,
                    TraceNumber = trace,
                    AdrCount = 1,
                    SettlementDate = DateTime.Now,
                    CreationDate = DateTime.Now,
                    Status = (int)EDROutStatus.ATTEMTPED_OUTWARD_DISHONOR,
                    ReturnReason = edrOriginal.MakerReturnReason,
                    EdrOutParent = edrOriginal,
                    Branch = edrOriginal.Branch,
                    BatchOut = edrOriginal.BatchOut,
                    ItemType = (int)EdrOut.ItemTypes.OUTDIS,
                    AdviceNo = edrOriginal.AdviceNo,
                    AddendaInformation = edrOriginal.AddendaInformation
                };
                DB.EdrOuts.Add(edr);
                // The parent status change is saved in the same SaveChanges as the new child.
                edrOriginal.Status = (int)EDROutStatus.ATTEMTPED_OUTWARD_DISHONOR;
                DB.SaveChanges();

                return edr;
            }
            catch (Exception ex)
            {
                throw new EftException("Return item creation failed. " + ex.Message);
            }
        }

        /// <summary>
        /// Creates an ONOC child carrying the change code and corrected data, and returns its new
        /// id. Unlike returns, an existing ONOC child is an error, not something to reuse. Failures
        /// are wrapped in EftException with the original exception kept as inner.
        /// </summary>
        public long CreateNoCEntry(long edrId, string changeCode, string correctedData, HttpApplicationState application)
        {
            try
            {
                var noc = DB.EdrIns.Where(o => o.ParentEdrIn == edrId && o.ItemType == (int)ItemType.ONOC).FirstOrDefault();
                if (noc != null)
                    throw new EftException("NOC is already generated.");

                var edrOriginal = DB.EdrIns.Where(o => o.EdrInId == edrId).FirstOrDefault();
                if (edrOriginal == null)
                    throw new EftException("Original entry not found.");

                // The transaction code row supplies the ReturnCode used as the child's transaction
                // code.
                var trxInfo = DB.TransactionCodes.Where(o => o.Code == edrOriginal.TransactionCode).FirstOrDefault();

                var bankList = DALUtilities.GetBankListFromApplication(application);

                long traceIdBase = DB.GetSequenceNumber("edr_trace", 1);
                string trace = bankList[Settings.GetOwnBank()].RoutingNo.Substring(0, 8) + string.Format("{0:0000000}", traceIdBase);


                // A notification of change moves no money, so both amounts are 0. It shares the
                // original batch and settlement date but gets its own trace number.
                var edr = new EdrIn
                {
                    TransactionCode = trxInfo.ReturnCode,
                    ReceivingBankRt = edrOriginal.BatchIn.OrigBank,
                    DfiAccountNumber = edrOriginal.DfiAccountNumber,
                    AmountCr = 0,
                    AmountDr = 0,
                    ReceiverId = edrOriginal.ReceiverId,
                    ReceiverName = edrOriginal.ReceiverName,
                    DiscretionaryData = edrOriginal.DiscretionaryData,
                    AdrIndicator = 1,
                    TraceNumber = trace,
                    SettlementDate = edrOriginal.SettlementDate,
                    CreationDate = DateTime.Now,
                    ChangeCode = changeCode,
                    CorrectedData = correctedData,
                    Status = (int)EFTInStatus.Checker_NoC_Generated,
                    EdrInParent = edrOriginal,
                    Branch = edrOriginal.Branch,
                    BatchIn = edrOriginal.BatchIn,
                    ItemType = (int)ItemType.ONOC
                };
                DB.EdrIns.Add(edr);
                DB.SaveChanges();

                // EdrInId is filled in by SaveChanges, so it is only valid after the save above.
                return edr.EdrInId;
            }
            catch (Exception ex)
            {
                throw new EftException("NoC creation failed", ex);
            }
        }

        /// <summary>
        /// Finds IN items of one branch and status whose trace number contains the given text, so a
        /// partial trace matches.
        /// </summary>
        public IEnumerable<EFT_Proj.DAL.EFTModel.EdrBatchIn> GetItemsByTraceNoAndSettlementDate(string traceNumber, long branchId,
                                                               DateTime settDate, int status)
        {
            var type = (int)ItemType.IN;

            // DateTime.MinValue skips the date filter and returns the unexecuted query. With a
            // real date, the results are materialised as a list.
            if (settDate == DateTime.MinValue)
                return DB.EdrBatchIns.Where(o => o.TraceNumber.Contains(traceNumber) && o.BranchId == branchId
                                        && o.ItemType == type && o.Status == status);

            settDate = settDate.Date;
            var next = settDate.Date.AddDays(1);
            var items = DB.EdrBatchIns.Where(o => o.SettlementDate >= settDate && o.SettlementDate < next && o.TraceNumber.Contains(traceNumber) &&
                                        o.BranchId == branchId && o.ItemType == type && o.Status == status);
            return items.ToList();
        }

        /// <summary>
        /// Maps each related item type to the id of the first matching descendant. OR and ONOC are
        /// direct children; IDR, OCDR and IRNOC are grandchildren reached through a child. All five
        /// keys are always present, and a type with no match maps to 0, because FirstOrDefault over
        /// long returns 0.
        /// </summary>
        public Dictionary<ItemType, long> GetRelevantItemsEdrIn(long edrInId)
        {
            Dictionary<ItemType, long> d = new Dictionary<ItemType, long>();
            d[ItemType.OR] = DB.EdrIns.Where(o => o.EdrInParent.EdrInId == edrInId && o.ItemType == (int)ItemType.OR).Select(o => o.EdrInId).FirstOrDefault();
            d[ItemType.IDR] = DB.EdrIns.Where(o => o.EdrInParent.EdrInParent.EdrInId == edrInId && o.ItemType == (int)ItemType.IDR).Select(o => o.EdrInId).FirstOrDefault();
            d[ItemType.OCDR] = DB.EdrIns.Where(o => o.EdrInParent.EdrInParent.EdrInId == edrInId && o.ItemType == (int)ItemType.OCDR).Select(o => o.EdrInId).FirstOrDefault();
            d[ItemType.ONOC] = DB.EdrIns.Where(o => o.EdrInParent.EdrInId == edrInId && o.ItemType == (int)ItemType.ONOC).Select(o => o.EdrInId).FirstOrDefault();
            d[ItemType.IRNOC] = DB.EdrIns.Where(o => o.EdrInParent.EdrInParent.EdrInId == edrInId && o.ItemType == (int)ItemType.IRNOC).Select(o => o.EdrInId).FirstOrDefault();

            return d;
        }

        /// <summary>
        /// Outward counterpart holding only the IR key, with 0 when there is no IR child.
        /// </summary>
        public Dictionary<ItemType, long> GetRelevantItemsEdrOut(long edrOutId)
        {
            Dictionary<ItemType, long> driParentEdrOut = new Dictionary<ItemType, long>();
            driParentEdrOut[ItemType.IR] = DB.EdrOuts.Where(o => o.EdrOutParent.EdrOutId == edrOutId &&
                        o.ItemType == (int)ItemType.IR).Select(o => o.EdrOutId).FirstOrDefault();

            return driParentEdrOut;
        }

        /// <summary>
        /// Each of these lookups by id returns null when no row matches.
        /// </summary>
        public EFT_Proj.DAL.EFTModel.EdrIn GetEdrInById(long id)
        {
            return DB.EdrIns.Where(o => o.EdrInId == id).FirstOrDefault();
        }


        public EFT_Proj.DAL.EFTModel.EdrInCBSInfo GetEdrInCBSInfoById(long id)
        {
            return DB.EdrInCBSInfoes.Where(o => o.EdrInId == id).FirstOrDefault();
        }
        public EFT_Proj.DAL.EFTModel.EdrBatchIn GetEdrBatchInById(long id)
        {
            return DB.EdrBatchIns.Where(o => o.EdrInId == id).FirstOrDefault();
        }

        public EFT_Proj.DAL.EFTModel.EdrOut GetEdrOutById(long id)
        {
            return DB.EdrOuts.Where(o => o.EdrOutId == id).FirstOrDefault();
        }

        /// <summary>
        /// Sets one property of an inward entry by name through reflection, logs the old and new
        /// value, then saves. The id string must parse as a long. fieldName must name a public
        /// instance property with matching case. newValue must be assignable to that property's
        /// type, or SetValue throws.
        /// </summary>
        internal void ChangeEdrInFields(string id, string fieldName, object newValue, string _userName)
        {
            var edrIn = GetEdrInById(Convert.ToInt64(id));
            var prop = edrIn.GetType().GetProperty(fieldName);

            object prevValue = prop.GetValue(edrIn, null);

            prop.SetValue(edrIn, newValue);
            // Log text looks like "ID:15, Field:ReceiverName, A to B". AddLog runs its own SaveAll
            // before the SaveChanges below, and a false result from it does not stop the field
            // change from being saved.
            AddLog(String.Format("ID:{0}, Field:{1}, {2} to {3}", id, fieldName, prevValue, newValue),
                Utilities.ActionType.Repair_Inward, _userName);
            SaveChanges();
        }

        /// <summary>
        /// Adds an action log row and saves it, returning false on any exception instead of
        /// throwing. The user name is passed through CommonExtensions.subStringOurs with 60 before
        /// it is stored.
        /// </summary>
        internal bool AddLog(string details, Utilities.ActionType type, string userName)
        {
            try
            {
                DB.ActionLogs.Add(new ActionLog { ActionTime = DateTime.Now, Details = details, Type = (int)type,
                                        UserName = Utilities.CommonExtensions.subStringOurs(userName, 60) });
                SaveAll();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns false if this user already has a log row whose type equals the IN item type
        /// value and whose details start with "&lt;id&gt;:". Any query failure also returns false,
        /// which denies access.
        /// </summary>
        internal bool IsCheckerAccessible(long edrId, string username)
        {
            const int type = (int)Utilities.ItemType.IN;
            // The colon stops id 5 from matching rows for 50 or 512, since "50:" does not start
            // with "5:".
            var edridstr = (edrId + ":"); // Starts with EDR ID + :
            try
            {
                return !DB.ActionLogs.Any(i => i.Details.StartsWith(edridstr) && i.Type == type && i.UserName.Equals(username));
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Groups the day's IN items for the bank by branch name. For each group it counts and sums
        /// debit rows (AmountDr &gt; 0) and credit rows (AmountCr &gt; 0) separately. Code holds
        /// the branch name, and ZoneName takes the routing number of the first row in the group.
        /// </summary>
        public IEnumerable<ItemEntityBankwiseBB> GetZoneSummation(DateTime settDate, string ownBank)
        {
            settDate = settDate.Date;
            var next = settDate.AddDays(1);
            int type = (int)Utilities.ItemType.IN;

            var zoneSummary = DB.EdrBatchIns
                                .Where(edrBatch => edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next &&
                                        edrBatch.ItemType == type && edrBatch.BankCode == ownBank)
                                .GroupBy(edrBatch => edrBatch.BranchName)
                                .Select(grp => new ItemEntityBankwiseBB()
                                {
                                    Code = grp.Key,
                                    RecptDrItemTemp = grp.Count(i => i.AmountDr > 0),
                                    RecptDrAmountTemp = grp.Where(i => i.AmountDr > 0).Sum(i => i.AmountDr),
                                    RecptCrItemTemp = grp.Count(i => i.AmountCr > 0),
                                    RecptCrAmountTemp = grp.Where(i => i.AmountCr > 0).Sum(i => i.AmountCr),
                                    ZoneName = grp.FirstOrDefault().RoutingNumber
                                });

            return zoneSummary.ToList();

        }

        /// <summary>
        /// Gives the return entry and its parent the same status and saves both in one call. A
        /// missing return entry returns without saving.
        /// </summary>
        public void UpdateEdrInReturnStatus(long retEdrId, EFTInStatus status)
        {
            var edrIn = DB.EdrIns.Where(o => o.EdrInId == retEdrId).FirstOrDefault();

            if (edrIn == null)
                return;

            edrIn.Status = (int)status;
            edrIn.EdrInParent.Status = (int)status;

            SaveAll();
        }

        /// <summary>
        /// Upserts CBS info. An existing row gets the new FtNo and is marked authorised. A new row
        /// is created with "N/A" for account holder name and T24 account number. Passing saveNeeded
        /// false leaves the change for the caller to save together with other changes.
        /// </summary>
        public void InsertOrUpdateCBSInfo(long edrId, string ftNo, bool saveNeeded = true)
        {
            var cbsInfo = DB.EdrInCBSInfoes.Where(x => x.EdrInId == edrId).FirstOrDefault();
            if (cbsInfo != null)
            {
                cbsInfo.FtNo = ftNo;
                cbsInfo.CBSAuthorized = true;
            }
            else
            {
                var edrInCbsInfo = new EdrInCBSInfo
                {
                    EdrInId = edrId,
                    AccountHolderName = "N/A",
                    T24AccountNumber = "N/A",
                    FtNo = ftNo,
                    CBSAuthorized = true
                };
                DB.EdrInCBSInfoes.Add(edrInCbsInfo);
            }

            if (saveNeeded)
                SaveAll();
        }

        /// <summary>
        /// Only sets the authorised flag on an existing row. SaveAll still runs when no row is
        /// found.
        /// </summary>
        public void UpdateCBSInfoForAuthorization(long edrId)
        {
            var cbsInfo = DB.EdrInCBSInfoes.Where(x => x.EdrInId == edrId).FirstOrDefault();
            if (cbsInfo != null)
            {
                cbsInfo.CBSAuthorized = true;
            }

            SaveAll();
        }

        /// <summary>
        /// Records the CBS transaction id in FtNo. Results are reported through the out parameters
        /// instead of exceptions: a missing item, or any failure while saving, sets IsError to true
        /// with the exception message, for example "Item Not Found".
        /// </summary>
        public void UpdateEdrOutCbsTxIdParking(long edrOutId, string t24TxId, out bool IsError, out String errMessge)
        {
            try
            {
                var edrOut = GetEdrOutById(edrOutId);
                if (edrOut == null)
                {
                    throw new Exception("Item Not Found");
                }
                else
                {
                    edrOut.FtNo = t24TxId;
                    SaveAll();
                    IsError = false;
                    errMessge = "Update Successful";
                }
            }
            catch (Exception ex)
            {
                IsError = true;
                errMessge = ex.Message;
            }

        }

        /// <summary>
        /// Upserts the ReturnProcessed flag for an outward entry. Any exception is caught and
        /// dropped, so the caller gets no signal that the write failed.
        /// </summary>
        public void AddOrUpdateEdrOutExtraDataById(long edroutId, bool processed)
        {
            try
            {
                EdrOutExtraData extraData = DB.EdrOutExtraDatas.Where(x => x.EdrOutId == edroutId).FirstOrDefault();
                if (extraData != null)
                {
                    extraData.ReturnProcessed = processed;
                }
                else
                {
                    var edrImageInfo = new EdrOutExtraData
                    {
                        EdrOutId = edroutId,
                        ReturnProcessed = processed
                    };
                    DB.EdrOutExtraDatas.Add(edrImageInfo);
                }
                DB.SaveChanges();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Returns the extra-data row for the outward entry id, or null.
        /// </summary>
        public EdrOutExtraData GetEdroutExtraItemById(long p)
        {
            return DB.EdrOutExtraDatas.Where(x => x.EdrOutId == p).FirstOrDefault();
        }

        /// <summary>
        /// Removes the row and saves immediately. The entity must be tracked by this context for
        /// the removal to be accepted.
        /// </summary>
        public void DeleteEdrInCBSInfo(EdrInCBSInfo edrInCbsInfo)
        {
            DB.EdrInCBSInfoes.Remove(edrInCbsInfo);
            DB.SaveChanges();
        }

        /// <summary>
        /// Returns the inward entry whose id matches, or null.
        /// </summary>
        internal EdrIn GetReturnItem(DateTime dateTime, long edrInId)
        {
            return DB.EdrIns.Where(a => a.EdrInId == edrInId)
                .FirstOrDefault();
        }

        /// <summary>
        /// Sets the session on an existing batch and saves; a missing batch leaves everything
        /// untouched.
        /// </summary>
        internal void UpdateBatchInSession(long batchId, int sessionRet)
        {
            var batchIn = DB.BatchIns.FirstOrDefault(a => a.BatchInId == batchId);
            if (batchIn != null)
            {
                batchIn.SessionEft = sessionRet;
                SaveAll();
            }
            
        }
    }
}
