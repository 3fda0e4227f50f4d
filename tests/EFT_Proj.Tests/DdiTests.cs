/*
 * Drives the direct-debit pages through Browser as maker and checker users, and checks each step
 * by querying the database with Browser.Sql, which returns the columns of a row joined by '|'.
 * NewMandate, CloseMandate and LockForAuthorisation are called in that order. CloseMandate reads
 * the batch ID from the maker's page. The checker then locks that batch by ID before answering
 * Yes. ActiveMandate chains the three and is reused here and by ReportTests. Debtor names carry
 * part of the tick count, so each test finds its own rows among the data the tests share.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // Direct-debit mandates: made, authorised, remade, amended, their due debits generated and sent,
    // and the originators credited in the core-banking stand-in.
    public class DdiTests
    {
        /// <summary>
        /// Prefix of the form field names inside the page's MainContent placeholder; every posted
        /// field name is built on it.
        /// </summary>
        const string M = "ctl00$MainContent$";

        // maker1 keys in a monthly mandate batch of one debit of 300 from the debtor's account at Other Bank Dhanmondi.
        internal static Browser NewMandate(string debtor, string amount = "300", int tillDays = 365)
        {
            var b = new Browser().SignIn("maker1", "maker123").Get("DDI/InsertDDI170.aspx");
            // A batch left open by an earlier run shows a cancel button; it is cancelled first so
            // a new batch can be created.
            if (b.Html.Contains("ctl00$MainContent$ButtonCancelBatch")) b.Post(M + "ButtonCancelBatch", "Cancel batch");
            // These batch fields are posted again with each later post, as a browser resends the
            // whole form. The settlement range runs from today to today plus tillDays; tillDays 1
            // gives tomorrow.
            string[] batch = { M + "ddlCurrency", "0", M + "eftApplicationType", "3", M + "DropDownListServiceClass", "225", M + "rblFrequency", "3",
                M + "tbsettDate", DateTime.Now.ToString("dd/MM/yyyy"), M + "tbsettTillDate", DateTime.Now.AddDays(tillDays).ToString("dd/MM/yyyy") };
            // Posts back the service class list before the batch is created, with the batch fields
            // as they are so far.
            b.PostBack(M + "DropDownListServiceClass", "", batch);
            b.Post(batch.Concat(new[] { M + "tbCompanyId", "ACME01", M + "tbCompanyName", "Acme Garments Ltd", M + "tbDescription", "LOAN", M + "CreateBatchBtn", "Create batch" }).ToArray());
            string[] from = { M + "tbSenderAcc", "0001001000001", M + "tbSenderName", "Rahim Traders", M + "tbPaymentInfo", "Loan EMI", M + "tbSenderEmail", "lender@localhost" };
            // Bank and branch are posted back one after the other, and each later post repeats
            // every earlier choice.
            b.PostBack(M + "DropDownListBank", "", from.Concat(new[] { M + "DropDownListBank", "997" }).ToArray());
            b.PostBack(M + "DropDownListBranch", "", from.Concat(new[] { M + "DropDownListBank", "997", M + "DropDownListBranch", "997260016" }).ToArray());
            // The amount is passed through unchecked; a test passes "" to make the page refuse the
            // item.
            return b.Post(from.Concat(new[] { M + "DropDownListBank", "997", M + "DropDownListBranch", "997260016", M + "ddlTransectionType", "27",
                M + "tbRcvAccountNum", "8880001", M + "tbAmount", amount, M + "tbRcvId", "M1", M + "tbRcvName", debtor, M + "tbReceiverEmail", "debtor@localhost", M + "btCreateItem", "Add item" }).ToArray());
        }

        /// <summary>
        /// Reads the selected batch ID from the maker's page, closes the batch and asserts status
        /// 103. The ID is returned as text and spliced into later SQL.
        /// </summary>
        internal static string CloseMandate(Browser b)
        {
            var id = Label(b, "LabelSelectedBatchID");
            b.Post(M + "ButtonCloseBatch2", "Close batch");
            Assert.Equal("103", Browser.Sql("SELECT Status FROM DDIBatchOut WHERE DDIBatchOutId = " + id + ";"));
            return id;
        }

        internal static Browser LockForAuthorisation(string id)
        {
            // An earlier run may have left the checker holding a lock, so it is released first.
            var c = new Browser().SignIn("checker1", "checker123").Get("DDI/AuthorizeDDI170.aspx");
            if (c.Html.Contains("ctl00$MainContent$ButtonUnlockBatch")) c.Post(M + "ButtonUnlockBatch", "Unlock batch");
            // Loads the batches of branch 2, then presses Lock on the row whose hidden batch ID
            // field holds id.
            return c.Post(M + "ButtonGetBatches", "Load", M + "ddlBranch", "2").Click("hdBatchID\" value=\"" + id + "\"", "Lock");
        }

        /// <summary>
        /// Ticks has about 18 digits, so dropping the first ten keeps the fast-changing ones and
        /// makes each name distinct between calls.
        /// </summary>
        static string Debtor() { return "Debtor " + DateTime.Now.Ticks.ToString().Substring(10); }

        [Fact]
        public void MandateMadeByAMakerIsAuthorisedByAnotherUserAndABadItemIsRefused()
        {
            var debtor = Debtor();
            // An empty amount gives the number-format message and leaves the item count at 0, so
            // the second try starts from an empty batch.
            var b = NewMandate(debtor, "");
            Assert.Equal("Input string was not in a correct format.", Message(b));
            Assert.Equal("0", Label(b, "LabelItemCount"));
            b = NewMandate(debtor);
            Assert.Equal("Item Creation Successful.", Message(b));
            var id = CloseMandate(b);

            LockForAuthorisation(id).Post(M + "ButtonYes", "Yes");
            // The join returns one row per item, so the expected text also proves the batch holds
            // exactly the debtor's item.
            Assert.Equal("104|" + debtor, Browser.Sql("SELECT b.Status, d.ReceiverName FROM DDIBatchOut b JOIN DDIOut d ON d.DDIBatchOutIdFK = b.DDIBatchOutId WHERE b.DDIBatchOutId = " + id + ";"));
        }

        static string ActiveMandate(string debtor, string amount = "300")
        {
            var id = CloseMandate(NewMandate(debtor, amount));
            LockForAuthorisation(id).Post(M + "ButtonYes", "Yes");
            return id;
        }

        [Fact]
        public void ItemMarkedForRemakeIsCorrectedByTheMakerAndThenAuthorised()
        {
            var debtor = Debtor();
            var id = CloseMandate(NewMandate(debtor));
            // Remake is pressed on the row showing the debtor's name; confirming it puts both the
            // batch and the item into status 102.
            var c = LockForAuthorisation(id).Click(">" + debtor + "<", "Remake");
            c.Post(M + "ButtonYes", "Yes");
            Assert.Equal("102|102", Browser.Sql("SELECT b.Status, d.Status FROM DDIBatchOut b JOIN DDIOut d ON d.DDIBatchOutIdFK = b.DDIBatchOutId WHERE b.DDIBatchOutId = " + id + ";"));

            var m = new Browser().SignIn("maker1", "maker123").Get("DDI/DDIOutRemake170.aspx");
            // The maker side of the remake has its own lock, which is cleared the same way as the
            // checker's.
            if (m.Html.Contains("ctl00$MainContent$ButtonUnlockBatch")) m.Post(M + "ButtonUnlockBatch", "Unlock batch");
            m.Click("hdBatchID\" value=\"" + id + "\"", "Lock").Click(">" + debtor + "<", "Edit");
            m.Post(M + "tbAmount", "350", M + "tbPaymentInfo", "Loan EMI", M + "btUpdateItem", "Update item");
            m.Post(M + "ButtonUpdateBatch", "Finalize batch").Post(M + "ButtonYes", "Yes");
            // Finalising the corrected batch returns it to 103 with the item at 101 and the new
            // amount, ready for a second authorisation.
            Assert.Equal("103|101|350.0", Browser.Sql("SELECT b.Status, d.Status, d.Amount FROM DDIBatchOut b JOIN DDIOut d ON d.DDIBatchOutIdFK = b.DDIBatchOutId WHERE b.DDIBatchOutId = " + id + ";"));

            LockForAuthorisation(id).Post(M + "ButtonYes", "Yes");
            Assert.Equal("104", Browser.Sql("SELECT Status FROM DDIBatchOut WHERE DDIBatchOutId = " + id + ";"));
        }

        [Fact]
        public void ActiveMandateIsAmendedBackToAuthorisationOrDeleted()
        {
            var debtor = Debtor();
            var id = ActiveMandate(debtor);
            // Amending an authorised mandate sends it back to 103 with the item at 101, so it must
            // be authorised again.
            var a = new Browser().SignIn("maker1", "maker123").Get("DDI/AmendOrDeleteDDI170.aspx").Click("hdBatchID\" value=\"" + id + "\"", "Edit");
            a.Click(">" + debtor + "<", "Edit").Post(M + "tbAmount", "420", M + "tbPaymentInfo", "Loan EMI", M + "btUpdateItem", "Update item");
            Assert.Equal("103|101|420.0", Browser.Sql("SELECT b.Status, d.Status, d.Amount FROM DDIBatchOut b JOIN DDIOut d ON d.DDIBatchOutIdFK = b.DDIBatchOutId WHERE b.DDIBatchOutId = " + id + ";"));

            // A second, separate mandate is deleted, so deletion is checked apart from the amended
            // one.
            var other = ActiveMandate(Debtor());
            new Browser().SignIn("maker1", "maker123").Get("DDI/AmendOrDeleteDDI170.aspx").Click("hdBatchID\" value=\"" + other + "\"", "Delete");
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM DDIBatchOut WHERE DDIBatchOutId = " + other + ";"));
        }

        [Fact]
        public void DueDebitIsGeneratedOnceSentAndItsOriginatorCreditedOnceForTheTickedItemOnly()
        {
            var debtor = Debtor();
            var mandate = ActiveMandate(debtor);
            var other = Debtor() + " B";
            // A second mandate of 250 is pending alongside the first, so the later credit can show
            // that only the ticked item is credited.
            ActiveMandate(other, "250");
            var p = new Browser().SignIn("maker1", "maker123").Get("DDI/InsertPendingDDI170.aspx").Post(M + "DDBranchPending", "2", M + "PendingItemBtn", "Show");
            Assert.Contains(debtor, p.Html);
            // Insert turns the due mandates of branch 2 into outward items of a batch numbered
            // 'DDI'. The batch is found by the debtor's name.
            p.Post(M + "DDBranchPending", "2", M + "DDIItemInsertBtn", "Insert");
            Func<string, string> batchOf = name => Browser.Sql("SELECT e.BatchOutIdFK FROM EdrOut e JOIN BatchOut b ON b.BatchOutId = e.BatchOutIdFK WHERE b.BatchNumber = 'DDI' AND e.ReceiverName = '" + name + "';");
            var batch = batchOf(debtor);
            Assert.Equal("30|300.0", Browser.Sql("SELECT b.Status, e.AmountDr FROM BatchOut b JOIN EdrOut e ON e.BatchOutIdFK = b.BatchOutId WHERE b.BatchOutId = " + batch + ";"));
            // LastTransactionDate set to today is what removes the mandate from the pending list
            // shown again just below.
            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), Browser.Sql("SELECT date(LastTransactionDate) FROM DDIBatchOut WHERE DDIBatchOutId = " + mandate + ";"));
            p.Post(M + "DDBranchPending", "2", M + "PendingItemBtn", "Show");
            Assert.DoesNotContain(debtor, p.Html);

            foreach (var b in new[] { batch, batchOf(other) })
                OutwardFileTests.Acknowledge(OutwardFileTests.GenerateAndSend(b));
            OutwardFileTests.ParseAcks();
            Assert.Equal("31", Browser.Sql("SELECT Status FROM BatchOut WHERE BatchOutId = " + batch + ";"));

            var before = OutwardTests.Balance("0001001000001");
            var today = DateTime.Now.ToString("dd/MM/yyyy");
            string[] range = { M + "ddlBranch", "2", M + "sendingDateFrom", today, M + "sendingDateTo", today, M + "settlementDateFrom", today, M + "settlementDateTo", today };
            // Each post carries the date range, every currently ticked select-all box and the
            // extra fields, as a browser would post them.
            Func<Browser, string[], string[]> fields = (b, others) => range.Concat(b.Checked(M + "selectItems")).Concat(others).ToArray(); // as a browser posts them
            // Splits the page at "<tr" and returns the first row chunk whose cell text is exactly
            // name. It throws if no row matches.
            Func<Browser, string, string> row = (b, name) => b.Html.Split(new[] { "<tr" }, StringSplitOptions.None).First(r => r.Contains(">" + name + "<"));
            var c = new Browser().SignIn("checker1", "checker123").Get("DDI/ProcssPendingDDI170.aspx");
            c.Post(fields(c, new[] { M + "ButtonGetBatches", "Show" }));
            Assert.Contains(">" + other + "<", c.Html);
            // Takes the name of the row's chkRow checkbox, so only that box is ticked.
            var box = Regex.Match(row(c, debtor), "name=\"([^\"]*chkRow)\"").Groups[1].Value;
            c.PostBack(box, "", fields(c, new[] { box, "on" }));
            // After the postback, ticking a single row leaves the select-all box unticked.
            Assert.Empty(c.Checked(M + "selectItems"));
            // Credit is posted with only the debtor's box ticked, so the balance must rise by
            // exactly 300 and not by 550.
            c.Post(fields(c, new[] { box, "on", M + "CallCbsForBatchItems", "Credit" }));
            Assert.Equal(before + 300m, OutwardTests.Balance("0001001000001"));
            Assert.NotEqual("", Browser.Sql("SELECT IFNULL(FtNo, '') FROM EdrOut WHERE BatchOutIdFK = " + batch + ";"));
            Assert.NotNull(Browser.Mail("lender@localhost", text: debtor));
            c.Post(fields(c, new[] { M + "ButtonGetBatches", "Show" }));
            // After crediting, the debtor's row no longer has a checkbox, while the untouched
            // mandate's row still has one.
            Assert.DoesNotMatch("name=\"[^\"]*chkRow\"", row(c, debtor));
            Assert.Matches("name=\"[^\"]*chkRow\"", row(c, other));
        }
    }
}
