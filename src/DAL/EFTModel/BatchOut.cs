/*
 * Header of one outward batch, tied to the originating Branch, with its outward entries held in
 * EdrOuts. Besides the company and date fields it keeps a Locked flag, an int Status, the user
 * name and an Ack text. The Str properties turn stored int codes into enum names for display.
 */
using System;
using System.Collections.Generic;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class BatchOut
    {
        public BatchOut()
        {
            EdrOuts = new HashSet<EdrOut>();
        }

        public long BatchOutId { get; set; }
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
    
        public virtual Branch Branch { get; set; }
        public virtual ICollection<EdrOut> EdrOuts { get; set; }
        /// <summary>
        /// A Status with no matching BatchOutStatus member prints as its number, because
        /// Enum.ToString falls back to the numeric value.
        /// </summary>
        public string StatusStr { get { return ((BatchOutStatus)Status).ToString(); } }
        /// <summary>
        /// Reads through the Branch reference, so Branch must be set or loaded first. A null Branch
        /// throws NullReferenceException.
        /// </summary>
        public string BranchName { get { return Branch.BranchName; } }
        public string Ack { get; set; }
        /// <summary>
        /// In the cast, the first Currency is the enum type and the second is this int property.
        /// </summary>
        public string CurrencyStr { get { return ((Currency)Currency).ToString(); } }
    }
}
