/*
 * One outward DDI item under a DDIBatchOut and a Branch. It carries the amount, receiver account
 * and bank, trace number, addenda, return and change data, and CBS fields. It can link to other
 * DDIOut rows: ParentDDIOut holds another item's id, DDIOut1 is a collection of items and DDIOut2
 * is a single item. CBSMakerId and CBSCheckerId hold nullable ids beside their times, and UserEFT
 * and UserEFT1 are two separate UserEFT references.
 */
using System;
using System.Collections.Generic;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class DDIOut
    {
        public DDIOut()
        {
            // Starts DDIOut1 empty, so linked items can be added without a null check.
            DDIOut1 = new HashSet<DDIOut>();
        }

        public long DDIOutId { get; set; }
        public double Amount { get; set; }
        public int AdrIndicator { get; set; }
        public int AdrCount { get; set; }
        public string AddendaInformation { get; set; }
        public long DDIBatchOutIdFK { get; set; }
        public long BranchIdFK { get; set; }
        public string BeftnRt { get; set; }
        public string BeftnData { get; set; }
        /// <summary>
        /// CreationJdate is a nullable int kept apart from the non-null CreationDate. Nothing here
        /// keeps the two in step.
        /// </summary>
        public Nullable<int> CreationJdate { get; set; }
        public System.DateTime CreationDate { get; set; }
        public string DfiAccountNumber { get; set; }
        public string DiscretionaryData { get; set; }
        public string FileNameItem { get; set; }
        public string ItemTypeIndicator { get; set; }
        public int ItemType { get; set; }
        public string MakerReturnReason { get; set; }
        public string PaymentInfo { get; set; }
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
        public string ChangeCode { get; set; }
        public string CorrectedData { get; set; }
        public string AccountFrom { get; set; }
        public string SenderName { get; set; }
        public int AdviceNo { get; set; }
        public string FtNo { get; set; }
        public Nullable<long> CBSMakerId { get; set; }
        public Nullable<long> CBSCheckerId { get; set; }
        public Nullable<System.DateTime> CBSMakeTime { get; set; }
        public Nullable<System.DateTime> CBSCheckTime { get; set; }
        /// <summary>
        /// Maps the int Status to its DDIOutStatus name. An undefined value prints as its digits.
        /// </summary>
        public string StatusStr { get { return ((DDIOutStatus)Status).ToString(); } }
        public string CBSRefNumber { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }

        public virtual Branch Branch { get; set; }
        public virtual DDIBatchOut DDIBatchOut { get; set; }
        public virtual ICollection<DDIOut> DDIOut1 { get; set; }
        public virtual DDIOut DDIOut2 { get; set; }
        public virtual UserEFT UserEFT { get; set; }
        public virtual UserEFT UserEFT1 { get; set; }
    }
}
