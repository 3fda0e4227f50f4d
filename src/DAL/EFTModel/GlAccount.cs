/*
 * GL account entry per routing number. Its account type and currency are stored as byte codes,
 * which the two Str properties turn into GLAccTxnType and Currency names.
 */
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public class GlAccount
    {
        public string CurrencyCodeStr { get { return ((Currency)CurrencyCode).ToString(); } }
        public string GlAccountTypeStr { get { return ((GLAccTxnType)GlAccountType).ToString(); } }
        public string RoutingNumber { get; set; }
        public byte GlAccountType { get; set; }
        public byte CurrencyCode { get; set; }
        public string GlAccountNumber { get; set; }
        public string CompanyId { get; set; }
    }
}
