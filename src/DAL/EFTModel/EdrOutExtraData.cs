/*
 * Stores extra data for one EdrOut, keyed by EdrOutId: nullable maker and checker ids and times, a
 * ReturnProcessed flag and sender and receiver e-mails. It references UserEFT twice, through
 * UserEFT and UserEFT1.
 */
using EFT_Proj.DAL.EFTModel;
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class EdrOutExtraData
    {
        public long EdrOutId { get; set; }
        public Nullable<long> MakerId { get; set; }
        public Nullable<long> CheckerId { get; set; }
        public Nullable<System.DateTime> MakerTime { get; set; }
        public Nullable<System.DateTime> CheckerTime { get; set; }
        public bool ReturnProcessed { get; set; }
        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }

        public virtual EdrOut EdrOut { get; set; }
        public virtual UserEFT UserEFT { get; set; }
        public virtual UserEFT UserEFT1 { get; set; }
    }
}
