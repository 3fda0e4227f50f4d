/*
 * Looks up the company row whose CompanyId equals the given id, or returns null if none matches.
 */
using System.Linq;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.DAL.Repo
{
    public class CompanyInfoRepo : RepositoryBase
    {
        public CompanyInfo GetCompanyInfoById(string companyId)
        {
            return DB.CompanyInfoes.Where(x => x.CompanyId.Equals(companyId)).FirstOrDefault();
        }
    }
}
