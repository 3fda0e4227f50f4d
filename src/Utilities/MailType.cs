/*
 * Numbers six mail kinds as credit and debit pairs: outward, DDI, return.
 */
using System.Web;

namespace EFT_Proj.Utilities
{
    public enum MailType
    {
        /// <summary>
        /// Numbering starts at 1, so a default zero value matches no member.
        /// </summary>
        CreditForOutward = 1,
        DebitForOutward = 2,
        CreditForDDI = 3,
        DebitForDDI = 4,
        CreditForReturn = 5,
        DebitForReturn = 6,
    }
}
