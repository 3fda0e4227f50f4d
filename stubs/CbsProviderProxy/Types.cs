// Stand-in for the maker's core-banking middleware proxy: request, response and enumeration types,
// written from this project's callers. The code uses two vendor prefixes for one library; the
// Tallator types derive from or are bases of the MBL ones so the callers compile as written.
using System;

namespace Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration
{
    public enum CurrencyName { BDT, USD, GBP, EUR, JPY, CAD }

    public enum ClearingSession { NORMAL, I4 }
}

namespace Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration
{
    public enum ClearingSession { RegularClearing, SameDay, Day }
}

namespace Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL
{
    using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration;
    using CurrencyName = Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName;

    public class MblCbsFtRequest
    {
        public double Amount { get; set; }
        public string AccountTransactionCode { get; set; }
        public string CallerTraceIdId { get; set; }
        public double ChargeAmount { get; set; }
        public string ChequeNo { get; set; }
        public ClearingSession ClearingSession { get; set; }
        public string CreditAccount { get; set; }
        public string DebitAccount { get; set; }
        public CurrencyName CurrencyName { get; set; }
        public string InstrumentRoutingNumber { get; set; }
        public string InternalBranchCode { get; set; }
        public bool IsChargeApplicable { get; set; }
        public bool IsForeginCurrencyItem { get; set; }
        public DateTime IssueDate { get; set; }
        public string IssuingOrPresentingBankName { get; set; }
        public DateTime SettlementDateTime { get; set; }
    }

    public class MblCbsFtResponse
    {
        public string CbsFtNo { get; set; }
    }

    public class MblBalanceQueryResponse : Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR.TallatorBalanceQueryResponse
    {
    }
}

namespace Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR
{
    public class TallatorCbsFtRequest : Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL.MblCbsFtRequest
    {
    }
}

namespace Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR
{
    public class TallatorCbsFtRequest : Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL.MblCbsFtRequest
    {
        public new Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.ClearingSession ClearingSession { get; set; }
    }

    public class TallatorBalanceQueryResponse
    {
        public string AccountBalance { get; set; }
        public string AccountHolderName { get; set; }
        public string T24AccountNumber { get; set; }
    }
}
