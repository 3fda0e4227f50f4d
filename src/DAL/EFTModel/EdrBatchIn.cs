/*
 * Flat read model that joins an inward entry with its batch header and its branch, laid out as
 * batch fields, then branch fields, then entry fields. Its computed properties give display forms:
 * aliases such as EdrId and BankCommon, enum names for Status, ItemType and Currency, the return
 * reason message looked up in application state, and the credit and debit amounts in words. Every
 * lookup runs again on each read, and nothing is cached.
 */
using System;
using System.Collections.Generic;
using EFT_Proj.Utilities;
using static EFT_Proj.Utilities.DALUtilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class EdrBatchIn
    {

        /// <summary>
        /// EdrId, BranchNameOwn and BankCommon are read-only aliases of EdrInId, BranchName and
        /// OrigBankName. BranchCommon is always the placeholder "-".
        /// </summary>
        public long EdrId { get { return EdrInId; } }
        public string BranchNameOwn { get { return BranchName; } }
        public string BankCommon { get { return OrigBankName; } }
        public string BranchCommon { get { return "-"; } }
        /// <summary>
        /// Casting an int that no EFTInStatus or ItemType member defines gives its digits from
        /// ToString, not an error.
        /// </summary>
        public string StatusStr { get { return ((EFTInStatus)Status).ToString(); } }
        public string ItemTypeStr { get { return ((ItemType)ItemType).ToString(); } }
        public string ReturnReasonText
        {
            get
            {
                // A null or empty ReturnReason is returned as is, so null stays null and an empty
                // string stays empty, without touching HttpContext.
                if (string.IsNullOrEmpty(ReturnReason))
                {
                    return ReturnReason;
                }
                // Otherwise the code must be a key of the Dictionary<string, ReturnReason> stored
                // in HttpContext.Current.Application under Settings.RETURN_REASONS. A missing key
                // throws KeyNotFoundException, and HttpContext.Current is null outside an ASP.NET
                // request.
                return ((Dictionary<string, ReturnReason>)System.Web.HttpContext.Current.Application[Settings.RETURN_REASONS])[ReturnReason].Message;
            }
        }
        /// <summary>
        /// Only a positive amount is converted. For example, AmountCr 1500 passes "1500" to
        /// changeToWordsNew, while 0 or a negative value gives "". The text comes from
        /// double.ToString under the current culture.
        /// </summary>
        public string amountInWordCr { get { return AmountCr > 0 ? ConvertAmountToText.changeToWordsNew(AmountCr.ToString()) : ""; } }
        public string amountInWordDr { get { return AmountDr > 0 ? ConvertAmountToText.changeToWordsNew(AmountDr.ToString()) : ""; } }
        public string TxCodeDetails { get; set; }
        public string CurrencyStr { get { return ((Currency)Currency).ToString(); } }

        public long BatchInId { get; set; }
        public string ServiceClassCode { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string CompanyId { get; set; }
        public string Secc { get; set; }
        public string CompanyEntryDesc { get; set; }
        public Nullable<System.DateTime> CompanyDescDate { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
        /// <summary>
        /// SettDateInBatch and SettlementDate are separate values: the first sits with the batch
        /// fields and the second with the entry fields.
        /// </summary>
        public System.DateTime SettDateInBatch { get; set; }
        public int OrigStatusCode { get; set; }
        public string OrigBank { get; set; }
        public string OrigBankName { get; set; }
        public string BatchNumber { get; set; }
        public long BranchId { get; set; }
        public string BankCode { get; set; }
        public string BranchCode { get; set; }
        public string DistrictId { get; set; }
        public string CheckDigit { get; set; }
        public string RoutingNumber { get; set; }
        public string BranchName { get; set; }
        public int Rowstate { get; set; }
        public string PrivateBranchCode { get; set; }
        public long EdrInId { get; set; }
        public double AmountDr { get; set; }
        public double AmountCr { get; set; }
        public int AdrIndicator { get; set; }
        public int AdrCount { get; set; }
        public string AddendaInformation { get; set; }
        public Nullable<long> BatchInIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public string BeftnData { get; set; }
        public Nullable<int> CreationJdate { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public string FileId { get; set; }
        public string ItemTypeIndicator { get; set; }
        public string PaymentInfo { get; set; }
        public string ReceivingBankRt { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverId { get; set; }
        public int Status { get; set; }
        public string TraceNumber { get; set; }
        public int TransactionCode { get; set; }
        public string ReturnReason { get; set; }
        public string MakerReturnReason { get; set; }
        public Nullable<long> ParentEdrIn { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public System.DateTime CreationDate { get; set; }
        public int ItemType { get; set; }
        public string FilenameItem { get; set; }
        public string FileNameBatch { get; set; }
        public string AdviceRT { get; set; }
        public int AdviceNo { get; set; }
        public int Currency { get; set; }
        public int SessionEft { get; set; }
    }
}
