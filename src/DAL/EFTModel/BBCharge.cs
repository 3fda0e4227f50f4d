/*
 * Charge settings that start at ActivationDate: a charge, a combined charge-and-VAT amount and a
 * VAT percentage, all decimal.
 */
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public class BBCharge
    {
        public System.DateTime ActivationDate { get; set; }
        public decimal BBChargeAndVat { get; set; }
        public decimal BachCharge { get; set; }
        public decimal VatInPercent { get; set; }
    }
}
