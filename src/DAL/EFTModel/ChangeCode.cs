/*
 * Change code entry with a message text, a group and an active flag.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public class ChangeCode
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string Group { get; set; }
        public bool IsActive { get; set; }
    }
}
