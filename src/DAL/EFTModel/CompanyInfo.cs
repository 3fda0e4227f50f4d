/*
 * Company lookup row holding an id, a name and a description.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public class CompanyInfo
    {
        public string CompanyId { get; set; }
        public string CompanyName { get; set; }
        public string CompanyDesc { get; set; }
    }
}
