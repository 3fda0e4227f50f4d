/*
 * Records one e-mail: subject, body, receiver account, name and address, sender address, sending
 * time and whether sending succeeded. SenderUserId identifies the sending UserEFT, also reachable
 * through the virtual UserEFT property, and MailType is a byte code.
 */
using EFT_Proj.DAL.EFTModel;
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public partial class EFTMail
    {
        public long MailId { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string ReceiverAccount { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverEmail { get; set; }
        public string SenderEmail { get; set; }
        public System.DateTime SendingTime { get; set; }
        public bool SendingSuccess { get; set; }
        public long SenderUserId { get; set; }
        public byte MailType { get; set; }
        public virtual UserEFT UserEFT { get; set; }
    }
}
