/*
 * Drives the admin pages over HTTP and checks their labels, their HTML or, through Browser.Sql,
 * the database itself. Each test signs in through Browser and posts a page's form by the controls'
 * rendered names, built from M. Suffix and codes taken from the clock give names and routing
 * numbers that vary from run to run, so repeated runs against the same database seldom collide.
 * Some tests seed or clear rows with SQL first. The holiday test deletes its holiday in a finally
 * block so the calendar is restored even when an assertion fails.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using EFT_Proj.Utilities;
using Xunit;

namespace EFT_Proj.Tests
{
    using static Browser;

    // Branches, banks, GL accounts, holidays, settings, account names, customers, messages and item
    // look-up, driven through the running site.
    public class AdminPagesTests
    {
        /// <summary>
        /// Rendered name prefix of every control in the master page's MainContent placeholder; ids
        /// use the same path with underscores, which is what Value and Label match.
        /// </summary>
        const string M = "ctl00$MainContent$";

        /// <summary>
        /// Keeps the tick digits from the twelfth on; with today's eighteen-digit tick counts that
        /// is seven digits, and callers needing fewer take a Substring of it.
        /// </summary>
        static string Suffix() { return DateTime.Now.Ticks.ToString().Substring(11); }

        /// <summary>
        /// The regex needs the value attribute before the id in the same tag, and yields an empty
        /// string when no tag matches.
        /// </summary>
        static string Value(Browser b, string id) { return Regex.Match(b.Html, "value=\"([^\"]*)\"[^>]*id=\"ctl00_MainContent_" + id + "\"").Groups[1].Value; }

        /// <summary>
        /// Each call makes a new Browser with its own cookie jar, so every page opened this way is
        /// a separate admin session.
        /// </summary>
        static Browser Admin(string page) { return new Browser().SignIn("admin", "admin123").Get(page); }

        // The routing number of the 8 digits with its check digit, from the page's Calculate button.
        static string Routing(Browser b, string eightDigits)
        {
            // The Calculate button makes the page write the nine-digit result back into the same
            // text box, which Value then reads from the returned page.
            return Value(b.Post(M + "TextBoxCalculate", eightDigits, M + "ButtonCalculate", "Calculate"), "TextBoxCalculate");
        }

        [Fact]
        public void OwnBranchIsAddedFoundAndEditedAndBadRoutingNumbersAreRefused()
        {
            var name = "Branch " + Suffix();
            // Eight digits, a fixed five-digit prefix plus three from Suffix; CalculateCheckDigit
            // supplies the ninth.
            var routing = "99926" + Suffix().Substring(0, 3);
            routing += DALUtilities.CalculateCheckDigit(routing);
            var b = Admin("Admin/BranchManagement.aspx");
            // Replaces the check digit with a different one (9 becomes 0, any other digit becomes
            // 9), so a correct 4 is posted as 9 and verification must fail.
            b.Post(M + "txtName", name, M + "txtNameShort", "BR", M + "txtRouting", routing.Substring(0, 8) + (routing[8] == '9' ? "0" : "9"), M + "txtPriCode", "P1", M + "btnAdd", "Add");
            Assert.Equal("Routing Number Verification Failed.", Label(b, "labelError"));
            // A fixed routing number that the page refuses with Bank Code Error rather than a
            // verification failure.
            b.Post(M + "txtName", name, M + "txtNameShort", "BR", M + "txtRouting", "997260016", M + "txtPriCode", "P1", M + "btnAdd", "Add");
            Assert.Equal("Bank Code Error", Label(b, "labelError"));
            // Only this post ticks CheckBoxActive; with the correct check digit the branch is
            // added.
            b.Post(M + "txtName", name, M + "txtNameShort", "BR", M + "txtRouting", routing, M + "txtPriCode", "P1", M + "CheckBoxActive", "on", M + "btnAdd", "Add");
            Assert.Equal("Success", Label(b, "labelError"));

            // Posts the lower-cased name as the search, so the search has to find the branch
            // despite the case difference; SelectRow then clicks the Select link of the row whose
            // cell is exactly the name.
            b.PostBack(M + "TxtSearch", "", M + "TxtSearch", name.ToLower()).SelectRow(name);
            Assert.Equal(name, Value(b, "txtName"));
            // Only txtName is sent with the button; other visible text boxes are not re-posted,
            // because Browser's Form copies hidden inputs alone.
            b.Post(M + "txtName", name + " East", M + "btnEdit", "Save");
            Assert.Equal("Success", Label(b, "labelError"));
            Assert.Contains(">" + name + " East<", b.Html);
        }

        [Fact]
        public void OtherBankAndBranchesAreAddedListedAndImportedFromExcel()
        {
            var b = Admin("Admin/OtherBranchesMgmt_2.aspx");
            // A code from 800 to 898 taken from the clock, e.g. Ticks % 99 of 42 gives 842.
            var code = (800 + DateTime.Now.Ticks % 99).ToString();
            var bankRt = Routing(b, code + "26000");
            // The page must return the eight digits plus one check digit.
            Assert.Equal(9, bankRt.Length);
            // Same check-digit swap as in the branch test, now against the bank form.
            b.Post(M + "txtNewBankName", "Bank " + code, M + "txtNewBankShort", "B" + code, M + "txtNewBankRTNo", bankRt.Substring(0, 8) + (bankRt[8] == '9' ? "0" : "9"), M + "CheckBoxValidate", "on", M + "ButtonNewBank", "Add bank");
            Assert.Equal("Routing Number Verification Failed.", Label(b, "labelNewBank"));
            b.Post(M + "txtNewBankName", "Bank " + code, M + "txtNewBankShort", "B" + code, M + "txtNewBankRTNo", bankRt, M + "CheckBoxValidate", "on", M + "ButtonNewBank", "Add bank");
            Assert.Equal("Success", Label(b, "labelNewBank"));

            var branchRt = Routing(b, code + "26001");
            // The new bank is chosen in DropDownListBank by its code.
            b.Post(M + "DropDownListBank", code, M + "txtName", "Bank " + code + " Motijheel", M + "txtRoutingNo", branchRt, M + "CheckBoxValidate", "on", M + "btnAddRt", "Add branch");
            Assert.Equal("Success", Label(b, "labelError"));
            Assert.Contains("Branches of Bank " + code + " - " + code + " : " + code + " (1)", b.Html);

            // One hundred lower, 700 to 798, so it can never equal the bank added above; e.g. 842
            // gives 742.
            var importCode = (int.Parse(code) - 100).ToString();
            // A header row and two branch rows whose routing numbers are already nine digits:
            // three from the code plus six.
            var file = Xls.Write("banks-" + code + ".xls", new object[] { "Code", "Branch", "Routing", "Bank" },
                new object[] { "000", "Imported Head Office", importCode + "260004", "Imported Bank " + importCode },
                new object[] { "001", "Imported Uttara", importCode + "260017", "Imported Bank " + importCode });
            b.Upload(M + "FileUploadExcel", file, M + "btParseXlsFile", "Import");
            // The file holds three rows, the header included, which is the 3 in the message.
            Assert.Contains("Branches Added out of 3", Label(b, "labelErrorAllBr"));
            // Reloads the page first, so the form posted is the fresh page's, then lists the
            // imported bank's branches.
            b.Get("Admin/OtherBranchesMgmt_2.aspx").Post(M + "DropDownListBank", importCode, M + "ButtonGetBranches", "Branches");
            Assert.Contains("Imported Uttara", b.Html);
            Assert.Contains(importCode + "260017", b.Html);
        }

        [Fact]
        public void GlAccountIsAddedEditedFoundAndDeletedAndADuplicateIsRefused()
        {
            var b = Admin("Admin/ManageGlAccount.aspx");
            // Branch, currency and transaction type; the duplicate check below is on this triple.
            string[] key = { M + "DropDownListBranch", "999150032", M + "DropDownListCurrency", "3", M + "DropDownListTnxType", "4" };
            // Removes any row left by an earlier run so the first Add starts from none.
            Browser.Sql("DELETE FROM GlAccount WHERE RoutingNumber = '999150032' AND CurrencyCode = 3;");
            b.Post(Concat(key, M + "txtAccNum", "1001500000009", M + "txtCompanyId", "AGR01", M + "btnAdd", "Add"));
            Assert.Equal("Gl Account successfully added.", Label(b, "labelError"));
            // Same triple with a different account number and company is refused as a duplicate.
            b.Post(Concat(key, M + "txtAccNum", "1001500000010", M + "txtCompanyId", "AGR02", M + "btnAdd", "Add"));
            Assert.Equal("Gl Account already exists for the selected Branch, Currency and Tnx-Type!", Label(b, "labelError"));

            b.Post(M + "DropDownListBranchSearch", "999150032", M + "DropDownListCurrencySearch", "3", M + "btnSearch", "Search").SelectRow("1001500000009");
            b.Post(M + "txtAccNum", "1001500000011", M + "txtCompanyId", "AGR03", M + "btnEdit", "Save");
            Assert.Equal("Gl Account successfully updated.", Label(b, "labelError"));
            Assert.Contains(">1001500000011<", b.Html);

            // Fires the grid's Delete command on row 0, the first row of the search result still
            // shown.
            b.PostBack(M + "gvGlAccountList", "Delete$0");
            Assert.Equal("Item successfully deleted.", Label(b, "labelError"));
            // Checks the table itself, since the label alone does not prove the row is gone.
            Assert.Equal("0", Browser.Sql("SELECT COUNT(*) FROM GlAccount WHERE RoutingNumber = '999150032' AND CurrencyCode = 3;"));
        }

        /// <summary>
        /// Joins two name/value arrays, a's first, into the single array that Post takes.
        /// </summary>
        static string[] Concat(string[] a, params string[] b)
        {
            var all = new string[a.Length + b.Length];
            a.CopyTo(all, 0);
            b.CopyTo(all, a.Length);
            return all;
        }

        [Fact]
        public void HolidayIsListedForItsYearAndSkippedByTheLastWorkingDay()
        {
            // Signs in as admin2, posts back the first radioDate option on About170.aspx and reads
            // the dd-MM-yyyy date from the summary heading; the test treats that date as the last
            // working day.
            Func<string> lastWorkingDay = () => Regex.Match(new Browser().SignIn("admin2", "admin234").Get("About170.aspx").PostBack(M + "radioDate$1", "", M + "radioDate", "0").Html,
                "Summary of All Branches of (\\d\\d-\\d\\d-\\d{4})").Groups[1].Value;
            var day = DateTime.ParseExact(lastWorkingDay(), "dd-MM-yyyy", null);

            var b = Admin("Admin/Holiday.aspx");
            // txtYear selects which year's holiday list the page shows after the add.
            b.Post(M + "txtYear", day.Year.ToString(), M + "txtDate", day.ToString("dd/MM/yyyy"), M + "btnAddHoliday", "Add");
            // The finally block deletes the holiday even if an assertion fails, so later runs get
            // the same last working day.
            try
            {
                Assert.Contains(day.ToString("dd-MMM-yyyy dddd"), b.Html);
                var skipped = DateTime.ParseExact(lastWorkingDay(), "dd-MM-yyyy", null);
                // With that day now a holiday, the last working day must move earlier and must not
                // fall on a Friday.
                Assert.True(skipped < day);
                Assert.NotEqual(DayOfWeek.Friday, skipped.DayOfWeek);
            }
            finally
            {
                b.Post(M + "txtYear", day.Year.ToString(), M + "txtDate", day.ToString("dd/MM/yyyy"), M + "btnDelHoliday", "Delete");
            }
            Assert.DoesNotContain(day.ToString("dd-MMM-yyyy dddd"), b.Html);
            // After deletion the original date is the last working day again.
            Assert.Equal(day.ToString("dd-MM-yyyy"), lastWorkingDay());
        }

        [Fact]
        public void FtpConnectionNoticeAndCutOffTimesAreSet()
        {
            var b = Admin("Admin/FTPSettings.aspx");
            // Tests with the stored settings; the label names the local FTP server's out folder.
            b.Post(M + "btnFtpConnect", "Test connection");
            Assert.StartsWith("Connection OK @ ftp://127.0.0.1:2121/out/", Label(b, "labelError"));
            // Only the password differs, so the error is due to it.
            b.Post(M + "txtPassword", "wrong", M + "btnFtpConnect", "Test connection");
            Assert.StartsWith("Ftp Connection Error.", Label(b, "labelError"));

            // A fresh session posts the notice; an anonymous Browser then finds it on the login
            // page.
            b = Admin("Admin/FTPSettings.aspx").Post(M + "TextBoxNotice", "Settlement at 3 pm", M + "btnStartStop", "Post");
            Assert.Contains("Settlement at 3 pm", new Browser().Get("Login.aspx").Html);
            b.Post(M + "btnStartStop", "Cancel");
            Assert.DoesNotContain("Settlement at 3 pm", new Browser().Get("Login.aspx").Html);

            // 25:00 is not a valid time and the page answers with its generic exception text.
            b.Post(M + "tbOutMakeTime", "25:00", M + "btnOutMakeCutoff", "Save");
            Assert.Equal("exception", Label(b, "labelError"));
            b.Post(M + "tbOutMakeTime", "23:59", M + "btnOutMakeCutoff", "Save");
            Assert.Equal("done", Label(b, "labelError"));
            // Reload is posted last and its result is not checked.
            b.Post(M + "btnApp", "Reload");
        }

        [Fact]
        public void AccountNamesAreUploadedFromExcel()
        {
            // 20, seven digits of Suffix and 01: eleven digits.
            var account = "20" + Suffix() + "01";
            // The second row has no account number, so only one account is expected to be added.
            var file = Xls.Write("accounts-" + account + ".xls", new object[] { account, "Account Holder " + account }, new object[] { "", "no number" });
            var b = Admin("Admin/AccountUser.aspx").Upload(M + "FileUpload1", file, M + "btParseFile", "Upload");
            Assert.Equal("1 Accounts Added", Label(b, "labelError"));
            Assert.Equal("Account Holder " + account, Browser.Sql("SELECT Name FROM Account WHERE AccountNo = '" + account + "';"));
        }

        [Fact]
        public void CustomerIsAddedFoundAndEdited()
        {
            var name = "Cust " + Suffix();
            var b = Admin("Profile/CustomerPage.aspx");
            // The name is 26 characters, over the 16 allowed; the later "Cust " plus seven digits
            // is 12.
            b.Post(M + "DropDownListBranch", "2", M + "TextBoxName", "A name longer than sixteen", M + "TextBoxLimit", "100", M + "btnAddUser", "Save");
            Assert.Equal("Max Name Length 16 Chars.", Label(b, "labelError"));
            b.Post(M + "DropDownListBranch", "2", M + "TextBoxName", name, M + "TextBoxLimit", "5000", M + "TextBoxContact", "017", M + "TextBoxAddress", "Dhaka", M + "btnAddUser", "Save");
            Assert.Equal(name + " Customer created / updated.", Label(b, "labelError"));

            b.Post(M + "DropDownListBranch", "2", M + "TextBoxFindName", name, M + "ButtonGetUser", "Find").SelectRow(name);
            b.Post(M + "TextBoxLimit", "7500", M + "btnAddUser", "Save");
            // Searches again after saving, so the grid must show the new limit of 7500.
            b.Post(M + "DropDownListBranch", "2", M + "TextBoxFindName", name, M + "ButtonGetUser", "Find");
            Assert.Contains(">7500<", b.Html);
        }

        [Fact]
        public void MessageToABranchIsListedWithItsDownloadAndShownInTheTicker()
        {
            var subject = "Notice " + Suffix();
            var b = Admin("Message/CreateMessage.aspx");
            // Takes Motijheel's option value from the list instead of fixing an id; the settlement
            // date is two days ahead.
            b.Post(M + "lbBranchList", Regex.Match(b.Html, "<option value=\"(\\d+)\">Motijheel").Groups[1].Value, M + "tbSubject", subject,
                M + "tbMessage", "Cheque clearing closes early", M + "tbsettDate", DateTime.Now.AddDays(2).ToString("dd/MM/yyyy"), M + "btSend", "Send");
            Assert.StartsWith("Message  has been sent to Motijheel", Label(b, "MsgLabel"));

            var maker = new Browser().SignIn("maker1", "maker123");
            Assert.Contains("Cheque clearing closes early", maker.Html);
            // A fresh admin sign-in's landing page must not show the message sent to Motijheel,
            // while maker1's does.
            Assert.DoesNotContain("Cheque clearing closes early", new Browser().SignIn("admin", "admin123").Html);
            maker.Get("Message/ViewMessage.aspx");
            Assert.Contains(subject, maker.Html);
            // Searches only from the subject onwards, so the link taken is the first download link
            // after this message's subject.
            var link = Regex.Match(maker.Html.Substring(maker.Html.IndexOf(subject)), "href=\"(/Files/Out/temp/[^\"]+)\"").Groups[1].Value;
            // The link is site-rooted; trimming the slash lets it resolve against the Browser's
            // base address.
            Assert.Contains("Subject : \t" + subject, maker.Get(link.TrimStart('/')).Html);
        }

        [Fact]
        public void ItemsAreFoundBySearchAndShownInDetails()
        {
            var receiver = "Receiver " + Suffix();
            var today = DateTime.Now.ToString("yyyy-MM-dd");
            // Inserts a batch and one item; last_insert_rowid ties the item to the batch, and the
            // closing SELECT gives the item's id as Sql's output.
            var id = Browser.Sql("INSERT INTO BatchOut (BatchNumberOut, OrigBank, BranchIdFK, CompanyName, EffectiveEntryDate, Locked, OperationDate, OrigStatusCode, SettlementDate, Status, Currency, SessionEft) " +
                "VALUES ('B1', '999260014', 2, 'Search Co', '" + today + "', 0, '" + today + "', 1, '" + today + "', 31, 0, 1);" +
                "INSERT INTO EdrOut (AmountDr, AmountCr, AdrIndicator, AdrCount, BatchOutIdFK, BranchIdFK, CreationDate, DfiAccountNumber, ItemType, ReceivingBankRt, ReceiverName, Status, TraceNumber, TransactionCode, SettlementDate, AdviceNo) " +
                "VALUES (0, 1234.5, 0, 0, last_insert_rowid(), 2, '" + today + "', '0011223344', 0, '997260016', '" + receiver + "', 1, '999260011234567', 22, '" + today + "', 0); SELECT last_insert_rowid();");

            // 997 is the start of the item's receiving routing number; the same search with 996
            // must find nothing.
            var b = Admin("Admin/Search.aspx").Post(M + "ddlType", "0", M + "ddlCurrency", "0", M + "tbRecvName", receiver, M + "ddlBanks", "997", M + "BtnSearch", "Search");
            Assert.Equal("1 items found. ", Label(b, "labelError"));
            Assert.Contains("/Admin/ItemDetails.aspx?edrId=" + id + "&amp;type=0", b.Html);
            b.Post(M + "ddlType", "0", M + "ddlCurrency", "0", M + "tbRecvName", receiver, M + "ddlBanks", "996", M + "BtnSearch", "Search");
            Assert.Equal("0 items found. ", Label(b, "labelError"));

            b.Get("Admin/ItemDetails.aspx?edrId=" + id + "&type=0");
            Assert.Contains("Outward Item", b.Html);
            Assert.Contains(receiver, b.Html);
            // Amount 1234.5 in words; runs of whitespace are folded to single spaces so line
            // breaks in the markup do not matter.
            Assert.Contains("One Thousand Two Hundred Thirty Four Taka Fifty Paisa", Regex.Replace(b.Html, "\\s+", " "));
        }

        [Fact]
        public void BranchAdviceIsDownloadedAsPdf()
        {
            // Signs in as a maker, not admin; a PDF response body starts with %PDF even when read
            // as text.
            var b = new Browser().SignIn("maker1", "maker123").Get("Admin/Advice.aspx");
            b.Post(M + "tbFromDate", DateTime.Now.ToString("dd/MM/yyyy"), M + "btnGenReport", "Advice PDF");
            Assert.StartsWith("%PDF", b.Html);
        }
    }
}
