/*
 * Carries a currency's maker, checker and send limits without the Id, UserId and navigation of
 * UserLimit, plus NameValue, a plain triple of strings.
 */
using EFT_Proj.DAL.EFTModel;


namespace EFT_Proj.DAL.Entities
{
    public class UserLimitEntity
    {
        public string Currency { get; set; }
        public decimal MakerLimit { get; set; }
        public decimal CheckerLimit { get; set; }
        public decimal SendLimit { get; set; }
    }

    public class NameValue
    {
        public string Name { get; set; }
        public string Value { get; set; }
        public string Amount { get; set; }
    }
}
