/*
 * Holds one settlement row per branch, keyed by NameStr, GlAcc and a non-nullable long Code, with
 * the same nullable Origin and Recpt Cr/Dr counts and amounts and NetAmount as the bankwise row.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class SettlementBranchwise_Result
    {
        public string NameStr { get; set; }
        public string GlAcc { get; set; }
        public long Code { get; set; }
        public Nullable<int> OriginCrItem { get; set; }
        public Nullable<double> OriginCrAmount { get; set; }
        public Nullable<int> OriginDrItem { get; set; }
        public Nullable<double> OriginDrAmount { get; set; }
        public Nullable<int> RecptCrItem { get; set; }
        public Nullable<double> RecptCrAmount { get; set; }
        public Nullable<int> RecptDrItem { get; set; }
        public Nullable<double> RecptDrAmount { get; set; }
        public Nullable<double> NetAmount { get; set; }
    }
}
