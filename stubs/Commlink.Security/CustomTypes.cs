// Stand-in for the maker's login-policy library (Commlink.Security): result and status types,
// a small working replacement written from this project's callers.
namespace Commlink.Security.CustomTypes
{
    public enum ErrorCode { Exception = 0, Username_Not_Found = 1, Password_Invalid = 2, PasswordChangeRequired = 3, PasswordChangeSuggested = 4, ProfileLocked = 5 }

    public enum LoginErrorCode { Success, InvalidPassword, UserNameNotFount }

    // Stored in ClAspUserProfile.Status.
    public enum UserProfileStatus { Active = 0, PasswordResetPending = 1 }

    public class ResultBase
    {
        public bool IsError { get; set; }
        public ErrorCode ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
