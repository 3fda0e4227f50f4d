/*
 * Holds one outgoing entry row with receiver and sender details, amounts, advice number and
 * status, together with a CBS check result in IsValidForCBS and ErrorMessage.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public  class EdrOutExcel
    {
        public string ReceivingBankRt { get; set; }
        public string DfiAccountNumber { get; set; }
        public string ReceiverId { get; set; }
        public string ReceiverName { get; set; }
        public string ReceiverBranchName { get; set; }
        public string PaymentInfo { get; set; }
        public int TransactionCode { get; set; }
        public double AmountDr { get; set; }
        public double AmountCr { get; set; }
        public int Status { get; set; }
        public int AdviceNo { get; set; }
        public string SenderName { get; set; }
        public string SenderNameCBS { get; set; }
        public string SenderAcc { get; set; }
        public string SenderBalance { get; set; }
        public string StatusStr
        {
            get
            {
                // Codes up to 100 are read as EDROutStatus and larger ones as DDIOutStatus, so 100
                // prints an EDROutStatus name and 101 a DDIOutStatus name, or digits when the
                // chosen enum has no such member.
                return Status <= 100 ? ((EDROutStatus)Status).ToString() : ((DDIOutStatus)Status).ToString();
            }
        }
        public bool IsValidForCBS { get; set; }
        public string ErrorMessage { get; set; }

        public string SenderEmail { get; set; }
        public string ReceiverEmail { get; set; }
    }
}
