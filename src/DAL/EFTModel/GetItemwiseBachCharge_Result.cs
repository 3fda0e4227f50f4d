/*
 * Row type for the GetItemwiseBachCharge results, one row for each item, with nullable decimal
 * columns next to non-nullable double amounts.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class GetItemwiseBachCharge_Result
    {
        public Nullable<long> SlNum { get; set; }
        public string AccountFrom { get; set; }
        public string SenderName { get; set; }
        /// <summary>
        /// AmountCr and AmountDr are non-nullable doubles, so a null in either column makes EF
        /// throw while it materializes the row.
        /// </summary>
        public double AmountCr { get; set; }
        public double AmountDr { get; set; }
        public Nullable<decimal> BachCharge { get; set; }
        public Nullable<decimal> Vat { get; set; }
        public Nullable<decimal> BBChargeNVat { get; set; }
    }
}
