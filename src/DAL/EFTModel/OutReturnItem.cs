/*
 * Pairs an EdrIn id with a parent EdrIn id, carrying both settlement dates and trace numbers,
 * credit and debit amounts and a branch name; unlike the views, ParentSettDate is not nullable.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public  class OutReturnItem
    {
        public long EdrInId { get; set; }
        public long ParentEdrInId { get; set; }
        public DateTime SettDate { get; set; }
        public DateTime ParentSettDate { get; set; }
        public string TraceNo { get; set; }
        public string ParentTraceNo { get; set; }
        public double AmountCr { get; set; }
        public double AmountDr { get; set; }
        public string BranchName { get; set; }
    }
}
