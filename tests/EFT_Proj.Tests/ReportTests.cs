using System;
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
        static string[] Report(Browser b, string report, string currency)
        {
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            b.Get("Report/Report.aspx").Post(M + "ddlReportName", report, M + "ddlCurrency", currency, M + "ddlSession", "1", M + "ddlDate", "Custom",
                M + "tbFromDate", today, M + "tbToDate", today, M + "ddlBranch", "0", M + "btnGenReport", "Show report");
            var table = Regex.Match(b.Html, "(?s)<table border=\"1\".*?</table>").Value;
            return Regex.Matches(table, "(?s)<tr>(.*?)</tr>").Cast<Match>().Skip(1)
                .Select(r => string.Join("|", Regex.Matches(r.Groups[1].Value, "<td[^>]*>(.*?)</td>").Cast<Match>().Select(c => System.Net.WebUtility.HtmlDecode(c.Groups[1].Value)))).ToArray();
        }

        [Fact]
        public void SettlementReportsTotalTheDaysFinalisedOutwardAndLoadedInwardItemsOfTheCurrency()
        {
            var json = "{\"isVal\":\"false\",\"currency\":\"CAD\",\"appType\":\"CCD\",\"serClass\":\"Credit\",\"comId\":\"ACME01\",\"comName\":\"Acme\",\"batDesc\":\"SALARY\",\"discData\":\"DEC\"," +
                "\"makerUsrName\":\"maker1\",\"makerPass\":\"maker123\",\"checkerUsrName\":\"checker1\",\"checkerPass\":\"checker123\",\"outItems\":[{\"senderAcc\":\"0001001000001\",\"senderName\":\"Rahim Traders\"," +
                "\"paymentInfo\":\"Dec salary\",\"senderEmail\":\"\",\"rcvBranchCode\":\"997260016\",\"transCode\":\"22\",\"rcvAccNum\":\"5551112\",\"amount\":\"1234.00\",\"rcvId\":\"A1\",\"rcvName\":\"Cad Receiver\",\"recEmail\":\"\",\"ftNo\":\"FT1\"}]}";
            var batch = Regex.Match(new Browser().PageMethod("api/EdrOut", "CreateItems", json), "\"BatchId\":(\\d+)").Groups[1].Value;
            var file = OutwardFileTests.GenerateAndSend(batch);
            OutwardFileTests.Acknowledge(file, session: "1");
            OutwardFileTests.ParseAcks();
            var trace = InwardTests.Trace();
            InwardTests.Load("Inward", "Inward/Download170.aspx", trace + ".xml",
                InwardTests.InwardFile(trace, "0001001000002", "Karim Enterprise", "000000050000").Replace("<Currency>BDT</Currency>", "<Currency>CAD</Currency>"));

            var b = new Browser().SignIn("admin", "admin123");
            var branchwise = Report(b, "10", "5");
            Assert.Contains(branchwise, r => r.StartsWith("Head Office|") && r.EndsWith("|1|-1,234.00|0|0.00|0|0.00|0|0.00|-1,234.00"));
            Assert.Contains(branchwise, r => r.StartsWith("Motijheel|") && r.EndsWith("|0|0.00|0|0.00|1|500.00|0|0.00|500.00"));
            Assert.Contains("OBL|997|0|||1|-1,234.00|0|0.00|1|500.00|0|0.00|-734.00", Report(b, "33", "5"));
            Assert.Equal(new[] { DateTime.Now.ToString("dd-MMM-yyyy") + "|1|-1,234.00|0|0.00|1|500.00|0|0.00|-734.00" }, Report(b, "42", "5"));
        }
    }
}
