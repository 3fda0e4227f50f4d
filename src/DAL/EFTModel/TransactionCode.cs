/*
 * Describes one transaction code with its flags, return code and category. IsCredit is always the
 * opposite of IsDebit, and TransactionDetails joins the category's ShortName and this Name with a
 * space.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public  class TransactionCode
    {
        public bool IsCredit { get { return !IsDebit; } }
        /// <summary>
        /// Throws NullReferenceException if TransactionCategory is null; a null Name only leaves a
        /// trailing space.
        /// </summary>
        public string TransactionDetails { get { return (TransactionCategory.ShortName + " " + Name); } }
        public int Code { get; set; }
        public string Name { get; set; }
        public bool IsReturn { get; set; }
        public bool IsActive { get; set; }
        public bool IsCIE { get; set; }
        public bool IsPPD { get; set; }
        public bool IsCCD { get; set; }
        public bool IsCTX { get; set; }
        public bool IsADV { get; set; }
        public int ReturnCode { get; set; }
        public long CategoryId { get; set; }
        public bool IsDebit { get; set; }
        public virtual TransactionCategory TransactionCategory { get; set; }
    }
}
