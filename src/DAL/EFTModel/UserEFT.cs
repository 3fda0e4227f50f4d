/*
 * Describes a user: login name, password bytes, type, activity status, role, branch and contact
 * details, plus the DDI items, entry extras, mails and limits linked to that user. RoleName and
 * BranchNameExt read through the Role and Branch references and throw NullReferenceException when
 * those are null.
 */
using EFT_Proj.DAL.EFTModel;
using System;
using System.Collections.Generic;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class UserEFT
    {
        public string BranchNameExt { get { return Branch.BranchName; } }
        public string RoleName { get { return Role.RoleName; } }
        public UserEFT()
        {
            // All six collections start empty so callers can add to them at once; DDIOuts and
            // DDIOuts1, and EdrOutExtraDatas and EdrOutExtraDatas1, are separate sets, and
            // EdrOutExtraData likewise has two UserEFT references.
            DDIOuts = new HashSet<DDIOut>();
            DDIOuts1 = new HashSet<DDIOut>();
            EdrOutExtraDatas = new HashSet<EdrOutExtraData>();
            EdrOutExtraDatas1 = new HashSet<EdrOutExtraData>();
            EFTMails = new HashSet<EFTMail>();
            UserLimits = new HashSet<UserLimit>();
        }

        public long UserID { get; set; }
        public string Name { get; set; }
        public byte[] Password { get; set; }
        public int Type { get; set; }
        public int ActivityStatus { get; set; }
        public int RoleID { get; set; }
        public long BranchID { get; set; }
        public string FullName { get; set; }
        public string PhoneNo { get; set; }
        public string EmployeeId { get; set; }
        public string EmailAddress { get; set; }
        public virtual Branch Branch { get; set; }
        public virtual ICollection<DDIOut> DDIOuts { get; set; }
        public virtual ICollection<DDIOut> DDIOuts1 { get; set; }
        public virtual ICollection<EdrOutExtraData> EdrOutExtraDatas { get; set; }
        public virtual ICollection<EdrOutExtraData> EdrOutExtraDatas1 { get; set; }
        public virtual ICollection<EFTMail> EFTMails { get; set; }
        public virtual Role Role { get; set; }
        public virtual ICollection<UserLimit> UserLimits { get; set; }
    }
}
