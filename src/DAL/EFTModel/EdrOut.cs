/*
 * One outward entry under a BatchOut and a Branch, with debit and credit amounts, receiver account
 * and bank, trace number, addenda text, return and change data, a CBS reference and an error
 * message. Its AdrOuts collection holds addenda records, which point back through edr_out_idFK,
 * and EdrOutExtraData links one extra-data object. Entries can link to each other: ParentEdrOut
 * holds another entry's id, EdrOutParent is a single EdrOut and EdrOut1 is a collection of them.
 */
using System;
using System.Collections.Generic;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class EdrOut
    {
        /// <summary>
        /// ItemType is stored as a plain int, and this nested enum names only the value 2.
        /// </summary>
        public enum ItemTypes
        {
            OUTDIS = 2, // dishonour of an IR (1) child; contested dishonours of it come back as 3
        }

        /// <summary>
        /// Both collections start as empty HashSets, so addenda and linked entries can be added
        /// without a null check.
        /// </summary>
        public EdrOut()
        {
            AdrOuts = new HashSet<AdrOut>();
            EdrOut1 = new HashSet<EdrOut>();
        }

        public long EdrOutId { get; set; }
        public double AmountDr { get; set; }
        public double AmountCr { get; set; }
        public int AdrIndicator { get; set; }
        public int AdrCount { get; set; }
        public string AddendaInformation { get; set; }
        public long BatchOutIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public string BeftnData { get; set; }
        public Nullable<int> CreationJdate { get; set; }
        public System.DateTime CreationDate { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public string FileNameItem { get; set; }
        public string ItemTypeIndicator { get; set; }
        public int ItemType { get; set; }
        public string MakerReturnReason { get; set; }
        public string PaymentInfo { get; set; }
        public Nullable<long> ParentEdrOut { get; set; }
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
        public string ChangeCode { get; set; }
        public string CorrectedData { get; set; }
        public string AccountFrom { get; set; }
        public string SenderName { get; set; }
        public int AdviceNo { get; set; }
        public string FtNo { get; set; }
        /// <summary>
        /// Casts Status to EDROutStatus, so an int with no member name prints as digits.
        /// </summary>
        public string StatusStr { get { return ((EDROutStatus)Status).ToString(); } }
        public string CBSRefNumber { get; set; }
        public string ErrorMsg { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }

        public virtual ICollection<AdrOut> AdrOuts { get; set; }
        public virtual BatchOut BatchOut { get; set; }
        public virtual Branch Branch { get; set; }
        public virtual ICollection<EdrOut> EdrOut1 { get; set; }
        public virtual EdrOut EdrOutParent { get; set; }
        public virtual EdrOutExtraData EdrOutExtraData { get; set; }
    }
}
