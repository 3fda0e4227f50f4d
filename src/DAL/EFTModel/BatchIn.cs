/*
 * Header of one inward batch, holding company identification, the originating bank, and effective
 * and settlement dates. The inward entries that belong to it are held in EdrIns.
 */
using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public class BatchIn
    {
        /// <summary>
        /// EdrIns starts as an empty HashSet, so code can add or count entries before any are
        /// loaded, without a null check.
        /// </summary>
        public BatchIn()
        {
            EdrIns = new HashSet<EdrIn>();
        }

        public long BatchInId { get; set; }
        public string BatchNumber { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDiscretionaryData { get; set; }
        public string CompanyId { get; set; }
        public string CompanyEntryDesc { get; set; }
        public Nullable<System.DateTime> CompanyDescDate { get; set; }
        public System.DateTime EffectiveEntryDate { get; set; }
        public string FileNameBatch { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public int OrigStatusCode { get; set; }
        public string OrigBank { get; set; }
        public string OrigBankName { get; set; }
        public string Secc { get; set; }
        public string ServiceClassCode { get; set; }
        public int Currency { get; set; }
        public int SessionEft { get; set; }
    
        public virtual ICollection<EdrIn> EdrIns { get; set; }
    }
}
