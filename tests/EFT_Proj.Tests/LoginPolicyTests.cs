/*
 * Calls the user repository directly, with no web pages. Each test gets the fresh database that
 * Database builds, and the constructor sets a password policy of three login attempts, which the
 * tests count failures against.
 */
using Commlink.Security;
using Commlink.Security.CustomTypes;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using Xunit;

namespace EFT_Proj.Tests
{
    public class LoginPolicyTests : Database
    {
        public LoginPolicyTests()
        {
            // Runs after Database's constructor has set DataDirectory. MaxLoginAttempt 3 is the
            // limit the lock test reaches.
            Configurator.Init(new EFT_NewEntities().Database.Connection.ConnectionString, new PasswordPolicySettings
                { PasswordMinLength = 6, AllowSamePasswordAfterNoOfChanges = 2, PasswordValidityPeriodInDays = 45, PasswordCombinationPatternString = "N", MatchCriteriaAtLeast = 1, MaxLoginAttempt = 3 });
        }

        [Fact]
        public void UserIsLockedAfterMaxAttemptsUntilUnlocked()
        {
            var repo = new UserRepository();
            Assert.False(repo.CheckLogin("maker1", "maker123", "on").IsError);
            Assert.Equal(ErrorCode.Password_Invalid, repo.CheckLogin("maker1", "wrong1", "on").ErrorCode);
            Assert.Equal(ErrorCode.Password_Invalid, repo.CheckLogin("maker1", "wrong2", "on").ErrorCode);
            // The third wrong password locks the profile instead of reporting a bad password.
            Assert.Equal(ErrorCode.ProfileLocked, repo.CheckLogin("maker1", "wrong3", "on").ErrorCode);

            // Once the profile is locked, even the right password is refused until UnlockUser
            // runs.
            Assert.Equal(ErrorCode.ProfileLocked, repo.CheckLogin("maker1", "maker123", "on").ErrorCode);
            string message;
            Assert.True(repo.UnlockUser("maker1", out message));
            Assert.False(repo.CheckLogin("maker1", "maker123", "on").IsError);
        }

        [Fact]
        public void OnlyAnActiveUserIsSignedInByUserId()
        {
            int result;
            Assert.NotEqual(0, new UserRepository().CheckLogin("maker1", "maker123", out result));
            using (var db = new EFT_NewEntities())
                db.Database.ExecuteSqlCommand("UPDATE UserEFT SET ActivityStatus = 1 WHERE Name = 'maker1'");
            Assert.Equal(0, new UserRepository().CheckLogin("maker1", "maker123", out result));
            Assert.Equal(-1, result);
        }
    }
}
