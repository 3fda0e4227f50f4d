/*
 * Flattens one outgoing entry row together with the fields of its batch and branch into a single
 * read model, and adds display helpers. Integer codes become enum names, positive amounts become
 * words through ConvertAmountToText, and a return-reason code becomes its message by lookup in a
 * dictionary kept in ASP.NET application state under Settings.RETURN_REASONS. parentSettDate and
 * parentRecvRoutingNo are plain settable values that callers fill in, and ParentSettlementDate
 * only formats the first. EdrBatchOut has the same shape, minus BatchNumber and the two e-mail
 * fields and plus ErrorMessage.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using static EFT_Proj.Utilities.DALUtilities;
using System;
using System.Web;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class DDIBatchOutView
    {
        /// <summary>
        /// EdrId, BankCommon, BranchCommon and BranchNameOwn only return EdrOutId, RecvBankName,
        /// RecvBranchName and BranchName under other names; they hold no value of their own.
        /// </summary>
        public long EdrId { get { return this.EdrOutId; } }
        public string BankCommon { get { return this.RecvBankName; } }
        public string BranchCommon { get { return this.RecvBranchName; } }
        public string BranchNameOwn { get { return this.BranchName; } }
        /// <summary>
        /// Status is cast to EDROutStatus here, and a value with no member prints as its digits.
        /// </summary>
        public string StatusStr { get { return ((EDROutStatus)Status).ToString(); } }
        public string ItemTypeStr { get { return ((ItemType)ItemType).ToString(); } }
        public string ReturnReasonText
        {
            get
            {
                // Null or empty codes are returned as they are and skip the lookup, so null stays
                // null and "" stays "".
                if (String.IsNullOrEmpty(ReturnReason))
                    return ReturnReason;

                // Needs a live HttpContext.Current with the dictionary loaded: outside a request
                // Current is null and the call throws, and a code missing from the dictionary
                // makes the indexer throw KeyNotFoundException.
                return ((Dictionary<string, ReturnReason>)HttpContext.Current.Application[Settings.RETURN_REASONS])[ReturnReason].Message;
            }
        }
        public DateTime? parentSettDate { get; set; }
        public string ParentSettlementDate
        {
            get
            {
                // Formats as a two-digit day, the current culture's abbreviated month name and a
                // four-digit year; with no value the fixed text "Not Found" is returned instead.
                if (parentSettDate != null)
                    return parentSettDate.Value.ToString("dd-MMM-yyyy");
                else
                    return "Not Found";
            }
        }
        public string parentRecvRoutingNo { get; set; }

        public string amountInWordCr
        {
            get
            {
                // Zero or negative credit amounts yield "" rather than words.
                if (AmountCr > 0)
                {
                    // The amount passes through double.ToString under the current culture, so
                    // 1500.5 becomes "1500.5" where the decimal separator is a dot, and a comma
                    // where it is not.
                    return ConvertAmountToText.changeToWordsNew(AmountCr.ToString());
                }
                else
                    return "";
            }
        }
        public string amountInWordDr
        {
            get
            {
                // Same rule as the credit side: only a positive AmountDr is turned into words,
                // anything else yields "".
                if (AmountDr > 0)
                {
                    return ConvertAmountToText.changeToWordsNew(AmountDr.ToString());
                }
                else
                    return "";
            }
        }
        public string CurrencyStr { get { return ((Currency)this.Currency).ToString(); } }
        public long EdrOutId { get; set; }
        public double AmountDr { get; set; }
        public double AmountCr { get; set; }
        public long BatchOutIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public string PaymentInfo { get; set; }
        public string ReceivingBankRt { get; set; }
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public int Status { get; set; }
        public string TraceNumber { get; set; }
        public int TransactionCode { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public System.DateTime CreationDate { get; set; }
        public Nullable<long> ParentEdrOut { get; set; }
        public string ReturnReason { get; set; }
        public string MakerReturnReason { get; set; }

        //From Batch
        public string BatchNumberOut { get; set; }
        public string CompanyName { get; set; }
        public string CompanyId { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
        public string OrigBank { get; set; }
        public string OrigBankName { get; set; }
        public Nullable<System.DateTime> SettDateBatch { get; set; }
        public string Secc { get; set; }
        public string ServiceClassCode { get; set; }
        //From Branch
        public long BranchId { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string RoutingNumber { get; set; }
        public string BranchName { get; set; }
        public string PrivateBranchCode { get; set; }
        //From Batch
        public long BatchOutId { get; set; }
        public string FileNameBatch { get; set; }
        public string RecvBankName { get; set; }
        public string BranchShortName { get; set; }
        public int ItemType { get; set; }
        public string RecvBranchName { get; set; }
        public string CompanyEntryDesc { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string SenderName { get; set; }
        public string AccountFrom { get; set; }
        public int StatusBatch { get; set; }
        public int AdviceNo { get; set; }
        public int Currency { get; set; }
        public int SessionEft { get; set; }
        public string CheckerName { get; set; }
        public string MakerName { get; set; }
        /// <summary>
        /// MakerTime and CheckerTime are nullable, so either may be unset on a row.
        /// </summary>
        public Nullable<System.DateTime> MakerTime { get; set; }
        public Nullable<System.DateTime> CheckerTime { get; set; }
        public string BatchNumber { get; set; }
        public string FtNo { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }
    }
}
