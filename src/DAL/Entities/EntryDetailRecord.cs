/*
 * Holds one entry record: settlement date, originating bank, company, a double Amount, branch,
 * DfiAccountNum, transaction code as a string, and an int Status.
 */
using System;

namespace EFT_Proj.DAL.Entities
{
    public class EntryDetailRecord
    {
        public long Id { get; set; }
        public DateTime SettlementDate { get; set; }
        public string OrigBank { get; set; }
        public string CompanyName { get; set; }
        public double Amount { get; set; }
        public string BranchName { get; set; }
        public string DfiAccountNum { get; set; }
        public string TransactionCode { get; set; }
        public int Status { get; set; }
    }
}
