/*
 * Holds one settlement result row: item counts and amounts for originated and received credits and
 * debits, plus a net amount. Every column is nullable, and NameStr holds a DateTime, not a string.
 */
using EFT_Proj.DAL.EFTModel;
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public  class DatewiseSettlement_Result
    {
        public Nullable<System.DateTime> NameStr { get; set; }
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
