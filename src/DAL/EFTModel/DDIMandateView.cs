/*
 * Holds, in one flat object, a DDIOut item's fields (amount, accounts, receiver, trace number,
 * status) next to those of its DDI batch (company, dates, frequency, validity, currency) and of
 * its branch. Unlike DDIBatchOutView it has a single Amount rather than separate debit and credit
 * columns. It adds no computed display text, so codes such as Status, ItemType, Currency and
 * Frequency stay raw numbers for callers to translate.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;
using System.Web;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class DDIMandateView
    {
        public string BankCode { get; set; }
        public long DDIOutId { get; set; }
        public double Amount { get; set; }
        public long DDIBatchOutIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public System.DateTime CreationDate { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public int ItemType { get; set; }
        public string MakerReturnReason { get; set; }
        public string PaymentInfo { get; set; }
        /// <summary>
        /// ParentDDIOut is nullable; null means no parent id is set for this item.
        /// </summary>
        public Nullable<long> ParentDDIOut { get; set; }
        public string ReceivingBankRt { get; set; }
        public string RecvBankName { get; set; }
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public int Status { get; set; }
        public string TraceNumber { get; set; }
        public int TransactionCode { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public string ReturnReason { get; set; }
        public string RecvBranchName { get; set; }
        public string AccountFrom { get; set; }
        public string SenderName { get; set; }
        public int AdviceNo { get; set; }
        public string FtNo { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }
        public string BranchCode { get; set; }
        public long BranchId { get; set; }
        public string RoutingNumber { get; set; }
        public string BranchName { get; set; }
        public string PrivateBranchCode { get; set; }
        public string BranchShortName { get; set; }
        /// <summary>
        /// DDIBatchOutId repeats the batch key that is also present as DDIBatchOutIdFK; both are
        /// kept as separate properties.
        /// </summary>
        public long DDIBatchOutId { get; set; }
        public string BatchNumberOut { get; set; }
        public string BatchNumber { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string CompanyId { get; set; }
        public string CompanyEntryDesc { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
        public string FileNameBatch { get; set; }
        public string OrigBank { get; set; }
        public string OrigBankName { get; set; }
        public Nullable<System.DateTime> SettDateBatch { get; set; }
        public string Secc { get; set; }
        public string ServiceClassCode { get; set; }
        /// <summary>
        /// StatusBatch is a second status column, separate from the item's Status above.
        /// </summary>
        public int StatusBatch { get; set; }
        public int SessionEft { get; set; }
        /// <summary>
        /// Frequency is a byte here, as on DDIBatchOut, where it is cast to
        /// DDITransactionFrequency.
        /// </summary>
        public byte Frequency { get; set; }
        public System.DateTime ValidTillDate { get; set; }
        /// <summary>
        /// LastTransactionDate is nullable while ValidTillDate is not, so every row carries a
        /// ValidTillDate value.
        /// </summary>
        public Nullable<System.DateTime> LastTransactionDate { get; set; }
        public int Currency { get; set; }
        public System.DateTime OperationDate { get; set; }
    }
}
