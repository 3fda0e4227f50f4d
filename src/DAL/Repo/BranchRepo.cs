/*
 * Reads and writes bank, branch, zone and GL account records through the inherited DB context,
 * with Settings.GetOwnBank() deciding which branches count as the institution's own. Own branches
 * come from DB.Branches, while branches of other banks come from DB.OtherBranches, linked to a
 * bank by BankCodeFK. Bank name, routing number and short name are cached in ASP.NET application
 * state under "bank_details", which GetBankDetailFromApplication fills on first use and
 * GetAOtherBanksDict only reads. Most write methods catch exceptions and report the outcome as a
 * message string, and the GL account methods also set an out flag.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System.Data.Entity;
using System.Collections;
using System.ComponentModel.DataAnnotations.Schema;
using System.Web.UI;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DAL.Repo
{
    public class BranchRepo : RepositoryBase
    {
        /// <summary>
        /// Rowstate 0 marks an active branch, matching the 0/9 values AddOwnBranch writes. Unlike
        /// the other queries, any failure here yields null instead of an exception, so callers must
        /// check for null.
        /// </summary>
        internal IEnumerable<Branch> GetOwnActiveBranches()
        {
            try
            {
                var own = Settings.GetOwnBank();
                var branches = DB.Branches.Where(b => (b.BankCode == own && b.Rowstate == 0))
                    .OrderBy(b => b.BranchName).ToList();
                return branches;
            }
            catch (Exception)
            {
                return null;
            }
        }

        internal IEnumerable<Branch> GetOwnBranches()
        {
            var own = Settings.GetOwnBank();
            // Returns own branches in every Rowstate, active and inactive.
            var branches = DB.Branches.Where(b => (b.BankCode == own))
                .OrderBy(b => b.BranchName).ToList();
            return branches;
        }

        internal IEnumerable<BranchDetails> GetOwnBranchDetails()
        {
            var own = Settings.GetOwnBank();
            // ToList runs the query at once, and the BranchDetails projection then runs in memory,
            // lazily, each time the result is enumerated.
            var branches = DB.Branches.Where(b => (b.BankCode == own))
                .OrderBy(b => b.BranchName).ToList()
                .Select(b => new BranchDetails
                {
                    BranchName = b.BranchName,
                    RoutingNo = b.RoutingNumber
                });
            return branches;
        }



        internal IEnumerable<Branch> GetOwnBranches(string startswith)
        {
            var own = Settings.GetOwnBank();
            // Prefix match against the lowercased branch name, limited to the own bank and sorted
            // by name.
            var branches = DB.Branches.Where(b => (b.BankCode == own && b.BranchName.ToLower().StartsWith(startswith)))
                .OrderBy(b => b.BranchName).ToList();
            return branches;
        }

        /// <summary>
        /// Without application state an empty BankDetail is returned, so callers always get an
        /// object on this path.
        /// </summary>
        public BankDetail GetBankDetailFromApplication(HttpApplicationState application, string bankCode)
        {
            if (application == null)
            {
                return new BankDetail();
            }

            var bankDetails = (Dictionary<string, BankDetail>)application["bank_details"];
            // The first caller loads every bank into the shared cache, and later calls reuse it
            // without reloading, so banks added afterwards do not appear here.
            if (bankDetails == null)
            {
                bankDetails = GetBankDetail();
                application["bank_details"] = bankDetails;
            }

            // The dictionary indexer throws KeyNotFoundException when bankCode is not a cached
            // key.
            return bankDetails[bankCode];
        }

        public Dictionary<string, BankDetail> GetBankDetail()
        {
            // Builds one map entry per bank, keyed by BankCode. ToDictionary throws if two banks
            // share a code.
            var node = DB.Banks
                .Select(o => new { o.BankCode, Detail = new BankDetail() { Name = o.BankName, RoutingNo = o.DefaultRoutingNo, ShortName = o.ShortName } });
            return node.ToDictionary(bankDetail => bankDetail.BankCode, bankDetail => bankDetail.Detail); ;
        }

        public Branch GetDefaultBranch()
        {
            // Takes only the first three characters of the own bank code and throws if that code
            // is shorter. Branch code "000" marks the default branch.
            var bcode = Settings.GetOwnBank().Substring(0, 3);
            var branch = DB.Branches.Where(b => (b.BankCode == bcode && b.BranchCode == "000")).FirstOrDefault();
            return branch;
        }

        /// <summary>
        /// get a branch by id
        /// </summary>
        /// <param name="branchId"></param>
        /// <returns></returns>
        public Branch GetBranchById(long branchId)
        {
            return DB.Branches.Where(o => o.BranchId == branchId).FirstOrDefault();
        }

        /// <summary>
        /// Get all banks
        /// </summary>
        /// <returns>IEnumerable<Bank></returns>
        public IEnumerable<Bank> GetAllBanks()
        {
            return DB.Banks.OrderBy(b => b.BankCode).ToList();
        }

        /// <summary>
        /// return all banks except own bank
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Bank> GetAOtherBanks()
        {
            var own = Settings.GetOwnBank();
            // Sorted by ShortName, unlike GetAllBanks and GetOtherBank, which sort by BankCode.
            var banks = DB.Banks.Where(b => (b.BankCode != own)).OrderBy(b => b.ShortName).ToList();
            return banks;
        }

        public Dictionary<string, BankDetail> GetAOtherBanksDict(Page dummy)
        {
            // Returns the whole cached map, own bank included, or null if
            // GetBankDetailFromApplication has not yet filled application state.
            var bankDetails = (Dictionary<string, BankDetail>)dummy.Application["bank_details"];
            return bankDetails;
        }

        public IEnumerable<Bank> GetOtherBank()
        {
            return DB.Banks.OrderBy(b => b.BankCode).ToList();
        }

        internal IEnumerable<OtherBranch> GetBranchesByBank(string bankCode)
        {
            var branches = DB.OtherBranches.Where(b => (b.BankCodeFK == bankCode)).OrderBy(b => b.BranchName).ToList();
            return branches;
        }

        public IEnumerable<BranchDetails> GetBranchDetailsByBank(string bankCode)
        {
            // Same deferred in-memory projection as GetOwnBranchDetails, but over branches of
            // other banks.
            var branches = DB.OtherBranches.Where(b => (b.BankCodeFK == bankCode)).OrderBy(b => b.BranchName).ToList()
                .Select(b => new BranchDetails
                {
                    BranchName = b.BranchName,
                    RoutingNo = b.RoutingNo
                });
            return branches;
        }

        public Bank GetBankDetailsofBranch(string RoutingNo)
        {
            // Finds the other-bank branch with this routing number and returns its parent bank, or
            // null when no branch matches.
            var join = from bank in DB.Banks
                       join branch in DB.OtherBranches.Where(x => x.RoutingNo == RoutingNo) on bank.BankCode equals branch.BankCodeFK
                       select bank;
            return join.FirstOrDefault();
        }

        public Bank GetBankByRoutingNumber(string routingNumber)
        {
            // Matches only a bank's default routing number, not the routing numbers of its
            // branches.
            var bank = DB.Banks.Where(x => x.DefaultRoutingNo == routingNumber).FirstOrDefault();
            return bank;
        }

        internal string AddOtherBranch(string name, string rt, string bank)
        {
            try
            {
                // No duplicate check is made here. Any save error, including a database constraint
                // violation, comes back as the exception message.
                var DT = new OtherBranch
                {
                    BankCodeFK = bank,
                    BranchName = name,
                    RoutingNo = rt
                };
                DB.OtherBranches.Add(DT);
                SaveAll();
                return "Success";
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        internal string AddNewBank(string name, string shName, string Rt)
        {
            try
            {
                // A bank counts as existing if any one of name, short name or routing number
                // matches, not only all three together.
                var check = DB.Banks.Where(b => (b.BankName == name || b.ShortName == shName || b.DefaultRoutingNo == Rt))
                    .FirstOrDefault();
                if (check != null)
                {
                    return "Bank Already Exists";
                }
                else
                {

                    // The bank code is the first three characters of the routing number. For
                    // example, Rt "123456789" gives BankCode "123", and a routing number shorter
                    // than three characters throws, and the message is returned.
                    var DT = new Bank
                    {
                        BankCode = Rt.Substring(0, 3),
                        BankName = name,
                        ShortName = shName,
                        DefaultRoutingNo = Rt,
                        Rowstate = 0
                    };
                    DB.Banks.Add(DT);
                    SaveAll();
                    return "Success";
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// One method handles both insert (isForEdit false) and update of the branch with branchID.
        /// In both cases the routing number is split into its parts.
        /// </summary>
        internal string AddOwnBranch(string name, string nameShort, string routingNo, string priCode, bool isActive, string account, bool isForEdit, long branchID, bool isADBranch)
        {
            try
            {
                if (!isForEdit)
                {
                    // Only the same name together with the same routing number counts as a
                    // duplicate, so a reused routing number under another name is accepted.
                    var branch = DB.Branches.Where(b => (b.BranchName == name && b.RoutingNumber == routingNo)).FirstOrDefault();
                    if (branch != null)
                    {
                        return "Branch Already Exists";
                    }
                    else
                    {
                        // The routing number must have at least nine characters. For "123456789",
                        // BankCode is "123", DistrictId "45", BranchCode "678" and CheckDigit "9".
                        // A shorter value throws, and its message is returned. Inactive branches
                        // get Rowstate 9.
                        var DT = new Branch
                        {
                            BankCode = routingNo.Substring(0, 3),
                            DistrictId = routingNo.Substring(3, 2),
                            BranchCode = routingNo.Substring(5, 3),
                            CheckDigit = routingNo.Substring(8, 1),
                            RoutingNumber = routingNo,
                            BranchName = name,
                            BranchShortName = nameShort,
                            PrivateBranchCode = priCode,
                            GLAccount= account,
                            IsAdBranch = isADBranch,
                            Rowstate = isActive ? 0 : 9
                        };
                        DB.Branches.Add(DT);
                        SaveAll();
                        return "Success";
                    }
                }
                else
                {
                    // Edits load the tracked entity by id and overwrite every field, so SaveAll
                    // persists the changes without an explicit Add.
                    var branch = DB.Branches.Where(b => (b.BranchId == branchID)).FirstOrDefault();
                    if (branch != null)
                    {
                        branch.BankCode = routingNo.Substring(0, 3);
                        branch.DistrictId = routingNo.Substring(3, 2);
                        branch.BranchCode = routingNo.Substring(5, 3);
                        branch.CheckDigit = routingNo.Substring(8, 1);
                        branch.BranchName = name;
                        branch.BranchShortName = nameShort;
                        branch.PrivateBranchCode = priCode;
                        branch.RoutingNumber = routingNo;
                        branch.GLAccount = account;
                        branch.Rowstate = isActive ? 0 : 9;
                        branch.IsAdBranch = isADBranch;
                        SaveAll();
                        return "Success";
                    }
                    else
                    {
                        return "Branch Not Found.";
                    }
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// false returns every zone and true returns the zones with no operating branch.
        /// </summary>
        internal IEnumerable<Zone> GetDistrict(bool unassigned)
        {
            // The OR short-circuits, so unassigned == false keeps every zone and true keeps only
            // zones whose OperatingBranchId is null.
            var districts = DB.Zones
                .Where(d => (!unassigned || d.OperatingBranchId == null)).ToList();
            return districts;
        }

        internal bool UpdateZone(List<int> distIds, long p)
        {
            try
            {
                // Loads all zones and assigns branch p only to those listed in distIds. Zones not
                // listed keep their current branch, and unknown ids are ignored.
                var dists = GetDistrict(false);
                foreach(var dist in dists)
                {
                    if (distIds.Contains(dist.Id))
                    {
                        dist.OperatingBranchId = p;
                    }
                }
                SaveAll();
                return true;
            }
            catch
            {
                return false;
            }
        }

        public GlAccount GetGlAccByRtCurrencyAndTnxTye(string branchRt, int currency, int tnxType)
        {
            // A GL account is identified by the triple of routing number, currency code and
            // account type, and the first match is returned.
            var glAcc = DB.GlAccounts.Where(x =>
                x.RoutingNumber == branchRt && x.CurrencyCode == currency && x.GlAccountType == tnxType)
                .FirstOrDefault();

            return glAcc;
        }

        public string AddGlAccount(string branchRt, int currency, int tnxType, string accountNumber, string companyId, out bool isSuccess)
        {
            // isSuccess starts true and is set false on every failure path, including a caught
            // exception.
            isSuccess = true;

            try
            {
                // Refuses to add a second account for the same routing number, currency and type
                // triple.
                if (GetGlAccByRtCurrencyAndTnxTye(branchRt, currency, tnxType) != null)
                {
                    isSuccess = false;
                    return "Gl Account already exists for the selected Branch, Currency and Tnx-Type!";
                }

                // Convert.ToByte throws OverflowException for values outside 0–255. The exception
                // is caught below, so the result is an "ERROR: " message with isSuccess false.
                var glAccount = new GlAccount()
                {
                    RoutingNumber = branchRt,
                    CurrencyCode = Convert.ToByte(currency),
                    GlAccountType = Convert.ToByte(tnxType),
                    GlAccountNumber = accountNumber,
                    CompanyId = companyId
                };

                DB.GlAccounts.Add(glAccount);
                // Saves through DB.SaveChanges directly rather than the SaveAll used by the bank
                // and branch methods.
                DB.SaveChanges();

                return "Gl Account successfully added.";
            }
            catch (Exception e)
            {
                isSuccess = false;
                return "ERROR: " + e.Message;
            }
        }

        public string UpdateGlAccount(string branchRt, int currency, int tnxType, string accountNumber, string companyId, out bool isSuccess)
        {
            isSuccess = true;

            try
            {
                // Only the account number and company id can change. To change the routing number,
                // currency or type, delete the account and add it again.
                var gl = GetGlAccByRtCurrencyAndTnxTye(branchRt, currency, tnxType);

                if (gl == null)
                {
                    isSuccess = false;
                    return "No information found for the selected Branch, Currency and Tnx-Type!";
                }

                gl.GlAccountNumber = accountNumber;
                gl.CompanyId = companyId;
                DB.SaveChanges();

                return "Gl Account successfully updated.";
            }
            catch (Exception e)
            {
                isSuccess = false;
                return "ERROR: " + e.Message;
            }
        }

        public IEnumerable<GlAccount> GetGlAccountByRtAndCurrency(string searchRt, int searchCurrency)
        {
            // Returns every account type for the branch and currency, as a list that may be empty.
            var gls = DB.GlAccounts.Where(x => x.RoutingNumber == searchRt && x.CurrencyCode == searchCurrency).ToList();

            return gls;
        }

        public string DeleteGlAccByRtCurrencyAndTnxTye(string branchRt, int currency, int tnxType, out bool isSuccess)
        {
            isSuccess = true;

            try
            {
                // Looks up the same triple used by add and update, so a delete removes at most one
                // account.
                var gl = GetGlAccByRtCurrencyAndTnxTye(branchRt, currency, tnxType);

                if (gl == null)
                {
                    isSuccess = false;
                    return "Item not found.";
                }

                DB.GlAccounts.Remove(gl);
                DB.SaveChanges();

                return "Item successfully deleted.";
            }
            catch (Exception e)
            {
                isSuccess = false;
                return "ERROR: " + e.Message;
            }
        }
    }
}
