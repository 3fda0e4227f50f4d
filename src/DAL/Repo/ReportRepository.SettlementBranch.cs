/*
 * Builds a per-branch settlement summary for one bank over a date range, with one row for each
 * pair of own branch and counterpart routing number. Four batch queries, each skipped according to
 * the report type, produce partial rows that fill either the receipt fields or the origin fields.
 * Receipt rows and origin rows are each merged on (branch, routing number), then joined and merged
 * again by the local function afd. That final merge adds the branch name and a display name for
 * the counterpart from the Branches table. Any exception makes the method return null instead of a
 * list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Services.Description;
using System.Web.UI;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;
using ReportItemEntity = EFT_Proj.DAL.Entities.ItemEntity;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {

        /// <summary>
        /// Returns rows ordered by the name of the own branch, or null on any exception. The
        /// parameter branch_all is not read by this code.
        /// </summary>
        public List<ItemEntityBankwiseBB> SettlementReportBranch(DateTime settDate, DateTime next, IEnumerable<Branch> branch_all, string ownBank, SettlementReportType reportType)
        {
            try
            {
                // Both bounds are cut to midnight so that the filters below are settDate <=
                // SettlementDate < next.
                settDate = settDate.Date;
                // This makes the upper bound exclusive and includes the whole of the last day. For
                // example, next = 15 Mar 14:30 becomes 16 Mar 00:00, so items settled at any time
                // on 15 Mar are counted.
                next = next.Date.AddDays(1);

                // These are receipt totals from incoming batches of item type 10, keyed by branch
                // and receiving-bank routing number; the query is skipped for Returns reports.
                // Each count and sum takes only rows whose amount on that side is above zero. A
                // row with both a debit and a credit amount above zero is counted on both sides.
                var edrRecDrsAll = reportType == SettlementReportType.Returns ? new List<ItemEntityBankwiseBB>() :
                    DB.EdrBatchIns.Where(edrBatch =>
                        edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && (edrBatch.ItemType == 10) && (edrBatch.BankCode == ownBank)
                    )
                    .GroupBy(edrBatch => new { edrBatch.BranchId, edrBatch.ReceivingBankRt })
                    .Select(grp => new ItemEntityBankwiseBB
                    {
                        Code = grp.Key.ReceivingBankRt,
                        ZoneCode = grp.Key.BranchId,
                        RecptDrItemTemp = grp.Where(i => i.AmountDr > 0).Count(),
                        RecptDrAmountTemp = grp.Where(i => i.AmountDr > 0).Sum(i => i.AmountDr),
                        RecptCrItemTemp = grp.Where(i => i.AmountCr > 0).Count(),
                        RecptCrAmountTemp = grp.Where(i => i.AmountCr > 0).Sum(i => i.AmountCr)

                    }).ToList();

                // These are receipt totals from outgoing batches of item type 1. The query is
                // skipped when reportType is the enum's zero value.
                var edrIndrsAll = reportType == default(SettlementReportType) ? new List<ItemEntityBankwiseBB>() :
                 DB.EdrBatchOuts.Where(edrBatch =>
                    edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next &&
                    (edrBatch.ItemType == 1) && (edrBatch.BankCode == ownBank))
                    .GroupBy(edrBatch => new { edrBatch.BranchId, edrBatch.RoutingNumber })
                     .Select(grp => new ItemEntityBankwiseBB
                     {
                         Code = grp.Key.RoutingNumber,
                         ZoneCode = grp.Key.BranchId,
                         RecptDrItemTemp = grp.Where(i => i.AmountDr > 0).Count(),
                         RecptDrAmountTemp = grp.Where(i => i.AmountDr > 0).Sum(i => i.AmountDr),
                         RecptCrItemTemp = grp.Where(i => i.AmountCr > 0).Count(),
                         RecptCrAmountTemp = grp.Where(i => i.AmountCr > 0).Sum(i => i.AmountCr)

                     }).ToList();

                // These are origin totals from outgoing batches of item type 0, limited to batch
                // status 31; the query is skipped for Returns reports.
                var edrOutsAllR = reportType == SettlementReportType.Returns ? new List<ItemEntityBankwiseBB>() :
                   DB.EdrBatchOuts.Where(edrBatch =>
                      edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next &&
                      (edrBatch.ItemType == 0) && (edrBatch.BankCode == ownBank) && (edrBatch.StatusBatch == 31))
                    .GroupBy(edrBatch => new { edrBatch.BranchId, edrBatch.RoutingNumber })
                     .Select(grp => new ItemEntityBankwiseBB
                     {
                         Code = grp.Key.RoutingNumber,
                         ZoneCode = grp.Key.BranchId,
                         OriginDrItemTemp = grp.Where(i => i.AmountDr > 0).Count(),
                         OriginDrAmountTemp = grp.Where(i => i.AmountDr > 0).Sum(i => i.AmountDr),
                         OriginCrItemTemp = grp.Where(i => i.AmountCr > 0).Count(),
                         OriginCrAmountTemp = grp.Where(i => i.AmountCr > 0).Sum(i => i.AmountCr)
                     }).ToList();


                // These are origin totals from incoming batches of item type 11, keyed by the
                // advice routing number. The query is skipped when reportType is the enum's zero
                // value.
                var edrInsAll = reportType == default(SettlementReportType) ? new List<ItemEntityBankwiseBB>() :
                    DB.EdrBatchIns.Where(edrBatch =>
                         edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && (edrBatch.ItemType == 11) && (edrBatch.BankCode == ownBank)
                        )
                    .GroupBy(edrBatch => new { edrBatch.BranchId, edrBatch.AdviceRT })
                     .Select(grp => new ItemEntityBankwiseBB
                     {
                         Code = grp.Key.AdviceRT,
                         ZoneCode = grp.Key.BranchId,
                         OriginDrItemTemp = grp.Where(i => i.AmountDr > 0).Count(),
                         OriginDrAmountTemp = grp.Where(i => i.AmountDr > 0).Sum(i => i.AmountDr),
                         OriginCrItemTemp = grp.Where(i => i.AmountCr > 0).Count(),
                         OriginCrAmountTemp = grp.Where(i => i.AmountCr > 0).Sum(i => i.AmountCr)

                     }).ToList();

                // This adds up the two receipt sources per branch and routing number. For example,
                // 3 items from incoming batches and 2 from outgoing batches for the same pair
                // become one row with 5.
                var edrRecptAllGroup = edrRecDrsAll.Concat(edrIndrsAll).GroupBy(it => new { it.ZoneCode, it.Code })
                    .Select(grp => new ItemEntityBankwiseBB
                    {
                        Code = grp.Key.Code,
                        ZoneCode = grp.Key.ZoneCode,
                        RecptDrItemTemp = grp.Sum(i => i.RecptDrItemTemp),
                        RecptDrAmountTemp = grp.Sum(i => i.RecptDrAmountTemp),
                        RecptCrItemTemp = grp.Sum(i => i.RecptCrItemTemp),
                        RecptCrAmountTemp = grp.Sum(i => i.RecptCrAmountTemp),
                    }).ToList();

                // This adds up the two origin sources in the same way. These rows leave the
                // receipt fields at their defaults.
                var edrOutsAllGroup = edrOutsAllR.Concat(edrInsAll).GroupBy(it => new { it.ZoneCode, it.Code })
                    .Select(grp => new ItemEntityBankwiseBB
                    {
                        Code = grp.Key.Code,
                        ZoneCode = grp.Key.ZoneCode,
                        OriginDrItemTemp = grp.Sum(i => i.OriginDrItemTemp),
                        OriginDrAmountTemp = grp.Sum(i => i.OriginDrAmountTemp),
                        OriginCrItemTemp = grp.Sum(i => i.OriginCrItemTemp),
                        OriginCrAmountTemp = grp.Sum(i => i.OriginCrAmountTemp),
                    }).ToList();
                // ToDictionary throws if two branches share a BranchId, and the catch below then
                // returns null.
                var ourbranchD = DB.Branches.ToList().ToDictionary(i => i.BranchId, i => i.BranchName);
                // Null routing numbers become an empty-string key. Where branches share a key,
                // the first branch's name is kept.
                var ourbranchDR = DB.Branches.ToList().GroupBy(i => i.RoutingNumber ?? "").ToDictionary(g => g.Key, g => g.First().BranchName);

                // Merges one group into a row named after the routing number's branch (or the
                // routing number itself when no own branch has it), with the zone's branch name.
                ItemEntityBankwiseBB afd<TKey>(IGrouping<TKey, ItemEntityBankwiseBB> grp)
                {
                    // Every member of a group has the same ZoneCode and Code, so the first one
                    // supplies them.
                    var first = grp.First();
                    // This receives the branch name found by TryGetValue below.
                    string name;
                    return new ItemEntityBankwiseBB
                    {
                        Code = first.Code,
                        ZoneCode = first.ZoneCode,
                        ZoneName = ourbranchD[first.ZoneCode],
                        NameStr = ourbranchDR.TryGetValue(first.Code ?? "", out name) ? name : first.Code,
                        OriginDrItemTemp = grp.Sum(i => i.OriginDrItemTemp),
                        OriginDrAmountTemp = grp.Sum(i => i.OriginDrAmountTemp),
                        OriginCrItemTemp = grp.Sum(i => i.OriginCrItemTemp),
                        OriginCrAmountTemp = grp.Sum(i => i.OriginCrAmountTemp),
                        RecptDrItemTemp = grp.Sum(i => i.RecptDrItemTemp),
                        RecptDrAmountTemp = grp.Sum(i => i.RecptDrAmountTemp),
                        RecptCrItemTemp = grp.Sum(i => i.RecptCrItemTemp),
                        RecptCrAmountTemp = grp.Sum(i => i.RecptCrAmountTemp),
                    };
                }

                // Receipt rows and origin rows for the same pair meet here. Each group's sums
                // combine the side that a row fills with the unset fields of the other side. The
                // ZoneName lookup in afd throws when a batch's BranchId is missing from Branches.
                var finallist = edrOutsAllGroup.Concat(edrRecptAllGroup).GroupBy(t => new { t.ZoneCode, t.Code }).ToList().Select(afd).OrderBy(b => b.ZoneName).ToList();

                return finallist;
            }
            catch (Exception)
            {
                // Callers must handle null, because it stands for every kind of failure, including
                // the missing keys noted above.
                return null;
            }
        }
    }
}
