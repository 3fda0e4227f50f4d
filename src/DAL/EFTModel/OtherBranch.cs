/*
 * Row that holds a routing number and a branch name, with a virtual Bank navigation that EF can
 * lazy-load when lazy loading is enabled.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public partial class OtherBranch
    {
        public long ID { get; set; }
        public string RoutingNo { get; set; }
        public string BranchName { get; set; }
        public string BankCodeFK { get; set; }
    
        public virtual Bank Bank { get; set; }
    }
}
