/*
 * Link row joining one branch_message to one Branch, with MessageID and BranchID as the keys, plus
 * a CreationDate.
 */
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public class br_rel_message
    {
        public long RelID { get; set; }
        public long MessageID { get; set; }
        public long BranchID { get; set; }
        public System.DateTime CreationDate { get; set; }
    
        public virtual branch_message branch_message { get; set; }
        public virtual Branch Branch { get; set; }
    }
}
