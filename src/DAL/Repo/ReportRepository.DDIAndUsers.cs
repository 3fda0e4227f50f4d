/*
 * Builds report lists of DDI items, outward batches, mandates and EFT users from the DB context
 * this partial repository class holds. Each dated query turns its two dates into a whole-day
 * window: from midnight of settDate up to, but not including, midnight after next. Each dated
 * query also filters by branch. A branch_id of 0 selects rows whose bank code is ownBank; any
 * other value selects rows of that branch only. The dated queries run at once through ToList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using System.Data;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        public IEnumerable<DDIBatchOutView> GetDDIHonoredItems(DateTime settDate, DateTime next, long branch_id, string ownBank, int type, int batchStatus)
        {
            settDate = settDate.Date;
            // Adding a day makes the end bound exclusive yet still covers all of day next, e.g.
            // settDate at day D 14:30 and next at D+2 09:00 give the range D 00:00 to D+3 00:00.
            next = next.Date.AddDays(1);

            // Picks outward DDI items of the window and type that have at least one related
            // EdrOut1 row.
            var retItems = DB.EdrOuts.Where(edrIn => edrIn.BatchOut.BatchNumber.Equals("DDI") && edrIn.SettlementDate >= settDate && edrIn.SettlementDate < next && edrIn.ItemType == type && ((branch_id == 0 && edrIn.Branch.BankCode == ownBank) || (edrIn.BranchIdFK == branch_id)) && edrIn.EdrOut1.Count > 0).ToList();
            // Batch view rows of the DDI batch number, window, type and branch whose batch status
            // equals batchStatus.
            var batches = DB.DDIBatchOutViews.Where(edrBatch => edrBatch.BatchNumber.Equals("DDI") && edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type && ((branch_id == 0 && edrBatch.BankCode == ownBank) || (edrBatch.BranchIdFK == branch_id)) && edrBatch.StatusBatch == batchStatus).ToList();


            // The predicate accepts every row, so the caller gets the batches list in its query
            // order.
            return batches.Where(ebout =>
            {
                
                return true;
            }).AsEnumerable();
        }

        /// <summary>
        /// Outward items whose batch has status batchStatus; without it, finalized batches (31).
        /// </summary>
        public IEnumerable<EdrBatchOut> GetOutwardItemsByBatchStatus(DateTime settDate, DateTime next, long branch_id, string ownBank, int type, int batchStatus = 31)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // Unlike the DDI queries, this one does not check the batch number, so outward batches
            // of any batch number pass.
            return DB.EdrBatchOuts.Where(edrBatch => edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type && ((branch_id == 0 && edrBatch.BankCode == ownBank) || (edrBatch.BranchIdFK == branch_id)) && edrBatch.StatusBatch == batchStatus).ToList();
        }

        public IEnumerable<DDIBatchOutView> GetDDIOutwardBranchAndDateWise(string ownBank, DateTime settDate, DateTime next, long branch_id)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // No item type or status filter here, so every DDI batch row of the window and branch
            // comes back.
            return DB.DDIBatchOutViews.Where(edrBatch => edrBatch.BatchNumber.Equals("DDI") && edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && ((branch_id == 0 && edrBatch.BankCode == ownBank) || (edrBatch.BranchIdFK == branch_id))).ToList();
        }

        /// <summary>
        /// Returns (item type type) of DDI outward items; each row also gets the settlement date and
        /// receiving routing number of the DDI item it returns.
        /// </summary>
        public IEnumerable<DDIBatchOutView> GetDDIOutwardItemsForInRetOnly(DateTime settDate, DateTime next, long branch_id, string ownBank, int type)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // An inner join, so a return row whose ParentEdrOut is null or names no EdrOut is
            // dropped. The cast lets the key match the nullable foreign key. The batch number is
            // tested on the parent, while the date, type and branch are tested on the return row.
            var rows = (from edrBatch in DB.DDIBatchOutViews
                        join parent in DB.EdrOuts on edrBatch.ParentEdrOut equals (long?)parent.EdrOutId
                        where parent.BatchOut.BatchNumber.Equals("DDI") && edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type
                              && ((branch_id == 0 && edrBatch.BankCode == ownBank) || (edrBatch.BranchIdFK == branch_id))
                        select new { edrBatch, parent.SettlementDate, parent.ReceivingBankRt }).ToList();
            // Runs after ToList, so it sets the parent values on the loaded view objects and
            // callers get plain DDIBatchOutView rows.
            foreach (var row in rows)
            {
                row.edrBatch.parentSettDate = row.SettlementDate;
                row.edrBatch.parentRecvRoutingNo = row.ReceivingBankRt;
            }
            return rows.Select(row => row.edrBatch).ToList();
        }

        /// <summary>
        /// DDI mandate items whose batch has the given status and whose validity ends in the date range.
        /// </summary>
        public IEnumerable<DDIMandateView> GetDDIOutwardExpiredItems(string ownBank, DateTime settDate, DateTime next, long branch_id, int status)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // The window applies to ValidTillDate, not the settlement date.
            return DB.DDIMandateViews.Where(ddi => ddi.ValidTillDate >= settDate && ddi.ValidTillDate < next && ddi.StatusBatch == status && ((branch_id == 0 && ddi.BankCode == ownBank) || (ddi.BranchIdFK == branch_id))).ToList();
        }

        /// <summary>
        /// DDI mandate items whose batch has the given status and whose first settlement date is in the range.
        /// </summary>
        public IEnumerable<DDIMandateView> GetDDIOutwardMandateSetupItems(string ownBank, DateTime settDate, DateTime next, long branch_id, int status)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            return DB.DDIMandateViews.Where(ddi => ddi.SettlementDate >= settDate && ddi.SettlementDate < next && ddi.StatusBatch == status && ((branch_id == 0 && ddi.BankCode == ownBank) || (ddi.BranchIdFK == branch_id))).ToList();
        }

        public IEnumerable<EFTUserDetail> GetEFTUserDetails(long branch_id)
        {
            // Branch 0 returns users of all branches with no bank filter. AsEnumerable leaves the
            // query deferred, so it runs when the result is enumerated and needs the context then.
            return DB.EFTUserDetails.Where(x => (branch_id == 0 || x.BranchID == branch_id)).AsEnumerable();

        }
    }
}
