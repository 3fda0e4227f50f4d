/*
 * Reads batch records within a settlement-date range from the DB context inherited from
 * RepositoryBase, filtered by branch, and returns them as lists for reports. Each method first
 * turns its date pair into whole days. The inbound methods also filter by item type, and the last
 * one maps inbound rows to ItemEntity objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Web;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using System.Data.SqlClient;
using System.Data;
using System.Data.Entity;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        
        public IEnumerable<EdrBatchIn> getEdrbatchIns(DateTime f_date,DateTime t_date, long branchID)
        {
            f_date = f_date.Date;
            // t_date becomes midnight after its own day and is compared with <, so the whole end
            // day is included; for example, 5 Mar 14:30 becomes 6 Mar 00:00, and equal from and to
            // dates still cover one day.
            t_date = t_date.Date.AddDays(1);

            int inw = 10;
            int inDisRet = 12;

            // A branchID of 0 skips the branch filter; only rows of the types in inw and inDisRet
            // are kept, and ToList runs the query at once.
            return DB.EdrBatchIns.Where(eb => eb.SettlementDate >= f_date &&
                    eb.SettlementDate < t_date &&
                    (branchID == 0 || eb.BranchId == branchID) && (eb.ItemType == inw || eb.ItemType == inDisRet)).OrderBy(eb=>eb.BranchName).ToList();
        }

        public IEnumerable<EdrBatchOut> getEdrbatchOuts(DateTime f_date, DateTime t_date, long branchID)
        {
            f_date = f_date.Date;
            t_date = t_date.Date.AddDays(1);

            // The branch is matched on BranchIdFK here and no item type is filtered.
            return DB.EdrBatchOuts.Where(eb =>
                    eb.SettlementDate >= f_date &&
                    eb.SettlementDate < t_date &&
                    (branchID == 0 || eb.BranchIdFK == branchID)).OrderBy(eb=>eb.BranchName).ToList();
        }

        public IEnumerable<ItemEntity> GetInwardItemEntityFromIn(DateTime settDate, DateTime next, long branch_id, string ownBank)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            int type = 10;

            // With branch_id 0, rows whose BankCode equals ownBank are kept, and rows whose
            // BranchIdFK is 0 also pass the second test; otherwise BranchIdFK must equal
            // branch_id.
            var iqure = DB.EdrBatchIns.Where(edrBatch =>
                                             edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next &&
                                              edrBatch.ItemType == type &&
                                             ((branch_id == 0 && edrBatch.BankCode == ownBank) || edrBatch.BranchIdFK == branch_id));
            // The projection is part of the query, so only these columns are read; Branch and
            // OperBranchName both come from BranchName.
            var select = iqure.Select(edrBatch => new ItemEntity
            {
                ID = edrBatch.EdrInId,
                ItemTypeInt = edrBatch.ItemType,
                Credit = edrBatch.AmountCr,
                Debit = edrBatch.AmountDr,
                TraceNumber = edrBatch.TraceNumber,
                SettlementDate = edrBatch.SettlementDate,

                FROM = edrBatch.OrigBank,
                ToRoutingNo = edrBatch.ReceivingBankRt,
                Branch = edrBatch.BranchName,
                TransactionCode = edrBatch.TransactionCode,
                SECC = edrBatch.Secc,
                Account = edrBatch.DfiAccountNumber,
                CompanyName = edrBatch.CompanyName,
                CompanyId = edrBatch.CompanyId,
                BankName = edrBatch.OrigBankName,
                OperBranchId = edrBatch.BranchId,
                OperBranchName = edrBatch.BranchName,
                Currency = edrBatch.Currency,
                Session = edrBatch.SessionEft,
            });
            var obj = select.ToList();
            return obj;
        }
    }
}
