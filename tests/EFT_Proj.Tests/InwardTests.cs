/*
 * Drives the web app through Browser sessions on files written into the run folder, then checks
 * the results with SQL, account balances and mails. Helpers build a one-item BEFTN XML file around
 * a trace number, load it on a download page and read back the new EdrIn id. The tests then sign
 * in as maker1, checker1 or admin and move the item through the accept, honour, return, NOC, print
 * and repair pages. The class does not derive from Database, so each test sees the rows and
 * settings the others leave behind. Traces made from the clock keep items apart, and any setting a
 * test changes is put back in a finally block.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // Inward items: files from the clearing house loaded, checked by maker and checker, posted to
    // the core-banking stand-in, returned, and the returns, NOCs and dishonours of our items.
    public class InwardTests
    {
        /// <summary>
        /// ASP.NET naming prefix of the controls inside the master page's MainContent placeholder;
        /// posted field names need it in full.
        /// </summary>
        const string M = "ctl00$MainContent$";
        /// <summary>
        /// Read once, when the class is first used, in the dd/MM/yyyy form that the date boxes
        /// post.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("dd/MM/yyyy");

        /// <summary>
        /// Appends the tail of the tick count, from index 11 on, to the prefix. With 18-digit tick
        /// counts the tail is 7 digits, giving a 15-character trace whose last character the
        /// bad-amount test bumps.
        /// </summary>
        internal static string Trace() { return "99726003" + DateTime.Now.Ticks.ToString().Substring(11); }

        // A BEFTN file from Other Bank (997) whose items credit (22) or debit (27) accounts of the Motijheel branch (999260014).
        internal static string InwardFile(string trace, string account, string receiver, string paisa, string code = "22", string adr = "<AddendaTypeCode>05</AddendaTypeCode><PaymentInfo>Invoice 77</PaymentInfo>")
        {
            // Two-digit year, month and day, used for both the creation date and the effective
            // entry date; the settlement field takes the day of the year instead.
            var d = DateTime.Now.ToString("yyMMdd");
            // The batch header's service class follows the entry: 225 when the code is 27, else
            // 220. Amounts are 12-digit paisa strings, so 000000075025 reads as 750.25. The trace
            // also fills the addenda's EntryDetailSeqNum, which ties the ADR to its EDR.
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?>\r\n<EFT>\r\n<FHR><PriorityCode>01</PriorityCode><ImmediateDestination>999260001</ImmediateDestination><ImmediateOrigin>998260002</ImmediateOrigin>" +
                "<CreationDate>" + d + "</CreationDate><CreationTime>0900</CreationTime><FileIdModifier>A</FileIdModifier><FormatCode>1</FormatCode><Currency>BDT</Currency><Session>1</Session></FHR>\r\n" +
                "<BHR><ServiceClassCode>" + (code == "27" ? "225" : "220") + "</ServiceClassCode><CompanyName>Other Co</CompanyName><CompanyId>OTH01</CompanyId><SECC>CCD</SECC><CompanyEntryDesc>SALARY</CompanyEntryDesc>" +
                "<EffectiveEntryDate>" + d + "</EffectiveEntryDate><SettlementJDate>" + DateTime.Now.DayOfYear + "</SettlementJDate><OrigStatusCode>1</OrigStatusCode><OrigBank>99726000</OrigBank><BatchNumber>0000001</BatchNumber></BHR>\r\n" +
                "<EDR><TransactionCode>" + code + "</TransactionCode><ReceivingBank>99926001</ReceivingBank><CheckDigit>4</CheckDigit><DFIAccountNum>" + account + "</DFIAccountNum><Amount>" + paisa + "</Amount>" +
                "<IdNumber>X1</IdNumber><ReceiverName>" + receiver + "</ReceiverName><ADRIndicator>1</ADRIndicator><TraceNumber>" + trace + "</TraceNumber></EDR>\r\n" +
                "<ADR>" + adr + "<AddendaSeqNum>0001</AddendaSeqNum><EntryDetailSeqNum>" + trace + "</EntryDetailSeqNum></ADR>\r\n" +
                "<BCR><ServiceClassCode>220</ServiceClassCode><EntryAddendaCount>000002</EntryAddendaCount><EntryHash>0099926001</EntryHash><OriginBank>997260003</OriginBank><BatchNumber>0000001</BatchNumber></BCR>\r\n" +
                "<FCR><BatchCount>000001</BatchCount></FCR>\r\n</EFT>\r\n";
        }

        // Places the file in the inward folder (appSetting InwardPath = run/files/Inward) and loads it on Inward/Download170.
        internal static Browser Load(string folder, string page, string name, string xml)
        {
            // The duplicate check goes by file name, so callers name each file by its trace. Each
            // call signs in as admin in a new session, posts a file count of 50 with Show, then
            // presses Load, and returns the browser on the page that reports the parse.
            File.WriteAllText(Browser.RunFile("files/" + folder + "/" + name), xml);
            return new Browser().SignIn("admin", "admin123").Get(page).Post(M + "TextBoxFileCount", "50", M + "ButtonNewFile", "Show").Post(M + "ButtonParseFiles", "Load");
        }

        // An inward credit (750.25 unless given in paisa) to Karim Enterprise (0001001000002), loaded from its own file; gives its EdrInId.
        internal static string LoadedCredit(string trace, string paisa = "000000075025")
        {
            Load("Inward", "Inward/Download170.aspx", trace + ".xml", InwardFile(trace, "0001001000002", "Karim Enterprise", paisa));
            // Looks the row up by its trace, which is unique, because other tests' items share the
            // table.
            return Browser.Sql("SELECT EdrInId FROM EdrIn WHERE TraceNumber = '" + trace + "';");
        }

        // Lists the day's credits on the page, ticks the item's check box (turning the pages until it shows) through the
        // box's postback and presses the page's button, each post with the select-all radio that the page rendered checked, as a browser does.
        // Whatever beforePress does happens between the tick and the press.
        static Browser TickAndPress(Browser b, string page, string edrInId, string button, Action beforePress = null)
        {
            // Settlement date, transaction type and session filters, repeated on every post so the
            // grid stays filtered the same way across postbacks.
            string[] list = { M + "tbsettDate", Today, M + "ddTransactionType", "2", M + "ddlSession", "-1" };
            // Built at each call, so b.Checked reads whichever select-all radio the latest
            // response rendered checked and posts it back.
            Func<string[], string[]> fields = others => list.Concat(b.Checked(M + "selectItems")).Concat(others).ToArray();
            b.Get(page).Post(fields(new[] { M + "ButtonTxList", "Show" }));
            // Pages 2 to 49 are tried in turn. When the id is already on the first page no paging
            // happens; if it never shows, the First below throws and the test fails.
            for (int n = 2; n < 50 && !b.Html.Contains("creditMultiCheckerHidden\" value=\"" + edrInId + "\""); n++)
                b.PostBack(M + "gridviewTxList", "Page$" + n, fields(new string[0]));
            // Splitting on "<tr" gives one fragment per table row, so the check-box name found
            // next belongs to the item's own row.
            var row = b.Html.Split(new[] { "<tr" }, StringSplitOptions.None).First(r => r.Contains("creditMultiCheckerHidden\" value=\"" + edrInId + "\""));
            // Captures the full control name, with the grid and row prefixes that differ from row
            // to row.
            var box = Regex.Match(row, "name=\"([^\"]*creditMultiChecker)\"").Groups[1].Value;
            // The box posts back on change, so the tick is sent as a postback that targets the
            // box, with its value set to on.
            b.PostBack(box, "", fields(new[] { box, "on" }));
            Assert.Empty(b.Checked(M + "selectItems")); // one of several rows ticked: neither "Select all" nor "Select none"
            if (beforePress != null) beforePress();
            // The box is sent again as on, as a browser keeps posting a ticked box; the
            // CreditBulkHonor button's value carries its label, Accept or Honour.
            return b.Post(fields(new[] { box, "on", M + "CreditBulkHonor", button }));
        }

        /// <summary>
        /// Gives the text Sql returns, so callers compare it against strings such as "51".
        /// </summary>
        static string Status(string edrInId) { return Browser.Sql("SELECT Status FROM EdrIn WHERE EdrInId = " + edrInId + ";"); }

        // The user ticks the item before the return cut-off time (BranchOutRetTime) and presses after it; gives the path the press ends on.
        static string PressedAfterTheCutOff(string user, string password, string page, string edrInId, string button)
        {
            try
            {
                // The cut-off moves to 00:00 only after the tick, inside TickAndPress, so the
                // listing and the tick succeed and only the press falls after it.
                return TickAndPress(new Browser().SignIn(user, password), page, edrInId, button, () => Browser.Sql("UPDATE EFTSetting SET Value = '00:00' WHERE Name = 'BranchOutRetTime';")).Path;
            }
            finally
            {
                // Runs even when the press throws. The class shares one database, so leaving 00:00
                // in place would send every later press to the unauthorized page.
                Browser.Sql("UPDATE EFTSetting SET Value = '23:59' WHERE Name = 'BranchOutRetTime';");
            }
        }

        [Fact]
        public void InwardFileIsLoadedForItsBranchOnceAndABadFileIsLoggedAsAParsingError()
        {
            var trace = Trace();
            var b = Load("Inward", "Inward/Download170.aspx", trace + ".xml", InwardFile(trace, "0001001000002", "Karim Enterprise", "000000075025"));
            // The loaded file is listed by branch name and trace. The row holds status 0, 750.25
            // read from the paisa string, and branch 2 for account 0001001000002.
            Assert.Contains("Br: Motijheel TN: " + trace, b.Html);
            Assert.Equal("0|750.25|2", Browser.Sql("SELECT Status, AmountCr, BranchIdFK FROM EdrIn WHERE TraceNumber = '" + trace + "';"));
            // A parsed file is moved into the Complete folder under the inward folder.
            Assert.True(File.Exists(Browser.RunFile("files/Inward/Complete/" + trace + ".xml")));

            // The same name and content a second time is refused, and the row count stays 1.
            b = Load("Inward", "Inward/Download170.aspx", trace + ".xml", InwardFile(trace, "0001001000002", "Karim Enterprise", "000000075025"));
            Assert.Contains("File Already Parsed.", b.Html);
            Assert.Equal("1", Browser.Sql("SELECT COUNT(*) FROM EdrIn WHERE TraceNumber = '" + trace + "';"));

            // Other tests also write to the log, so the count is taken first and then compared as
            // one more.
            var errors = int.Parse(Browser.Sql("SELECT COUNT(*) FROM ActionLog WHERE Type = 101 AND Details LIKE 'Parsing Error%';"));
            // Truncated XML under a new name, so it gets past the name check and reaches the
            // parser.
            b = Load("Inward", "Inward/Download170.aspx", "bad" + trace + ".xml", "<EFT><FHR></EFT>");
            Assert.Contains("Parsing Error", b.Html);
            Assert.Equal(errors + 1, int.Parse(Browser.Sql("SELECT COUNT(*) FROM ActionLog WHERE Type = 101 AND Details LIKE 'Parsing Error%';")));

            // A file whose second item has an unreadable amount loads neither item.
            var good = Trace();
            // Bumps the last character by one and wraps 9 to 0: a trace ending in 4 gives one
            // ending in 5, and one ending in 9 gives one ending in 0, so the two items never share
            // a trace.
            var bad = good.Substring(0, 14) + (good[14] == '9' ? '0' : (char)(good[14] + 1));
            var file = InwardFile(good, "0001001000002", "Karim Enterprise", "000000075025");
            // Singleline lets the dot cross line breaks, so this takes the EDR and ADR pair with
            // its trailing CRLF. The item is then written twice; the copy gets the new trace and
            // the amount 0000000750x5.
            var item = Regex.Match(file, "<EDR>.*</ADR>\r\n", RegexOptions.Singleline).Value;
            b = Load("Inward", "Inward/Download170.aspx", good + ".xml", file.Replace(item, item + item.Replace(good, bad).Replace("000000075025", "0000000750x5")));
            Assert.Contains("Input string was not in a correct format.", b.Html);
            // Neither trace is stored: the good first item is not kept when the second one fails.
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM EdrIn WHERE TraceNumber IN ('" + good + "', '" + bad + "');"));
        }

        [Fact]
        public void CreditAcceptedByMakerIsHonouredByCheckerPostedOnceAndMailed()
        {
            var id = LoadedCredit(Trace());
            // Read before any posting, so the check below proves that the credit was posted
            // exactly once.
            var before = OutwardTests.Balance("0001001000002");
            // The maker opens the item by its id; Accept moves it to 51.
            var m = new Browser().SignIn("maker1", "maker123").Get("Inward/CheckItemProcess170.aspx?edrId=" + id).Post("Accept", "Accept");
            Assert.Equal("Item is accepted.", Message(m));
            Assert.Equal("51", Status(id));

            var c = new Browser().SignIn("checker1", "checker123").Get("Inward/CheckItemProcessFinal170.aspx?edrId=" + id).Post("Accept", "Accept");
            // The FT number is taken from the message and must not be empty.
            var ft = Regex.Match(Message(c), "Item is accepted. FT: (\\w+)").Groups[1].Value;
            Assert.NotEqual("", ft);
            // A second Accept on the same page is refused, and the balance below still rises by
            // 750.25 only once.
            c.Post("Accept", "Accept");
            Assert.Equal("Item already Accepted.", Message(c));
            // The join shows that the CBS record holds the same FT number as the message.
            Assert.Equal("20|" + ft, Browser.Sql("SELECT e.Status, c.FtNo FROM EdrIn e JOIN EdrInCBSInfo c ON c.EdrInId = e.EdrInId WHERE e.EdrInId = " + id + ";"));
            Assert.Equal(before + 750.25m, OutwardTests.Balance("0001001000002"));
            // The customer's mail must mention that FT number.
            Assert.NotNull(Browser.Mail("karim@example.com", text: ft));
        }

        [Fact]
        public void MakersBulkAcceptPostsTheTickedCreditOnlyAndTheCheckerHonoursWithoutPostingAgain()
        {
            var id = LoadedCredit(Trace());
            // A second credit of 100.00 (paisa 000000010000) to the same account stays unticked;
            // it must stay at 0 and add nothing to the balance.
            var other = LoadedCredit(Trace(), "000000010000");
            var before = OutwardTests.Balance("0001001000002");
            // Ticked before the cut-off and pressed after it, so the press ends on the
            // unauthorized page and posts nothing, as the single rise below shows.
            Assert.Equal("/UnAuthorized.aspx", PressedAfterTheCutOff("maker1", "maker123", "Inward/CheckItem170.aspx", id, "Accept"));
            var m = TickAndPress(new Browser().SignIn("maker1", "maker123"), "Inward/CheckItem170.aspx", id, "Accept");
            // The maker's bulk accept posts to the account itself and moves the item to 51.
            Assert.StartsWith("CBS ::: 1 item(s) succeed", Message(m));
            Assert.Equal("51|0", Status(id) + "|" + Status(other));
            Assert.Equal(before + 750.25m, OutwardTests.Balance("0001001000002"));

            // The checker's honour moves the item to 20 and leaves the balance where the maker's
            // posting put it.
            var c = new Browser().SignIn("checker1", "checker123").Get("Inward/CheckItemProcessFinal170.aspx?edrId=" + id).Post("Accept", "Accept");
            Assert.StartsWith("Item is accepted. FT: ", Message(c));
            Assert.Equal("20", Status(id));
            Assert.Equal(before + 750.25m, OutwardTests.Balance("0001001000002"));
        }

        [Fact]
        public void CheckersBulkHonourPostsTheTickedAcceptedCreditOnlyWithASummary()
        {
            var id = LoadedCredit(Trace());
            var other = LoadedCredit(Trace(), "000000010000");
            // Both credits are maker-accepted one at a time, so both wait at 51 for the checker.
            foreach (var item in new[] { id, other })
                new Browser().SignIn("maker1", "maker123").Get("Inward/CheckItemProcess170.aspx?edrId=" + item).Post("Accept", "Accept");
            var before = OutwardTests.Balance("0001001000002");
            Assert.Equal("/UnAuthorized.aspx", PressedAfterTheCutOff("checker1", "checker123", "Inward/CheckItemFinal170.aspx", id, "Honour"));
            // Only the ticked item is honoured: it reaches 20, the other stays at 51, and the
            // balance rises by 750.25 rather than 850.25.
            var c = TickAndPress(new Browser().SignIn("checker1", "checker123"), "Inward/CheckItemFinal170.aspx", id, "Honour");
            Assert.StartsWith("CBS ::: 1 item(s) succeed", Message(c));
            Assert.Equal("20|51", Status(id) + "|" + Status(other));
            Assert.Equal(before + 750.25m, OutwardTests.Balance("0001001000002"));
        }

        [Fact]
        public void ItemIsFoundByItsTraceNumber()
        {
            var trace = Trace();
            var id = LoadedCredit(trace);
            // The search needs both the trace and the settlement date; the result links to the
            // maker page for the item's id.
            var b = new Browser().SignIn("maker1", "maker123").Get("Inward/CheckSingleItem.aspx").Post(M + "textTraceNo", trace, M + "textSettlementDate", Today, M + "buttonSearch", "Search");
            Assert.Contains("CheckItemProcess170.aspx?edrId=" + id, b.Html);
        }

        [Fact]
        public void ReturnNeedsItsReasonAndEndsInAReturnFileOnTheFtpServer()
        {
            var trace = Trace();
            var id = LoadedCredit(trace);
            // Return with no reason chosen is refused before anything changes.
            var m = new Browser().SignIn("maker1", "maker123").Get("Inward/CheckItemProcess170.aspx?edrId=" + id).Post("Return", "Return");
            Assert.Equal("Please select a reason.", Message(m));
            // The reason list posts back on change. R14 then asks for a date of death, so the
            // return is refused again.
            m.PostBack("comboRejectReasons", "", "comboRejectReasons", "R14").Post("comboRejectReasons", "R14", "Return", "Return");
            Assert.Equal("Date of Death Required", Message(m));
            // R03 needs no extra field; the item goes to 14 with the maker's reason stored.
            m.Post("comboRejectReasons", "R03", "Return", "Return");
            Assert.Equal("14|R03", Browser.Sql("SELECT Status, MakerReturnReason FROM EdrIn WHERE EdrInId = " + id + ";"));

            // The checker's return with the same reason moves the item to 25.
            new Browser().SignIn("checker1", "checker123").Get("Inward/CheckItemProcessFinal170.aspx?edrId=" + id).Post("comboRejectReasons", "R03", "Return", "Return");
            Assert.Equal("25", Status(id));

            // Return files (named by the return's EdrIn id) and dishonour files (by EdrOut id) share EFTRet_<date>_<bank>_<id>,
            // so the return's id is kept clear of the day's dishonours.
            Browser.Sql("UPDATE sqlite_sequence SET seq = max(seq, (SELECT max(EdrOutId) FROM EdrOut)) WHERE name = 'EdrIn';");
            var r = new Browser().SignIn("checker1", "checker123").Get("Inward/ReturnItemFinal.aspx").Post(M + "tbsettDate", "31/02/2026", M + "ButtonTxList", "Show");
            Assert.Contains("name=\"" + M + "ButtonTxList\"", r.Html); // a date that doesn't read lists nothing, and the page stays
            r.Post(M + "tbsettDate", Today, M + "ButtonTxList", "Show");
            // Generate and send creates the return as a child EdrIn, whose id comes from the
            // raised sequence. With EdrIn's seq at 40 and the largest EdrOutId at 57, max gives
            // 57, so the child gets 58. The button is found in the row that holds the item's
            // hidden id.
            r.Click("hdEdrInId\" value=\"" + id + "\"", "Generate and send");
            // The file name is stored on the child row, found through ParentEdrIn.
            var file = Browser.Sql("SELECT FilenameItem FROM EdrIn WHERE ParentEdrIn = " + id + ";");
            Assert.Equal("Successfully Created and Sent: " + file, Message(r));
            // Both the child and the original end at 28.
            Assert.Equal("28|28", Browser.Sql("SELECT e.Status, p.Status FROM EdrIn e JOIN EdrIn p ON p.EdrInId = e.ParentEdrIn WHERE p.EdrInId = " + id + ";"));
            var xml = File.ReadAllText(Browser.RunFile("ftp/outret/" + file));
            Assert.Contains("<ReturnReason>R03</ReturnReason>", xml);
            Assert.Contains("<OriginalTraceNumber>" + trace + "</OriginalTraceNumber>", xml);
            Assert.Contains("<TransactionCode>21</TransactionCode>", xml);
        }

        // A return (code 21 for a credit, 26 for a debit) from Other Bank of our outward item with the trace.
        internal static string ReturnOf(string originalTrace, string code)
        {
            // Account 5551112, receiver Api Receiver and 000000032150 (321.50) match the values
            // ApiJson gives the outward item, and the addenda's trace points back to that item.
            // The receiving bank and check digit are replaced with values other than the ones
            // InwardFile writes.
            return InwardFile(Trace(), "5551112", "Api Receiver", "000000032150", code,
                "<AddendaTypeCode>99</AddendaTypeCode><ReturnReason>R03</ReturnReason><OriginalTraceNumber>" + originalTrace + "</OriginalTraceNumber><AddendaInformation>No account</AddendaInformation>")
                .Replace("<ReceivingBank>99926001</ReceivingBank><CheckDigit>4</CheckDigit>", "<ReceivingBank>99926000</ReceivingBank><CheckDigit>1</CheckDigit>");
        }

        // An outward item of the head office made ready to send through the Web API, with the sender's mail address; gives its trace number.
        static string OutwardItem(string side, string code)
        {
            // The sender mail lets the return test find the originator's notice; ApiBatch has
            // already dated the batch today.
            var batch = OutwardFileTests.ApiBatch("Api Receiver", side, code, senderEmail: "originator@localhost");
            // The batch holds one item, so this gives a single trace.
            return Browser.Sql("SELECT TraceNumber FROM EdrOut WHERE BatchOutIdFK = " + batch + ";");
        }

        [Fact]
        public void ReturnOfOurDebitIsStoredUnderItsOriginalAndItsOriginatorMailed()
        {
            var original = OutwardItem("Debit", "27");
            // Written to the InwardReturn folder as R plus the original trace, and loaded on the
            // returns page.
            var b = Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original + ".xml", ReturnOf(original, "26"));
            Assert.Contains("Parent Trace No: " + original, b.Html);
            // The return is stored as an EdrOut row whose ParentEdrOut is the original, with type
            // 1, status 0 and the R03 reason from the addenda.
            Assert.Equal("1|0|R03", Browser.Sql("SELECT r.ItemType, r.Status, r.ReturnReason FROM EdrOut r JOIN EdrOut o ON o.EdrOutId = r.ParentEdrOut WHERE o.TraceNumber = '" + original + "';"));
            Assert.NotNull(Browser.Mail("originator@localhost", text: "returned"));
        }

        [Fact]
        public void ReturnedCreditRefundsItsOriginatorOnceAndItsDishonourIsSentAsAFile()
        {
            var original = OutwardItem("Credit", "22");
            Load("InwardReturn", "Inward/DownloadReturns170.aspx", "R" + original + ".xml", ReturnOf(original, "21"));
            // The return's own EdrOut id, found through its parent's trace.
            var id = Browser.Sql("SELECT r.EdrOutId FROM EdrOut r JOIN EdrOut o ON o.EdrOutId = r.ParentEdrOut WHERE o.TraceNumber = '" + original + "';");
            var before = OutwardTests.Balance("0001001000001");
            // Refund credits the originator's account, 0001001000001, with the returned 321.50.
            var b = new Browser().SignIn("admin", "admin123").Get("Inward/CheckIRItemProcess170.aspx?edrId=" + id).Post("ProcessCBS", "Refund");
            Assert.Equal("CBS Transaction Success.", Message(b));
            Assert.Equal(before + 321.50m, OutwardTests.Balance("0001001000001"));
            b.Get("Inward/CheckIRItemProcess170.aspx?edrId=" + id);
            // After a reload the Refund button is gone, so the refund cannot be pressed a second
            // time.
            Assert.DoesNotContain("name=\"ProcessCBS\"", b.Html);

            // A dishonour needs an advice number; an empty one is refused and nothing changes.
            b.Post("comboRejectReasons", "R61", "tbAdviceNo", "", "Return", "Dishonour");
            Assert.Equal("Invalid Advice No.", Message(b));
            // With advice number 1 the return goes to 4, with R61 stored as the maker's reason.
            b.Post("comboRejectReasons", "R61", "tbAdviceNo", "1", "Return", "Dishonour");
            Assert.Equal("4|R61", Browser.Sql("SELECT Status, MakerReturnReason FROM EdrOut WHERE EdrOutId = " + id + ";"));

            // The dishonour file is generated from today's list, in the row that holds the
            // return's hidden id.
            b.Get("Inward/CheckIRItem170.aspx").Post(M + "tbsettDate", Today, M + "ButtonTxList", "Show").Click("hdEdrOutId\" value=\"" + id + "\"", "Generate and send");
            // The file name sits on a child EdrOut of the return.
            var file = Browser.Sql("SELECT FileNameItem FROM EdrOut WHERE ParentEdrOut = " + id + ";");
            Assert.Equal("Successfully Created and Sent: " + file, Message(b));
            Assert.Contains("R61", File.ReadAllText(Browser.RunFile("ftp/outret/" + file)));
        }

        [Fact]
        public void NotificationOfChangeIsRaisedOncePerItemAndSentAsAFile()
        {
            var id = LoadedCredit(Trace());
            var m = new Browser().SignIn("maker1", "maker123").Get("Inward/NoCProcess170.aspx?roleType=0&edrId=" + id);
            // C01 with the corrected account raises a NOC for the item.
            m.Post("comboNoC", "C01", "textCorrectedData", "0001001000009", "SendNoC", "Send");
            Assert.Equal("NOC is generated successfully.", Message(m));
            // The same NOC posted again is refused.
            m.Post("comboNoC", "C01", "textCorrectedData", "0001001000009", "SendNoC", "Send");
            Assert.Contains("NoC creation failed<br>NOC is already generated.", m.Html);
            // The NOC is stored as a child EdrIn of type 31.
            var noc = Browser.Sql("SELECT EdrInId FROM EdrIn WHERE ParentEdrIn = " + id + " AND ItemType = 31;");

            // Today's NOC list offers the NOC by its own id; generating it writes the file to the
            // FTP out-return folder.
            m.Get("Inward/NOC.aspx").Post(M + "tbsettDate", Today, M + "ButtonTxList", "Show").Click("nocEdrInId\" value=\"" + noc + "\"", "Generate and send");
            var file = Browser.Sql("SELECT FilenameItem FROM EdrIn WHERE EdrInId = " + noc + ";");
            Assert.Equal("Successfully Created and Sent: " + file, Message(m));
            var xml = File.ReadAllText(Browser.RunFile("ftp/outret/" + file));
            Assert.Contains("C01", xml);
            Assert.Contains("0001001000009", xml);
        }

        [Fact]
        public void BranchPrintsItsInwardPackAndThePrintShowsInTheActivity()
        {
            LoadedCredit(Trace());
            // Settlement date and branch 2, posted with the listing and with each link's postback.
            string[] day = { M + "tbsettDate", Today, M + "ddlBranch", "2" };
            var m = new Browser().SignIn("maker1", "maker123").Get("Inward/InwardPrint.aspx").Post(day.Concat(new[] { M + "ButtonGetItems", "Show" }).ToArray());
            var page = m.Html;
            // The inward link answers with a PDF instead of a page.
            Assert.StartsWith("%PDF", m.PostBack(M + "LinkButtonInward", "", day).Html);
            // m now holds the PDF rather than a page, so a new session lists the items again
            // before pressing the CSV link. The CSV must contain a line with the name, the amount
            // and the side.
            Assert.Contains("Karim Enterprise,750.25,credit", new Browser().SignIn("maker1", "maker123").Get("Inward/InwardPrint.aspx").Post(day.Concat(new[] { M + "ButtonGetItems", "Show" }).ToArray()).PostBack(M + "LinkButtonCSV", "", day).Html);

            // Admin's activity view must show maker1's print, along with the branch id, name and
            // date.
            var a = new Browser().SignIn("admin", "admin123").Get("Inward/InwardActivity.aspx").Post(M + "tbsettDate", Today, M + "ButtonGetItems", "Show");
            Assert.Contains("maker1 - ", a.Html);
            Assert.Contains("2:Motijheel:" + Today, a.Html);
        }

        [Fact]
        public void ItemRepairedToAnotherBranchIsLoggedAndGetsThatZonesAdvice()
        {
            var id = LoadedCredit(Trace());
            // The item is found by its id before its branch can be changed.
            var a = new Browser().SignIn("admin", "admin123").Get("Inward/RepairIn.aspx").Post(M + "TextItemIdFind", id, M + "ButtonFind", "Find");
            // Moves the item from branch 2 to branch 3.
            a.Post(M + "ddlOperBranch", "3", M + "ButtonOperBranch", "Change");
            Assert.Equal("Success : ButtonOperBranch", Message(a));
            Assert.Equal("3", Browser.Sql("SELECT BranchIdFK FROM EdrIn WHERE EdrInId = " + id + ";"));
            // The change is logged as type 51 with the field, the old value and the new value.
            Assert.Equal("ID:" + id + ", Field:BranchIdFK, 2 to 3", Browser.Sql("SELECT Details FROM ActionLog WHERE Type = 51 AND Details LIKE 'ID:" + id + ",%';"));

            // Today's summary, starting from item 1, must name Gulshan.
            a.Get("Inward/InwardPdf.aspx").Post(M + "tbsettDate", Today, M + "txtStart", "1", M + "ButtonSummary", "Summary");
            Assert.Contains("Gulshan", a.Html);
            a.Post(M + "tbsettDate", Today, M + "txtStart", "1", M + "ButtonGeneratePdfs", "Generate");
            // The advice PDF is written outside the run folder, under ../src/pdf/<ddMMyyyy>/advice
            // next to it, in a file named for Z3 and the day; only its first bytes are compared.
            var pdf = Path.Combine(Path.GetDirectoryName(Browser.RunFile("x")), "../src/pdf", DateTime.Now.ToString("ddMMyyyy"), "advice", "Advice_Z3_All_Advice_" + DateTime.Now.ToString("ddMMyyyy") + ".pdf");
            Assert.StartsWith("%PDF", File.ReadAllText(pdf));
        }
    }
}
