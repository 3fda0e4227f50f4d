/*
 * Pairs a branch name with its routing number and joins them as "name:number" text, e.g.
 * "Main:123".
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.EFTModel
{
    public  class BranchDetails
    {
        public string BranchName { get; set; }
        public string RoutingNo { get; set; }
        public string NameAndRt { get { return string.Format("{0}:{1}", BranchName, RoutingNo); } }
    }
}
