/*
 * Builds and sends notification mails for fund transfer events and for user account changes, and
 * writes a debug log entry for each attempt. SendMailToSpecific first checks the receiver address
 * and the sender-side and receiver-side configuration switches. It then hands all further work to
 * a background task and returns at once. That task masks the account number, formats the amount
 * and fills settings-held templates chosen by the mail type. It then stores a mail record through
 * the mailer repository, sends the mail, and marks the record only when the send succeeds. The
 * task edits the passed MailingModel in place, so after it runs the caller's object holds the
 * masked and trimmed values.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Config;

namespace EFT_Proj.Mailer
{
    /// <summary>
    /// Stateless holder for the dispatch entry point and the two helpers that sort mail types into
    /// sender-side and receiver-side groups.
    /// </summary>
    public class MailDistributor
    {
        /// <summary>
        /// Fire-and-forget: the method returns before the mail is built, so callers get no result
        /// and no exception from the send, and failures appear only in the debug log. senderUserId
        /// is stored with the mail record, and the numeric value of mailType is stored as a byte.
        /// </summary>
        public static void SendMailToSpecific(MailingModel mailContent, long senderUserId, EFT_Proj.Utilities.MailingType mailType)
        {
            // Written before any check, so mails that are skipped are logged too, together with
            // both configuration switches that may have caused the skip.
            EFTMailLogger.DebugLog("==> Time:: " + DateTime.Now.ToString("dd-MM-yyy HH:mm:ss") + "  <===>  initiating Mail ::: mailType: " +mailType
                +"  Receiver-Mail: " + mailContent.MailReceiverEmailAddress 
                + "  Sender-Config: " + EFT_Proj.Utilities.Settings.ConfigureSenderMailer + "  Receiver-Config: " + EFT_Proj.Utilities.Settings.ConfigureReceiverMailer );
            // There are three ways to skip: a blank receiver address, a sender-side type while
            // sender mails are switched off, or a receiver-side type while receiver mails are
            // switched off. The user account types belong to neither group, so only the address
            // test applies to them.
            if (string.IsNullOrWhiteSpace(mailContent.MailReceiverEmailAddress)
                || (IsSenderMail(mailType) && !EFT_Proj.Utilities.Settings.ConfigureSenderMailer)
                || (IsReceiverMail(mailType) && !EFT_Proj.Utilities.Settings.ConfigureReceiverMailer)) return;

            // Everything below runs on a thread-pool task. The catch at its end turns any
            // exception, including a deliberate masking failure, into one log line.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    /* Account Number masking */
                    int lenAccNo;
                    // Masking runs only when an account number is present; a blank one reaches the
                    // templates unchanged.
                    if (!string.IsNullOrWhiteSpace(mailContent.MailReceiverAccountNumber))
                    {
                        lenAccNo = mailContent.MailReceiverAccountNumber.Length;
                        // A number shorter than seven characters aborts the whole mail through the
                        // catch below, so nothing is recorded or sent.
                        if (string.IsNullOrEmpty(mailContent.MailReceiverAccountNumber) || lenAccNo < 7)
                        {
                            throw (new Exception("Problem in Account Number masking."));
                        }
                        // Keeps the first four and the last three characters around six asterisks,
                        // so "1234567890" becomes "1234******890". Masking an already masked value
                        // returns the same text, because the same outer characters are kept.
                        mailContent.MailReceiverAccountNumber = mailContent.MailReceiverAccountNumber.Substring(0, 4) + "******"
                                                                + ((mailContent.MailReceiverAccountNumber).Substring(lenAccNo - 3));
                    }

                    // Created on the task thread for this mail alone; it adds the record before
                    // sending and updates it afterwards.
                    EFT_Proj.DAL.Repo.MailerRepo mailerRepo = new EFT_Proj.DAL.Repo.MailerRepo();

                    // The currency code is cast to the Currency enum and its name is put in front
                    // of the amount. The amount is cut, not rounded, to two decimals before N2
                    // formatting: 1234.567 becomes 123456.7, is truncated to 123456, and gives
                    // 1234.56, shown as "1,234.56" where the culture groups digits with commas. A
                    // code with no enum name prints as its number.
                    string amountWithCurr = ((EFT_Proj.Utilities.Currency)mailContent.TransactionCurrency) +
                                            ((Math.Truncate(mailContent.TransactionAmount * 100) / 100).ToString("N2"));

                    // An empty payment info gets a fixed default only for SenderInCredit. The next
                    // step drops a leading sender label: any value that starts with "sender" in
                    // any case and contains a colon keeps only the trimmed text between the first
                    // and second colons. So "Sender: Rent" becomes "Rent", and "sender:a:b"
                    // becomes "a".
                    if (string.IsNullOrEmpty(mailContent.TransactionPaymentInfo)
                        && mailType.Equals(EFT_Proj.Utilities.MailingType.SenderInCredit)
                        )
                        mailContent.TransactionPaymentInfo = "Inward Credit";
                    /* Removing Sender/Receiver value, if it comes from returned  */
                    if (!string.IsNullOrEmpty(mailContent.TransactionPaymentInfo) &&
                        mailContent.TransactionPaymentInfo.ToLower().StartsWith("sender") && 
                        mailContent.TransactionPaymentInfo.Contains(":"))
                        mailContent.TransactionPaymentInfo = mailContent.TransactionPaymentInfo.Split(':').Skip(1).FirstOrDefault().Trim();

                    // These are the default subject and greeting. The transfer types append to
                    // this greeting, while the create, update and reset types below replace both
                    // subject and greeting.
                    string mailSubject = EFT_Proj.Utilities.Settings.MailSubject;
                    string mailBody = EFT_Proj.Utilities.Settings.MailGreeting;
                    /* body kept in the mail record, with the password masked */
                    string recordedBody = null;

                    // A type with no case here keeps the bare greeting as its body under the
                    // default subject. Sender-side types close with the sender footer, and
                    // receiver-side types close with the receiver footer.
                    switch (mailType)
                    {
                        // Every sender-side _2 template gets eight arguments in this order:
                        // transaction id, bank, branch, receiver name, transaction account number,
                        // reference, formatted amount, payment info.
                        case EFT_Proj.Utilities.MailingType.SenderOutCredit:
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderOutCredit_1;
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderOutCredit_2,
                                                        mailContent.TransactionId, mailContent.BankName, mailContent.BranchName,
                                                        mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                        mailContent.TransactionReference, amountWithCurr,mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderFooter;
                            break;
                        // The initiation date as dd/MM/yy fills {0} and the masked account number
                        // fills {1} of this opening template.
                        case EFT_Proj.Utilities.MailingType.SenderOutDebit:
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderOutDebit_1, (mailContent.InitiationDate).ToString("dd/MM/yy")
                                                                                                        , mailContent.MailReceiverAccountNumber);
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderOutDebit_2
                                                            , mailContent.TransactionId, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderFooter;
                            break;
                        // Only the masked account number fills this opening template, with no
                        // date.
                        case EFT_Proj.Utilities.MailingType.SenderInCredit:
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInCredit_1, mailContent.MailReceiverAccountNumber);
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInCredit_2
                                                            , mailContent.TransactionId, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderFooter;
                            break;
                        // Same opening arguments as SenderOutDebit: the date, then the masked
                        // account number.
                        case EFT_Proj.Utilities.MailingType.SenderInRetCredit:
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInRetCredit_1, (mailContent.InitiationDate).ToString("dd/MM/yy")
                                                                                                            , mailContent.MailReceiverAccountNumber);
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInRetCredit_2
                                                            , mailContent.TransactionId, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderFooter;
                            break;
                        // This opening template receives only the date.
                        case EFT_Proj.Utilities.MailingType.SenderInRetDebit:
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInRetDebit_1, (mailContent.InitiationDate).ToString("dd/MM/yy"));
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailSenderInRetDebit_2
                                                            , mailContent.TransactionId, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailSenderFooter;
                            break;
                        // Receiver-side _2 templates get nine arguments. Originator comes second,
                        // which moves bank and every later value one index to the right compared
                        // with the sender-side templates, so the template texts must use matching
                        // indexes.
                        case EFT_Proj.Utilities.MailingType.ReceiverOutCredit:
                            mailBody += EFT_Proj.Utilities.Settings.MailReceiverOutCredit_1;
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailReceiverOutCredit_2
                                                            , mailContent.TransactionId, mailContent.Originator, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailReceiverFooter;
                            break;
                        // Same nine-argument layout as ReceiverOutCredit, after a fixed opening
                        // text.
                        case EFT_Proj.Utilities.MailingType.ReceiverOutDebit:
                            mailBody += EFT_Proj.Utilities.Settings.MailReceiverOutDebit_1;
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailReceiverOutDebit_2
                                                            , mailContent.TransactionId, mailContent.Originator, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailReceiverFooter;
                            break;
                        // A date-only opening, followed by the nine-argument receiver layout.
                        case EFT_Proj.Utilities.MailingType.ReceiverInRetDebit:
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailReceiverInRetDebit_1, (mailContent.InitiationDate).ToString("dd/MM/yy"));
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.MailReceiverInRetDebit_2
                                                            , mailContent.TransactionId, mailContent.Originator, mailContent.BankName, mailContent.BranchName,
                                                                mailContent.TransactionReceiverName, mailContent.TransectionAccountNumber,
                                                                mailContent.TransactionReference, amountWithCurr, mailContent.TransactionPaymentInfo
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailReceiverFooter;
                            break;
                        // The greeting is rebuilt around the receiver's name, so the default
                        // greeting is discarded for this type.
                        case EFT_Proj.Utilities.MailingType.EFTUserCreate:
                            mailSubject = EFT_Proj.Utilities.Settings.MailSubjectEFTUserCreate;
                            mailBody = string.Format(EFT_Proj.Utilities.Settings.MailGreetingEFTUserCreateUpdateReset, mailContent.MailReceiverName);
                            mailBody += EFT_Proj.Utilities.Settings.EFTUserCreate_1;
                            // recordedBody matches the sent body except that the password slot
                            // holds eight asterisks. The mail record stores this copy, while the
                            // sent mail carries the real password.
                            recordedBody = mailBody + string.Format(EFT_Proj.Utilities.Settings.EFTUserCreateUpdate_2
                                                            , mailContent.EFTUserName, "********"
                                                                , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    ) + EFT_Proj.Utilities.Settings.MailFooterEFTUserCreateUpdate;
                            // Argument order for the shared create and update template: user name,
                            // password, who made the change, when.
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.EFTUserCreateUpdate_2
                                                            , mailContent.EFTUserName, mailContent.EFTUserPassword
                                                                , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailFooterEFTUserCreateUpdate;
                            break;
                        case EFT_Proj.Utilities.MailingType.EFTUserUpdate:
                            mailSubject = EFT_Proj.Utilities.Settings.MailSubjectEFTUserUpdate;
                            mailBody = string.Format(EFT_Proj.Utilities.Settings.MailGreetingEFTUserCreateUpdateReset, mailContent.MailReceiverName);
                            mailBody += EFT_Proj.Utilities.Settings.EFTUserUpdate_1;
                            recordedBody = mailBody + string.Format(EFT_Proj.Utilities.Settings.EFTUserCreateUpdate_2
                                                            , mailContent.EFTUserName, "********"
                                                                , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    ) + EFT_Proj.Utilities.Settings.MailFooterEFTUserCreateUpdate;
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.EFTUserCreateUpdate_2
                                                            , mailContent.EFTUserName, mailContent.EFTUserPassword
                                                                , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailFooterEFTUserCreateUpdate;
                            break;
                        // The reset template has no user-name slot; its arguments are password,
                        // who made the change, when.
                        case EFT_Proj.Utilities.MailingType.EFTUserPasswordReset:
                            mailSubject = EFT_Proj.Utilities.Settings.MailSubjectEFTUserPasswordReset;
                            mailBody = string.Format(EFT_Proj.Utilities.Settings.MailGreetingEFTUserCreateUpdateReset, mailContent.MailReceiverName);
                            mailBody += EFT_Proj.Utilities.Settings.EFTUserPasswordReset_1;
                            recordedBody = mailBody + string.Format(EFT_Proj.Utilities.Settings.EFTUserPasswordReset_2, "********"
                                                            , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    ) + EFT_Proj.Utilities.Settings.MailFooterEFTUserPasswordReset;
                            mailBody += string.Format(EFT_Proj.Utilities.Settings.EFTUserPasswordReset_2, mailContent.EFTUserPassword
                                                            , mailContent.OperationDoneBy, mailContent.OperationDateTime
                                                    );
                            mailBody += EFT_Proj.Utilities.Settings.MailFooterEFTUserPasswordReset;
                            break;
                        // Unlike the other user account types, unlock keeps the default greeting
                        // and appends fixed text that uses no model fields.
                        case EFT_Proj.Utilities.MailingType.EFTUserUnlock:
                            mailSubject = EFT_Proj.Utilities.Settings.MailSubjectEFTUserUnlock;
                            mailBody += EFT_Proj.Utilities.Settings.EFTUserUnlock;
                            break;
                    }

                    // The transfer and unlock types set no separate stored copy, so for them the
                    // stored body and the sent body are the same.
                    if (recordedBody == null)
                        recordedBody = mailBody;

                    // The record is written before sending, with the subject cut to 128 characters
                    // and the stored body to 2048. For example, a 3000-character body is stored as
                    // its first 2048 characters but sent in full. The returned id is handed to
                    // SendMail and later used to mark the record.
                    long mailID = mailerRepo.AddNewMail(mailSubject.Substring(0, Math.Min(mailSubject.Length, 128))
                                                        , recordedBody.Substring(0, Math.Min(recordedBody.Length, 2048))
                                                        , mailContent.TransectionAccountNumber
                                                        , mailContent.TransactionReceiverName
                                                        , mailContent.MailReceiverEmailAddress
                                                        , EFT_Proj.Utilities.Settings.DefaultMailSenderAddr
                                                        , DateTime.Now, senderUserId, Convert.ToByte(mailType));

                    // The full subject and body are sent, together with the receiver name and the
                    // record id.
                    bool isMailSuccess = EFTMailer.SendMail(mailSubject,
                                                           mailBody,
                                                           mailContent.MailReceiverEmailAddress,
                                                           mailContent.MailReceiverName, mailID);

                    /* record info of mail */
                    if (isMailSuccess && mailID != 0)
                    {
                        // An id of zero counts as no record and is not updated. A failed send
                        // leaves the record as it was added.
                        mailerRepo.UpdateMail(mailID, true);
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is kept, not the stack trace.
                    EFTMailLogger.DebugLog("==> Time:: " + DateTime.Now.ToString("dd-MM-yyy HH:mm:ss") + "  <===>  problem in Mail sending::: mailType: " + mailType + "  Receiver-Mail: " + mailContent.MailReceiverEmailAddress + "  Error-Message: " + ex.Message);
                }
            }
            );
        }

        /// <summary>
        /// True for the five types that the sender configuration switch controls.
        /// </summary>
        private static bool IsSenderMail(EFT_Proj.Utilities.MailingType mailType)
        {
            return mailType == EFT_Proj.Utilities.MailingType.SenderOutCredit
                || mailType == EFT_Proj.Utilities.MailingType.SenderOutDebit
                || mailType == EFT_Proj.Utilities.MailingType.SenderInCredit
                || mailType == EFT_Proj.Utilities.MailingType.SenderInRetCredit
                || mailType == EFT_Proj.Utilities.MailingType.SenderInRetDebit;
        }
        /// <summary>
        /// True for the three types that the receiver configuration switch controls.
        /// </summary>
        private static bool IsReceiverMail(EFT_Proj.Utilities.MailingType mailType)
        {
            return mailType == EFT_Proj.Utilities.MailingType.ReceiverOutCredit
                || mailType == EFT_Proj.Utilities.MailingType.ReceiverOutDebit
                || mailType == EFT_Proj.Utilities.MailingType.ReceiverInRetDebit;
        }
    }

    /// <summary>
    /// Static wrapper, so the mail code can log without holding its own logger.
    /// </summary>
    public class EFTMailLogger
    {
        /// <summary>
        /// Reflection here yields EFTMailLogger, so entries go under that logger name and follow
        /// whatever log4net configuration the application loads for it.
        /// </summary>
        private static readonly ILog MailLogger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Writes at debug level, so entries appear only when that level is enabled for this
        /// logger.
        /// </summary>
        public static void DebugLog(string message)
        {
            MailLogger.Debug(message);
        }

        /// <summary>
        /// Formatting is left to log4net, which skips it when debug output is disabled.
        /// </summary>
        public static void DebugLogFormat(string messageFormat, params object[] args)
        {
            MailLogger.DebugFormat(messageFormat, args);
        }
    }
}
