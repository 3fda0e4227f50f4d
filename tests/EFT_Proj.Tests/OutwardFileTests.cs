/*
 * Creates outward batches through the Web API or OutwardTests, moves them through the generate,
 * send and acknowledgement pages, and checks files on disk and rows by SQL. The clearing-house
 * program runs as a separate process under mono and writes acknowledgements, which ParseAcks then
 * reads through an admin page. As in InwardTests, all tests share one database, so receiver names
 * built from the clock tell the items apart. The FTP password that one test breaks is restored in
 * a finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // Outward files: XML by FTP to the clearing house, its acknowledgements (stubs/ClearingHouse),
    // NOCs, the routing look-up and the Web API.
    public class OutwardFileTests
    {
        /// <summary>
        /// ASP.NET naming prefix of the controls in the MainContent placeholder.
        /// </summary>
        const string M = "ctl00$MainContent$";

        static string Api(string json)
        {
            // Calls CreateItems on api/EdrOut with the JSON and returns the response text as it
            // comes.
            return new Browser().PageMethod("api/EdrOut", "CreateItems", json);
        }

        // A batch of one item created ready to send through the Web API, maker1 and checker1.
        static string ApiJson(string receiver, string validateOnly = "false", string routing = "997260016", string checker = "checker1", string checkerPass = "checker123", string side = "Credit", string code = "22",
            string currency = "BDT", string amount = "321.50", string senderEmail = "")
        {
            // Hand-built JSON for one item paid from Rahim Traders' account 0001001000001 to
            // account 5551112; an isVal of true asks for validation only. Values are inserted as
            // they stand, so each must be plain text.
            return "{\"isVal\":\"" + validateOnly + "\",\"currency\":\"" + currency + "\",\"appType\":\"CCD\",\"serClass\":\"" + side + "\",\"comId\":\"ACME01\",\"comName\":\"Acme\",\"batDesc\":\"SALARY\",\"discData\":\"DEC\"," +
                "\"makerUsrName\":\"maker1\",\"makerPass\":\"maker123\",\"checkerUsrName\":\"" + checker + "\",\"checkerPass\":\"" + checkerPass + "\",\"outItems\":[{\"senderAcc\":\"0001001000001\",\"senderName\":\"Rahim Traders\"," +
                "\"paymentInfo\":\"Dec salary\",\"senderEmail\":\"" + senderEmail + "\",\"rcvBranchCode\":\"" + routing + "\",\"transCode\":\"" + code + "\",\"rcvAccNum\":\"5551112\",\"amount\":\"" + amount + "\",\"rcvId\":\"A1\"," +
                "\"rcvName\":\"" + receiver + "\",\"recEmail\":\"debtor@localhost\",\"ftNo\":\"FTAPI0001\"}]}";
        }

        // After the day's closing time (appSetting DayClosingTime) the API dates the batch on the next working day; the tests date it today, as in working hours.
        internal static string ApiBatch(string receiver, string side = "Credit", string code = "22", string currency = "BDT", string amount = "321.50", string senderEmail = "")
        {
            // The batch id is read from the response with a regex; a refused request yields an
            // empty string.
            var id = Regex.Match(Api(ApiJson(receiver, side: side, code: code, currency: currency, amount: amount, senderEmail: senderEmail)), "\"BatchId\":(\\d+)").Groups[1].Value;
            // Sets both the batch's effective entry date and its items' settlement dates to local
            // midnight today.
            Browser.Sql("UPDATE BatchOut SET EffectiveEntryDate = date('now', 'localtime') || ' 00:00:00' WHERE BatchOutId = " + id + ";" +
                " UPDATE EdrOut SET SettlementDate = date('now', 'localtime') || ' 00:00:00' WHERE BatchOutIdFK = " + id + ";");
            return id;
        }

        // Generates and sends one batch on Outward/OutwardUpload; gives the file name.
        internal static string GenerateAndSend(string batchId)
        {
            var b = new Browser().SignIn("admin", "admin123").Get("Outward/OutwardUpload.aspx");
            // Clicks in the row that holds the batch's hidden id; the file name is then read from
            // the batch row.
            b.Click("hdBatchOutId\" value=\"" + batchId + "\"", "Generate XML");
            var file = Browser.Sql("SELECT FileNameBatch FROM BatchOut WHERE BatchOutId = " + batchId + ";");
            Assert.Equal("Successfully Created: " + file, Message(b));
            // Send acts on the file that Generate XML has just written.
            b.Click("hdBatchOutId\" value=\"" + batchId + "\"", "Send");
            Assert.Equal("Successfully Sent " + file, Message(b));
            return file;
        }

        // The clearing-house stand-in acknowledges the file that arrived on the FTP server (return files: ftp/outret, files/OutReturn/Complete).
        internal static string Acknowledge(string file, bool reject = false, string session = "2", string ftp = "ftp/out", string complete = "files/Out/Complete")
        {
            // Arguments are the FTP folder holding the file, the Complete folder, the session
            // number, reject when asked, and the file name. Standard output is read to the end
            // before waiting, so the child process cannot block on a full pipe.
            var p = Process.Start(new ProcessStartInfo("mono", Browser.RunFile("clearinghouse/ClearingHouse.exe") + " " + Browser.RunFile(ftp) + " " +
                Browser.RunFile(complete) + " " + session + (reject ? " reject " : " ") + file) { UseShellExecute = false, RedirectStandardOutput = true });
            var output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        internal static Browser ParseAcks()
        {
            // Parses up to 50 acknowledgements as admin; tests read the counts from its message.
            return new Browser().SignIn("admin", "admin123").Get("Outward/ParseAckAll.aspx").Post(M + "txtCount", "50", M + "btnParseAck", "Parse");
        }

        [Fact]
        public void ApprovedBatchIsSentByFtpWithItsControlTotalsAcknowledgedAndFinalised()
        {
            // The tick tail in the receiver's name keeps this batch apart from others.
            var id = OutwardTests.ApprovedBatch("File Receiver " + DateTime.Now.Ticks.ToString().Substring(10));
            var file = GenerateAndSend(id);
            var xml = File.ReadAllText(Browser.RunFile("ftp/out/" + file));
            // The file on the FTP server must match the copy kept in Complete.
            Assert.Equal(xml, File.ReadAllText(Browser.RunFile("files/Out/Complete/" + file)));
            Assert.DoesNotContain("<Batch>", xml);
            // The file's control totals are checked, and the file must have no Batch element.
            Assert.Contains("<EntryHash>0199452002</EntryHash>", xml);
            Assert.Contains("<TotalCreditAmount>00000000000000350050</TotalCreditAmount>", xml);
            Assert.Contains("<CreditAmount>00000000000000350050</CreditAmount>", xml);

            // The program's output names the file, its verdict and the session.
            Assert.Equal(file + ": accepted, session 2\n", Acknowledge(file));
            Assert.Contains("Finalized:1", Message(ParseAcks()));
            // Parsing the acknowledgement sets the batch to 31, with session 2 taken from the
            // program's argument.
            Assert.Equal("31|2", Browser.Sql("SELECT Status, SessionEft FROM BatchOut WHERE BatchOutId = " + id + ";"));
        }

        [Fact]
        public void BulkFilesAreNotSentWhenFtpFailsThenSentAndDebitReceiversMailedOnTheirAcknowledgement()
        {
            var receiver = "Debtor " + DateTime.Now.Ticks.ToString().Substring(10);
            var id = ApiBatch(receiver, "Debit", "27");
            var b = new Browser().SignIn("admin", "admin123").Get("Outward/CreateOutwardXmlAll.aspx");
            // Generates up to five batches per post until this one has a file name; the loop ends
            // only when it gets one.
            while (Browser.Sql("SELECT FileNameBatch FROM BatchOut WHERE BatchOutId = " + id + ";") == "")
                b.Post(M + "txtCount", "5", M + "btnGenerateXml", "Generate");
            var file = Browser.Sql("SELECT FileNameBatch FROM BatchOut WHERE BatchOutId = " + id + ";");

            // A wrong FTP password makes sending fail; the finally puts the password back so later
            // sends work.
            Browser.Sql("UPDATE EFTSetting SET Value = 'wrong' WHERE Name = 'FtpPassword';");
            try
            {
                b.Get("Outward/CreateOutwardXmlAll.aspx").Post(M + "btnSendAll", "Send all");
                Assert.Equal("FTP Error.", Message(b));
                // After the failure the file is still in the outgoing folder.
                Assert.True(File.Exists(Browser.RunFile("files/Out/" + file)));
            }
            finally
            {
                Browser.Sql("UPDATE EFTSetting SET Value = 'eft' WHERE Name = 'FtpPassword';");
            }
            b.Get("Outward/CreateOutwardXmlAll.aspx").Post(M + "btnSendAll", "Send all");
            // At least one file is sent; other tests' files may go in the same run.
            Assert.Matches("^[1-9]\\d* files sent. $", Message(b));
            Assert.True(File.Exists(Browser.RunFile("ftp/out/" + file)));

            Acknowledge(file);
            ParseAcks();
            Assert.Equal("31", Browser.Sql("SELECT Status FROM BatchOut WHERE BatchOutId = " + id + ";"));
            // The acknowledgement of a debit file mails the receiver, and the mail is found by the
            // receiver's unique name.
            Assert.NotNull(Browser.Mail("debtor@localhost", text: receiver));
        }

        [Fact]
        public void RejectedFileIsShownWithItsAcknowledgementAndSentBackToRemake()
        {
            var id = ApiBatch("Rejected " + DateTime.Now.Ticks.ToString().Substring(10));
            var file = GenerateAndSend(id);
            // The program is run with reject, and its output must report the file as rejected.
            Assert.StartsWith(file + ": rejected", Acknowledge(file, true));
            Assert.Contains("Failed:1", Message(ParseAcks()));
            // A rejected file leaves the batch at 30.
            Assert.Equal("30", Browser.Sql("SELECT Status FROM BatchOut WHERE BatchOutId = " + id + ";"));

            var p = new Browser().SignIn("admin", "admin123").Get("Outward/ProcessFinalizedBatch.aspx?batchId=" + id);
            // The page shows the acknowledgement XML escaped as HTML.
            Assert.Contains("&lt;FileRejectStatus&gt;1&lt;/FileRejectStatus&gt;", p.Html);
            p.Post("buttonRemake", "Remake");
            Assert.Contains("Batch Sent to Remake", p.Html);
            // Remake sets the batch to 11, clears its file name and sets its item to 3.
            Assert.Equal("11||3", Browser.Sql("SELECT b.Status, IFNULL(b.FileNameBatch, ''), e.Status FROM BatchOut b JOIN EdrOut e ON e.BatchOutIdFK = b.BatchOutId WHERE b.BatchOutId = " + id + ";"));
        }

        [Fact]
        public void NotificationOfChangeIsListedForItsDateAndShownWithTheOriginalItem()
        {
            var receiver = "Noc " + DateTime.Now.Ticks.ToString().Substring(10);
            // The first item of a fresh API batch serves as the original.
            var original = Browser.Sql("SELECT MIN(EdrOutId) FROM EdrOut WHERE BatchOutIdFK = " + ApiBatch(receiver) + ";");
            // Copies the original's batch, branch, account, routing and receiver into a type-30
            // row pointing back to it, with change C01 and corrected data 5551119;
            // last_insert_rowid returns the new id.
            var noc = Browser.Sql("INSERT INTO EdrOut (AmountDr, AmountCr, AdrIndicator, AdrCount, BatchOutIdFK, BranchIdFK, CreationDate, DfiAccountNumber, ItemType, ReceivingBankRt, ReceiverName, Status, " +
                "TraceNumber, TransactionCode, SettlementDate, AdviceNo, ParentEdrOut, ChangeCode, CorrectedData) SELECT 0, 0, 0, 0, BatchOutIdFK, BranchIdFK, CreationDate, DfiAccountNumber, 30, " +
                "ReceivingBankRt, ReceiverName, 1, '997260010000001', 21, date('now', 'localtime') || ' 00:00:00', 0, EdrOutId, 'C01', '5551119' FROM EdrOut WHERE EdrOutId = " + original + "; SELECT last_insert_rowid();");

            var b = new Browser().SignIn("admin", "admin123").Get("Outward/ViewNOC.aspx").Post(M + "tbsettDate", DateTime.Now.ToString("dd/MM/yyyy"), M + "ButtonTxList", "Show");
            // Today's NOC list links to the NOC by its own id.
            Assert.Contains("/Outward/ViewNOCProcess.aspx?edrId=" + noc, b.Html);
            b.Get("Outward/ViewNOCProcess.aspx?edrId=" + noc);
            Assert.Contains(receiver, b.Html);
            Assert.Contains("5551119", b.Html);
            // The detail page must also show the original item's trace.
            Assert.Contains(Browser.Sql("SELECT TraceNumber FROM EdrOut WHERE EdrOutId = " + original + ";"), b.Html);
        }

        [Fact]
        public void RoutingLookUpListsABanksBranchesWithRoutingNumberAndDistrict()
        {
            var b = new Browser().SignIn("maker1", "maker123").Get("Outward/GetRoutingNo.aspx");
            // The bank list does not offer bank 999.
            Assert.DoesNotContain("value=\"999\"", b.Html);
            b.PostBack("DropDownListBank", "", "DropDownListBank", "997");
            Assert.Contains("Other Bank Dhanmondi", b.Html);
            // Choosing a branch posts the chosen bank again along with it.
            b.PostBack("DropDownListBranch", "", "DropDownListBank", "997", "DropDownListBranch", "997150021");
            // The option elements are stripped, so the routing number must appear outside the
            // lists.
            Assert.Contains("997150021", Regex.Replace(b.Html, "<option[^>]*>[^<]*</option>", ""));
            // The district is read from the text of labelDist.
            Assert.Contains("Chattogram", Regex.Match(b.Html, "id=\"labelDist\"[^>]*>[^<]*").Value);
        }

        [Fact]
        public void WebApiCreatesAReadyBatchValidatesOnlyWhenAskedAndRefusesBadInput()
        {
            var receiver = "Api " + DateTime.Now.Ticks.ToString().Substring(10);
            // Validation only: the call succeeds with BatchId 0 and stores no item.
            Assert.Equal("{\"Success\":true,\"Message\":\"Validation Success.\",\"BatchId\":0}", Api(ApiJson(receiver, "true")));
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM EdrOut WHERE ReceiverName = '" + receiver + "';"));
            // 997260017 is refused as the receiver's routing number.
            Assert.Contains("\"Success\":false,\"Message\":\"Invalid Receiver Routing No: 997260017", Api(ApiJson(receiver, routing: "997260017")));
            // The maker and the checker must be different users.
            Assert.Contains("\"Message\":\"Maker & Checker can't be same.\"", Api(ApiJson(receiver, checker: "maker1", checkerPass: "maker123")));
            Assert.Contains("\"Message\":\"Invalid Checker.\"", Api(ApiJson(receiver, checkerPass: "wrong")));

            var id = ApiBatch(receiver);
            // A batch made through the API starts at 30, with the amount stored as 321.5.
            Assert.Equal("30|321.5", Browser.Sql("SELECT b.Status, e.AmountCr FROM BatchOut b JOIN EdrOut e ON e.BatchOutIdFK = b.BatchOutId WHERE b.BatchOutId = " + id + ";"));
        }
    }
}
