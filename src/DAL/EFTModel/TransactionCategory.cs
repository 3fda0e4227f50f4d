/*
 * Groups TransactionCode entities under a category that has an Id, a Name and a ShortName.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System.Collections.Generic;
    
    public partial class TransactionCategory
    {
        public TransactionCategory()
        {
            // Starts the collection as an empty HashSet, so codes can be added without a null
            // check.
            this.TransactionCodes = new HashSet<TransactionCode>();
        }
    
        public long Id { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
    
        public virtual ICollection<TransactionCode> TransactionCodes { get; set; }
    }
}
