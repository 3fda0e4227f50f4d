namespace EFT_Proj.Utilities
{
    public static class GlobalValues
    {
        public const int ACTIVITY_STATUS_YES = (int)UserStatus.Active;
    }

    public static class T24Structure
    {
        public enum PrimaryGlIdentificationRules
        {
            CashAccountInTbtLcy = (int)GLAccTxnType.OutwardCredit, // the inward-return refund reverses the outward credit posting
        }
    }
}
