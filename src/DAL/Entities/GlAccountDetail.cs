namespace EFT_Proj.DAL.Entities
{
    /// <summary>
    /// GlAccountDetail
    /// </summary>
    public class GlAccountDetail
    {
        /// <summary>
        /// RoutingNo
        /// </summary>
        public string RoutingNo { get; set; }
        /// <summary>
        /// AccountType
        /// </summary>
        public int AccountType { get; set; }

        /// <summary>
        /// AccountNumber
        /// </summary>
        public string AccountNumber { get; set; }
        /// <summary>
        /// CompanyId
        /// </summary>
        public string CompanyId { get; set; }

        /// <summary>
        /// To string
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
          // RoutingNo must be non-null and at least three characters, or Substring throws; a null
          // AccountNumber concatenates as empty. Example: "12345" with "021000021" gives
          // "12345-021".
          return  AccountNumber + "-" + RoutingNo.Substring(0, 3);
        }
    }
}
