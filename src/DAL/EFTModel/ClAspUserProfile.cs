/*
 * Login profile state: password-set and lock times, registration time, a byte Status and a byte
 * LoginAttempt counter limited to 0 to 255.
 */
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public class ClAspUserProfile
    {
        public string LoginId { get; set; }
        public Nullable<System.DateTime> PasswordLastSetOn { get; set; }
        public byte Status { get; set; }
        public Nullable<System.DateTime> AccountLockedOn { get; set; }
        public System.DateTime RegisteredOn { get; set; }
        public byte LoginAttempt { get; set; }
    }
}
