/*
 * Maps a district code and name to an optional operating branch, keyed by an int Id.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class Zone
    {
        public int Id { get; set; }
        public string DistrictCode { get; set; }
        public Nullable<long> OperatingBranchId { get; set; }
        public string DistrictName { get; set; }
    }
}
