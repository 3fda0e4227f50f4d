/*
 * Tests of user and access administration driven through the admin pages: creating and editing
 * users under maker-checker approval by a second administrator, password reset and unlock with
 * mailed notices, sign-in through a directory server, role and page grants, the action log, the
 * branch user list and the core-banking password settings. Helpers create users on the admin
 * session, approve them as admin2 and read the generated password from the mail sent to the user.
 * Database state is checked and set through Browser.Sql, and names made from the clock keep runs
 * from colliding.
 */
using System;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using EFT_Proj.Utilities;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // The administration of users and access (Admin pages), driven through the running site.
    public class UserAdminTests
    {
        /// <summary>
        /// UniqueID prefix of controls inside the master page's MainContent placeholder, which form
        /// posts must use as field names.
        /// </summary>
        const string M = "ctl00$MainContent$";

        /// <summary>
        /// The tick count's tail after its ninth digit makes each name unique across runs.
        /// </summary>
        static string NewName(string prefix) { return prefix + DateTime.Now.Ticks.ToString().Substring(9); }

        static string MailedPassword(string address, int count = 1)
        {
            // Takes the password from the text between "Password: " and ", By:" in the mail;
            // callers pass count 2 when the wanted mail is the second sent to that address, as
            // after a reset or unlock.
            return Regex.Match(Browser.Mail(address, count), "Password: (\\S+), By:").Groups[1].Value;
        }

        // admin keys the user in on Admin/User; admin2 approves it on Admin/UserApprove.
        static Browser SaveUser(Browser admin, string name, string role, bool active, string email)
        {
            // An unticked check box is left out of the form, as a browser does.
            return admin.Get("Admin/User.aspx").Post(M + "TextBoxName", name, M + "txtFullName", name + " Full", M + "txtEmail", email,
                M + "ddlRole", role, M + "DropDownListBranch", "2", M + "txtMakeLimitBdt", "50000", M + (active ? "CheckBoxActive" : "txtEmployee"), active ? "on" : "", M + "btnAddUser", "Save");
        }

        /// <summary>
        /// Approval is done as admin2 because the administrator who keyed a user may not approve
        /// it.
        /// </summary>
        static Browser Approve(string name)
        {
            // The approval page lists pending users; selecting the row loads that user before the
            // Approve post.
            var b = new Browser().SignIn("admin2", "admin234").Get("Admin/UserApprove.aspx").SelectRow(name);
            return b.Post(M + "btnAddUser", "Approve");
        }

        static Browser FindAndSelect(Browser admin, string name)
        {
            // Searching by name first puts the user in the grid so that its row can be selected
            // for edit, reset or unlock.
            return admin.Get("Admin/User.aspx").Post(M + "txtNameSearch", name, M + "ButtonGetUser", "Find").SelectRow(name);
        }

        // A user of the role made and approved through the pages; gives the password mailed on approval.
        internal static string ApprovedUser(string name, string role = "2")
        {
            // Each created user is active, in branch 2, with a mail address on localhost where its
            // password mail can be read back.
            SaveUser(new Browser().SignIn("admin", "admin123"), name, role, true, name + "@localhost");
            Assert.Contains(name + " user creation / modification approved.", Message(Approve(name)));
            // The password is first known only from the approval mail, so it is read back from
            // there.
            return MailedPassword(name + "@localhost");
        }

        [Fact]
        public void NewUserIsPendingUntilASecondAdministratorApprovesAndSignsInWithTheMailedPassword()
        {
            var name = NewName("nu");
            var admin = new Browser().SignIn("admin", "admin123");
            // A save without an email address is refused with its own message before anything is
            // stored.
            Assert.Equal("Email Address Required.", Message(SaveUser(admin, name, "2", true, "")));
            Assert.Equal(name + " user created / updated.", Message(SaveUser(admin, name, "2", true, name + "@localhost")));
            // After the save the user's ActivityStatus is 10, and it cannot sign in until
            // approved.
            Assert.Equal("10", Browser.Sql("SELECT ActivityStatus FROM UserEFT WHERE Name = '" + name + "';"));
            Assert.Equal("/Login.aspx", new Browser().SignIn(name, "anything1").Path);

            admin.Post(M + "txtNameSearch", name, M + "ButtonGetUser", "Find");
            Assert.Contains(name + "@localhost", admin.Html);
            // The administrator who keyed the user gets a refusal when trying to approve it.
            admin.Get("Admin/UserApprove.aspx").SelectRow(name);
            Assert.Equal("You cannot approve this user", Message(admin));

            Assert.Contains(name + " user creation / modification approved.", Message(Approve(name)));
            var password = MailedPassword(name + "@localhost");
            // The password mailed on approval is 15 characters long.
            Assert.Equal(15, password.Length);
            Assert.Contains("Subject: EFT user created", Browser.Mail(name + "@localhost"));
            Assert.Equal("/About170.aspx", new Browser().SignIn(name, password).Path);
        }

        [Fact]
        public void InactiveUserAndChangesAreListedForApprovalAndTakeEffectWhenApproved()
        {
            var name = NewName("in");
            // An inactive user, saved with the active box left out of the form, still goes to the
            // approval list, and approval sets its ActivityStatus to 1.
            var admin = SaveUser(new Browser().SignIn("admin", "admin123"), name, "2", false, name + "@localhost");
            Assert.Contains(name, new Browser().SignIn("admin2", "admin234").Get("Admin/UserApprove.aspx").Html);
            Approve(name);
            Assert.Equal("1", Browser.Sql("SELECT ActivityStatus FROM UserEFT WHERE Name = '" + name + "';"));

            var active = NewName("ed");
            var password = ApprovedUser(active);
            admin = FindAndSelect(new Browser().SignIn("admin", "admin123"), active);
            // Only the full name changes; the row takes ActivityStatus 21 with the new name
            // already stored while the change awaits approval.
            admin.Post(M + "txtFullName", "Changed Name", M + "btnAddUser", "Save");
            Assert.Equal("21|Changed Name", Browser.Sql("SELECT ActivityStatus, FullName FROM UserEFT WHERE Name = '" + active + "';"));
            // Selecting a user with a change pending gives a pending-status message instead of
            // opening it for edit.
            Assert.Equal("This user is in pending status.", Message(FindAndSelect(admin, active)));
            Approve(active);
            // After the change is approved the password from the creation mail is refused.
            Assert.Equal("/Login.aspx", new Browser().SignIn(active, password).Path);
        }

        [Fact]
        public void ApprovedPasswordResetMailsANewPasswordThatMustBeChangedAtSignIn()
        {
            var name = NewName("rs");
            var old = ApprovedUser(name);
            // The reset takes the old password away at once, before any approval.
            var admin = FindAndSelect(new Browser().SignIn("admin", "admin123"), name).Post(M + "btnReset", "Reset password");
            Assert.Equal("Password reset request successful.", Message(admin));
            Assert.Equal("/Login.aspx", new Browser().SignIn(name, old).Path);

            Approve(name);
            // Approving the reset sends a second mail with the new password, and signing in with
            // it lands on ChPass.aspx to force a change.
            var b = new Browser().SignIn(name, MailedPassword(name + "@localhost", 2));
            Assert.Equal("/ChPass.aspx", b.Path);
        }

        [Fact]
        public void LockedUserIsRefusedUntilUnlockedAndReceivesTheUnlockMail()
        {
            var name = NewName("lk");
            var password = ApprovedUser(name);
            // Five failed sign-ins in a row lock the profile, after which even the right password
            // gets the locked message.
            for (int i = 0; i < 5; i++) new Browser().SignIn(name, "wrong" + i);
            Assert.Contains("locked", new Browser().SignIn(name, password).Html);

            // Unlocking sends the user a second mail, the unlock notice, and the original password
            // works again.
            var admin = FindAndSelect(new Browser().SignIn("admin", "admin123"), name).Post(M + "btnUnlock", "Unlock");
            Assert.Equal("Profile unlocked.", Message(admin));
            Assert.Contains("Subject: EFT user unlocked", Browser.Mail(name + "@localhost", 2));
            Assert.Equal("/About170.aspx", new Browser().SignIn(name, password).Path);
        }

        // With ADServer set, Login binds to the directory that run.sh serves (conf/directory.ldif) and then needs the user in UserEFT.
        [Fact]
        public void WithADServerSetSignInTakesTheDirectoryPasswordOfAListedUserOnly()
        {
            // The directory entry's distinguished name is used as the EFT user name, so the user
            // is both in the directory and in UserEFT.
            const string dn = "uid=ldapuser,ou=people,dc=eft,dc=local";
            // A row with this name from an earlier run is renamed by appending its UserID, so a
            // new user with the same name can be saved.
            Browser.Sql("UPDATE UserEFT SET Name = Name || UserID WHERE Name = '" + dn + "';"); // left by an earlier run
            var email = NewName("ld") + "@localhost";
            SaveUser(new Browser().SignIn("admin", "admin123"), dn, "2", true, email);
            Assert.Contains(dn + " user creation / modification approved.", Message(Approve(dn)));
            // The password generated on approval is kept to show it is refused while the directory
            // decides and accepted after.
            var stored = MailedPassword(email);

            // Web.config is rewritten in place to point ADServer at the local directory, and the
            // shipped text is restored in finally.
            var config = Browser.RunFile("../src/Web.config");
            var shipped = File.ReadAllText(config);
            try
            {
                File.WriteAllText(config, shipped.Replace("\"ADServer\" value=\"\"", "\"ADServer\" value=\"127.0.0.1:3389\""));
                Thread.Sleep(3000); // the site restarts on the changed Web.config
                // With a directory set, the directory password signs in, the stored EFT password
                // is rejected by the directory bind, and a directory user with no UserEFT row gets
                // User Not Found.
                Assert.Equal("/About170.aspx", new Browser().SignIn(dn, "ldap123").Path);
                Assert.Contains("The supplied credential is invalid.", new Browser().SignIn(dn, stored).Html);
                Assert.Contains("User Not Found", new Browser().SignIn("uid=diruser,ou=people,dc=eft,dc=local", "dir123").Html);
            }
            finally
            {
                File.WriteAllText(config, shipped);
                Thread.Sleep(3000);
            }
            // Back on the shipped config, the directory password fails and the stored one works
            // again.
            Assert.Equal("/Login.aspx", new Browser().SignIn(dn, "ldap123").Path);
            Assert.Equal("/About170.aspx", new Browser().SignIn(dn, stored).Path);
        }

        [Fact]
        public void UserListIsPrintedForABranch()
        {
            // The report for branch 2 lists users of that branch only; maker1 is in it and admin2
            // is not.
            var b = new Browser().SignIn("admin", "admin123").Get("Admin/User.aspx").Post(M + "ddlBranchReport", "2", M + "ButtonUserReport", "Print");
            Assert.Contains("User List", b.Html);
            Assert.Contains("maker1@localhost", b.Html);
            Assert.DoesNotContain("admin2@localhost", b.Html);
        }

        [Fact]
        public void RoleAndPageGrantsDecideTheMenuAndTheReachablePages()
        {
            var admin = new Browser().SignIn("admin", "admin123").Get("Admin/PageManagement.aspx");
            var page = NewName("Help page ");
            // A page is added under parent 5 with a link and menu order, so it can be granted and
            // shown in the menu.
            admin.Post(M + "ddlParentPages", "5", M + "txtName", page, M + "txtLink", "/Help/Help.aspx", M + "txtOrder", "9", M + "btnAdd", "Add");
            Assert.Equal("Add: Successful.", Message(admin));

            var role = NewName("Viewer");
            var tree = admin.Get("Admin/RoleManagement.aspx").Html;
            // The tree's checkbox names are found by the label that follows them, giving the form
            // fields for the new page and for Action Log.
            string box = Regex.Match(tree, "name=\"(ctl00_MainContent_TreeView1_cs_\\d+_\\d+)\" type=\"checkbox\" /><span[^>]*>" + page + "<").Groups[1].Value;
            string actionLog = Regex.Match(tree, "name=\"(ctl00_MainContent_TreeView1_cs_\\d+_\\d+)\" type=\"checkbox\" /><span[^>]*>Action Log<").Groups[1].Value;
            // The role drop-down is posted back at 0 before the save, and the new role is saved
            // with both boxes ticked.
            admin.PostBack(M + "ddlRole", "", M + "ddlRole", "0")
                .Post(M + "ddlRole", "0", M + "txtRoleName", role, box, "on", actionLog, "on", M + "btnAdd", "Save");
            Assert.Equal(role + " Role added.", Message(admin));
            // The new role's id is read from the database so that a user can be created in it.
            var roleId = Browser.Sql("SELECT RoleID FROM Role WHERE RoleName = '" + role + "';");

            var name = NewName("rl");
            var password = ApprovedUser(name, roleId);
            var user = new Browser().SignIn(name, password);
            // The user's menu holds exactly the granted entries, so a page outside the role is
            // neither listed nor reachable.
            Assert.Contains(page, user.Html);
            Assert.Contains("/Admin/ActionLogPage.aspx", user.Html);
            Assert.DoesNotContain("/Outward/Monitor.aspx", user.Html);
            Assert.Equal("/Admin/ActionLogPage.aspx", user.Get("Admin/ActionLogPage.aspx").Path);
            Assert.Equal("/UnAuthorized.aspx", user.Get("Admin/User.aspx").Path);

            admin = new Browser().SignIn("admin", "admin123").Get("Admin/RoleManagement.aspx").PostBack(M + "ddlRole", "", M + "ddlRole", roleId);
            // Reloading the role shows its Action Log grant as checked.
            Assert.Contains("checked", Regex.Match(admin.Html, "<input name=\"" + actionLog + "\"[^>]*>").Value);
            // Only the new page's box is posted, and an unticked box is absent from the form, so
            // this save removes the Action Log grant.
            admin.Post(M + "ddlRole", roleId, box, "on", M + "btnAdd", "Save");
            Assert.Equal(role + " Role updated.", Message(admin));
            // The page is renamed so the menu text can be checked after the grant change.
            admin.Get("Admin/PageManagement.aspx").SelectRow(page)
                .Post(M + "txtName", page + " renamed", M + "btnEdit", "Save");
            Assert.Equal("Edit: Successful.", Message(admin));

            // A fresh sign-in reflects both changes: the menu shows the new name and Action Log is
            // now refused.
            user = new Browser().SignIn(name, password);
            Assert.Contains(page + " renamed", user.Html);
            Assert.Equal("/UnAuthorized.aspx", user.Get("Admin/ActionLogPage.aspx").Path);
        }

        [Fact]
        public void AuditLogListsTheSignInsAndUserChangesOfTheRangeBranchAndUser()
        {
            var name = NewName("al");
            ApprovedUser(name);
            // The report dates are entered as dd/MM/yyyy, and today is used for both ends of the
            // range.
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            // The user list on the log page depends on the branch, so the branch is posted back
            // before the filters are filled in.
            var b = new Browser().SignIn("admin", "admin123").Get("Admin/ActionLogPage.aspx").PostBack(M + "ddlBranch", "", M + "ddlBranch", "1");
            // Type -1 shows every action type for admin today, so the user creation and sign-ins
            // appear, while entries of admin2 do not.
            b.Post(M + "tbFromDate", today, M + "tbToDate", today, M + "ddlUser", "admin", M + "ddlType", "-1", M + "btnGenReport", "Show");
            Assert.Contains("Add: Name:" + name + ",", b.Html);
            Assert.Contains("Logged-in From IP", b.Html);
            Assert.DoesNotContain("<td>admin2</td>", b.Html);

            // Filtering by the login type leaves out the user-creation entries.
            b.Post(M + "tbFromDate", today, M + "tbToDate", today, M + "ddlUser", "admin", M + "ddlType", ((int)ActionType.User_Login).ToString(), M + "btnGenReport", "Show");
            // The query uses 40 as the login type, which must match the enum value posted; its
            // count must equal the number of entries the page reports.
            var count = Browser.Sql("SELECT COUNT(*) FROM ActionLog WHERE UserName = 'admin' AND Type = 40 AND ActionTime >= date('now', 'localtime');");
            Assert.Contains(count + " Entries Found.", b.Html);
            Assert.DoesNotContain("Add: Name:", b.Html);
        }

        [Fact]
        public void RepairCommandsUpdateStoredNamesAndAnUnknownCommandChangesNothing()
        {
            var name = NewName("Test Branch ");
            // A branch row with a fresh name is inserted directly so the repair commands have a
            // known row to act on.
            Browser.Sql("INSERT INTO OtherBranch (RoutingNo, BranchName, BankCodeFK) VALUES ('997269999', '" + name + "', '997');");
            var b = new Browser().SignIn("admin", "admin123").Get("Admin/secret.aspx");
            // The command in TextBox2 is run by posting back LinkButton1; other017 leaves the
            // stored name as it was.
            b.PostBack("LinkButton1", "", "TextBox2", "other017");
            Assert.Equal(name, Browser.Sql("SELECT BranchName FROM OtherBranch WHERE RoutingNo = '997269999';"));
            b.PostBack("LinkButton1", "", "TextBox2", "other016");
            // other016 appends " - Dhaka" to the branch name.
            Assert.Equal(name + " - Dhaka", Browser.Sql("SELECT BranchName FROM OtherBranch WHERE RoutingNo = '997269999';"));
            Browser.Sql("DELETE FROM OtherBranch WHERE RoutingNo = '997269999';");
        }

        [Fact]
        public void CoreBankingPasswordsAreStoredEncryptedFromTheirTwoHalves()
        {
            var b = new Browser().SignIn("admin", "admin123").Get("Admin/CBSSetting.aspx");
            // Each password is entered in two halves, and a save with either half empty is
            // refused.
            b.Post(M + "AuthorizerPass1", "auth", M + "AuthorizerPass2", "", M + "AuthorizerPassBtn", "Save");
            Assert.Contains("Any part of the Authorizer password can't be empty.", b.Html);
            b.Post(M + "InputerPass1", "inp", M + "InputerPass2", "uter42", M + "InputerPassBtn", "Save");
            Assert.Contains("Inputer password successfully updated.", b.Html);
            // The value stored in EFTSetting is Base64 of the AES encryption of the two halves
            // joined, readable only with the DALSettings key and IV.
            var stored = Browser.Sql("SELECT Value FROM EFTSetting WHERE Name = 'CBSInputerPass';");
            Assert.Equal("inputer42", AESEncrypter.Decrypt(Convert.FromBase64String(stored), DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV));
        }
    }
}
