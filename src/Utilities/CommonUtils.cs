/*
 * Looks up GL accounts and currency lists. GL account queries read a list cached in session under
 * "gl_accounts", with an empty list as the fallback. Each query returns the first match by
 * currency, or by currency and account type, as the entity or as its company ID. The currency
 * helpers map the EFT Currency enum to the CBS middleware's CurrencyName and build name/value
 * lists of the allowed outward currencies from configuration.
 */
using EFT_Proj.DAL.EFTModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace EFT_Proj.Utilities
{
    public class CommonUtils
    {
        /// <summary>
        /// Evaluated again on every access; a session value of any type other than
        /// List&lt;GlAccount&gt; makes the cast throw.
        /// </summary>
        private static List<GlAccount> GlAccounts => (List<GlAccount>) HttpContext.Current.Session["gl_accounts"] ?? new List<GlAccount>();

        public static GlAccount GetGlAccount140(int currency) {
            if (GlAccounts == null) {
                return null;
            }
            return GlAccounts.FirstOrDefault(x => x.CurrencyCode == currency);
        }

        public static string GetGlCompanyId140(int currency) {
            if (GlAccounts == null) {
                return "";
            }
            // Both a missing account and a null company ID give an empty string.
            return GlAccounts.FirstOrDefault(x => x.CurrencyCode == currency)?.CompanyId ?? "";
        }

        public static GlAccount GetGlAccount170(int currency, int tnxType) {
            if (GlAccounts == null) {
                return null;
            }
            // tnxType is compared with GlAccountType, and the first account that matches both
            // conditions is returned.
            return GlAccounts.FirstOrDefault(x => x.CurrencyCode == currency && x.GlAccountType == tnxType);
        }

        public static string GetGlCompanyId170(int currency, int tnxType) {
            if (GlAccounts == null) {
                return "";
            }
            return GlAccounts.FirstOrDefault(x => x.CurrencyCode == currency && x.GlAccountType == tnxType)?.CompanyId ?? "";
        }

        public static DAL.Entities.GlAccountDetail GetAccountNumberByCurrency(int currency, Dictionary<int, DAL.Entities.GlAccountDetail> glAccounts) {
            // A currency with no entry gives null; the dictionary itself must not be null.
            return glAccounts.TryGetValue(currency, out var account) ? account : null;
        }

        public static Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName EFTToCBSCurrencyConverter(Currency eftCurr) {
            // Each of the six listed currencies maps to the CBS value of the same name; any other
            // value falls back to BDT.
            switch (eftCurr) {
                case Currency.BDT:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.BDT;
                case Currency.USD:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.USD;
                case Currency.GBP:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.GBP;
                case Currency.EUR:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.EUR;
                case Currency.JPY:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.JPY;
                case Currency.CAD:
                    return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.CAD;

            }
            return Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.BDT;

        }

        public static bool IsForeginCurrency(Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName currency) {
            return currency != Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration.CurrencyName.BDT;
        }

        public static bool IsForeginCurrency(Currency currency) {
            // Every currency except BDT counts as foreign.
            return currency != Currency.BDT;
        }

        public static List<Enum2NameValue> GetAllowedCurrencyList(bool isAdBranch) {
            // ConfigureBACH1 decides which enum supplies the candidate currencies.
            var type = Settings.ConfigureBACH1 ? typeof(CurrencyBACH1) : typeof(Currency);
            // AD branches get every enum member; other branches get the result of
            // getNameValueFromEnumInclude called with a list holding 0.
            var results = isAdBranch? DALUtilities.getNameValueFromEnum(type)
                : DALUtilities.getNameValueFromEnumInclude(type, new List<int>{0});
            var results2 = new List<Enum2NameValue>();
            foreach (var res in results){
                // Keeps only the entries whose name OutwardCurrencyList contains, in the order the
                // helper returned them.
                if (Settings.OutwardCurrencyList.Contains(res.name)){
                    results2.Add(res);
                }
            }
            return results2;
        }

        /// <summary>
        /// Matches the AD-branch path of GetAllowedCurrencyList, with no branch distinction.
        /// </summary>
        public static List<Enum2NameValue> GetAllowedCurrencyListForAPI() {
            var type = Settings.ConfigureBACH1 ? typeof(CurrencyBACH1) : typeof(Currency);
            var results = DALUtilities.getNameValueFromEnum(type);
            var results2 = new List<Enum2NameValue>();
            foreach (var res in results) {
                if (Settings.OutwardCurrencyList.Contains(res.name)) {
                    results2.Add(res);
                }
            }
            return results2;
        }
    }
}
