/*
 * Combines one outgoing entry row with fields from its batch and branch and adds display helpers,
 * in the same shape as DDIBatchOutView but with an ErrorMessage field and without BatchNumber and
 * the e-mail fields. Status and ItemType codes become enum names, positive amounts become words
 * via ConvertAmountToText, and a return-reason code becomes its message by lookup in a dictionary
 * held in ASP.NET application state under Settings.RETURN_REASONS. parentSettDate and
 * parentRecvRoutingNo are not computed here; callers set them, and ParentSettlementDate formats
 * the date or reports "Not Found".
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using static EFT_Proj.Utilities.DALUtilities;
using System;
using System.Web;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class EdrBatchOut
    {
        /// <summary>
        /// These four aliases only return EdrOutId, RecvBankName, RecvBranchName and BranchName
        /// under other names.
        /// </summary>
        public long EdrId { get { return this.EdrOutId; } }
        public string BankCommon { get { return this.RecvBankName; } }
        public string BranchCommon { get { return this.RecvBranchName; } }
        public string BranchNameOwn { get { return this.BranchName; } }
        /// <summary>
        /// Casts to EDROutStatus and ItemType; a code with no member prints as its digits, e.g.
        /// "42".
        /// </summary>
        public string StatusStr { get { return ((EDROutStatus)Status).ToString(); } }
        public string ItemTypeStr { get { return ((ItemType)ItemType).ToString(); } }
        public string ReturnReasonText
        {
            get
            {
                // Null or empty codes skip the lookup and come back unchanged.
                if (String.IsNullOrEmpty(ReturnReason))
                    return ReturnReason;

                // Throws when HttpContext.Current is null, such as outside a web request, or with
                // KeyNotFoundException when the code is not in the dictionary.
                return ((Dictionary<string, ReturnReason>)HttpContext.Current.Application[Settings.RETURN_REASONS])[ReturnReason].Message;
            }
        }
        public DateTime? parentSettDate { get; set; }
        public string ParentSettlementDate
        {
            get
            {
                // The pattern gives a two-digit day, the culture's short month name and a
                // four-digit year.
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
                // Only a positive AmountCr is converted; zero or a negative amount gives "".
                if (AmountCr > 0)
                {
                    // The text handed over is double.ToString under the current culture, so its
                    // decimal separator follows that culture.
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
                // Mirrors the credit rule: only a positive AmountDr becomes words.
                if (AmountDr > 0)
                {
                    return ConvertAmountToText.changeToWordsNew(AmountDr.ToString());
                }
                else
                    return "";
            }
        }
        public string CurrencyStr { get { return ((Currency)this.Currency).ToString(); } }
        /// <summary>
        /// ErrorMessage is plain settable text that nothing in this class sets or reads.
        /// </summary>
        public string ErrorMessage { get; set; }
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
        /// Both times are nullable, so a row may have neither maker nor checker time.
        /// </summary>
        public Nullable<System.DateTime> MakerTime { get; set; }
        public Nullable<System.DateTime> CheckerTime { get; set; }
        public string FtNo { get; set; }
    }
}
