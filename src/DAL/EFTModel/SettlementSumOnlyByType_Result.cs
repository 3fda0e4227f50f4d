/*
 * Holds a settlement total with the same nine nullable fields as the other sum-only results:
 * Origin and Recpt Cr/Dr counts as int, amounts as double, and NetAmount.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class SettlementSumOnlyByType_Result
    {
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
