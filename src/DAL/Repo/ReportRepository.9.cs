namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
    }
}
