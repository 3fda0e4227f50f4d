/*
 * Builds inward-item report rows for a settlement date range and branch by reading outgoing EDR
 * batch records and combining them with the results of GetInwardItemEntityFromIn.
 * GetInwardItemEntityAll treats the end date as inclusive and sorts the merged rows by branch.
 * GetInwardItemsByReportType picks one source or both according to the report type and passes the
 * dates through unchanged.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        

        /// <summary>
        /// Returns one ItemEntity per matching EdrBatchOuts row, filled from that row's columns;
        /// BranchName feeds both Branch and OperBranchName.
        /// </summary>
        public IEnumerable<ItemEntity> GetInwardItemEntityFromOut(DateTime settDate, DateTime next, long branch_id, string ownBank)
        {

            // Dates are cut to midnight so the range covers whole days; an end date on or before
            // the start becomes the next day, so start 10th and end 10th gives the half-open range
            // 10th up to 11th.
            settDate = settDate.Date;
            next = next.Date <= settDate.Date ? settDate.Date.AddDays(1) : next.Date;
            // Only batch records whose ItemType equals 1 are selected.
            int type = 1;
            // A branch_id of 0 selects batches whose BankCode is ownBank; any other value selects
            // batches whose BranchIdFK equals it, whatever their bank.
            List<ItemEntity> its = (from edrBatch in DB.EdrBatchOuts
                              where edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next 
                                       && edrBatch.ItemType==type
                                       && ((branch_id == 0 && edrBatch.BankCode == ownBank)
                                       || edrBatch.BranchIdFK == branch_id )
                              select new ItemEntity()
                              {
                                  ID = edrBatch.EdrOutId,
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
                                  BankName = edrBatch.RecvBankName,
                                  OperBranchId = edrBatch.BranchId,
                                  OperBranchName = edrBatch.BranchName,
                                  Currency = edrBatch.Currency,
                                  Session = edrBatch.SessionEft,
                                  
                              }).ToList();
            return its;

        }
        public IEnumerable<ItemEntity> GetInwardItemEntityAll(DateTime settDate, DateTime next, long branch_id, string ownBank)
        {

            settDate = settDate.Date;
            // Adding a day makes the end date inclusive: start 10th and end 12th queries from the
            // 10th up to but not including the 13th.
            next = next.Date.AddDays(1) ;
            var insItem= GetInwardItemEntityFromIn(settDate, next, branch_id, ownBank);
            var outsItem= GetInwardItemEntityFromOut(settDate, next, branch_id, ownBank);
            // Rows from both sources are merged and ordered by branch name.
            var its = insItem.Concat(outsItem).OrderBy(it=>it.Branch).ToList();
            return its;

        }
        public IEnumerable<ItemEntity> GetInwardItemsByReportType( DateTime settDate, DateTime next, SettlementReportType reportType,string ownBank, long branchId = 0)
        {
            // Payments and Returns each read a single source; any other report type concatenates
            // both, with no sorting and no extra day added to the end date.
            if (reportType == SettlementReportType.Payments)
                return GetInwardItemEntityFromIn(settDate, next, branchId, ownBank);
            else if(reportType == SettlementReportType.Returns)
                    return GetInwardItemEntityFromOut(settDate, next, branchId, ownBank);
            else
            {
                var inItem= GetInwardItemEntityFromIn(settDate, next, branchId, ownBank);
                var outItem = GetInwardItemEntityFromOut(settDate, next, branchId, ownBank);
                return inItem.Concat(outItem);
            }
        }
    }
}
