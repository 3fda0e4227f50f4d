/*
 * Sends one HTML email over SMTP from the sender configured in Settings and records the outcome in
 * the mail log. Errors are caught and reported through the return value instead of being thrown.
 */
using System;
using System.Net.Mail;
using System.Net;
using EFT_Proj.Utilities;

namespace EFT_Proj.Mailer
{
    public class EFTMailer
    {
        /// <summary>
        /// Returns true once the message is sent and logged. Any exception, including one from an
        /// invalid address, is logged with its message, inner message and stack trace, and the
        /// method returns false. mailId is used only in the log lines.
        /// </summary>
        public static bool SendMail(string emailSubject, string emailBody, string receiverEmailAddr, string receiverDisplayName = "", long mailId = 0L)
        {

            try
            {
                // Writes the trimmed sender address back into the shared Settings value, so later
                // callers see the trimmed form as well.
                Settings.DefaultMailSenderAddr = Settings.DefaultMailSenderAddr.Trim();
                receiverEmailAddr = receiverEmailAddr.Trim();

                // The display name is attached only when one is set; otherwise the address is used
                // alone.
                MailAddress m_SenderMailObj = string.IsNullOrEmpty(Settings.DefaultMailSenderDisplayName) ? new MailAddress(Settings.DefaultMailSenderAddr) : new MailAddress(Settings.DefaultMailSenderAddr, Settings.DefaultMailSenderDisplayName);
                MailAddress m_ReceiverMailObj = string.IsNullOrEmpty(receiverDisplayName) ? new MailAddress(receiverEmailAddr) : new MailAddress(receiverEmailAddr, receiverDisplayName);

                // The SMTP login uses the sender address as its user name. Timeout is in
                // milliseconds, so 20000 allows 20 seconds for the send.
                using (SmtpClient smtp = new SmtpClient
                {
                    Host = Settings.SMTPHost,
                    Port = Settings.SMTPPort,
                    EnableSsl = Settings.MailerSSL,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Credentials = new NetworkCredential(Settings.DefaultMailSenderAddr, Settings.DefaultMailSenderPass),
                    Timeout = 20000,
                })
                {
                    using (MailMessage email = new MailMessage(m_SenderMailObj, m_ReceiverMailObj) { Subject = emailSubject, Body = emailBody, IsBodyHtml = true })
                    {
                        smtp.Send(email);
                    }
                }

                EFTMailLogger.DebugLog("==> Time:: " + DateTime.Now.ToString("dd-MM-yyy HH:mm:ss") + "  <===>  Mail sent ::: MailId: " + mailId + "  Sender-Email: " + m_SenderMailObj.Address + "  Receiver-Email: " 
                    + m_ReceiverMailObj.Address + "  Subject: " + emailSubject);

                return true;
            }
            catch (Exception err)
            {
                EFTMailLogger.DebugLog("==> Time:: " + DateTime.Now.ToString("dd-MM-yyy HH:mm:ss") + "  <===>  ERROR ::: MailId: " + mailId + "  Error-Message: " + err.Message
                    + "  Error-InnerException: " + (err.InnerException != null ? err.InnerException.Message : "") + "  Error-StackTrace: " + err.StackTrace);
                return false;
            }
        }
    }

}
