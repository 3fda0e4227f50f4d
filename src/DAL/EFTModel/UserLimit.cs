/*
 * Stores decimal MakerLimit, CheckerLimit and SendLimit for a UserId and Currency, stamped with
 * LastUpdate, with UserEFT as a navigation property.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class UserLimit
    {
        public long Id { get; set; }
        public long UserId { get; set; }
        public string Currency { get; set; }
        public decimal MakerLimit { get; set; }
        public decimal CheckerLimit { get; set; }
        public System.DateTime LastUpdate { get; set; }
        public decimal SendLimit { get; set; }
    
        public virtual UserEFT UserEFT { get; set; }
    }
}
