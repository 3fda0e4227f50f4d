/*
 * Branch master row under a Bank, identified by BranchId and also by bank, district and branch
 * codes, a check digit and a routing number. It is the hub that outward and DDI batches, inward
 * and outward entries, customers, users and message links point to through its collections.
 */
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public class Branch
    {
        /// <summary>
        /// Each of the eight collections starts as an empty HashSet, so items can be added to a new
        /// branch, or its collections enumerated, without null checks.
        /// </summary>
        public Branch()
        {
            BatchOuts = new HashSet<BatchOut>();
            br_rel_message = new HashSet<br_rel_message>();
            Customers = new HashSet<Customer>();
            EdrIns = new HashSet<EdrIn>();
            EdrOuts = new HashSet<EdrOut>();
            DDIBatchOuts = new HashSet<DDIBatchOut>();
            DDIOuts = new HashSet<DDIOut>();
            UserEFTs = new HashSet<UserEFT>();
        }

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
        public string GLAccount { get; set; }
        public bool IsAdBranch { get; set; }

        public virtual Bank Bank { get; set; }
        public virtual ICollection<BatchOut> BatchOuts { get; set; }
        public virtual ICollection<br_rel_message> br_rel_message { get; set; }
        public virtual ICollection<Customer> Customers { get; set; }
        public virtual ICollection<EdrIn> EdrIns { get; set; }
        public virtual ICollection<EdrOut> EdrOuts { get; set; }
        public virtual ICollection<DDIBatchOut> DDIBatchOuts { get; set; }
        public virtual ICollection<DDIOut> DDIOuts { get; set; }
        public virtual ICollection<UserEFT> UserEFTs { get; set; }
    }
}
