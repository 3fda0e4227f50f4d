/*
 * Generates reports of Report/Report.aspx as admin or maker and parses the first bordered table
 * into rows of '|'-joined, HTML-decoded cells. Data is set up through helpers of OutwardFileTests,
 * InwardTests, OutwardTests and DdiTests: sent and acknowledged batches, loaded inward and return
 * files, and mandates. The database carries data from other tests and runs, so most totals are
 * compared as before-and-after differences. Where that is not done, rows are matched by a tag cut
 * from the tick count placed in receiver names. Figures and Home turn row text into decimals so
 * these differences can be taken element by element.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EFT_Proj.Tests
{
    // Report/Report.aspx through the ReportViewer stand-in's table, on a day's data of one currency.
    public class ReportTests
    {
        const string M = "ctl00$MainContent$";

        // The rows of the report's table, cells joined by '|'.
        static string[] Report(Browser b, string report, string currency, string branch = "0", string date = "Custom")
        {
            // The from and to dates are both today, so "Custom" covers the current day only; other
            // date choices are passed through.
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            b.Get("Report/Report.aspx").Post(M + "ddlReportName", report, M + "ddlCurrency", currency, M + "ddlSession", "1", M + "ddlDate", date,
                M + "tbFromDate", today, M + "tbToDate", today, M + "ddlBranch", branch, M + "btnGenReport", "Show report");
            // (?s) lets the lazy match run across lines up to the first closing tag after the
            // bordered table's opening tag.
            var table = Regex.Match(b.Html, "(?s)<table border=\"1\".*?</table>").Value;
            // Only rows written as a bare <tr> are matched; the first one matched is dropped. Each
            // remaining row's cells are decoded and joined, so "&amp;" reads as "&".
            return Regex.Matches(table, "(?s)<tr>(.*?)</tr>").Cast<Match>().Skip(1)
                .Select(r => string.Join("|", Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(c => System.Net.WebUtility.HtmlDecode(c.Groups[1].Value)))).ToArray();
        }

        // The last count figures of the first row that starts with prefix; zeros when there is none.
        static decimal[] Figures(string[] rows, string prefix, int count)
        {
            // Takes the last count cells in their shown order and parses them with thousands
            // separators and a sign: "-1,234.00" becomes -1234.00. When no row matches, count
            // zeros are returned, so a row that first appears later still yields a difference.
            return rows.Where(r => r.StartsWith(prefix)).Select(r => r.Split('|').Reverse().Take(count).Reverse()
                .Select(v => decimal.Parse(v, NumberStyles.Number, CultureInfo.InvariantCulture)).ToArray()).DefaultIfEmpty(new decimal[count]).First();
        }

        // The batch sent, acknowledged in session 1 and finalised.
        static string FinalisedBatch(string currency, string amount, string receiver)
        {
            // The batch is acknowledged as session 1, and ParseAcks must run before reports see it
            // as finalised.
            var batch = OutwardFileTests.ApiBatch(receiver, currency: currency, amount: amount);
            OutwardFileTests.Acknowledge(OutwardFileTests.GenerateAndSend(batch), session: "1");
            OutwardFileTests.ParseAcks();
            return batch;
        }

        // An inward item of the currency for the Motijheel branch, loaded from its own file; gives its trace number.
        static string Inward(string currency, string account, string receiver, string paisa)
        {
            var trace = InwardTests.Trace();
            // The file built for BDT is given the requested currency by replacing its Currency
            // element; paisa is in hundredths, so 000000050000 reports as 500.00.
            InwardTests.Load("Inward", "Inward/Download170.aspx", trace + ".xml",
                InwardTests.InwardFile(trace, account, receiver, paisa).Replace("<Currency>BDT</Currency>", "<Currency>" + currency + "</Currency>"));
            return trace;
        }

        // An inward item of the currency for Motijheel, returned (R03) by maker1 and then checker1; gives its EdrInId.
        static string ReturnedInward(string currency, string receiver, string paisa)
        {
            // The item is found by its trace number, then returned with reason R03 at the maker's
            // page and then the checker's page.
            var id = Browser.Sql("SELECT EdrInId FROM EdrIn WHERE TraceNumber = '" + Inward(currency, "0001001000002", receiver, paisa) + "';");
            new Browser().SignIn("maker1", "maker123").Get("Inward/CheckItemProcess170.aspx?edrId=" + id).Post("comboRejectReasons", "R03", "Return", "Return");
            new Browser().SignIn("checker1", "checker123").Get("Inward/CheckItemProcessFinal170.aspx?edrId=" + id).Post("comboRejectReasons", "R03", "Return", "Return");
            return id;
        }

        [Fact]
        public void SettlementReportsTotalTheDaysFinalisedOutwardAndLoadedInwardItemsOfTheCurrency()
        {
            FinalisedBatch("CAD", "1234.00", "Cad Receiver");
            Inward("CAD", "0001001000002", "Karim Enterprise", "000000050000");

            var b = new Browser().SignIn("admin", "admin123");
            var branchwise = Report(b, "10", "5");
            // Outward amounts show as negative: the 1,234.00 sent by the head office appears as
            // -1,234.00 in both its amount and its net.
            Assert.Contains(branchwise, r => r.StartsWith("Head Office|") && r.EndsWith("|1|-1,234.00|0|0.00|0|0.00|0|0.00|-1,234.00"));
            Assert.Contains(branchwise, r => r.StartsWith("Motijheel|") && r.EndsWith("|0|0.00|0|0.00|1|500.00|0|0.00|500.00"));
            // The bank row nets the two sides: -1,234.00 sent plus 500.00 received gives -734.00.
            Assert.Contains("OBL|997|0|||1|-1,234.00|0|0.00|1|500.00|0|0.00|-734.00", Report(b, "33", "5"));
            Assert.Equal(new[] { DateTime.Now.ToString("dd-MMM-yyyy") + "|1|-1,234.00|0|0.00|1|500.00|0|0.00|-734.00" }, Report(b, "42", "5"));
            // The test expects the month range to give the same single row as the custom range of
            // today.
            Assert.Equal(Report(b, "42", "5"), Report(b, "42", "5", date: "This Month"));
        }
    
        // Outward items of finalised batches, inward items (split by 14-digit account), returns marked, sent and received.
        [Fact]
        public void ItemListsShowTheItemsOfTheCurrencyAndSession()
        {
            var tag = DateTime.Now.Ticks.ToString().Substring(10);
            var batch = FinalisedBatch("USD", "100.00", "Usd Sent " + tag);
            OutwardFileTests.ApiBatch("Usd Unsent " + tag, currency: "USD", amount: "7.00");
            // The 14-digit and 13-digit receiving accounts let reports 91 and 92 be checked
            // against each other further down.
            Inward("USD", "00010010000021", "Fourteen " + tag, "000000020000");
            Inward("USD", "0001001000002", "Thirteen " + tag, "000000030000");
            var returned = ReturnedInward("USD", "Returned " + tag, "000000040000");
            // Before its return file is sent, the returned item is listed with status
            // InwardCheckerReturnedFinal.
            Assert.Contains(Report(new Browser().SignIn("admin", "admin123"), "14", "1"), r => r.Contains("|InwardCheckerReturnedFinal|") && r.Contains("|Returned " + tag + "|"));

            new Browser().SignIn("checker1", "checker123").Get("Inward/ReturnItemFinal.aspx").Post(M + "tbsettDate", DateTime.Now.ToString("dd/MM/yyyy"), M + "ButtonTxList", "Show")
                .Click("hdEdrInId\" value=\"" + returned + "\"", "Generate and send");
            // The generated return is found as the child row of the returned item, through
            // ParentEdrIn, and its file name is used for the acknowledgement.
            var returnFile = Browser.Sql("SELECT FilenameItem FROM EdrIn WHERE ParentEdrIn = " + returned + ";");
            OutwardFileTests.Acknowledge(returnFile, session: "1", ftp: "ftp/outret", complete: "files/OutReturn/Complete");
            OutwardFileTests.ParseAcks();
            var original = Browser.Sql("SELECT EdrOutId || '|' || TraceNumber FROM EdrOut WHERE BatchOutIdFK = " + batch + ";").Split('|');
            // The inward return refers to the sent item by trace number; report 2 is later
            // expected to show that item's EdrOutId with R03.
            InwardTests.Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original[1] + ".xml", InwardTests.ReturnOf(original[1], "21").Replace("<Currency>BDT</Currency>", "<Currency>USD</Currency>"));

            var b = new Browser().SignIn("admin", "admin123");
            var outward = Report(b, "4", "1");
            Assert.Contains(outward, r => r.Contains("|Usd Sent " + tag + "|") && r.Contains("|100.00|") && r.Contains("|Other Bank Ltd|"));
            // The unsent batch is absent from the outward list but present in report 7.
            Assert.DoesNotContain(outward, r => r.Contains("Usd Unsent " + tag));
            Assert.Contains(Report(b, "7", "1"), r => r.Contains("|Usd Unsent " + tag + "|"));
            var inward = Report(b, "1", "1");
            Assert.Contains(inward, r => r.Contains("|Fourteen " + tag + "|") && r.Contains("|200.00|") && r.Contains("|Automated Deposit (CD)|"));
            Assert.Contains(inward, r => r.Contains("|Thirteen " + tag + "|"));
            Assert.Contains(Report(b, "91", "1"), r => r.Contains("|Fourteen " + tag + "|"));
            Assert.DoesNotContain(Report(b, "91", "1"), r => r.Contains("|Thirteen " + tag + "|"));
            Assert.Contains(Report(b, "92", "1"), r => r.Contains("|Thirteen " + tag + "|"));
            // Once the return file is sent and acknowledged, the item leaves report 14 and appears
            // in report 5 as ReturnXmlFileSent.
            Assert.DoesNotContain(Report(b, "14", "1"), r => r.Contains("|Returned " + tag + "|"));
            Assert.Contains(Report(b, "5", "1"), r => r.Contains("|ReturnXmlFileSent|") && r.Contains("|Returned " + tag + "|") && r.Contains("|No Account/Unable to Locate Account|"));
            var maker = new Browser().SignIn("maker1", "maker123");
            // The maker's report page offers no option with value 100.
            Assert.DoesNotContain("value=\"100\"", maker.Get("Report/Report.aspx").Html);
            Assert.Contains(Report(maker, "1", "1", "2"), r => r.Contains("|Fourteen " + tag + "|"));
            // With branch 2, the maker sees the inward item but not the outward batch sent by the
            // head office.
            Assert.DoesNotContain(Report(maker, "4", "1", "2"), r => r.Contains("|Usd Sent " + tag + "|"));
            Assert.Contains(Report(b, "2", "1"), r => r.Contains("|IR|") && r.Contains("|" + original[0] + "|R03|") && r.Contains("|" + DateTime.Now.ToString("dd-MMM-yyyy") + "|997260016|"));
        }
    
        // Counts of the day's outward batches of the currency by status, per branch, before and after the batches made here.
        [Fact]
        public void BatchStatusSummaryCountsTheDaysBatchesOfTheCurrencyBySessionOnceSent()
        {
            // Skips the branch name and the next cell, and parses the rest as counts. Seven zeros
            // are used when the head office has no row yet.
            Func<int[]> headOffice = () => Report(new Browser().SignIn("admin", "admin123"), "13", "3").Where(r => r.StartsWith("Head Office|"))
                .Select(r => r.Split('|').Skip(2).Select(int.Parse).ToArray()).DefaultIfEmpty(new int[7]).First();
            var before = headOffice();
            var tag = DateTime.Now.Ticks.ToString().Substring(10);
            OutwardFileTests.ApiBatch("Eur Ready " + tag, currency: "EUR", amount: "10.00");
            var finalised = FinalisedBatch("EUR", "20.00", "Eur Final " + tag);
            var otherSession = OutwardFileTests.ApiBatch("Eur Session Two " + tag, currency: "EUR", amount: "30.00");
            // This batch is acknowledged in session 2 while the report asks for session 1, which
            // is why it is left out of the counts.
            OutwardFileTests.Acknowledge(OutwardFileTests.GenerateAndSend(otherSession), session: "2");
            var rejected = OutwardFileTests.ApiBatch("Eur Rejected " + tag, currency: "EUR", amount: "40.00");
            // The second argument makes the acknowledgement a rejection, and the admin then sends
            // the rejected batch back for remaking.
            OutwardFileTests.Acknowledge(OutwardFileTests.GenerateAndSend(rejected), true);
            OutwardFileTests.ParseAcks();
            new Browser().SignIn("admin", "admin123").Get("Outward/ProcessFinalizedBatch.aspx?batchId=" + rejected).Post("buttonRemake", "Remake");
            var original = Browser.Sql("SELECT TraceNumber FROM EdrOut WHERE BatchOutIdFK = " + finalised + ";");
            // The finalised batch's item is returned by an inward return file, which feeds the
            // inward-return count.
            InwardTests.Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original + ".xml", InwardTests.ReturnOf(original, "21").Replace("<Currency>BDT</Currency>", "<Currency>EUR</Currency>"));

            var after = headOffice();
            // MakerNew, MakerRemake, CheckerReady, ReadyToSend, SentToPBM, InwardReturn, Invalid: the batch of session 2 is left out.
            Assert.Equal(new[] { 0, 1, 0, 1, 1, 1, 0 }, after.Select((n, i) => n - before[i]));
        }
    
        // BACH charge (1.00 and 15% VAT, seeded) on each of the day's finalised outward items, by date, item and branch.
        [Fact]
        public void ChargesAreCountedOnTheDaysFinalisedOutwardItems()
        {
            var today = DateTime.Now.ToString("dd-MMM-yyyy");
            // Reads the last two cells, the item count and the charge total, from the row starting
            // with the given key.
            Func<string, string, decimal[]> figures = (report, row) => Figures(Report(new Browser().SignIn("admin", "admin123"), report, "2"), row + "|", 2);
            var datewise = figures("101", today);
            var branchwise = figures("100", "HO");
            FinalisedBatch("GBP", "55.17", "Gbp Charged");
            OutwardFileTests.ApiBatch("Gbp Unsent", currency: "GBP", amount: "66.18");

            // One more charged item adds 1 to the count and 1.15 to the total: a 1.00 charge plus
            // 15% VAT of 0.15. The unsent batch adds nothing.
            Assert.Equal(new[] { datewise[0] + 1, datewise[1] + 1.15m }, figures("101", today));
            Assert.Equal(new[] { branchwise[0] + 1, branchwise[1] + 1.15m }, figures("100", "HO"));
            var b = new Browser().SignIn("admin", "admin123");
            var items = Report(b, "102", "2");
            Assert.Contains(items, r => r.EndsWith("|0001001000001|Rahim Traders|55.17|0.00|1.00|0.15|1.15"));
            Assert.DoesNotContain(items, r => r.Contains("|66.18|"));
            // Branch 2 leaves out the head office's charged item.
            Assert.DoesNotContain(Report(b, "102", "2", "2"), r => r.Contains("|55.17|"));
        }
    
        // Two mandates, one valid for a year and one till tomorrow; the first one's due debit sent in session 1, the other's returned.
        [Fact]
        public void DdiReportsListTheMandatesAndTheirDueDebits()
        {
            var tag = DateTime.Now.Ticks.ToString().Substring(10);
            foreach (var days in new[] { 365, 1 })
                DdiTests.LockForAuthorisation(DdiTests.CloseMandate(DdiTests.NewMandate("Debtor " + days + " " + tag, tillDays: days))).Post(M + "ButtonYes", "Yes");
            // The Insert also creates the due debit of the one-day mandate, whose item is later
            // found by receiver name for the return.
            new Browser().SignIn("maker1", "maker123").Get("DDI/InsertPendingDDI170.aspx").Post(M + "DDBranchPending", "2", M + "DDIItemInsertBtn", "Insert");
            var batch = Browser.Sql("SELECT e.BatchOutIdFK FROM EdrOut e JOIN BatchOut b ON b.BatchOutId = e.BatchOutIdFK WHERE b.BatchNumber = 'DDI' AND e.ReceiverName = 'Debtor 365 " + tag + "';");
            OutwardFileTests.Acknowledge(OutwardFileTests.GenerateAndSend(batch), session: "1");
            OutwardFileTests.ParseAcks();
            var original = Browser.Sql("SELECT EdrOutId || '|' || TraceNumber FROM EdrOut WHERE ReceiverName = 'Debtor 1 " + tag + "';").Split('|');
            InwardTests.Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original[1] + ".xml", InwardTests.ReturnOf(original[1], "26"));

            var b = new Browser().SignIn("admin", "admin123");
            // Pulls the "Debtor N" part out of each row that carries this run's tag, in report
            // order, and drops the other rows.
            Func<string, string, string[]> names = (report, date) => Report(b, report, "0", date: date).Select(r => Regex.Match(r, "\\|(Debtor \\d+) " + tag + "\\|").Groups[1].Value).Where(n => n != "").ToArray();
            Assert.Equal(new[] { "Debtor 365", "Debtor 1" }, names("204", "Custom"));
            Assert.Empty(names("203", "Custom"));
            // The one-day mandate appears in report 203 only with the Tomorrow date choice, not
            // with a range of today.
            Assert.Equal(new[] { "Debtor 1" }, names("203", "Tomorrow"));
            Assert.Equal(new[] { "Debtor 365" }, names("201", "Custom"));
            Assert.Equal(new[] { "Debtor 365" }, names("205", "Custom"));
            Assert.Contains(Report(b, "202", "0"), r => r.Contains("|IR|") && r.Contains("|" + original[0] + "|R03|"));
        }
    
        // Other-bank rows (items, returns), the branchwise items summary and the zonewise rows (all currencies) move by the
        // day's outward credit of 10.00 to Other Bank, its inward credit of 5.00 to Motijheel and the return of 321.50 received.
        [Fact]
        public void BankAndZoneReportsMoveByTheItemsAndReturnsOfEachSide()
        {
            // Gathers five sets of nine figures: report 31 and report 32 rows of OBL, report 8
            // head office, and the two zonewise rows of report 41.
            Func<decimal[][]> figures = () =>
            {
                var b = new Browser().SignIn("admin", "admin123");
                var zonewise = Report(b, "41", "4");
                return new[] { Figures(Report(b, "31", "4"), "OBL|", 9), Figures(Report(b, "32", "4"), "OBL|", 9), Figures(Report(b, "8", "4"), "Head Office|", 9),
                    Figures(zonewise, "Head Office|999260001|1|", 9), Figures(zonewise, "Motijheel|999260014|2|", 9) };
            };
            var before = figures();
            var batch = FinalisedBatch("JPY", "10.00", "Jpy Sent");
            // Paisa 000000000500 is 5.00, the inward credit to Motijheel.
            Inward("JPY", "0001001000002", "Jpy Received", "000000000500");
            var original = Browser.Sql("SELECT TraceNumber FROM EdrOut WHERE BatchOutIdFK = " + batch + ";");
            InwardTests.Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original + ".xml", InwardTests.ReturnOf(original, "21").Replace("<Currency>BDT</Currency>", "<Currency>JPY</Currency>"));

            var after = figures();
            // Origin Cr items, amount, Dr items, amount; receipt Cr items, amount, Dr items, amount; net.
            var moved = new[] {
                new[] { 1, -10m, 0, 0, 1, 5m, 0, 0, -5m },
                new[] { 0, 0, 0, 0, 1, 321.50m, 0, 0, 321.50m },
                new[] { 1, -10m, 0, 0, 0, 0, 0, 0, -10m },
                new[] { 1, -10m, 0, 0, 1, 321.50m, 0, 0, 311.50m },
                new[] { 0, 0, 0, 0, 1, 5m, 0, 0, 5m } };
            // Each set is compared with its own row of moved, cell by cell, after subtracting the
            // earlier reading.
            for (int r = 0; r < moved.Length; r++) Assert.Equal(moved[r], after[r].Select((v, i) => v - before[r][i]));
        }
    
        // The home page's GBP panel (session 1), its net and the pending counts, for an administrator or a branch user.
        static decimal[] Home(Browser b, params string[] labels)
        {
            // Cells here are not HTML-decoded. The figures read are the last four cells of each of
            // the four row types.
            var grid = Regex.Match(b.Html, "(?s)id=\"ctl00_MainContent_gridviewgbp\".*?</table>").Value;
            var rows = Regex.Matches(grid, "(?s)<tr[^>]*>(.*?)</tr>").Cast<Match>().Select(r => string.Join("|", Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(c => c.Groups[1].Value))).ToArray();
            // Four row types of four figures give 16 values, followed by netGbp and each label.
            // With two labels this makes the 19 values compared by the test.
            return new[] { "Outward|", "Inward|", "Total Origin|", "Total Receipt|" }.SelectMany(type => Figures(rows, type, 4))
                .Concat(new[] { "netGbp" }.Concat(labels).Select(id => decimal.Parse(Regex.Match(b.Html, "id=\"ctl00_MainContent_" + id + "\">([^<]*)<").Groups[1].Value, NumberStyles.Number, CultureInfo.InvariantCulture))).ToArray();
        }

        // Today's finalised GBP credit of 100.00 from the head office, an inward GBP credit of 40.00 to Motijheel marked for return,
        // an unsent GBP batch of the head office and an approved, unsent batch of two items of Motijheel.
        [Fact]
        public void HomePageShowsTheDaysFiguresAndPendingWorkForAllBranchesOrTheUsersBranch()
        {
            // The admin page shows two pending counts for all branches, and a branch user's page
            // shows two others for its own branch.
            string[] admin = { "labelPendingXml", "labelPendingReturn" }, branch = { "labelOutNotSent", "labelOutRetNotSent" };
            var adminBefore = Home(new Browser().SignIn("admin", "admin123"), admin);
            var branchBefore = Home(new Browser().SignIn("maker1", "maker123"), branch);
            FinalisedBatch("GBP", "100.00", "Gbp Home");
            ReturnedInward("GBP", "Gbp Home In", "000000004000");
            OutwardFileTests.ApiBatch("Gbp Home Unsent", currency: "GBP", amount: "5.00");
            // The approved, unsent batch of Motijheel has two items.
            OutwardTests.ApprovedBatch("Home Unsent");

            // Outward Cr items, amount, Dr items, amount; Inward the same; Total Origin; Total Receipt; net; pending counts.
            var a = new Browser().SignIn("admin", "admin123");
            Assert.Equal(new[] { 1, -100m, 0, 0, 1, 40m, 0, 0, 1, -100m, 0, 0, 1, 40m, 0, 0, -60m, 2, 1 }, Home(a, admin).Select((v, i) => v - adminBefore[i]));
            // The branch user's panel moves only by the Motijheel inward credit; the head office's
            // outward credit does not show.
            Assert.Equal(new[] { 0, 0, 0, 0, 1, 40m, 0, 0, 0, 0, 0, 0, 1, 40m, 0, 0, 40m, 2, 1 }, Home(new Browser().SignIn("maker1", "maker123"), branch).Select((v, i) => v - branchBefore[i]));
            // Selecting the second date option reloads the home page. The date in its "Summary of
            // All Branches of" heading, read as dd-MM-yyyy, must be earlier than today.
            var lastWorkingDay = DateTime.ParseExact(Regex.Match(a.PostBack("ctl00$MainContent$radioDate$1", "", "ctl00$MainContent$radioDate", "0").Html, "Summary of All Branches of ([0-9-]+)").Groups[1].Value, "dd-MM-yyyy", CultureInfo.InvariantCulture);
            Assert.True(lastWorkingDay < DateTime.Today);
        }
    }
}
