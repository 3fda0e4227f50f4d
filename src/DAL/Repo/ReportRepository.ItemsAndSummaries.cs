/*
 * Builds settlement report data from inward and outward items for a settlement-date window.
 * GetSettlementReportByBank and GetSummaryReportByBranch both filter items by currency and session
 * and total each side's debit and credit counts and amounts per key. They index those totals in
 * Hashtables and then walk a caller-supplied bank or branch list, so that list decides which rows
 * appear. GetOutwardItemsByReportType picks which outward item sets feed the origin side. The
 * remaining methods read batch rows straight from DB, widening `next` to the end of its day.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.Data.Entity;

using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System.Data.SqlClient;
using EFT_Proj.DAL.Entities;
using System.Data;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        /// <summary>
        /// Chooses the source by report type: OutwardCredit reads GetOutwardItemEntityFromOut only,
        /// Returns reads GetOutwardItemEntityFromIn only, and every other type reads both.
        /// </summary>
        public IEnumerable<ItemEntity> GetOutwardItemsByReportType(DateTime settDate, DateTime next,SettlementReportType reportType,string ownBank,long branchId=0)
        {
            if (reportType == SettlementReportType.OutwardCredit)
            {
                return GetOutwardItemEntityFromOut(settDate, next, branchId, ownBank);
            }
            else if (reportType == SettlementReportType.Returns)
            {
               return GetOutwardItemEntityFromIn(settDate, next, branchId, ownBank);
            }
            else
            {
                // Out items come first, then In items; no de-duplication happens, so an item
                // present in both sets appears twice.
                return GetOutwardItemEntityFromOut(settDate, next, branchId, ownBank).Concat(GetOutwardItemEntityFromIn(settDate, next, branchId, ownBank));
            }
        }

        public List<SettlementBranchwise_Result> Fake() 
        
        {
            return null;
        }

        /// <summary>
        /// Produces one row per bank in banks_all. Receipt columns come from inward items grouped
        /// by the first three characters of FROM. Origin columns come from outward items grouped by
        /// the first three characters of ToRoutingNo. A row matches a group when BankCode equals
        /// that three-character prefix; groups whose prefix matches no bank are dropped.
        /// </summary>
        public List<ItemEntityBankwiseBB> GetSettlementReportByBank(DateTime settDate, DateTime next, IEnumerable<Bank> banks_all, SettlementReportType reportType, string ownBank, int currency, int session, long branchid = 0)
        {
            // Only settDate is cut to midnight; next is passed on unchanged.
            settDate = settDate.Date;

            Hashtable ht_recpt = new Hashtable();
            var dataInward = GetInwardItemsByReportType(settDate, next, reportType, ownBank, branchid);
            IEnumerable<ItemEntity> items_inw = dataInward.Where(a => a.Currency == currency && a.Session==session);
            // Substring(0, 3) throws if FROM is null or shorter than three characters; a FROM of
            // "123456" lands in group "123".
            IEnumerable<ItemEntityBankwiseBB> list_all = (from item in items_inw
                                             group item by (item.FROM).Substring(0, 3) into grp
                                             select new ItemEntityBankwiseBB
                                             {
                                                 // An item counts as debit when Debit > 0 and as
                                                 // credit when Credit > 0, so an item with both
                                                 // positive counts on both sides, and one with
                                                 // neither counts on neither.
                                                 Code = grp.Key,

                                                 RecptDrItemTemp = grp.Where(i => i.Debit > 0).Count(),
                                                 RecptDrAmountTemp = grp.Where(i => i.Debit > 0).Sum(i => i.Debit),
                                                 RecptCrItemTemp = grp.Where(i => i.Credit > 0).Count(),
                                                 RecptCrAmountTemp = grp.Where(i => i.Credit > 0).Sum(i => i.Credit)
                                             }
                                                 );

            // Group keys are distinct, so Add meets no duplicate key here.
            foreach (var item in list_all)
            {
                ht_recpt.Add(item.Code, item);
            }



            // Mirrors the receipt side for outward items, keyed by the receiving routing prefix.
            Hashtable ht_origin = new Hashtable();
            var dataOutward = GetOutwardItemsByReportType(settDate, next, reportType, ownBank, branchid);
            IEnumerable<ItemEntity> items_out = dataOutward.Where(a => a.Currency == currency && a.Session == session);
            IEnumerable<ItemEntityBankwiseBB> list_branch_all = (from item in items_out
                                                                 group item by (item.ToRoutingNo).Substring(0, 3) into grp
                                                                 select new ItemEntityBankwiseBB
                                                                 {
                                                                     Code = grp.Key,
                                                                     OriginDrItemTemp = grp.Where(i => i.Debit > 0).Count(),
                                                                     OriginDrAmountTemp = grp.Where(i => i.Debit > 0).Sum(i => i.Debit),
                                                                     OriginCrItemTemp = grp.Where(i => i.Credit > 0).Count(),
                                                                     OriginCrAmountTemp = grp.Where(i => i.Credit > 0).Sum(i => i.Credit)
                                                                 }
                                                 );

            foreach (var item in list_branch_all)
            {
                ht_origin.Add(item.Code, item);
            }
            
            var listNew = new List<ItemEntityBankwiseBB>();
            // The Hashtable indexer yields null for a missing key, so a bank with no items still
            // gets a row with only Code and NameStr set.
            foreach (Bank item in banks_all)
            {
           
                var recptData = (ItemEntityBankwiseBB)ht_recpt[item.BankCode];
                var originData = (ItemEntityBankwiseBB)ht_origin[item.BankCode];
                var instItem = new ItemEntityBankwiseBB();
                instItem.Code = item.BankCode;
                instItem.NameStr = item.ShortName;
                if (recptData != null)
                {

                    instItem.RecptCrAmountTemp = recptData.RecptCrAmountTemp;
                    instItem.RecptCrItemTemp = recptData.RecptCrItemTemp;
                    instItem.RecptDrAmountTemp = recptData.RecptDrAmountTemp;
                    instItem.RecptDrItemTemp = recptData.RecptDrItemTemp;
                }
                if (originData != null)
                {
                    instItem.OriginCrAmountTemp = originData.OriginCrAmountTemp;
                    instItem.OriginCrItemTemp = originData.OriginCrItemTemp;
                    instItem.OriginDrAmountTemp = originData.OriginDrAmountTemp;
                    instItem.OriginDrItemTemp = originData.OriginDrItemTemp;
                }
                listNew.Add(instItem);
            
            }

            // Rows are sorted by Code as strings, not in banks_all order.
            return listNew.OrderBy(s => s.Code).ToList();
        }

        /// <summary>
        /// Works like GetSettlementReportByBank but groups items by Branch and matches them against
        /// each branch's BranchName. It also carries ZoneName, skips branches with no activity on
        /// either side, and wraps failures.
        /// </summary>
        public List<ItemEntityBankwiseBB> GetSummaryReportByBranch(DateTime settDate, DateTime next, IEnumerable<Branch> branches_all, SettlementReportType reportType, string ownBank, int currency, int session, long branchId = 0)
        {
            try
            {
                Hashtable ht_recpt = new Hashtable();
                // Unlike the bank report, settDate is not cut to midnight before the inward and
                // outward lookups.
                var dataInward = GetInwardItemsByReportType(settDate, next, reportType, ownBank, branchId);
                IEnumerable<ItemEntity> items_inw = dataInward.Where(a => a.Currency == currency && a.Session == session);
                IEnumerable<ItemEntityBankwiseBB> list_all = (from item in items_inw
                                                              group item by item.Branch into grp
                                                              select new ItemEntityBankwiseBB
                                                              {
                                                                  // ZoneName is the OperBranchName of the first item
                                                                  // in the group; later items in the same group do not
                                                                  // change it.
                                                                  Code = grp.Key,
                                                                  ZoneName = grp.FirstOrDefault().OperBranchName,
                                                                  RecptDrItemTemp = grp.Where(i => i.Debit > 0).Count(),
                                                                  RecptDrAmountTemp = grp.Where(i => i.Debit > 0).Sum(i => i.Debit),
                                                                  RecptCrItemTemp = grp.Where(i => i.Credit > 0).Count(),
                                                                  RecptCrAmountTemp = grp.Where(i => i.Credit > 0).Sum(i => i.Credit)
                                                              }
                                                             );

                foreach (var item in list_all)
                {
                    // An item with a null Branch forms a null-key group, and Hashtable.Add then
                    // throws ArgumentNullException, which the catch below re-wraps.
                    ht_recpt.Add(item.Code, item);
                }



                Hashtable ht_origin = new Hashtable();
                var dataOutward = GetOutwardItemsByReportType(settDate, next, reportType, ownBank, branchId);
                IEnumerable<ItemEntity> items_out = dataOutward.Where(a => a.Currency == currency && a.Session == session);
                IEnumerable<ItemEntityBankwiseBB> list_branch_all = (from item in items_out
                                                                     group item by item.Branch into grp
                                                                     select new ItemEntityBankwiseBB
                                                                     {
                                                                         Code = grp.Key,
                                                                         ZoneName = grp.FirstOrDefault().OperBranchName,
                                                                         OriginDrItemTemp = grp.Where(i => i.Debit > 0).Count(),
                                                                         OriginDrAmountTemp = grp.Where(i => i.Debit > 0).Sum(i => i.Debit),
                                                                         OriginCrItemTemp = grp.Where(i => i.Credit > 0).Count(),
                                                                         OriginCrAmountTemp = grp.Where(i => i.Credit > 0).Sum(i => i.Credit)
                                                                     }
                                                     );

                foreach (var item in list_branch_all)
                {
                    ht_origin.Add(item.Code, item);
                }

                var listNew = new List<ItemEntityBankwiseBB>();
                foreach (var item in branches_all)
                {
                    var recptData = (ItemEntityBankwiseBB)ht_recpt[item.BranchName];
                    var originData = (ItemEntityBankwiseBB)ht_origin[item.BranchName];
                    // Branches with neither receipt nor origin data are left out entirely, unlike
                    // banks in the bank report.
                    if (recptData == null && originData == null) continue;
                    var instItem = new ItemEntityBankwiseBB();
                    instItem.Code = item.BranchName;
                    instItem.NameStr = item.BranchName;
                    if (recptData != null)
                    {
                        instItem.ZoneName = recptData.ZoneName;
                        instItem.RecptCrAmountTemp = recptData.RecptCrAmountTemp;
                        instItem.RecptCrItemTemp = recptData.RecptCrItemTemp;
                        instItem.RecptDrAmountTemp = recptData.RecptDrAmountTemp;
                        instItem.RecptDrItemTemp = recptData.RecptDrItemTemp;
                    }
                    if (originData != null)
                    {
                        // When both sides exist, the origin side's ZoneName overwrites the one
                        // taken from the receipt side.
                        instItem.ZoneName = originData.ZoneName;
                        instItem.OriginCrAmountTemp = originData.OriginCrAmountTemp;
                        instItem.OriginCrItemTemp = originData.OriginCrItemTemp;
                        instItem.OriginDrAmountTemp = originData.OriginDrAmountTemp;
                        instItem.OriginDrItemTemp = originData.OriginDrItemTemp;
                    }
                    listNew.Add(instItem);
                }
                var listOrderd = listNew.OrderBy(s => s.Code).ToList();


                return listOrderd;
            }
            catch (Exception ex)
            {
                // Callers get a plain Exception carrying the caught message and the caught
                // exception's inner exception; the caught exception's own type and stack trace are
                // not attached.
                throw new Exception(ex.Message,ex.InnerException);
            }
        }

        /// <summary>
        /// Passes the arguments unchanged to DB.SettlementBranchwise and materializes the result;
        /// neither date is adjusted here.
        /// </summary>
        public List<SettlementBranchwise_Result> GetSummaryReportByBranchSP(DateTime settDate, DateTime next, int currency, int session)
        
        {
             
                var data =  DB.SettlementBranchwise(settDate, next, currency, session).ToList();
                return data;
          
        }

        /// <summary>
        /// Reads inward batch rows of one ItemType for a date window and branch scope, with no
        /// joins.
        /// </summary>
        public IEnumerable<EdrBatchIn> GetInwardItemsOnly(DateTime settDate, DateTime next, long branch_id, string ownBank, int type)
        {
            // The window runs from midnight of settDate, inclusive, to midnight after next,
            // exclusive, so both whole days are covered. For example, settDate at 10:30 on day D
            // and next on day D give [D 00:00, D+1 00:00).
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            // With branch_id 0, rows of the ownBank bank code match. Otherwise rows whose
            // BranchIdFK equals branch_id match. Because of the OR, branch_id 0 also matches any
            // row whose BranchIdFK is 0. ToList runs the query at once.
            var rows =  DB.EdrBatchIns.Where(edrBatch => edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType==type && ((branch_id == 0 && edrBatch.BankCode==ownBank)||edrBatch.BranchIdFK==branch_id)).ToList();

            
            return rows;
        }

        /// <summary>
        /// Same window and branch rule as GetInwardItemsOnly, applied to outward batch rows.
        /// </summary>
        public IEnumerable<EdrBatchOut> GetOutwardItemsOnly(DateTime settDate, DateTime next, long branch_id, string ownBank, int type)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            var rows = DB.EdrBatchOuts.Where(edrBatch => edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type && ((branch_id == 0 && edrBatch.BankCode == ownBank) || edrBatch.BranchIdFK == branch_id)).ToList();
            return rows;
        }

        /// <summary>
        /// Like GetOutwardItemsOnly, for returns of our outward items: each row also gets the
        /// settlement date and receiving routing number of the outward item it returns.
        /// </summary>
        public IEnumerable<EdrBatchOut> GetOutwardItemsForInRetOnly(DateTime settDate, DateTime next, long branch_id, string ownBank, int type)
        {
            settDate = settDate.Date;
            next = next.Date.AddDays(1);
            var rows = (from edrBatch in DB.EdrBatchOuts
                        where edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type
                              && ((branch_id == 0 && edrBatch.BankCode == ownBank) || edrBatch.BranchIdFK == branch_id)
                        join parent in DB.EdrOuts on edrBatch.ParentEdrOut equals (long?)parent.EdrOutId into parents
                        from parent in parents.DefaultIfEmpty()
                        select new { edrBatch, SettDate = (DateTime?)parent.SettlementDate, parent.ReceivingBankRt }).ToList();
            // The parent values are written onto the materialized entities after ToList, because
            // the query itself projects into an anonymous type.
            foreach (var row in rows)
            {
                row.edrBatch.parentSettDate = row.SettDate;
                row.edrBatch.parentRecvRoutingNo = row.ReceivingBankRt;
            }
            // Returns the batch entities in query order, each carrying its parent values or null.
            return rows.Select(row => row.edrBatch).ToList();
        }


    }
}
