using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using System.Data;
using EFT_Proj.DAL.Entities;

namespace EFT_Proj.DAL.Repo
{
    public partial class ReportRepository : RepositoryBase
    {
        public IEnumerable<DDIBatchOutView> GetDDIHonoredItems(DateTime settDate, DateTime next, long branch_id, string ownBank, int type, int batchStatus)
        {
            // Both bounds are cut to midnight and the upper one moved to the following day, so the
            // window is half-open and covers every time on the end date: settDate 5 Mar 14:30 and
            // next 7 Mar give 5 Mar 00:00 up to, not including, 8 Mar.
            settDate = settDate.Date;
            next = next.Date.AddDays(1);

            var retItems = DB.EdrOuts.Where(edrIn => edrIn.BatchOut.BatchNumber.Equals("DDI") && edrIn.SettlementDate >= settDate && edrIn.SettlementDate < next && edrIn.ItemType == type && ((branch_id == 0 && edrIn.Branch.BankCode == ownBank) || (edrIn.BranchIdFK == branch_id)) && edrIn.EdrOut1.Count > 0).ToList();
            // A branch_id of 0 selects every branch of ownBank; any other value matches that
            // single branch.
            var batches = DB.DDIBatchOutViews.Where(edrBatch => edrBatch.BatchNumber.Equals("DDI") && edrBatch.SettlementDate >= settDate && edrBatch.SettlementDate < next && edrBatch.ItemType == type && ((branch_id == 0 && edrBatch.BankCode == ownBank) || (edrBatch.BranchIdFK == branch_id)) && edrBatch.StatusBatch == batchStatus).ToList();


            return batches.Where(ebout =>
            {
                
                return true;
            }).AsEnumerable();
        }

        public IEnumerable<EFTUserDetail> GetEFTUserDetails(long branch_id)
        {
            // A branch_id of 0 returns users of all branches.
            return DB.EFTUserDetails.Where(x => (branch_id == 0 || x.BranchID == branch_id)).AsEnumerable();

        }
    }
}
