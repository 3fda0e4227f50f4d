/*
 * Report queries for batch charges, batch status, settlement totals and outward return items. The
 * charge, status and settlement methods pass their arguments to DB calls and materialize the
 * results with ToList. The settlement sums call a branch-specific DB method whenever branchId is
 * nonzero. The return-item query is built in LINQ, joining each batch record to its parent record.
 */
using EFT_Proj.DAL.EFTModel;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Newtonsoft.Json.Linq;
using System.Collections;
using Newtonsoft.Json;

using log4net;
using System.Data.Entity.Validation;

namespace EFT_Proj.DAL.Repo {
    public partial class ReportRepository : RepositoryBase
    {
        internal List<GetDatewiseBachCharge_Result> BachChargeDatewise(string ownBank, DateTime f, DateTime t, long branchId)
        {
            // ToList runs the query and buffers every row before returning, so callers get a list
            // rather than a deferred query.
            return DB.GetDatewiseBachCharge(ownBank, 0, branchId, f, t).ToList();
        }

        internal List<GetItemwiseBachCharge_Result> BachChargeItemwise(string ownBank, DateTime f, DateTime t, long branchId)
        {
             return DB.GetItemwiseBachCharge(ownBank, 0, branchId, f, t).ToList();
        }

        internal List<GetBranchwiseBachCharge_Result> BachChargeBranchise(string ownBank, DateTime f, DateTime t, long branchId)
        {
            return DB.GetBranchwiseBachCharge(ownBank, 0, f, t).ToList();
        }




        public List<BatchStatusSummary_Result> GetBatchStatusSummary(DateTime settDate, int currency, int session)
        {
            return DB.BatchStatusSummary(settDate,  currency,  session).ToList();
        }

        /// <summary>
        /// A branchId of 0 sums over ownBank as a whole; any other value, such as 5, goes to
        /// SettlementSumOnlyByBranch with that branch.
        /// </summary>
        public List<SettlementSumOnly_Result> SettlementSum(DateTime settDate, string ownBank,
            int currency, int session, int branchId)
        {
            if(branchId == 0)
                return DB.SettlementSumOnly(ownBank, settDate, currency, session).ToList();
            else
                return DB.SettlementSumOnlyByBranch(ownBank, settDate, currency, session, branchId).ToList();
        }

        /// <summary>
        /// Same branch rule as the overload above, with the extra type argument passed through to
        /// both DB calls.
        /// </summary>
        public List<SettlementSumOnlyByType_Result> SettlementSum(DateTime settDate, string ownBank,
            int type, int currency, int session, int branchId)
        {
            if(branchId == 0)
                return DB.SettlementSumOnlyByType(ownBank, settDate, type, currency, session).ToList();
            else
                return DB.SettlementSumOnlyByTypeByBranch(ownBank, settDate, type, currency, session, branchId).ToList();
        }
        public IEnumerable<OutReturnItem> GetOutwardReturnItemsByStatus(DateTime settDate,
            DateTime next, long branch_id, string ownBank, int status)
        {
            // Both bounds are cut to midnight and next is moved one day on, giving a half-open
            // range that covers the whole of the last day. For example, settDate D 10:30 and next
            // D+1 14:00 become [D 00:00, D+2 00:00).
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // The cross join becomes an inner join through the ParentEdrIn equality. Only OR and
            // OCDR items with the given status are kept. A branch_id of 0 also admits rows whose
            // BankCode equals ownBank.
            return DB.EdrBatchIns.SelectMany(edrBatch =>
                DB.EdrIns, (edrBatch, parent) => new {
                    edrBatch = edrBatch,
                    parent = parent
                }).Where(edrBatch => edrBatch.edrBatch.ParentEdrIn != null &&
                edrBatch.edrBatch.ParentEdrIn == edrBatch.parent.EdrInId &&
                edrBatch.edrBatch.SettlementDate >= settDate &&
                edrBatch.edrBatch.SettlementDate < next &&
                (edrBatch.edrBatch.ItemType == (int)Utilities.ItemType.OR ||
                edrBatch.edrBatch.ItemType == (int)Utilities.ItemType.OCDR) &&
                ((branch_id == 0 && edrBatch.edrBatch.BankCode == ownBank) ||
                edrBatch.edrBatch.BranchIdFK == branch_id) &&
                edrBatch.edrBatch.Status == status)
                .Select(edrBatch => new OutReturnItem()
                {
                    EdrInId = edrBatch.edrBatch.EdrInId,
                    SettDate = edrBatch.edrBatch.SettlementDate,
                    TraceNo = edrBatch.edrBatch.TraceNumber,
                    AmountCr = edrBatch.edrBatch.AmountCr,
                    AmountDr = edrBatch.edrBatch.AmountDr,
                    ParentEdrInId = edrBatch.parent.EdrInId,
                    ParentSettDate = edrBatch.parent.SettlementDate,
                    ParentTraceNo = edrBatch.parent.TraceNumber,
                    BranchName = edrBatch.edrBatch.BranchName
                }).ToList();
        }
   }
}
