/*
 * Bank master row that owns its Branches and OtherBranches collections, both started empty by the
 * constructor. ShortNameCode joins the code and short name for display.
 */
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public class Bank
    {
        public Bank()
        {
            OtherBranches = new HashSet<OtherBranch>();
            Branches = new HashSet<Branch>();
        }

        public string BankCode { get; set; }
        public string BankName { get; set; }
        public int Rowstate { get; set; }
        public string DefaultRoutingNo { get; set; }
        public string ShortName { get; set; }
    
        public virtual ICollection<OtherBranch> OtherBranches { get; set; }
        public virtual ICollection<Branch> Branches { get; set; }
        /// <summary>
        /// Example: BankCode "010" and ShortName "XYZ" give "010 XYZ". A null part concatenates as
        /// empty, so a null ShortName gives "010 ".
        /// </summary>
        public string ShortNameCode { get { return this.BankCode + " " + this.ShortName; } }
    }
}
