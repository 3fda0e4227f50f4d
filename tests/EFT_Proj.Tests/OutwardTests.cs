/*
 * Drives the outward 170 pages end to end through a signed-in Browser, then checks the outcome in
 * the database, the accounts file and captured mail. Each test strings the helpers in a fixed
 * order: a maker opens a batch (NewBatch), keys items (AddItem), closes it (CloseBatch), and a
 * checker locks it (Lock) before processing. Excel uploads, one-to-many, DDI mandates, remake,
 * unlock and repair follow the same sign-in, post and assert path. Receiver names carry a
 * time-based suffix so HTML searches and SQL filters hit only this run's rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // Outward items made and checked through the 170 pages, posted to the core-banking stand-in.
    public class OutwardTests
    {
        /// <summary>
        /// Prefix of every posted field name; ASP.NET names controls inside the MainContent
        /// placeholder this way.
        /// </summary>
        const string M = "ctl00$MainContent$";
        /// <summary>
        /// Read once when the class loads, in the dd/MM/yyyy form the settlement and date fields
        /// take.
        /// </summary>
        static readonly string Today = DateTime.Now.ToString("dd/MM/yyyy");

        // A balance of the core-banking stand-in (run/cbs/data/accounts.txt).
        internal static decimal Balance(string account)
        {
            // The account plus "~" is matched so that a longer account sharing the prefix is not
            // picked; First throws if the account has no line.
            var line = File.ReadAllLines(Browser.RunFile("cbs/data/accounts.txt")).First(l => l.StartsWith(account + "~"));
            // Field 5 of the '~'-separated line is the balance, parsed with the invariant culture
            // so a '.' decimal reads the same on any machine.
            return decimal.Parse(line.Split('~')[5], System.Globalization.CultureInfo.InvariantCulture);
        }

        // Opens a new credit (220) or debit (225) CCD batch on the create page.
        internal static Browser NewBatch(string user, string password, string serviceClass = "220")
        {
            // Each call signs in afresh, so no page state carries over from an earlier test.
            var b = new Browser().SignIn(user, password).Get("Outward/OutwardEftCreate170.aspx");
            // A batch left open by an earlier run blocks creating a new one, so it is cancelled
            // first.
            if (b.Html.Contains("Unclosed Batch")) b.Post(M + "ButtonCancelBatch", "Cancel batch");
            string[] batch = { M + "ddlCurrency", "0", M + "eftApplicationType", "1", M + "DropDownListServiceClass", serviceClass, M + "tbsettDate", Today };
            // The service class postback reloads the page for that class (it decides which
            // transaction codes are offered) before the create post.
            b.PostBack(M + "DropDownListServiceClass", "", batch);
            // Every post sends the whole form, so the batch fields are repeated alongside the
            // company fields and the button.
            b.Post(batch.Concat(new[] { M + "tbCompanyId", "ACME01", M + "tbCompanyName", "Acme Garments Ltd", M + "tbDescription", "SALARY", M + "CreateBatchBtn", "Create batch" }).ToArray());
            Assert.Equal("Batch successfully created.", Message(b));
            return b;
        }

        // Keys in an item from the sender's account (name as the page's lookup gives it) to a branch of Other Bank.
        internal static Browser AddItem(Browser b, string amount, string receiver, string routing = "997260016", string transactionCode = "22", string senderAcc = "0001001000001")
        {
            // The page method's reply carries its JSON as an escaped string, hence the backslashes
            // before each quote in the pattern; the name is captured up to the next backslash, and
            // is empty if the lookup finds nothing.
            var sender = Regex.Match(b.PageMethod("Outward/OutwardEftCreate170.aspx", "GetSenderInfoByAccNum", "{\"accountNum\":\"" + senderAcc + "\",\"currencyCode\":\"0\"}"), "SenderName\\\\\":\\\\\"([^\\\\]*)").Groups[1].Value;
            string[] from = { M + "tbSenderAcc", senderAcc, M + "tbSenderName", sender, M + "tbPaymentInfo", "Dec salary", M + "tbSenderEmail", "sender@localhost" };
            // The bank dropdown takes the first three digits of the routing number as the bank
            // code, e.g. 997 from 997260016; its postback fills the branch list.
            b.PostBack(M + "DropDownListBank", "", from.Concat(new[] { M + "DropDownListBank", routing.Substring(0, 3) }).ToArray());
            // Branch is chosen in a second postback because it only exists in the list once the
            // bank is set.
            b.PostBack(M + "DropDownListBranch", "", from.Concat(new[] { M + "DropDownListBank", routing.Substring(0, 3), M + "DropDownListBranch", routing }).ToArray());
            // The final post repeats sender, bank and branch with the item fields; the returned
            // browser holds the result message.
            return b.Post(from.Concat(new[] { M + "DropDownListBank", routing.Substring(0, 3), M + "DropDownListBranch", routing, M + "ddlTransectionType", transactionCode,
                M + "tbRcvAccountNum", "1234567890", M + "tbAmount", amount, M + "tbRcvId", "R1", M + "tbRcvName", receiver, M + "tbReceiverEmail", "receiver@localhost", M + "btCreateItem", "Add item" }).ToArray());
        }

        /// <summary>
        /// Captures the batch id from its label, closes the batch and requires the
        /// ready-for-checker message; the id is what later SQL and Lock calls use.
        /// </summary>
        internal static string CloseBatch(Browser b)
        {
            var id = Label(b, "LabelSelectedBatchID");
            b.Post(M + "ButtonCloseBatch2", "Close batch");
            Assert.Equal("Batch Ready for checker.", Message(b));
            return id;
        }

        // The checker locks the batch on the checker page (170 or one-to-many) of the branch.
        internal static Browser Lock(string user, string password, string page, string batchId, string branch = "2")
        {
            // The checker signs in separately from the maker.
            var c = new Browser().SignIn(user, password).Get(page);
            if (c.Html.Contains("ctl00$MainContent$ButtonUnlockBatch")) c.Post(M + "ButtonUnlockBatch", "Unlock batch"); // a batch left locked by this user
            // Batches are listed per branch; tests with the admin users pass "1", the rest use the
            // default "2".
            c.Post(M + "ButtonGetBatches", "Load", M + "ddlBranch", branch);
            // Clicks the Lock button in the row whose hidden field holds this batch id.
            return c.Click("hdBatchID\" value=\"" + batchId + "\"", "Lock");
        }

        // A batch of two credits made by maker1 and approved by checker1: ready to send (30).
        internal static string ApprovedBatch(string receiver)
        {
            // Two items of 1500.50 and 2000 give a batch total of 3500.50.
            var b = NewBatch("maker1", "maker123");
            AddItem(b, "1500.50", receiver);
            AddItem(b, "2000", receiver + " Two");
            var id = CloseBatch(b);
            // Processing then confirming with Yes is the checker's approval step.
            var c = Lock("checker1", "checker123", "Outward/OutwardChecker170.aspx", id).Post(M + "ButtonProcessItems", "Process items");
            c.Post(M + "ButtonYes", "Yes");
            Assert.Equal("Success: ReadyToSend", Message(c));
            return id;
        }

        /// <summary>
        /// Ticks are eighteen or more digits; dropping the first ten keeps the fast-changing tail,
        /// e.g. 638400000012345678 gives "Receiver 12345678".
        /// </summary>
        static string Receiver() { return "Receiver " + DateTime.Now.Ticks.ToString().Substring(10); }

        /// <summary>
        /// Full maker-checker path: delete and edit items, a failed and a resumed processing run,
        /// posting, balance and mail.
        /// </summary>
        [Fact]
        public void MakersBatchIsApprovedByCheckerPostedToCoreBankingAndMailed()
        {
            var receiver = Receiver();
            // Taken before any posting so the debit can be checked as a difference.
            var before = Balance("0001001000001");
            var b = NewBatch("maker1", "maker123");
            Assert.Equal("Item Creation Successful.", Message(AddItem(b, "1500.50", receiver)));
            AddItem(b, "999", receiver + " Cancelled");
            // The row is found by its receiver name between tags, so the unique suffix keeps other
            // rows out of the match.
            b.Click(">" + receiver + " Cancelled<", "Delete").Post(M + "ButtonDeleteItemYes", "Yes");
            Assert.Equal("Item successfully deleted.", Message(b));
            AddItem(b, "700", receiver + " Edited");
            b.Click(">" + receiver + " Edited<", "Edit").Post(M + "ButtonEditItemYes", "Yes");
            // Editing loads the item back into the form; the amount box must hold 700.
            Assert.Equal("700", Regex.Match(b.Html, "value=\"([^\"]*)\"[^>]*id=\"ctl00_MainContent_tbAmount\"").Groups[1].Value);
            var id = CloseBatch(b);
            // A closed batch stands at status 20 until the checker acts.
            Assert.Equal("20", Browser.Sql("SELECT Status FROM BatchOut WHERE BatchOutId = " + id + ";"));

            var c = Lock("checker1", "checker123", "Outward/OutwardChecker170.aspx", id);
            Assert.Contains(receiver, c.Html);
            // An item that can't be posted stops the run; the item posted before it is not posted again on the next run.
            Browser.Sql("UPDATE EdrOut SET ReceiverName = NULL WHERE BatchOutIdFK = " + id + " AND AmountCr = 700;");
            // A NULL receiver name makes the 700 item fail during processing, so the run stops
            // with a Failed message.
            Assert.StartsWith("Failed: ", Message(c.Post(M + "ButtonProcessItems", "Process items")));
            Browser.Sql("UPDATE EdrOut SET ReceiverName = '" + receiver + " Edited' WHERE BatchOutIdFK = " + id + " AND AmountCr = 700;");
            // With the name restored, processing resumes; the balance check below shows the
            // 1500.50 item was not debited twice.
            c.Post(M + "ButtonProcessItems", "Process items").Post(M + "ButtonProcessItems", "Process items").Post(M + "ButtonYes", "Yes");
            Assert.Equal("Success: ReadyToSend", Message(c));
            // After approval the batch is at 30 and no longer locked.
            Assert.Equal("30|0", Browser.Sql("SELECT Status, Locked FROM BatchOut WHERE BatchOutId = " + id + ";"));
            // One EdrBatchOut row per processing run, both by checker1.
            Assert.Equal("checker1|checker1", Browser.Sql("SELECT GROUP_CONCAT(CheckerName, '|') FROM EdrBatchOut WHERE BatchOutId = " + id + ";"));
            // The deleted 999 item is not posted: 1500.50 + 700 = 2200.50.
            Assert.Equal(before - 2200.50m, Balance("0001001000001"));
            // Each of the two remaining items got its own transfer number.
            Assert.Equal("2", Browser.Sql("SELECT COUNT(FtNo) FROM EdrOut WHERE BatchOutIdFK = " + id + ";"));
            Assert.NotNull(Browser.Mail("receiver@localhost", text: receiver));
            Assert.NotNull(Browser.Mail("sender@localhost", text: receiver));
        }

        /// <summary>
        /// A fresh user from UserAdminTests is used so the maker limit under test is that user's.
        /// </summary>
        [Fact]
        public void ItemsAreRefusedForABadRoutingNumberNoAmountOverTheMakerLimitOrPastTheCutOff()
        {
            var name = "lim" + DateTime.Now.Ticks.ToString().Substring(10);
            var password = UserAdminTests.ApprovedUser(name);
            // The branch row is added only if absent, so reruns don't duplicate it; with it
            // present the branch can be chosen and the routing number itself is what gets refused.
            Browser.Sql("INSERT INTO OtherBranch (RoutingNo, BranchName, BankCodeFK) SELECT '997260019', 'Bad Check Digit Branch', '997' WHERE NOT EXISTS (SELECT 1 FROM OtherBranch WHERE RoutingNo = '997260019');");
            var b = NewBatch(name, password);
            Assert.Equal("Invalid Receiver Routing No: 997260019", Message(AddItem(b, "100", "Bad", "997260019")));
            // An empty amount surfaces the number parse error as the page message.
            Assert.Equal("Input string was not in a correct format.", Message(AddItem(b, "", "No Amount")));
            Assert.Equal("Make Limit Exceeded! Limit: 50000 BDT", Message(AddItem(b, "60000", "Too Much")));
            // 50000 passes while 60000 fails, so an amount equal to the limit is allowed.
            Assert.Equal("Item Creation Successful.", Message(AddItem(b, "50000", "Just Right")));

            // A credit (220) batch offers code 22 but not 27; a debit (225) batch the reverse.
            Assert.Contains("value=\"22\"", b.Html);
            Assert.DoesNotContain("value=\"27\"", b.Html);
            var debit = NewBatch("maker1", "maker123", "225");
            Assert.Contains("value=\"27\"", debit.Html);
            Assert.DoesNotContain("value=\"22\"", debit.Html);

            // Setting the make end time to midnight puts now past the cut-off, so the create page
            // sends the maker to UnAuthorized.
            Browser.Sql("UPDATE EFTSetting SET Value = '00:00' WHERE Name = 'BranchOutMakeEndTime';");
            try
            {
                Assert.Equal("/UnAuthorized.aspx", new Browser().SignIn("maker1", "maker123").Get("Outward/OutwardEftCreate170.aspx").Path);
            }
            finally
            {
                // Restored in finally so a failed assertion doesn't leave later tests locked out
                // by the cut-off.
                Browser.Sql("UPDATE EFTSetting SET Value = '23:59' WHERE Name = 'BranchOutMakeEndTime';");
            }
        }

        /// <summary>
        /// The admin user made the batch, so its own lock attempt is refused while admin2's lock
        /// shows the batch.
        /// </summary>
        [Fact]
        public void MakerCannotCheckTheirOwnBatch()
        {
            var b = NewBatch("admin", "admin123");
            AddItem(b, "100", Receiver());
            var id = CloseBatch(b);
            Assert.Equal("Sorry! You can't check this batch.", Message(Lock("admin", "admin123", "Outward/OutwardChecker170.aspx", id, "1")));
            Assert.Equal(id, Label(Lock("admin2", "admin234", "Outward/OutwardChecker170.aspx", id, "1"), "LabelBatchID"));
        }

        /// <summary>
        /// Checker sends both items back for remake, the maker edits and finalizes, and the checker
        /// then approves.
        /// </summary>
        [Fact]
        public void ItemSentBackIsRemadeByTheMakerAndThenApproved()
        {
            var receiver = Receiver();
            var b = NewBatch("maker1", "maker123");
            AddItem(b, "1500", receiver);
            AddItem(b, "400", receiver + " Two");
            var id = CloseBatch(b);
            var c = Lock("checker1", "checker123", "Outward/OutwardChecker170.aspx", id).Click(">" + receiver + "<", "Remake");
            // Only the first item's remake is checked by message; the second needs Yes to finish
            // sending the batch back.
            Assert.Contains("Status Updated to MakerRemake", Message(c));
            c.Click(">" + receiver + " Two<", "Remake").Post(M + "ButtonYes", "Yes");
            // Sent back, the batch is at status 11 and unlocked.
            Assert.Equal("11|0", Browser.Sql("SELECT Status, Locked FROM BatchOut WHERE BatchOutId = " + id + ";"));

            // The maker locks the batch on the remake page the same way a checker does.
            var m = new Browser().SignIn("maker1", "maker123").Get("Outward/OutwardRemake170.aspx").Click("hdBatchID\" value=\"" + id + "\"", "Lock");
            m.Click(">" + receiver + "<", "Edit");
            m.Post(M + "tbAmount", "1600", M + "tbPaymentInfo", "Dec salary", M + "btUpdateItem", "Update");
            Assert.Equal("Item Information Updated Successfully.", Message(m));
            // Saved again as the page shows it, the payment info keeps its one sender prefix.
            var shown = WebUtility.HtmlDecode(Regex.Match(m.Click(">" + receiver + " Two<", "Edit").Html, "value=\"([^\"]*)\"[^>]*id=\"ctl00_MainContent_tbPaymentInfo\"").Groups[1].Value);
            // The page shows payment info with a "Sender " prefix.
            Assert.StartsWith("Sender ", shown);
            m.Post(M + "tbPaymentInfo", shown, M + "btUpdateItem", "Update");
            // Saving the shown text unchanged must store exactly that text, with no second prefix
            // added.
            Assert.Equal(shown, Browser.Sql("SELECT PaymentInfo FROM EdrOut WHERE BatchOutIdFK = " + id + " AND AmountCr = 400;"));
            m.Post(M + "ButtonUpdateBatch", "Finalize").Post(M + "ButtonYes", "Yes");
            // Finalizing returns the batch to the checker.
            Assert.Equal("Success: CheckerReady", Message(m));

            c = Lock("checker1", "checker123", "Outward/OutwardChecker170.aspx", id).Post(M + "ButtonProcessItems", "Process items").Post(M + "ButtonYes", "Yes");
            Assert.Equal("Success: ReadyToSend", Message(c));
            // Amounts are 1600 (edited from 1500) and 400, totalling 2000.0, and each item has a
            // transfer number.
            Assert.Equal("2000.0|2", Browser.Sql("SELECT SUM(AmountCr), COUNT(FtNo) FROM EdrOut WHERE BatchOutIdFK = " + id + ";"));
        }

        [Fact]
        public void ExcelBatchIsParsedWithTotalsAndInsertedAndABadRoutingRowIsRefused()
        {
            var receiver = Receiver();
            // Each sheet is a header row, a company row, a header row again, then item rows with
            // routing number first.
            object[] company = { "CCD", "Credit", "ACME01", "Acme", "SALARY", "DEC" }, header = { "RT", "Code", "Acc", "Dr", "Cr", "Id", "Name", "Info", "Sender", "SenderAcc", "SenderMail", "ReceiverMail" };
            var bad = Xls.Write("bad.xls", header, company, header, new object[] { "997260017", "22", "111", "", "10", "R1", receiver, "Dec", "Karim", "0001001000002", "", "" });
            var good = Xls.Write("good.xls", header, company, header,
                new object[] { "997260016", "22", "111222", "", "2500", "R1", receiver, "Dec", "Karim", "0001001000002", "karim@localhost", "" },
                new object[] { "996260059", "32", "444555", "", "1200.75", "R2", receiver + " Two", "Dec", "Karim", "0001001000002", "", "" });
            var b = new Browser().SignIn("maker1", "maker123").Get("Outward/OutwardEftExcel170.aspx");
            b.Upload(M + "FileUploadExcel", bad, M + "ddlCurrency", "0", M + "ddInsertionType", "2", M + "btParseXlsFile", "Parse");
            // The bad file is refused at parse time for the routing check digit.
            Assert.Contains("Check Digit Mismatch for <i>Routing no</i>:<b>997260017</b>", b.Html);
            b.Upload(M + "FileUploadExcel", good, M + "ddlCurrency", "0", M + "ddInsertionType", "2", M + "btParseXlsFile", "Parse");
            // Parse shows the total, 2500 + 1200.75 = 3700.75, and the sender name found from the
            // sender account.
            Assert.Contains("3700.75", b.Html);
            Assert.Contains("Karim Enterprise", b.Html);
            b.Post(M + "BtInsertItems", "Insert");
            // The regex quotes the page's message as it is written.
            var id = Regex.Match(Message(b), "Batch Creation Seccessful. ID = (\\d+)").Groups[1].Value;
            // The inserted batch awaits the checker at status 20 with both rows and their total.
            Assert.Equal("20|2|3700.75", Browser.Sql("SELECT b.Status, COUNT(*), SUM(e.AmountCr) FROM BatchOut b JOIN EdrOut e ON e.BatchOutIdFK = b.BatchOutId WHERE b.BatchOutId = " + id + ";"));
            // Nothing from the refused file was stored.
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM EdrOut WHERE ReceivingBankRt = '997260017';"));
        }

        [Fact]
        public void OneToManyBatchIsApprovedWithOneTransferForTheTotal()
        {
            var receiver = Receiver();
            var before = Balance("0011001000001");
            // In one-to-many the company row carries the single sender account and the item rows
            // have no sender columns.
            var file = Xls.Write("one2many.xls", new object[] { "Type" },
                new object[] { "CCD", "Credit", "ACME01", "Acme", "SALARY", "DEC", "Hasan Textiles", "0011001000001", "hasan@localhost" },
                new object[] { "RT" },
                new object[] { "997260016", "22", "7770001", "", "1000", "E1", receiver, "Dec wage", "w1@localhost" },
                new object[] { "996260059", "22", "7770002", "", "1500", "E2", receiver + " Two", "Dec wage", "w2@localhost" });
            var b = new Browser().SignIn("maker1", "maker123").Get("Outward/OutwardEftExcelOneToMany170.aspx");
            b.Upload(M + "FileUploadExcel", file, M + "ddlCurrency", "0", M + "btParseXlsFile", "Parse").Post(M + "BtInsertItems", "Insert");
            var id = Regex.Match(Message(b), "ID = (\\d+)").Groups[1].Value;
            // A one-to-many batch awaits its checker at status 21.
            Assert.Equal("21", Browser.Sql("SELECT Status FROM BatchOut WHERE BatchOutId = " + id + ";"));

            // This checker page approves with Yes alone, without a separate process step.
            var c = Lock("checker1", "checker123", "Outward/OutwardCheckerOneToMany170.aspx", id).Post(M + "ButtonYes", "Yes");
            Assert.Equal("Success: ReadyToSend", Message(c));
            // The sender is debited once for 1000 + 1500 = 2500.
            Assert.Equal(before - 2500m, Balance("0011001000001"));
            // Counting distinct transfer numbers across both items gives 1, a single transfer for
            // the total.
            Assert.Equal("1|30", Browser.Sql("SELECT COUNT(DISTINCT e.FtNo), b.Status FROM EdrOut e JOIN BatchOut b ON b.BatchOutId = e.BatchOutIdFK WHERE b.BatchOutId = " + id + " AND e.FtNo IS NOT NULL;"));
            Assert.NotNull(Browser.Mail("w2@localhost", text: receiver + " Two"));
        }

        [Fact]
        public void DdiMandateUploadStoresTheBatchWithItsFrequencyAndValidity()
        {
            var debtor = Receiver();
            var till = DateTime.Now.AddYears(1);
            // The company row carries the frequency, a start date of tomorrow and the valid-till
            // date one year ahead.
            var file = Xls.Write("ddi.xls", new object[] { "Type" },
                new object[] { "PPD", "Debit", "ACME01", "Acme", "LOAN", "DEC", "3", DateTime.Now.AddDays(1).ToString("dd/MM/yyyy"), till.ToString("dd/MM/yyyy"), "Rahim Traders", "0001001000001", "rahim@localhost" },
                new object[] { "RT" },
                new object[] { "997260016", "27", "8880001", "300", "M1", debtor, "Loan EMI", "d1@localhost" });
            var b = new Browser().SignIn("maker1", "maker123").Get("Outward/DDIExcel170.aspx");
            b.Upload(M + "FileUploadExcel", file, M + "ddlCurrency", "0", M + "ddInsertionType", "1", M + "btParseXlsFile", "Parse");
            // Parsing shows the frequency label spelled as the page writes it.
            Assert.Contains("Motnthly", b.Html);
            b.Post(M + "BtInsertItems", "Insert");
            var id = Regex.Match(Message(b), "ID = (\\d+)").Groups[1].Value;
            // The stored till date comes back at midnight in yyyy-MM-dd form, with the batch at
            // 103 and the item's amount and debtor name.
            Assert.Equal("103|3|" + till.ToString("yyyy-MM-dd") + " 00:00:00|300.0|" + debtor,
                Browser.Sql("SELECT b.Status, b.Frequency, b.ValidTillDate, d.Amount, d.ReceiverName FROM DDIBatchOut b JOIN DDIOut d ON d.DDIBatchOutIdFK = b.DDIBatchOutId WHERE b.DDIBatchOutId = " + id + ";"));
        }

        [Fact]
        public void LockedBatchIsUnlockedRepairedAndShownInTheMonitorAndItsLog()
        {
            var b = NewBatch("admin", "admin123");
            AddItem(b, "100", Receiver());
            var id = CloseBatch(b);
            // Lock by admin2 leaves the batch locked so the unlock page has something to release.
            Lock("admin2", "admin234", "Outward/OutwardChecker170.aspx", id, "1");
            new Browser().SignIn("admin", "admin123").Get("Outward/Unlock.aspx").Click("hdBatchID\" value=\"" + id + "\"", "Unlock");
            // Unlock returns the batch to 20 and clears the lock.
            Assert.Equal("20|0", Browser.Sql("SELECT Status, Locked FROM BatchOut WHERE BatchOutId = " + id + ";"));

            var r = new Browser().SignIn("admin", "admin123").Get("Outward/Repair.aspx").Post(M + "TextBatchIdFind", id, M + "ButtonFind", "Find");
            r.Post(M + "ddlStatus", "30", M + "ButtonChangeStatus", "Change");
            // Repair moves the status to 30 directly.
            Assert.Equal("Success: Status", Message(r));
            var eff = DateTime.Now.AddDays(1).ToString("dd/MM/yyyy");
            r.Post(M + "TextEffDate", eff, M + "ButtonEffDate", "Change");
            // The effective date is moved to tomorrow; SQLite's date() strips the time for
            // comparison.
            Assert.Equal("30|" + DateTime.Now.AddDays(1).ToString("yyyy-MM-dd"), Browser.Sql("SELECT Status, date(EffectiveEntryDate) FROM BatchOut WHERE BatchOutId = " + id + ";"));
            // Both repair changes are logged as type 50 with the batch id in the details.
            Assert.Equal("2", Browser.Sql("SELECT COUNT(*) FROM ActionLog WHERE Type = 50 AND Details LIKE '%" + id + "%';"));

            // The date range runs to tomorrow so it covers the batch's new effective date.
            var mon = new Browser().SignIn("checker1", "checker123").Get("Outward/Monitor.aspx").Post(M + "ddlType", "0", M + "tbsettDate", Today, M + "tbDateTo", eff, M + "btnRefresh", "Show");
            Assert.Contains("/Outward/ShowLog.aspx?id=" + id, mon.Html);
            var log = mon.Get("Outward/ShowLog.aspx?id=" + id);
            // The log lists admin as an acting user.
            Assert.Contains(">admin<", log.Html);
        }
    }
}
