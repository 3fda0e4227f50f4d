/*
 * Describes one outgoing DDI batch: its company, originating bank, dates, status, currency and
 * frequency, plus the set of DDIOut items it owns. Stored integer codes become display text by
 * casting them to enums, so a code with no matching member prints as its digits. The BranchName
 * helper reads through the Branch reference, so Branch must be loaded before it is used.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class DDIBatchOut
    {
        public string StatusStr
        {
            get
            {
                // If Status has no matching DDIBatchOutStatus member, ToString returns the number
                // itself, e.g. "7".
                return ((DDIBatchOutStatus)this.Status).ToString();
            }
        }
        public string BranchName
        {
            get
            {
                // Throws NullReferenceException when Branch is null, for example when it was not
                // loaded with the batch.
                return Branch.BranchName;
            }
        }
        public string Ack { get; set; }
        public string CurrencyStr
        {
            get
            {
                return ((Currency)this.Currency).ToString();
            }
        }
        public string FrequencyStr
        {
            get
            {
                return ((DDITransactionFrequency)this.Frequency).ToString();
            }
        }
        public DDIBatchOut()
        {
            // Starts DDIOuts as an empty set so callers can add items to a new batch without a
            // null check.
            DDIOuts = new HashSet<DDIOut>();
        }
        public long DDIBatchOutId { get; set; }
        public string BatchNumberOut { get; set; }
        public string BatchNumber { get; set; }
        public long BranchIdFK { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string CompanyId { get; set; }
        public string CompanyEntryDesc { get; set; }
        public Nullable<System.DateTime> CompanyDescDate { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
        public string FileNameBatch { get; set; }
        public bool Locked { get; set; }
        public System.DateTime OperationDate { get; set; }
        public int OrigStatusCode { get; set; }
        public string OrigBank { get; set; }
        public string OrigBankName { get; set; }
        public Nullable<System.DateTime> SettlementDate { get; set; }
        public string Secc { get; set; }
        public string ServiceClassCode { get; set; }
        public int Status { get; set; }
        public string UserName { get; set; }
        public int Currency { get; set; }
        public int SessionEft { get; set; }
        /// <summary>
        /// Frequency is a byte, and FrequencyStr casts it to DDITransactionFrequency for display.
        /// </summary>
        public byte Frequency { get; set; }
        public System.DateTime ValidTillDate { get; set; }
        public Nullable<System.DateTime> LastTransactionDate { get; set; }
        public virtual Branch Branch { get; set; }
        public virtual ICollection<DDIOut> DDIOuts { get; set; }
    }
}
