/*
 * Reads lookup data for an EFT application through the DB context inherited from RepositoryBase,
 * and hands it back as lists or dictionaries ready for reuse. Each method runs its query at once,
 * with ToList, ToDictionary or a foreach, so callers get loaded collections rather than deferred
 * queries. Transaction codes are filtered by SEC code through five boolean flags, each matched
 * against a column of the same name, and are projected into TransactionDetail rows.
 * GetAllowedTransactionDetailByApplication builds on GetTransactionCodesByApplicationType, running
 * one query per listed SEC code.
 */
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public class ApplicationRepository : RepositoryBase
    {
        /// <summary>
        /// Builds the map with the indexer rather than ToDictionary, so a repeated Code does not
        /// throw; the reason read last replaces the earlier one. Inactive reasons are included.
        /// </summary>
        public Dictionary<string, ReturnReason> GetReturnReasonsDictionaryByCode()
        {
            var results = DB.ReturnReasons;
            var rrs = new Dictionary<string, ReturnReason>();
            foreach (var rr in results)
            {
                rrs[rr.Code] = rr;
            }
            return rrs;
        }

        public IEnumerable<ReturnReason> GetReturnReasonsByGroup(string groupName)
        {
            // Only active reasons whose Group equals groupName exactly are returned. An unknown
            // group yields an empty list.
            return DB.ReturnReasons.Where(o => o.Group == groupName && o.IsActive).ToList();
        }

        public List<ReturnReason> GetReturnReasonsByGroupList(string groupName)
        {
            // Applies the same filter as GetReturnReasonsByGroup, but is typed as List for callers
            // that need list members.
            return DB.ReturnReasons.Where(o => o.Group == groupName && o.IsActive).ToList();
        }

        public Dictionary<int, TransactionCode> GetTransactionCodesDictionary()
        {
            // ToDictionary throws if two transaction codes share the same Code, unlike the indexer
            // loops elsewhere in this class. Inactive and return codes are included.
            return DB.TransactionCodes.ToDictionary(transactionCode => transactionCode.Code);
        }

        public Dictionary<EftSecCode, List<TransactionDetail>> GetAllowedTransactionDetailByApplication()
        {
            var org = new Dictionary<EftSecCode, List<TransactionDetail>>();
            // Only these five SEC codes get an entry in the result, even if the enum has other
            // values.
            var myEnumValues = new[] {    
            EftSecCode.ADV, 
            EftSecCode.CCD, 
            EftSecCode.CIE,
            EftSecCode.CTX, 
            EftSecCode.PPD};

            foreach (var app in myEnumValues)
            {
                // Each key gets its own database query, so this method costs five round trips.
                var transactions = GetTransactionCodesByApplicationType(app).ToList();
                org[app] = transactions;
            }
            return org;
        }

        public Dictionary<string, string> GetDistrictList()
        {
            // A repeated DistrictCode keeps the name from the last zone read.
            var districts = new Dictionary<string, string>();
            try
            {
                foreach (var zone in DB.Zones)
                {
                    districts[zone.DistrictCode] = zone.DistrictName;
                }
                return districts;
            }
            catch { return new Dictionary<string, string>(); }
        }

        public IEnumerable<TransactionCategory> GetAllTransactionCategories()
        {
            var cats = DB.TransactionCategories;
            return cats.ToList();
        }

        public string GetPasswordPolicy()
        {
            var setting = DB.EFTSettings.FirstOrDefault(a => a.Name == "PasswordPolicy");
            if (setting != null) return setting.Value;
            // Used only when no setting named PasswordPolicy exists. A row that exists with an
            // empty Value is returned as it is.
            return "6;2;45;N";
        }

        public IEnumerable<TransactionDetail> GetTransactionCodesByApplicationType(EftSecCode app)
        {
            // Exactly one flag is set for a known SEC code. The query then keeps only codes whose
            // matching Is column is true. An app value outside the five cases leaves every flag
            // false, so the result is empty.
            var isCIE = false;
            var isPPD = false;
            var isCCD = false;
            var isCTX = false;
            var isADV = false;
            switch (app)
            {
                case EftSecCode.ADV:
                    isADV = true;
                    break;
                case EftSecCode.CCD:
                    isCCD = true;
                    break;
                case EftSecCode.CIE:
                    isCIE = true;
                    break;
                case EftSecCode.CTX:
                    isCTX = true;
                    break;
                case EftSecCode.PPD:
                    isPPD = true;
                    break;
            }
            var strType = app.ToWords();
            // Return codes and inactive codes are excluded. Details joins the code name with its
            // category short name, so a code named "Payroll" in category "CR" reads "Payroll
            // (CR)".
            var results = DB.TransactionCodes.Where(o => o.IsActive && !(o.IsReturn)
                                                         &&
                                                         ((o.IsADV && isADV) || (o.IsCCD && isCCD) || (o.IsCIE && isCIE) ||
                                                          (o.IsCTX && isCTX) || (o.IsPPD && isPPD))).Select(o =>
                                                              new TransactionDetail()
                                                                  {
                                                                      Code = o.Code,
                                                                      Details =
                                                                          o.Name + " (" + o.TransactionCategory.ShortName + ")",
                                                                      Type = strType
                                                                  }).ToList();
            return results;
        }

        public IEnumerable<TransactionDetail> GetTransactionCodesByApplicationTypeNDrCr(EftSecCode app, int type)
        {
            var isCIE = false;
            var isPPD = false;
            var isCCD = false;
            var isCTX = false;
            var isADV = false;
            // A type of 0 turns the debit filter off. A type of 1 keeps debit codes only. Any
            // other value, such as 2, keeps only codes with IsDebit false.
            var isdebit = type == 1 ? true : false;
            switch (app)
            {
                case EftSecCode.ADV:
                    isADV = true;
                    break;
                case EftSecCode.CCD:
                    isCCD = true;
                    break;
                case EftSecCode.CIE:
                    isCIE = true;
                    break;
                case EftSecCode.CTX:
                    isCTX = true;
                    break;
                case EftSecCode.PPD:
                    isPPD = true;
                    break;
            }
            var strType = app.ToWords();
            var results = DB.TransactionCodes.Where(o => o.IsActive && !(o.IsReturn)
                                                         &&
                                                         ((o.IsADV && isADV) || (o.IsCCD && isCCD) || (o.IsCIE && isCIE) ||
                                                          (o.IsCTX && isCTX) || (o.IsPPD && isPPD))
                                                            && (type == 0 || o.IsDebit == isdebit))
                                                            .Select(o =>
                                                                new TransactionDetail()
                                                                    {
                                                                        Code = o.Code,
                                                                        Details =
                                                                            o.Name + " (" + o.TransactionCategory.ShortName + ")",
                                                                        Type = strType
                                                                    }).ToList();
            return results;
        }

        public IEnumerable<ChangeCode> GetNoCByGroup(string groupName)
        {
            // Active change codes whose Group equals groupName exactly; an unknown group yields an
            // empty list.
            return DB.ChangeCodes.Where(o => o.Group == groupName && o.IsActive).ToList();
        }

        public Dictionary<string, ChangeCode> GetChangeCodesDictionary()
        {
            // Keys include inactive change codes. Two rows with the same Code make ToDictionary
            // throw.
            return DB.ChangeCodes.ToDictionary(transactionCode => transactionCode.Code);
        }
    }
}
