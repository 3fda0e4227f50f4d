/*
 * The same inward entry, batch and branch read model as EdrBatchIn, with the same computed members
 * copied line for line. It adds account-holder, FT number, CBS authorisation and maker/checker
 * fields, plus an ErrorMessage. Because the computed members are separate copies, a change to one
 * class's display logic does not carry over to the other.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    using System.Collections.Generic;
    using EFT_Proj.Utilities;
    using static EFT_Proj.Utilities.DALUtilities;

    public class EdrBatchInWithCBSInfo
    {

        /// <summary>
        /// Aliases: EdrId is EdrInId, BranchNameOwn is BranchName and BankCommon is OrigBankName.
        /// BranchCommon is the fixed "-".
        /// </summary>
        public long EdrId { get { return EdrInId; } }
        public string BranchNameOwn { get { return BranchName; } }
        public string BankCommon { get { return OrigBankName; } }
        public string BranchCommon { get { return "-"; } }
        /// <summary>
        /// Undefined Status or ItemType values come out of ToString as numbers, not enum names.
        /// </summary>
        public string StatusStr { get { return ((EFTInStatus)Status).ToString(); } }
        public string ItemTypeStr { get { return ((ItemType)ItemType).ToString(); } }
        public string ReturnReasonText
        {
            get
            {
                // Null or empty reason codes are returned unchanged, skipping the
                // application-state lookup below.
                if (string.IsNullOrEmpty(ReturnReason))
                {
                    return ReturnReason;
                }
                // A non-empty code must exist as a key in the reason dictionary held in
                // Application state under Settings.RETURN_REASONS, or the indexer throws
                // KeyNotFoundException. HttpContext.Current is null outside a web request.
                return ((Dictionary<string, ReturnReason>)System.Web.HttpContext.Current.Application[Settings.RETURN_REASONS])[ReturnReason].Message;
            }
        }
        /// <summary>
        /// Positive amounts only. For example, AmountDr 250.75 sends "250.75", in current-culture
        /// format, to changeToWordsNew; zero or a negative value gives an empty string.
        /// </summary>
        public string amountInWordCr { get { return AmountCr > 0 ? ConvertAmountToText.changeToWordsNew(AmountCr.ToString()) : ""; } }
        public string amountInWordDr { get { return AmountDr > 0 ? ConvertAmountToText.changeToWordsNew(AmountDr.ToString()) : ""; } }
        public string TxCodeDetails { get; set; }
        public string CurrencyStr { get { return ((Currency)Currency).ToString(); } }
        public string AccountTitle
        {
            get
            {
                // Falls back to "N/A" when AccountHolderName is null or empty. A single space is
                // not empty, so it is returned as is.
                return string.IsNullOrEmpty(this.AccountHolderName) ? "N/A" : this.AccountHolderName;
            }
        }
        public string ErrorMessage { get; set; }
        public long BatchInId { get; set; }
        public string ServiceClassCode { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string CompanyId { get; set; }
        public string Secc { get; set; }
        public string CompanyEntryDesc { get; set; }
        public Nullable<System.DateTime> CompanyDescDate { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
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


        /// <summary>
        /// The fields from here down are the CBS-side additions. AccountHolderName is the one that
        /// feeds AccountTitle.
        /// </summary>
        public string AccountHolderName { get; set; }
        public string T24AccountNumber { get; set; }
        public string FtNo { get; set; }
        /// <summary>
        /// CBSAuthorized is a nullable bool with three states: true, false and null.
        /// </summary>
        public Nullable<bool> CBSAuthorized { get; set; }
        public string MakerName { get; set; }
        public string CheckerName { get; set; }
        public Nullable<System.DateTime> CheckerTime { get; set; }
        public Nullable<System.DateTime> MakerTime { get; set; }
    }
}
