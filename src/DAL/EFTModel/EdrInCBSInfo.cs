/*
 * Holds extra CBS data for one EdrIn, keyed by the same EdrInId: account holder name, T24 account
 * number, FtNo, an authorization flag, and nullable maker and checker ids and times.
 */
using EFT_Proj.DAL.EFTModel;
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class EdrInCBSInfo
    {
        public long EdrInId { get; set; }
        public string AccountHolderName { get; set; }
        public string T24AccountNumber { get; set; }
        public string FtNo { get; set; }

        public bool CBSAuthorized { get; set; }
        public Nullable<long> MakerId { get; set; }
        public Nullable<long> CheckerId { get; set; }
        public Nullable<DateTime> MakerTime { get; set; }
        public Nullable<DateTime> CheckerTime { get; set; }

        public virtual EdrIn EdrIn { get; set; }
    }
}
