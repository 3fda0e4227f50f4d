/*
 * Static settings shared across the application. They hold string names and tokens, a few literal
 * path and scheme fragments, and byte buffers sized for the AES key and IV that AESEncrypter
 * takes. The fields are not readonly, so any code can reassign them, and the change holds for
 * every request.
 */
namespace EFT_Proj.Utilities
{
    public class DALSettings
    {
        public static string CGATE_OWNER = "cgateowner";

        //FTP
        public static string FTP_name = "FtpUserName";
        public static string FTP_pass = "FtpPassword";
        public static string FTP_ip = "FtpIP";
        public static string FTP_pathOutward = "FtpOutEntry";
        public static string FTP_pathOutReturn = "FtpOutReturn";
        /// <summary>
        /// A scheme prefix that is placed in front of a host to form an FTP address.
        /// </summary>
        public static string FTP_ftp = "ftp://";

        //PATH   
        public static string PATH_outward = "PathOut";
        public static string PATH_out_return = "PathOutReturn";
        public static string PATH_complete = "PathComplete";
        /// <summary>
        /// A relative folder with a trailing backslash, so it can be placed directly before a file
        /// name.
        /// </summary>
        public static string PATH_out_temp = "temp\\";
        //Making Schedule
        public static string IsSaturdayOpen = "IsSaturdayOpen";
        public static string IsFridayOpen = "IsFridayOpen";
        /// <summary>
        /// UnAuthorized compares its "type" query value with this string and the next two.
        /// </summary>
        public static string IsBranchUserMakeOpen = "IsBranchUserMakeOpen";
        public static string BranchOutRetTime = "BranchOutRetTime";
        public static string BranchOutMakeEndTime = "BranchOutMakeEndTime";

        public static string CBS_Inputer_Pass = "CBSInputerPass";
        public static string CBS_Authorizer_Pass = "CBSAuthorizerPass";

        /// <summary>
        /// 32 bytes is the AES-256 key length and 16 bytes is the AES block and IV length, both
        /// sizes that AesManaged accepts.
        /// </summary>
        public static byte[] CBS_AES_Key = new byte[32];

        public static byte[] CBS_AES_IV = new byte[16];
               
    }
}
