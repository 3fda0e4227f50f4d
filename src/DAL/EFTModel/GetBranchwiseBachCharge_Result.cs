/*
 * Row type for the GetBranchwiseBachCharge results; every column except BranchShortName is
 * nullable.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class GetBranchwiseBachCharge_Result
    {
        public string BranchShortName { get; set; }
        public Nullable<int> total { get; set; }
        public Nullable<decimal> BBChargeNVat { get; set; }
    }
}
