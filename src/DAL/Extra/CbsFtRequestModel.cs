/*
 * Gathers the inputs for one Cbs FT request: instrument routing and internal branch code, debit
 * and credit accounts, amount and currency as strings, transaction ids, charge flags, and
 * direction flags such as IsInward and IsOneToMany. It is a property bag with no logic, so any
 * checks happen wherever it is built or read.
 */
using System;

namespace EFT_Proj.DAL.Extra
{
    public class CbsFtRequestModel
    {
        public string InstrumentRoutingNumber { get; set; }
        public string InternalBranchCode { get; set; } //could be 5digit
        public bool IsChargeApplicable { get; set; }
        public bool IsForeginCurrencyItem { get; set; }
        /// <summary>
        /// IssueDate is nullable while SettlementDateTime is not, so only the issue date may be
        /// absent.
        /// </summary>
        public DateTime? IssueDate { get; set; }
        public string IssuingOrPresentingBankName { get; set; }
        public DateTime SettlementDateTime { get; set; }
        public string PaymentInfo { get; set; }
        public string FtVersion { get; set; }
        public string FtMode { get; set; }

        public string DebitAccount { get; set; }
        public string CreditAccount { get; set; }
        public string txId { get; set; }
        public string CBSBranchOrCompanyId { get; set; }
        public string CurrencyName { get; set; }
        /// <summary>
        /// Amount is a string, so nothing here parses or checks its format.
        /// </summary>
        public string Amount { get; set; }
        public string PaymentDetailsOrInfo { get; set; }
        public string t24TxId { get; set; }

        public bool IncludeChargeParams { get; set; }
        public bool ShouldCharge { get; set; }
        public string TraceNumber { get; set; }
        public string BankName { get; set; }
        /// <summary>
        /// We send T24 branch as we dont have id in our table
        /// </summary>
        public string OtherBranch { get; set; }
        public string Account { get; set; }
        public string Name { get; set; }
        public bool IsInward { get; set; }

        public bool IsOneToMany { get; set; }
        
    }

   
}
