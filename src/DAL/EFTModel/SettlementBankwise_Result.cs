/*
 * Holds one settlement row per BankCodeOther: nullable int item counts and nullable double amounts
 * for the Origin and Recpt sides, each split into Cr and Dr, plus a NetAmount.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class SettlementBankwise_Result
    {
        public string BankCodeOther { get; set; }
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
