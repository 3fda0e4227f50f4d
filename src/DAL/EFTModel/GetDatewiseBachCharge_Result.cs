/*
 * Row type for the GetDatewiseBachCharge results; all three columns are nullable, so readers must
 * handle missing values.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class GetDatewiseBachCharge_Result
    {
        public Nullable<System.DateTime> SettDate { get; set; }
        public Nullable<int> total { get; set; }
        public Nullable<decimal> BBChargeNVat { get; set; }
    }
}
