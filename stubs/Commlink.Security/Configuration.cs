// Stand-in for the maker's login-policy library (Commlink.Security): provider contract, policy and
// settings, a small working replacement written from this project's callers.
using Commlink.Security.CustomTypes;

namespace Commlink.Security
{
    public interface ILoginProvider
    {
        LoginErrorCode LoginUser(string userName, string password, bool forAll);
    }

    public class PasswordPolicySettings
    {
        public int PasswordMinLength { get; set; }
        public int AllowSamePasswordAfterNoOfChanges { get; set; }
        public int PasswordValidityPeriodInDays { get; set; }
        // Letters: U upper case, L lower case, N number, S special character.
        public string PasswordCombinationPatternString { get; set; }
        public int MatchCriteriaAtLeast { get; set; }
        public int MaxLoginAttempt { get; set; }
    }

    public static class Configurator
    {
        internal static string ConnectionString { get; private set; }
        internal static PasswordPolicySettings Policy { get; private set; }

        // providerConnectionString is an ADO.NET connection string for the System.Data.SQLite provider.
        public static void Init(string providerConnectionString, PasswordPolicySettings settings)
        {
            ConnectionString = providerConnectionString;
            Policy = settings;
        }
    }
}
