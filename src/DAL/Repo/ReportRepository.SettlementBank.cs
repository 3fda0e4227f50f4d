/*
 * Builds bank-wise and date-wise settlement reports from stored-procedure results. The bank-wise
 * method runs the procedure once, then makes one row per bank in the given list, fills it from
 * that bank's matching result and sorts the rows by bank code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        public List<ItemEntityBankwiseBB> SettlementReportBankSP(DateTime settDate, DateTime next, long branch_id, string ownBank,
            IEnumerable<Bank> banks_all, int currency, int session)
        {
            // Both dates are cut to midnight, so any time of day passed in is dropped.
            List<SettlementBankwise_Result> sb = DB.SettlementBankwise(ownBank, settDate.Date, next.Date, currency, session).ToList();
            List<ItemEntityBankwiseBB> rpt = new List<ItemEntityBankwiseBB>();
            foreach (var b in banks_all)
            {
                // Only the first result row for a bank code is used; banks without one are left
                // with only code and name set.
                var s = sb.FirstOrDefault(a => a.BankCodeOther == b.BankCode);
                var item = new ItemEntityBankwiseBB
                {
                    Code = b.BankCode,
                    NameStr = b.ShortName,

                };
                if (s != null)
                {
                    item.RecptCrAmountTemp = s.RecptCrAmount; item.RecptCrItemTemp = s.RecptCrItem;
                    // Receipt debits and origin credits are negated, so 150 becomes -150, and a
                    // null becomes 0; the other amounts are copied as they are.
                    item.RecptDrAmountTemp = s.RecptDrAmount != null ? s.RecptDrAmount * (-1) : 0; item.RecptDrItemTemp = s.RecptDrItem;
                    item.OriginCrAmountTemp = s.OriginCrAmount != null ? s.OriginCrAmount * (-1) : 0; item.OriginCrItemTemp = s.OriginCrItem;
                    item.OriginDrAmountTemp = s.OriginDrAmount; item.OriginDrItemTemp = s.OriginDrItem;
                }
                rpt.Add(item);
            }
            return rpt.OrderBy(b => b.Code).ToList();
        }

        public List<DatewiseSettlement_Result> GetDatewiseSettlementReportSP(DateTime settDate, DateTime next, string ownBank, int currency, int session)
        {
            // Results are returned in procedure order with no further processing.
            return DB.DatewiseSettlement(ownBank, settDate.Date, next.Date, currency, session).ToList();
        }
    }
}
