/*
 * Models one incoming entry with its amounts, accounts, trace number, status and codes, and links
 * it to its BatchIn, Branch, AdrIn addenda, CBS information and related EdrIn rows. The
 * constructor fills both collections with empty sets so they can be used at once without a null
 * check.
 */
using EFT_Proj.DAL.EFTModel;
using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class EdrIn
    {
        public EdrIn()
        {
            AdrIns = new HashSet<AdrIn>();
            // EdrIn1 is a set of other EdrIn rows, kept alongside the single EdrInParent reference
            // and the nullable ParentEdrIn id.
            EdrIn1 = new HashSet<EdrIn>();
        }

        public long EdrInId { get; set; }
        public double AmountDr { get; set; }
        public double AmountCr { get; set; }
        public int AdrIndicator { get; set; }
        public int AdrCount { get; set; }
        public string AdviceRT { get; set; }
        public string AddendaInformation { get; set; }
        /// <summary>
        /// Nullable, so an entry can carry no BatchIn id, while BranchIdFK is not nullable.
        /// </summary>
        public Nullable<long> BatchInIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public string BeftnData { get; set; }
        /// <summary>
        /// CreationJdate is a nullable int kept next to the DateTime CreationDate.
        /// </summary>
        public Nullable<int> CreationJdate { get; set; }
        public string ChangeCode { get; set; }
        public string CorrectedData { get; set; }
        public System.DateTime CreationDate { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public string FileId { get; set; }
        public string FilenameItem { get; set; }
        public int ItemType { get; set; }
        public string ItemTypeIndicator { get; set; }
        public string MakerReturnReason { get; set; }
        public Nullable<long> ParentEdrIn { get; set; }
        public string PaymentInfo { get; set; }
        public string ReceivingBankRt { get; set; }
        public string ReceiverName { get; set; }
        public string ReturnReason { get; set; }
        public string ReceiverId { get; set; }
        public int Status { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public string TraceNumber { get; set; }
        public int TransactionCode { get; set; }

        public int AdviceNo { get; set; }

        /// <summary>
        /// DataOfDeath is nullable and stays null unless a date is set.
        /// </summary>
        public Nullable<System.DateTime> DataOfDeath { get; set; }
        public virtual ICollection<AdrIn> AdrIns { get; set; }
        public virtual BatchIn BatchIn { get; set; }
        public virtual Branch Branch { get; set; }
        public virtual ICollection<EdrIn> EdrIn1 { get; set; }
        public virtual EdrIn EdrInParent { get; set; }
        public virtual EdrInCBSInfo EdrInCBSInfo { get; set; }
    }
}
