/*
 * Flattens a branch row into one type: bank, district and branch codes, check digit, routing
 * number, names and Rowstate, followed by the same four fields as Zone.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class testzone
    {
        public long BranchId { get; set; }
        public string BankCode { get; set; }
        public string DistrictId { get; set; }
        public string BranchCode { get; set; }
        public string CheckDigit { get; set; }
        public string RoutingNumber { get; set; }
        public string BranchName { get; set; }
        public int Rowstate { get; set; }
        public string PrivateBranchCode { get; set; }
        public string BranchShortName { get; set; }
        public int Id { get; set; }
        public string DistrictCode { get; set; }
        public Nullable<long> OperatingBranchId { get; set; }
        public string DistrictName { get; set; }
    }
}
