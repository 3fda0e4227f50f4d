/*
 * Builds outward-item report rows for a settlement-date range from two tables, EdrBatchIns and
 * EdrBatchOuts, projecting each matching row into an ItemEntity. Both queries apply the same
 * filter: a whole-day date window, a fixed item type, and either the own bank code when branch_id
 * is 0 or a matching branch foreign key. The combined method concatenates both results and sorts
 * them by branch.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;

using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        public IEnumerable<ItemEntity> GetOutwardItemEntityFromIn( DateTime settDate, DateTime next,  long branch_id,string ownBank)
        {
            settDate = settDate.Date;
            // The window is half-open and covers whole days. For example, settDate 5 Mar 14:30 and
            // next 7 Mar 09:00 give rows from 5 Mar 00:00 up to but not including 8 Mar 00:00.
            next = next.Date.AddDays(1);
            var type = 11;
            // Because this is an expression tree, the Select over the IQueryable can translate the
            // mapping into the database query instead of running it in memory.
            Expression<Func<EdrBatchIn, ItemEntity>> query = edrBatch => new ItemEntity()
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
            };

            var result = from edrBatch in DB.EdrBatchIns
                         where edrBatch.SettlementDate >= settDate
                         && edrBatch.SettlementDate < next
                         && edrBatch.ItemType == type
                         && ((branch_id == 0 && edrBatch.BankCode == ownBank) 
                         ||(edrBatch.BranchIdFK == branch_id)) 
                         select edrBatch;

            // ToList runs the query now, so callers get a materialized list.
            return result.Select(query).ToList();

        }

        public IEnumerable<ItemEntity> GetOutwardItemEntityFromOut(DateTime settDate, DateTime next, long branch_id, string ownBank)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            var type = 0;
            Expression<Func<EdrBatchOut, ItemEntity>> query = edrBatch => new ItemEntity()
            {
                ID = edrBatch.EdrOutId,
                ItemTypeInt = edrBatch.ItemType,
                Credit = edrBatch.AmountCr,
                Debit = edrBatch.AmountDr,
                TraceNumber = edrBatch.TraceNumber,
                SettlementDate = edrBatch.SettlementDate,
                FROM = edrBatch.OrigBankName,
                ToRoutingNo = edrBatch.ReceivingBankRt,
                Branch = edrBatch.BranchName,
                TransactionCode = edrBatch.TransactionCode,
                SECC = edrBatch.Secc,
                Account = edrBatch.DfiAccountNumber,
                CompanyName = edrBatch.CompanyName,
                CompanyId = edrBatch.CompanyId,
                BankName = string.IsNullOrEmpty(edrBatch.RecvBankName)?"-": edrBatch.RecvBankName,
                OperBranchId = edrBatch.BranchId,
                OperBranchName = edrBatch.BranchName,
                Currency = edrBatch.Currency,
                Session = edrBatch.SessionEft,
            };

            var result = from edrBatch in DB.EdrBatchOuts
                         where edrBatch.SettlementDate >= settDate
                         && edrBatch.SettlementDate < next
                         && edrBatch.ItemType == type
                         && ((branch_id == 0 && edrBatch.BankCode == ownBank)
                         ||(edrBatch.BranchIdFK == branch_id))
                         select edrBatch;

            return result.Select(query).ToList();

        }

        public IEnumerable<ItemEntity> GetOutwardItemEntityAll(DateTime settDate, DateTime next, long branch_id, string ownBank)
        {
            // Each callee truncates the dates again and extends next by a day, so next is passed
            // unchanged.
            settDate = settDate.Date;

            // Outbound rows are placed first, and OrderBy is stable, so within the same Branch
            // they stay ahead of inbound rows.
            return GetOutwardItemEntityFromOut(settDate,next, branch_id, ownBank).Concat(GetOutwardItemEntityFromIn(settDate, next, branch_id, ownBank))
                .OrderBy(it=>it.Branch)
                .ToList();

        }

    }
}
