/*
 * Stores outgoing mail records and later records whether sending succeeded. AddNewMail returns the
 * new row's MailId, and that id is what UpdateMail later looks up to set SendingSuccess. A return
 * of 0 or false reports an exception or a missing row instead of throwing.
 */
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using System;
using System.Linq;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public class MailerRepo : RepositoryBase
    {
        internal long AddNewMail(string subject, string body, string receiverAccountNumber, string receiverName, string receiverEmailAddress, string senderEmailAddress, DateTime sendingTime, long senderId, byte mailType)
        {
            try
            {
                var mail = new EFTMail
                {
                    Subject = subject,
                    Body = body, 
                    ReceiverAccount = receiverAccountNumber,
                    ReceiverName = receiverName,
                    ReceiverEmail = receiverEmailAddress,
                    SenderEmail = senderEmailAddress,
                    SendingTime = sendingTime,
                    SenderUserId = senderId,
                    MailType = mailType
                };
                DB.EFTMails.Add(mail);
                // MailId is read only after SaveChanges, so a key assigned on insert is already
                // present on the entity.
                DB.SaveChanges();
                return mail.MailId;
            }
            catch (Exception)
            {
                // 0 is the failure signal, and callers must check for it before passing the id to
                // UpdateMail.
                return 0;
            }
        }

        internal bool UpdateMail(long addedMailId, bool sendingSuccess)
        {
              try
              {
                  // An id with no row, such as the 0 from a failed AddNewMail, gives false without
                  // saving anything.
                  var mail = DB.EFTMails.Where(x => x.MailId == addedMailId).FirstOrDefault();
                  if (mail != null)
                  {
                      mail.SendingSuccess = sendingSuccess;
                      DB.SaveChanges();
                      return true;
                  }
                  return false;
              }
              catch (Exception)
              {
                  return false;
              }
        }
    }
}
