/*
 * Holds the short JSON property names shared by the code that reads and writes request payloads,
 * so both sides use the same keys. Every key is a public static string. The two aliases at the end
 * reuse existing keys rather than adding new ones.
 */
namespace EFT_Proj.Helper
{
    public class JsonKeys
    {
        public JsonKeys()
        {
        }

        public static string Isvalidate = "isVal";
        public static string EdroutItems = "outItems";
        public static string EffEntryDate = "entDate";
        public static string Currency = "currency";
        public static string EftApplicationType = "appType";
        public static string ServiceClass = "serClass";
        public static string CompanyId = "comId";
        public static string CompanyName = "comName";
        public static string BatchDesc = "batDesc";
        public static string DiscData = "discData";
        public static string MakerUserName = "makerUsrName";
        public static string MakerPassword = "makerPass";
        public static string CheckerUserName = "checkerUsrName";
        public static string CheckerPassword = "checkerPass";
        public static string SenderAcc = "senderAcc";
        public static string SenderName = "senderName";
        public static string PaymentInfo = "paymentInfo";
        public static string SenderEmail = "senderEmail";
        public static string ReceiverBranchCode = "rcvBranchCode";
        public static string TransactionCode = "transCode";
        public static string Amount = "amount";
        public static string ReceiverAccNum = "rcvAccNum";
        public static string ReceiverId = "rcvId";
        public static string ReceiverName = "rcvName";
        public static string ReceiverEmail = "recEmail";
        public static string FtNo = "ftNo";
        /// <summary>
        /// Static fields are set in the order they are written, so this alias gets "rcvAccNum" and
        /// matches ReceiverAccNum.
        /// </summary>
        public static string DfiAccountNumber = ReceiverAccNum;
        public static string ReceiverBranch = "rcvBranchName";
        /// <summary>
        /// Declared after ReceiverBranchCode, so it holds "rcvBranchCode" and not null; both names
        /// read the same JSON property.
        /// </summary>
        public static string ReceiverRoutingNum = ReceiverBranchCode;
    }
}
