/*
 * Manages users, roles, page permissions, per-currency user limits and audit entries through the
 * shared DB context, and implements the login checks. Every login path looks up a user by name
 * with ActivityStatus 0 and compares the stored password bytes with
 * DALUtilities.GetPasswordByteArray of the typed password. When a password policy is on, the check
 * is handed to UserPolicyEnforcer, which receives this repository. Writes go through either
 * DB.SaveChanges or the base SaveAll. Because all methods share one context, changes left unsaved
 * by one call, such as a delayed CreateUserEFT, are written by the next save from any method.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Linq.Expressions;
using System.Security.Cryptography;

using Commlink.Security;
using Commlink.Security.CustomTypes;
using Commlink.Security.User;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;

#endregion

namespace EFT_Proj.DAL.Repo
{
    #region Constructors

    #endregion
    /// <summary>
    /// DB and SaveAll come from RepositoryBase. The ILoginProvider role matters because CheckLogin
    /// passes this instance to UserPolicyEnforcer.
    /// </summary>
    public class UserRepository : RepositoryBase,ILoginProvider
    {
        #region Methods

        /// <summary>
        /// Adds a user only when no user has the same Name. When delayed is true the user is only
        /// added to the context, and the caller must save it later.
        /// </summary>
        public bool CreateUserEFT(UserEFT user, bool delayed = false)
        {
            // This lookup is outside the try, so it throws if two users share the name and is not
            // caught. Its result only tells whether the name is taken.
            UserEFT user1 = DB.UserEFTs.SingleOrDefault(c => c.Name == user.Name);
            // Role 5 is looked up on every call and assigned to each new user. If no such role
            // exists, Role is set to null.
            Role clientRole = DB.Roles.SingleOrDefault(o => o.RoleID == 5);
            if (user1 == null)
            {
               
                user.Role = clientRole;
                DB.UserEFTs.Add(user);
                // With delayed set, nothing is written here. A later SaveChanges or SaveAll on the
                // same context inserts the user.
                if (!delayed)
                {
                    try
                    {
                        DB.SaveChanges();
                    }
                    catch
                    {

                        // The user added above is not detached, so it stays pending in the context
                        // and a later save will try to insert it again.
                        return false;
                    }
                }
            }

            // Also returns true when the name already exists, even though nothing was added.
            // Callers cannot tell a duplicate from a successful insert.
            return true;
        }
        /// <summary>
        /// Returns a login code for an active user. forAll controls whether users with an admin
        /// role may pass.
        /// </summary>
        public LoginErrorCode LoginUser(string userName, string password, bool forAll)
        {
            // ActivityStatus must be 0. A user with any other status gets the same result as an
            // unknown name.
            var oUser = DB.UserEFTs.Where(u => u.Name == userName && u.ActivityStatus == 0).FirstOrDefault();
            if (oUser != null)
            {
                // The typed password goes through the same byte conversion that SetPassword
                // stores, and the two arrays are compared.
                if (!DALUtilities.CompareBytes(oUser.Password, DALUtilities.GetPasswordByteArray(password)))
                {
                    return LoginErrorCode.InvalidPassword;
                }
                else if (!forAll && oUser.Role.RoleName.ToLower().StartsWith("admin"))
                {
                    // When forAll is false, any user whose role name lower-cased starts with
                    // "admin" is refused with InvalidPassword, even with a correct password. For
                    // example, the role "Administrator" is refused.
                    return LoginErrorCode.InvalidPassword;

                }
                return LoginErrorCode.Success;
            }
            else
            {
                // Covers both a name that does not exist and a user whose status is not 0.
                return LoginErrorCode.UserNameNotFount;
            }
        }
        /// <summary>
        /// passwordPolicy picks the path. "off" does a plain comparison here; any other value goes
        /// to UserPolicyEnforcer.
        /// </summary>
        public ResultBase CheckLogin(string pUserName, string pPassword, string passwordPolicy)
        {
            ResultBase loginResult;
            

            // The comparison is exact and case-sensitive. "on" sends true to the enforcer; any
            // other value except "off", such as "On", sends false.
            if (!passwordPolicy.Equals("off"))
            {
                // The enforcer receives this repository, so it can call back into methods such as
                // LoginUser, UpdateStatus or UpdatePassword.
                loginResult = UserPolicyEnforcer.CheckAndValidateLogin(this, pUserName, pPassword, passwordPolicy.Equals("on"));
            }
            else
            {
                int statusActive = 0;
                // Same rule as LoginUser: only users with ActivityStatus 0 can log in through this
                // path.
                var oUser = DB.UserEFTs.FirstOrDefault(u => u.Name == pUserName && u.ActivityStatus == statusActive);

                if (oUser != null)
                {
                    if (DALUtilities.CompareBytes(oUser.Password, DALUtilities.GetPasswordByteArray(pPassword)))
                    {
                        // On success only IsError is set. ErrorCode and ErrorMessage keep their
                        // default values.
                        loginResult = new ResultBase { IsError = false };
                    }
                    else
                    {
                        loginResult = new ResultBase { ErrorCode = ErrorCode.Password_Invalid, ErrorMessage = "Invalid Password", IsError = true };
                    }
                }
                else
                {
                    // An inactive user also lands here and is reported as not found.
                    loginResult = new ResultBase { ErrorCode = ErrorCode.Username_Not_Found, ErrorMessage = "User Not Found", IsError = true };
                }
            }
            return loginResult;
        }
        /// <summary>
        /// Returns the user id on a match and 0 otherwise. userOrEmployee is 0 on success, -1 on a
        /// bad name or password and 1 when the lookup throws. Only active users (status 0) match.
        /// </summary>
        public long CheckLogin(string pUserName, string pPassword, out int userOrEmployee)
        {
            long userID =0;
            // The try covers the database query and the byte comparison. Any exception from either
            // becomes userOrEmployee 1 with id 0.
            try
            {
                UserEFT oUser = DB.UserEFTs.Where(u => u.Name == pUserName && u.ActivityStatus == 0).FirstOrDefault();
                // A missing user short-circuits before the comparison, so it gets -1 just like a
                // wrong password.
                if (oUser != null && DALUtilities.CompareBytes(oUser.Password, DALUtilities.GetPasswordByteArray(pPassword)))
                {
                    userOrEmployee = 0;
                    userID = oUser.UserID;                 
                }
                else
                {
                    userOrEmployee = -1;
                    userID = 0;
                }
            }
            catch
            {
                userOrEmployee =1;
                userID = 0;
            }
            return userID;
        }
        /// <summary>
        /// Returns null when no user has the id.
        /// </summary>
        public UserEFT GetUserByUserID(long userID)
        {
            return DB.UserEFTs.Where(u => u.UserID == userID).FirstOrDefault();
        }
        public IEnumerable<UserEFT> SearchUser(string searchParam)
        {
            // The own bank code is read once per call and used as a fixed value inside the query.
            string own = Settings.GetOwnBank();
            // searchParam is lower-cased like the fields it is matched against. Only users of the
            // own bank in branches with Rowstate 0 are returned.
            searchParam = searchParam.ToLower();
            // The term matches a substring of Name, FullName or EmployeeId. For example, "ali"
            // matches the name "Khalid" and an employee id "ALI-07". A null searchParam throws at
            // ToLower above.
            var db = DB.UserEFTs.Where(u => (u.Name.ToLower().Contains(searchParam)
              || u.FullName.ToLower().Contains(searchParam)
              || u.EmployeeId.ToLower().Contains(searchParam))
              && u.Branch.BankCode == own
              && u.Branch.Rowstate == 0);
            // The result is sorted by Name and turned into a list, so the query runs here and not
            // when the caller enumerates.
            return db.OrderBy(a => a.Name).ToList();
        }
        /// <summary>
        /// Same bank and branch Rowstate filter as SearchUser, but it matches ActivityStatus
        /// exactly.
        /// </summary>
        public IEnumerable<UserEFT> SearchUserByStatus(int status)
        {
            string own = Settings.GetOwnBank();

            var db = DB.UserEFTs.Where(u => u.ActivityStatus == status
            && u.Branch.BankCode == own
              && u.Branch.Rowstate == 0);
            return db.OrderBy(a => a.Name).ToList();
        }
        /// <summary>
        /// Takes the first user with the exact name. Uniqueness is not checked here, unlike
        /// CreateUserEFT's SingleOrDefault.
        /// </summary>
        public UserEFT GetUserByUserName(string userName)
        {
            return DB.UserEFTs.FirstOrDefault(u => u.Name == userName);
        }
        public Role getRoleByUserID(long userID)
        {
            // Only the Role navigation is projected. The result is null when the user does not
            // exist or has no role.
            return DB.UserEFTs.Where(r => r.UserID == userID).Select(r => r.Role).FirstOrDefault();
        }
        public bool DoesExistUserName(string userName)
        {
            // Matching is exact equality on Name.
            return DB.UserEFTs.Any(u => u.Name == userName);
        }
        public List<UserEFT> getAddCashUser()
        {
            try
            {
                // The role name must equal "Cash" as written.
                return DB.UserEFTs.Where(u => u.Role.RoleName.Equals("Cash")).ToList();
            }
            catch
            {
                // Any failure returns an empty list, so a database error looks the same as having
                // no such users.
                return new List<UserEFT>();
            }
        }
        /// <summary>
        /// Check whether given password matches with stored password
        /// </summary>
        /// <param name="givenPassword">Password given by user</param>
        /// <param name="storedPassword">Password stored in database</param>
        public bool DoesPasswordMatch(string givenPassword, byte[] storedPassword)
        {
            // Uses the same conversion and comparison as the login checks. The argument order
            // passed to CompareBytes is the opposite of the login methods.
            return DALUtilities.CompareBytes(DALUtilities.GetPasswordByteArray(givenPassword), storedPassword);
        }

        /// <summary>
        /// Set the password of the given user
        /// </summary>
        /// <param name="user">User whose password has to be set</param>
        /// <param name="password">Password to set</param>
        public void SetPassword(UserEFT user, string password)
        {
            // Stores the converted bytes, which is the form every login check compares against.
            user.Password = DALUtilities.GetPasswordByteArray(password);

            // Saves at once, which also writes any other changes pending in the shared context.
            DB.SaveChanges();
        }

        #endregion

        #region Users

        public IEnumerable<UserEFT> getUsers()
        {
            // Returns every user with no filter. Role and Branch are not eagerly loaded here.
            return DB.UserEFTs.ToList();
        }
        public IEnumerable<UserEFT> GetUsersDetails()
        {
            // Role and Branch are loaded in the same query, so reading them later needs no extra
            // round trips.
            return DB.UserEFTs.Include(u=> u.Role).Include(U => U.Branch).ToList ();

        }
        public List<UserEFT> getUsers(string userID)
        {


            // The argument is matched as a substring of Name. An empty string makes the condition
            // true and returns every user.
            IQueryable<UserEFT> entities = DB.UserEFTs.Where(user =>
                userID == "" ? true : user.Name.Contains(userID));

            return entities.ToList();
        }

        #endregion

        #region Roles

        public List<Role> GetRoles()
        {
            // Returns all roles with no ordering.
            return DB.Roles.ToList();
        }

        /// <summary>
        /// Adds the given pages to a role, creating the role first when no role has that name.
        /// </summary>
        public bool AddRole(string roleName, List<int> pageIntList)
        {
            try
            {
                // If a role already has this name, the pages are attached to it instead of
                // creating a duplicate role.
                var role = DB.Roles.Where(role1 => role1.RoleName == roleName).FirstOrDefault();
                if (role == null)
                {
                    // A new role is given the description "-".
                    role = new Role() { RoleName = roleName, Description = "-" };
                    DB.Roles.Add(role);
                }
                // Page ids are not checked against existing PagesInRole rows, so a page already in
                // the role is added again. An empty list adds only the role, if it is new.
                foreach (var pageID in pageIntList)
                {
                    // The link takes role.RoleID as it reads at this point, before anything is
                    // saved.
                    DB.PagesInRoles.Add(new PagesInRole() { PageID = pageID, RoleID = role.RoleID });
                }
                // The role and its page links are written by this one SaveChanges.
                DB.SaveChanges();
                return true;
            }
            catch
            {
                // Any failure, including a failed save, returns false. The added entities are not
                // removed from the context.
                return false;
            }
        }
        #endregion

        #region Pages In Roles

        public List<PagesInRole> GetPagesInRole(int roleID)
        {
            // Returns the link rows themselves, which removePagesOfRole deletes.
            return DB.PagesInRoles.Where(p => p.RoleID == roleID).ToList();
        }
        public List<int> GetPageIDsInRole(int roleID)
        {
            // Returns only the page ids of the role's links, in the order the query gives them.
            return DB.PagesInRoles.Where(p => p.RoleID == roleID).Select(i => i.PageID).ToList();
        }

        /// <summary>
        /// Deletes every page link of the role but keeps the role itself.
        /// </summary>
        internal bool removePagesOfRole(int roleID)
        {
            try
            {
                // The rows are loaded first because Remove needs tracked entities.
                var pageList = GetPagesInRole(roleID);
                foreach (var page in pageList)
                {
                    DB.PagesInRoles.Remove(page);
                }
                // SaveAll writes the removals. Any failure there lands in the catch.
                SaveAll();
                return true;
            }
            catch
            {
                // On failure, the Remove calls already made stay pending in the shared context.
                return false;
            }
        }

        #endregion

        #region User Policy

        public bool UnlockUser(string name, out string message)
        {
            // Delegates entirely to UserPolicyEnforcer. message comes back from there.
            return UserPolicyEnforcer.UnlockProfile(name, out message);
        }       

        #endregion

        #region Update User

        /// <summary>
        /// id 0 creates a user; any other id updates that user. Both paths need a limit for each of
        /// the six currencies and write an ActionLog of Type 41.
        /// </summary>
        public bool CreateUpdateUserEFT(long id, string name, byte[] password,  int roleID, long branchID, int status, string fullName, string phone, string empId, string emailAddr, string doneBy,List<UserLimitEntity> limits)
        {
            try
            {
                // Limits are matched by currency code text. If two entries share a currency, the
                // first one is used.
                var BDTLimit = limits.FirstOrDefault(a => a.Currency == Currency.BDT.ToString());
                var USDLimit = limits.FirstOrDefault(a => a.Currency == Currency.USD.ToString());
                var EURLimit = limits.FirstOrDefault(a => a.Currency == Currency.EUR.ToString());
                var JPYLimit = limits.FirstOrDefault(a => a.Currency == Currency.JPY.ToString());
                var GBPLimit = limits.FirstOrDefault(a => a.Currency == Currency.GBP.ToString());
                var CADLimit = limits.FirstOrDefault(a => a.Currency == Currency.CAD.ToString());
                // All six currencies are required. A missing one throws here, the catch returns
                // false, and nothing is changed.
                if (BDTLimit == null || USDLimit == null || EURLimit == null || JPYLimit == null || GBPLimit == null || CADLimit == null)
                {
                    throw new Exception("Limit Required");
                }
                // Zero is the marker for a new user. Any non-zero id must already exist.
                if (id == 0)
                {
                    // The password bytes are stored exactly as given. No GetPasswordByteArray
                    // conversion happens here, unlike SetPassword.
                    var oUser = new UserEFT
                    {
                        Name = name,
                        Password = password,
                        RoleID = roleID,
                        BranchID = branchID,
                        ActivityStatus = status,
                        FullName = fullName,
                        PhoneNo = phone,
                        EmployeeId = empId,
                        EmailAddress = emailAddr,
                        
                    };
                    DB.UserEFTs.Add(oUser);
                    // Setting the UserEFT navigation ties each limit to the new user, so they are
                    // inserted along with it without a known UserID.
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.BDT.ToString(),
                        CheckerLimit = BDTLimit.CheckerLimit,
                        MakerLimit = BDTLimit.MakerLimit,
                        SendLimit = BDTLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser

                    });
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.USD.ToString(),
                        CheckerLimit = USDLimit.CheckerLimit,
                        MakerLimit = USDLimit.MakerLimit,
                        SendLimit = USDLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser

                    });
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.EUR.ToString(),
                        CheckerLimit = EURLimit.CheckerLimit,
                        MakerLimit = EURLimit.MakerLimit,
                        SendLimit = EURLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser

                    });
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.JPY.ToString(),
                        CheckerLimit = JPYLimit.CheckerLimit,
                        MakerLimit = JPYLimit.MakerLimit,
                        SendLimit = JPYLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser

                    });
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.GBP.ToString(),
                        CheckerLimit = GBPLimit.CheckerLimit,
                        MakerLimit = GBPLimit.MakerLimit,
                        SendLimit = GBPLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser

                    });
                    DB.UserLimits.Add(new UserLimit()
                    {
                        Currency = Currency.CAD.ToString(),
                        CheckerLimit = CADLimit.CheckerLimit,
                        MakerLimit = CADLimit.MakerLimit,
                        SendLimit = CADLimit.SendLimit,
                        LastUpdate = DateTime.Now,
                        UserEFT = oUser,

                    });

                    // Type 41 is used for every user change in this file: add, update and both
                    // reset methods.
                    DB.ActionLogs.Add(new ActionLog()
                    {
                        ActionTime = DateTime.Now,
                        Details = $"Add: Name:{name}, Branch:{ branchID}",
                        Type = 41,
                        UserName = doneBy.subStringOurs(60)
                    });
                    // The user, the six limits and the log entry are written by this single
                    // SaveChanges.
                    DB.SaveChanges();
                    return true;
                }
                else
                {
                    // Records each changed field as "Field: old to new, " for the audit entry.
                    string changeLog = "";
                    // If no user has the id, oUser is null and the next line throws. The catch
                    // then returns false.
                    var oUser = DB.UserEFTs.SingleOrDefault(c => c.UserID == id);
                    // Name and RoleID are overwritten without a changeLog entry. The password
                    // argument is not used on this path.
                    oUser.Name = name;
                    oUser.RoleID = roleID;
                    // For example, moving from branch 3 to 7 adds "Branch: 3 to 7, " to the log.
                    if (oUser.BranchID != branchID)
                    {
                        changeLog += $"Branch: {oUser.BranchID } to {branchID}, ";
                        oUser.BranchID = branchID;
                    }
                    if (oUser.FullName != fullName)
                    {
                        changeLog += $"FullName: {oUser.FullName } to {fullName}, ";
                        oUser.FullName = fullName;
                    }
                    if (oUser.PhoneNo != phone)
                    {
                        changeLog += $"PhoneNo: {oUser.PhoneNo } to {phone}, ";
                        oUser.PhoneNo = phone;
                    }
                    if (oUser.EmployeeId != empId)
                    {
                        changeLog += $"EmployeeId: {oUser.EmployeeId } to {empId}, ";
                        oUser.EmployeeId = empId;
                    }
                    if (oUser.ActivityStatus != status)
                    {
                        changeLog += $"Status: {oUser.ActivityStatus } to {status}";
                        oUser.ActivityStatus = status;
                    }
                    if(oUser.EmailAddress != emailAddr)
                    {
                        changeLog += $"EmailAddress: {oUser.EmailAddress } to {emailAddr}, ";
                        oUser.EmailAddress = emailAddr;
                    }

                    // Existing limits are read through the user's UserLimits navigation
                    // collection, one per currency.
                    var BDTDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.BDT.ToString());
                    var USDDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.USD.ToString());
                    var EURDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.EUR.ToString());
                    var JPYDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.JPY.ToString());
                    var GBPDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.GBP.ToString());
                    var CADDB = oUser.UserLimits.FirstOrDefault(a => a.Currency == Currency.CAD.ToString());

                    // A missing row is created from the given values and logged as "New BDT Limit,
                    // ". The same pattern repeats for each currency below.
                    if (BDTDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.BDT.ToString(),
                            CheckerLimit = BDTLimit.CheckerLimit,
                            MakerLimit = BDTLimit.MakerLimit,
                            SendLimit = BDTLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New BDT Limit, ";

                    }
                    else
                    {
                        // Only fields whose values differ are written and logged. LastUpdate is
                        // not changed on these in-place edits.
                        if (BDTDB.CheckerLimit != BDTLimit.CheckerLimit)
                        {
                            changeLog += $"BDT Checker Limit {BDTDB.CheckerLimit } to {BDTLimit.CheckerLimit}, ";
                            BDTDB.CheckerLimit = BDTLimit.CheckerLimit;
                        }
                        if (BDTDB.MakerLimit != BDTLimit.MakerLimit)
                        {
                            changeLog += $"BDT Maker Limit {BDTDB.MakerLimit } to {BDTLimit.MakerLimit}, ";
                            BDTDB.MakerLimit = BDTLimit.MakerLimit;
                        }
                        if (BDTDB.SendLimit != BDTLimit.SendLimit)
                        {
                            changeLog += $"BDT Sender Limit {BDTDB.SendLimit } to {BDTLimit.SendLimit}, ";
                            BDTDB.SendLimit = BDTLimit.SendLimit;
                        }
                    }
                    // USD follows the same create-or-compare steps as BDT.
                    if (USDDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.USD.ToString(),
                            CheckerLimit = USDLimit.CheckerLimit,
                            MakerLimit = USDLimit.MakerLimit,
                            SendLimit = USDLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New USD Limit, ";

                    }
                    else
                    {
                        if (USDDB.CheckerLimit != USDLimit.CheckerLimit)
                        {
                            changeLog += $"USD Checker Limit {USDDB.CheckerLimit } to {USDLimit.CheckerLimit}, ";
                            USDDB.CheckerLimit = USDLimit.CheckerLimit;
                        }
                        if (USDDB.MakerLimit != USDLimit.MakerLimit)
                        {
                            changeLog += $"USD Maker Limit {USDDB.MakerLimit } to {USDLimit.MakerLimit}, ";
                            USDDB.MakerLimit = USDLimit.MakerLimit;
                        }
                        if (USDDB.SendLimit != USDLimit.SendLimit)
                        {
                            changeLog += $"USD Sender Limit {USDDB.SendLimit } to {USDLimit.SendLimit}, ";
                            USDDB.SendLimit = USDLimit.SendLimit;
                        }
                    }
                    // EUR follows the same create-or-compare steps as BDT.
                    if (EURDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.EUR.ToString(),
                            CheckerLimit = EURLimit.CheckerLimit,
                            MakerLimit = EURLimit.MakerLimit,
                            SendLimit = EURLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New EUR Limit, ";

                    }
                    else
                    {
                        if (EURDB.CheckerLimit != EURLimit.CheckerLimit)
                        {
                            changeLog += $"EUR Checker Limit {EURDB.CheckerLimit } to {EURLimit.CheckerLimit}, ";
                            EURDB.CheckerLimit = EURLimit.CheckerLimit;
                        }
                        if (EURDB.MakerLimit != EURLimit.MakerLimit)
                        {
                            changeLog += $"EUR Maker Limit {EURDB.MakerLimit } to {EURLimit.MakerLimit}, ";
                            EURDB.MakerLimit = EURLimit.MakerLimit;
                        }
                        if (EURDB.SendLimit != EURLimit.SendLimit)
                        {
                            changeLog += $"EUR Sender Limit {EURDB.SendLimit } to {EURLimit.SendLimit}, ";
                            EURDB.SendLimit = EURLimit.SendLimit;
                        }
                    }
                    // JPY follows the same create-or-compare steps as BDT.
                    if (JPYDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.JPY.ToString(),
                            CheckerLimit = JPYLimit.CheckerLimit,
                            MakerLimit = JPYLimit.MakerLimit,
                            SendLimit = JPYLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New JPY Limit, ";

                    }
                    else
                    {
                        if (JPYDB.CheckerLimit != JPYLimit.CheckerLimit)
                        {
                            changeLog += $"JPY Checker Limit {JPYDB.CheckerLimit } to {JPYLimit.CheckerLimit}, ";
                            JPYDB.CheckerLimit = JPYLimit.CheckerLimit;
                        }
                        if (JPYDB.MakerLimit != JPYLimit.MakerLimit)
                        {
                            changeLog += $"JPY Maker Limit {JPYDB.MakerLimit } to {JPYLimit.MakerLimit}, ";
                            JPYDB.MakerLimit = JPYLimit.MakerLimit;
                        }
                        if (JPYDB.SendLimit != JPYLimit.SendLimit)
                        {
                            changeLog += $"JPY Sender Limit {JPYDB.SendLimit } to {JPYLimit.SendLimit}, ";
                            JPYDB.SendLimit = JPYLimit.SendLimit;
                        }
                    }
                    // GBP follows the same create-or-compare steps as BDT.
                    if (GBPDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.GBP.ToString(),
                            CheckerLimit = GBPLimit.CheckerLimit,
                            MakerLimit = GBPLimit.MakerLimit,
                            SendLimit = GBPLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New GBP Limit, ";

                    }
                    else
                    {
                        if (GBPDB.CheckerLimit != GBPLimit.CheckerLimit)
                        {
                            changeLog += $"GBP Checker Limit {GBPDB.CheckerLimit } to {GBPLimit.CheckerLimit}, ";
                            GBPDB.CheckerLimit = GBPLimit.CheckerLimit;
                        }
                        if (GBPDB.MakerLimit != GBPLimit.MakerLimit)
                        {
                            changeLog += $"GBP Maker Limit {GBPDB.MakerLimit } to {GBPLimit.MakerLimit}, ";
                            GBPDB.MakerLimit = GBPLimit.MakerLimit;
                        }
                        if (GBPDB.SendLimit != GBPLimit.SendLimit)
                        {
                            changeLog += $"GBP Sender Limit {GBPDB.SendLimit } to {GBPLimit.SendLimit}, ";
                            GBPDB.SendLimit = GBPLimit.SendLimit;
                        }
                    }
                    // CAD follows the same create-or-compare steps as BDT.
                    if (CADDB == null)
                    {
                        DB.UserLimits.Add(new UserLimit
                        {
                            Currency = Currency.CAD.ToString(),
                            CheckerLimit = CADLimit.CheckerLimit,
                            MakerLimit = CADLimit.MakerLimit,
                            SendLimit = CADLimit.SendLimit,
                            LastUpdate = DateTime.Now,
                            UserEFT = oUser
                        });
                        changeLog += $"New CAD Limit, ";

                    }
                    else
                    {
                        if (CADDB.CheckerLimit != CADLimit.CheckerLimit)
                        {
                            changeLog += $"CAD Checker Limit {CADDB.CheckerLimit } to {CADLimit.CheckerLimit}, ";
                            CADDB.CheckerLimit = CADLimit.CheckerLimit;
                        }
                        if (CADDB.MakerLimit != CADLimit.MakerLimit)
                        {
                            changeLog += $"CAD Maker Limit {CADDB.MakerLimit } to {CADLimit.MakerLimit}, ";
                            CADDB.MakerLimit = CADLimit.MakerLimit;
                        }
                        if (CADDB.SendLimit != CADLimit.SendLimit)
                        {
                            changeLog += $"CAD Sender Limit {CADDB.SendLimit } to {CADLimit.SendLimit}, ";
                            CADDB.SendLimit = CADLimit.SendLimit;
                        }
                    }
                    // Written even when nothing changed. The Details text then ends in "Details:
                    // ,".
                    DB.ActionLogs.Add(new ActionLog()
                    {
                        ActionTime = DateTime.Now,
                        Details = $"Update: Name:{name}, Branch:{ branchID}, Details: {changeLog},",
                        Type = 41,
                        UserName = doneBy.subStringOurs (60)
                    });
                    // SaveAll writes the field edits, the new limits and the log entry that are
                    // pending in the context.
                    SaveAll();
                    return true;
                }
            }
            catch (Exception)
            {
                // Every failure ends as false. The exception is dropped and any pending edits stay
                // in the context.
                return false;
            }
        }

        #endregion


        public IEnumerable<UserEFT> GetUserByBranch(long branchID)
        {
            // Users of one branch, without eager loading.
            return DB.UserEFTs.Where(u => u.BranchID == branchID).ToList();
        }
        public IEnumerable<UserEFT> GetUserByBranchDetails(long branchID)
        {
            // Same branch filter, with Role and Branch loaded in the same query.
            return DB.UserEFTs.Include(u => u.Role).Include(U => U.Branch).Where(u => u.BranchID == branchID).ToList();
        }

        /// <summary>
        /// Get all pages of a role
        /// </summary>
        /// <param name="roleID">ID of the role</param>
        /// <returns>Pages in the role</returns>
        public List<string> GetPagesofRole(int roleID)
        {
            try
            {
                // Each link's page is read through the PageE navigation, and only its PageLink is
                // kept.
                var pagesInCurrentRole = DB.PagesInRoles.Where(pr => pr.RoleID == roleID).
                    Select(pr => pr.PageE.PageLink).ToList();

                return pagesInCurrentRole;
            }
            catch
            {
                // On failure the result is null rather than empty. CheckAccess then returns false
                // for it.
                return null;
            }
        }
        /// <summary>
        /// The page list arrives as object, for example the output of GetPagesofRole. It passes
        /// when any entry matches reqPage under MatchesPageLink.
        /// </summary>
        public bool CheckAccess(object pagesInCurrentRole, string reqPage)
        {
            try
            {
                // Anything other than a List<string> throws here. A null list throws in the
                // foreach below. Both land in the catch and deny access.
                List<string> pageList = (List<string>)pagesInCurrentRole;
                foreach (var item in pageList)
                {
                    if (MatchesPageLink(item, reqPage))
                    {
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Matches when pageLink ends with reqPage on a path boundary. For example,
        /// "/Admin/Users.aspx" with "Users.aspx" gives start 7, and pageLink[6] is '/', so it
        /// matches. "AdminUsers.aspx" fails because the character before is 'n'.
        /// </summary>
        private static bool MatchesPageLink(string pageLink, string reqPage)
        {
            // The suffix test is ordinal and case-sensitive. An empty or null reqPage never
            // matches.
            if (string.IsNullOrEmpty(reqPage) || pageLink == null || !pageLink.EndsWith(reqPage, StringComparison.Ordinal))
            {
                return false;
            }
            int start = pageLink.Length - reqPage.Length;
            // An exact match, or a reqPage that itself starts with a slash or backslash, already
            // falls on a boundary.
            if (start == 0 || reqPage[0] == '/' || reqPage[0] == '\\')
            {
                return true;
            }
            // start is at least 1 here, so the character before the suffix exists.
            char before = pageLink[start - 1];
            return before == '/' || before == '\\';
        }

        internal bool UpdatePassword(UserEFT user, byte[] p)
        {
            // The bytes are stored as given. Callers must pass an already converted password.
            user.Password = p;
            SaveAll();
            return true;
        }
        internal bool UpdateStatus(UserEFT user, UserStatus status)
        {
            // The enum is stored as its int value in ActivityStatus.
            user.ActivityStatus = (int)status;
            SaveAll();
            return true;
        }
        internal bool UpdateStatusAndPassword(UserEFT user, UserStatus status, byte[] password)
        {
            // Status and password are set together and written by one SaveAll.
            user.ActivityStatus = (int)status;
            user.Password = password;
            SaveAll();
            return true;
        }
        /// <summary>
        /// Stores defaultPass as given, marks the user, audits the reset and flags the profile in
        /// UserPolicyEnforcer.
        /// </summary>
        public UserEFT ResetPassword(long userId, byte[] defaultPass,string userName)
        {
            // A missing id leaves userE null, and the next line throws. Nothing here catches it.
            var userE = DB.UserEFTs.SingleOrDefault(c => c.UserID == userId);
            userE.Password =defaultPass;
            // Statuses 21 and 11 are kept as they are. Any other status becomes 20.
            if (userE.ActivityStatus != 21 && userE.ActivityStatus != 11)
            {
                userE.ActivityStatus = 20;
            }
            // The audit entry uses the acting userName, passed through subStringOurs with 60.
            DB.ActionLogs.Add(new ActionLog()
            {
                ActionTime = DateTime.Now,
                Details = $"Password Reset: Name:{userE.Name}",
                Type = 41,
                UserName = userName.subStringOurs(60)
            });
            SaveAll();
            // Runs only after SaveAll returns, so the profile is flagged only once the reset is
            // stored.
            UserPolicyEnforcer.UpdateProfileStatus(userE.Name, UserProfileStatus.PasswordResetPending);
            return userE;
        }
        public UserEFT ResetPasswordRequest(long userId,string userName)
        {
            var userE = DB.UserEFTs.SingleOrDefault(c => c.UserID == userId);
            // Sets status 10 whatever the current status is. The password is not changed.
            userE.ActivityStatus = 10;

            // Uses the same "Password Reset" text as ResetPassword, so the two methods cannot be
            // told apart in the action log.
            DB.ActionLogs.Add(new ActionLog()
            {
                ActionTime = DateTime.Now,
                Details = $"Password Reset: Name:{userE.Name}",
                Type = 41,
                UserName = userName.subStringOurs(60)
            });
            SaveAll();
            // Sets the same pending profile status as ResetPassword.
            UserPolicyEnforcer.UpdateProfileStatus(userE.Name, UserProfileStatus.PasswordResetPending);
            return userE;
        }
        internal List<GlAccount> GetGlAccountsFromApplication(long branchId)
        {
            List<GlAccount> listGlacc;
            try
            {
                // The branch is looked up first because GL accounts are linked by RoutingNumber,
                // not by branch id.
                var branch = DB.Branches.Where(x => x.BranchId ==branchId).FirstOrDefault();
                if (branch != null)
                {
                    // Returns every GL account whose RoutingNumber equals the branch's.
                    listGlacc = DB.GlAccounts.Where(x => x.RoutingNumber == branch.RoutingNumber).ToList();
                    if (listGlacc != null)
                    {
                        return listGlacc;
                    }
                    else
                    {
                        return new List<GlAccount>();
                    }
                }
                else
                {
                    return new List<GlAccount>();
                }

            }
            catch (Exception)
            {
                // An unknown branch and a failed query both return an empty list.
                return new List<GlAccount>();
            }
        }

    }
}
