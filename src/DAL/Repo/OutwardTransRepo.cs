/*
 * Looks up an outward batch by BatchOutId, returning null when none matches, and sets a batch's
 * file name, reporting any save failure as false.
 */
using EFT_Proj.DAL.EFTModel;
using System.Linq;

namespace EFT_Proj.DAL.Repo
{
    public class OutwardTransRepo : RepositoryBase
    {
        public BatchOut getOutwardBatch(long batchid)
        {
            return DB.BatchOuts.Where(b => b.BatchOutId == batchid).FirstOrDefault();
        }

        internal bool UpdateFileName(BatchOut batch, string filename)
        {
            try
            {
                batch.FileNameBatch = filename;
                SaveAll();
                return true;
            }
            catch { return false; }
        }
    }
}
