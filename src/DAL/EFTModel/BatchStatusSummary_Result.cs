/*
 * One row of batch counts for a branch. Each status column is a nullable int, so an absent count
 * reads as null rather than 0.
 */
namespace EFT_Proj.DAL.EFTModel
{
    public class BatchStatusSummary_Result
    {
        public string BranchName { get; set; }
        public long br { get; set; }
        public int? MakerNew { get; set; }
        public int? MakerRemake { get; set; }
        public int? CheckerReady { get; set; }
        public int? ReadyToSend { get; set; }
        public int? SentToPBM { get; set; }
        public int? InwardReturn { get; set; }
        public int? Invalid { get; set; }
        
    }
}
