/*
 * Browser-level checks of sign-in, sign-out, role-based page access, single-session enforcement,
 * the password policy and the switch that stops logins, run against the live site. Each Browser
 * instance keeps its own session, so creating a new one stands for a separate client; a test reads
 * Path as the page it ended on and Html as that page's markup.
 */
using Xunit;

namespace EFT_Proj.Tests
{
    // Drives the site started by ./run.sh (.ci/run starts it on a fresh database) as a browser would.
    public class SiteTests
    {
        [Fact]
        public void AdministratorSignsInToHomePageWithBankUserAndMenu()
        {
            // A successful sign-in ends on About170.aspx, whose markup carries the bank name, the
            // role and the menu links the role allows.
            var b = new Browser().SignIn("admin", "admin123");
            Assert.Equal("/About170.aspx", b.Path);
            Assert.Contains("Test Bank Ltd", b.Html);
            Assert.Contains("Administrator", b.Html);
            Assert.Contains("/Admin/User.aspx", b.Html);
        }

        [Fact]
        public void WrongPasswordOrEmptyUserNameStaysOnLogin()
        {
            // A wrong password and an empty user name each leave the browser on Login.aspx, each
            // with its own message.
            var b = new Browser().SignIn("admin", "not-the-password");
            Assert.Equal("/Login.aspx", b.Path);
            Assert.Contains("Invalid Password", b.Html);

            b = new Browser().SignIn("", "admin123");
            Assert.Equal("/Login.aspx", b.Path);
            Assert.Contains("User Name is required.", b.Html);
        }

        [Fact]
        public void PagesOutsideTheRoleAreRefusedAndAnonymousUsersSentToLogin()
        {
            // The maker role gets no menu link to CBSSetting, and opening it by address is
            // redirected to UnAuthorized.aspx rather than served.
            var maker = new Browser().SignIn("maker1", "maker123");
            Assert.DoesNotContain("/Admin/CBSSetting.aspx", maker.Html);
            Assert.Equal("/UnAuthorized.aspx", maker.Get("Admin/CBSSetting.aspx").Path);
            // A fresh browser has no session, so any protected page sends it to Login.aspx.
            Assert.Equal("/Login.aspx", new Browser().Get("About170.aspx").Path);
        }

        [Fact]
        public void SecondSignInOfTheSameUserEndsTheFirstSession()
        {
            var first = new Browser().SignIn("checker1", "checker123");
            var second = new Browser().SignIn("checker1", "checker123");
            // Signing the same user in from a second browser invalidates the first session, which
            // is sent back to login while the second keeps working.
            Assert.Equal("/Login.aspx", first.Get("About170.aspx").Path);
            Assert.Equal("/About170.aspx", second.Get("About170.aspx").Path);
        }

        [Fact]
        public void PasswordChangeFollowsThePolicyAndReplacesTheOldPassword()
        {
            // The leading digits of the tick count are dropped, keeping its fast-changing tail so
            // each run makes a user name not used before.
            var name = "cp" + System.DateTime.Now.Ticks.ToString().Substring(9);
            var password = UserAdminTests.ApprovedUser(name);
            var b = new Browser().SignIn(name, password).Get("ChPass.aspx");
            // A new password with no digit breaks the policy; the page answers with a message
            // mentioning numbers and does not report success.
            b.Post("ctl00$MainContent$TextBoxCurrent", password, "ctl00$MainContent$TextBoxNew1", "nodigits", "ctl00$MainContent$TextBoxNew2", "nodigits", "ctl00$MainContent$ButtonChange", "Change");
            Assert.DoesNotContain("Password Change Successful", b.Html);
            Assert.Contains("number", b.Html.ToLower());

            b.Post("ctl00$MainContent$TextBoxCurrent", password, "ctl00$MainContent$TextBoxNew1", "secret42", "ctl00$MainContent$TextBoxNew2", "secret42", "ctl00$MainContent$ButtonChange", "Change");
            Assert.Contains("Password Change Successful", b.Html);
            // Once changed, the old password is refused and the new one is accepted.
            Assert.Equal("/Login.aspx", new Browser().SignIn(name, password).Path);
            Assert.Equal("/About170.aspx", new Browser().SignIn(name, "secret42").Path);
        }

        [Fact]
        public void SignOutEndsTheSession()
        {
            var b = new Browser().SignIn("admin", "admin123").Get("Logout.aspx");
            Assert.Equal("/Login.aspx", b.Path);
            Assert.Equal("/Login.aspx", b.Get("About170.aspx").Path);
        }

        [Fact]
        public void StoppedLoginsDisableTheLoginPageWithTheMessage()
        {
            // The stop switch is on Admin/secret.aspx; its controls are posted under their bare
            // names, with no content prefix.
            var admin = new Browser().SignIn("admin", "admin123").Get("Admin/secret.aspx");
            admin.Post("TextBoxMesage", "Closed for settlement", "btnStartStop", "Stop");
            try
            {
                // While logins are stopped the login page shows the stop message and a valid
                // sign-in still stays on Login.aspx.
                var login = new Browser().Get("Login.aspx");
                Assert.Contains("Closed for settlement", login.Html);
                Assert.Equal("/Login.aspx", new Browser().SignIn("maker1", "maker123").Path);
            }
            finally
            {
                // Logins are restarted in finally so a failed assertion cannot leave the site
                // closed for every later test.
                admin.Post("btnStartStop", "Start");
            }
            Assert.Equal("/About170.aspx", new Browser().SignIn("maker1", "maker123").Path);
        }
    }
}
