/*
 * Flat row that joins a user's account fields with their role and branch fields, read through the
 * EFTUserDetails set. It has no navigation properties, so each instance carries everything itself.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class EFTUserDetail
    {
        public string Name { get; set; }
        public int Type { get; set; }
        public int ActivityStatus { get; set; }
        public long BranchID { get; set; }
        public string FullName { get; set; }
        public string PhoneNo { get; set; }
        public string EmployeeId { get; set; }
        public string EmailAddress { get; set; }
        /// <summary>
        /// Nullable, unlike RegisteredOn, so a row may have no value here and readers must check
        /// HasValue.
        /// </summary>
        public Nullable<System.DateTime> PasswordLastSetOn { get; set; }
        public byte Status { get; set; }
        public Nullable<System.DateTime> AccountLockedOn { get; set; }
        public System.DateTime RegisteredOn { get; set; }
        /// <summary>
        /// A byte, so the count held here runs only from 0 to 255.
        /// </summary>
        public byte FailedLoginAttempts { get; set; }
        public string RoleName { get; set; }
        public string RoleDescription { get; set; }
        public string RoutingNumber { get; set; }
        public string BranchCode { get; set; }
        public string BranchName { get; set; }
        public string BranchShortName { get; set; }
    }
}
