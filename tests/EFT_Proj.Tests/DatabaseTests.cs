/*
 * Checks the Entity Framework model and repositories without the site. Each test inherits
 * Database, whose constructor builds a fresh sqlite file from eft.sql and points DataDirectory at
 * it. Tests seed rows through EFT_NewEntities and SaveChanges, then query through a repository and
 * compare counts and sums.
 */
using System;
using System.Collections;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Xunit;

namespace EFT_Proj.Tests
{
    public class DatabaseTests : Database
    {
        [Fact]
        public void EveryEntitySetOfTheModelLoads()
        {
            // Enumerates one row of every DbSet property, so a mapping that does not fit its table
            // fails here.
            using (var db = new EFT_NewEntities())
                foreach (var set in typeof(EFT_NewEntities).GetProperties().Where(p => p.PropertyType.Name.StartsWith("DbSet")))
                    ((IEnumerable)set.GetValue(db)).GetEnumerator().MoveNext();
        }

        [Fact]
        public void SequenceNumbersAreReservedInIncreasingNonOverlappingBlocks()
        {
            using (var db = new EFT_NewEntities())
            {
                // Reserves five numbers, first to first + 4; the next single request must start
                // right after, e.g. a block from 1 gives 6.
                var first = db.GetSequenceNumber("edr_trace", 5);
                var next = db.GetSequenceNumber("edr_trace");
                Assert.True(first > 0);
                Assert.Equal(first + 5, next);
            }
        }

        [Fact]
        public void UserIsFoundWithRoleAndBranch()
        {
            var user = new UserRepository().GetUserByUserName("admin");
            Assert.Equal("Admin", user.Role.RoleName);
            Assert.Equal("000", user.Branch.BranchCode);
        }

        [Fact]
        public void NewAccountIsSavedOnceAndReadBackWithItsKey()
        {
            var repo = new CustomerRepository();
            Assert.True(repo.AddAccount("0011001000001", "Hasan Textiles"));
            // Adding the same number again returns false.
            Assert.False(repo.AddAccount("0011001000001", "Hasan Textiles"));
            // Reads back through a second repository instance, not the one that saved it.
            var account = new CustomerRepository().GetAccount("0011001000001");
            Assert.True(account.ID > 0);
            Assert.True(account.isvalidated);
            Assert.Equal("Hasan Textiles", account.Name);
        }

        [Fact]
        public void SettlementSumTotalsFinalizedOutwardAndInwardItems()
        {
            var day = new DateTime(2026, 12, 14);
            using (var db = new EFT_NewEntities())
            {
                // Only items of the Finalized batch count as outward: 1500.25 + 500 = 2000.25 over
                // two items; the 999 in the MakerNew batch is left out.
                var sent = new BatchOut { BranchIdFK = 2, EffectiveEntryDate = day, OperationDate = day, Status = (int)BatchOutStatus.Finalized, SessionEft = 1 };
                var open = new BatchOut { BranchIdFK = 2, EffectiveEntryDate = day, OperationDate = day, Status = (int)BatchOutStatus.MakerNew, SessionEft = 1 };
                db.EdrOuts.Add(new EdrOut { BatchOut = sent, BranchIdFK = 2, AmountCr = 1500.25, SettlementDate = day, CreationDate = day, ItemType = (int)ItemType.Out });
                db.EdrOuts.Add(new EdrOut { BatchOut = sent, BranchIdFK = 2, AmountCr = 500, SettlementDate = day, CreationDate = day, ItemType = (int)ItemType.Out });
                db.EdrOuts.Add(new EdrOut { BatchOut = open, BranchIdFK = 2, AmountCr = 999, SettlementDate = day, CreationDate = day, ItemType = (int)ItemType.Out });
                var inward = new BatchIn { EffectiveEntryDate = day, SettlementDate = day, SessionEft = 1 };
                db.EdrIns.Add(new EdrIn { BatchIn = inward, BranchIdFK = 3, AmountCr = 300, SettlementDate = day, CreationDate = day, ItemType = (int)ItemType.In });
                db.SaveChanges();
            }
            var sum = new ReportRepository().SettlementSum(day, "999", 0, 1, 0).Single();
            Assert.Equal(2, sum.OriginCrItem);
            // Outward credits come back negative; net = 300 − 2000.25 = −1700.25.
            Assert.Equal(-2000.25, sum.OriginCrAmount);
            Assert.Equal(1, sum.RecptCrItem);
            Assert.Equal(300, sum.RecptCrAmount);
            Assert.Equal(-1700.25, sum.NetAmount);
        }

        [Fact]
        public void ActiveMandatesAreDueOncePerElapsedPeriodOfTheirFrequencyUntilTheirValidityEnds()
        {
            var now = DateTime.Now;
            using (var db = new EFT_NewEntities())
            {
                // Adds a ready mandate for branch 2 with the given frequency, last transaction and
                // validity end; CompanyName only tells the rows apart.
                Func<DDITransactionFrequency, DateTime?, DateTime, DDIBatchOut> mandate = (frequency, last, validTill) => db.DDIBatchOuts.Add(new DDIBatchOut
                {
                    BranchIdFK = 2, EffectiveEntryDate = now.AddYears(-2), OperationDate = now, Status = (int)DDIBatchOutStatus.ReadyForTransaction,
                    Frequency = (byte)frequency, LastTransactionDate = last, ValidTillDate = validTill, CompanyName = frequency + " " + last
                });
                // Expected results: weekly 15 days ago spans two whole weeks, so 2 items;
                // fortnightly 13 days ago is short of one period; monthly two months and a day ago
                // gives 2; yearly 11 months ago gives none.
                mandate(DDITransactionFrequency.Weekly, now.AddDays(-15), now.AddYears(1));
                mandate(DDITransactionFrequency.Fortnightly, now.AddDays(-13), now.AddYears(1));
                mandate(DDITransactionFrequency.Motnthly, now.AddMonths(-2).AddDays(-1), now.AddYears(1));
                mandate(DDITransactionFrequency.Yearly, now.AddMonths(-11), now.AddYears(1));
                // Weekly, but valid only until yesterday, so it adds nothing to the weekly count
                // of 2.
                mandate(DDITransactionFrequency.Weekly, now.AddDays(-30), now.AddDays(-1));
                mandate(DDITransactionFrequency.Report, now.AddYears(-1), now.AddYears(1));
                db.SaveChanges();
            }
            // Groups due items by frequency; a frequency with nothing due has no key, which the
            // ContainsKey checks rely on.
            var due = new BatchRepository().GetPendingDDIBatchOutItemsForCurrentDateByBranchId(2).GroupBy(b => (DDITransactionFrequency)b.Frequency).ToDictionary(g => g.Key, g => g.Count());
            Assert.Equal(2, due[DDITransactionFrequency.Weekly]);
            Assert.Equal(2, due[DDITransactionFrequency.Motnthly]);
            Assert.False(due.ContainsKey(DDITransactionFrequency.Fortnightly));
            Assert.False(due.ContainsKey(DDITransactionFrequency.Yearly));
            Assert.False(due.ContainsKey(DDITransactionFrequency.Report));
        }
    }
}
