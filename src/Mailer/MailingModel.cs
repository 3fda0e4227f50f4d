/*
 * Carries the values one notification mail needs: transfer details, the receiver's address and
 * account, and fields for user account mails. The copy constructor duplicates the fourteen
 * transfer and receiver properties and leaves EFTUserName, EFTUserPassword, OperationDoneBy and
 * OperationDateTime null. This gives a separate instance whose values the mail task can change
 * without touching the original.
 */
using System;

namespace EFT_Proj.Mailer
{
    public class MailingModel
    {

        public MailingModel() { }

        public MailingModel(MailingModel copyModel)
        {
            this.TransectionAccountNumber = copyModel.TransectionAccountNumber;
            this.MailReceiverAccountNumber = copyModel.MailReceiverAccountNumber;
            this.MailReceiverName = copyModel.MailReceiverName;
            this.TransactionReceiverName = copyModel.TransactionReceiverName;
            this.MailReceiverEmailAddress = copyModel.MailReceiverEmailAddress;
            this.BankName = copyModel.BankName;
            this.TransactionId = copyModel.TransactionId;
            this.Originator = copyModel.Originator;
            this.BranchName = copyModel.BranchName;
            this.TransactionReference = copyModel.TransactionReference;
            this.InitiationDate = copyModel.InitiationDate;
            this.TransactionAmount = copyModel.TransactionAmount;
            this.TransactionCurrency = copyModel.TransactionCurrency;
            this.TransactionPaymentInfo = copyModel.TransactionPaymentInfo;
        }

        public string TransectionAccountNumber { get; set; }
        /// <summary>
        /// The mail task replaces this value in place with its masked form. When set, it must have
        /// at least seven characters, or the mail is dropped.
        /// </summary>
        public string MailReceiverAccountNumber { get; set; }
        public string MailReceiverName { get; set; }
        public string TransactionReceiverName { get; set; }
        public string MailReceiverEmailAddress { get; set; }
        public string BankName { get; set; }
        public string TransactionId { get; set; }
        public string Originator { get; set; }
        public string BranchName { get; set; }
        public string TransactionReference { get; set; }
        public DateTime InitiationDate { get; set; }
        /// <summary>
        /// Truncated to two decimals when the mail is formatted.
        /// </summary>
        public Double TransactionAmount { get; set; }
        /// <summary>
        /// A numeric code that is cast to the Currency enum for display.
        /// </summary>
        public int TransactionCurrency { get; set; }
        public string TransactionPaymentInfo { get; set; }
        public string EFTUserName { get; set; }
        public string EFTUserPassword { get; set; }
        public string OperationDoneBy { get; set; }
        /// <summary>
        /// A plain string, put into the templates as given.
        /// </summary>
        public string OperationDateTime { get; set; }
    }
}
