/*
 * Turns an uploaded .xls sheet of outward EFT items into a maker batch. It can also just check the
 * sheet without keeping anything. InsetFromOrValidateExcelFile parses and checks every row, shows
 * the header data in labels, and binds the items to the grid. It also stores them in
 * Session["SessionExcelTrList"] for ButtonYes_Click. That handler creates the BatchOut, adds the
 * stored items, and, when core-banking integration is on, sends one fund transfer per credit item.
 * If any transfer fails, it deletes the batch and sends delete requests for the transfers already
 * posted. Grid totals build up in instance fields during RowDataBound and are written into the
 * footer row.
 */
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Enumeration;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Excel;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using System.IO;

namespace EFT_Proj.Outward
{

    /// <summary>
    /// Maker page for Excel-based outward batches. Every repository it creates shares the DB object
    /// of batchRepo, so batch, branch, settings, customer and application queries all go through
    /// the same context.
    /// </summary>
    public class OutwardEftExcel140 : SecuredPage
    {

        /// <summary>
        /// These four are static, so every instance of this page in the application shares them.
        /// getLocalPaths refills the first three by ref on each parse or validate call, and
        /// pathExcel is derived from pathOutward right after.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string pathExcel = ""; //used for reading excel files for outward

        readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// The same value is written when the batch is created in AddBatch and again by
        /// UpdateBatchOutStatus once all items (and any fund transfers) have gone through.
        /// </summary>
        readonly int batchStatus = 20; //inserted by maker(status=20)

        BranchRepo branchRepo;
        SettingsRepository settingsRepo;
        CustomerRepository custRepo;

        /// <summary>
        /// Running debit and credit sums and the row count for the grid footer. They are reset to
        /// zero before each bind and added to in gridviewItems_RowDataBound, one data row at a
        /// time.
        /// </summary>
        double totalDr, totalCr;
        int count;

        /// <summary>
        /// Allowed payment types and service classes built from enums. ValidateBatch checks the
        /// header labels against these lists, and AddBatch reads the chosen name or value from
        /// them.
        /// </summary>
        private List<Enum2NameValue> applciationTypeList;
        private List<Enum2NameValue> ServiceClassCodeList;

        protected System.Web.UI.ScriptManager ScriptManager1;
        protected Label Label4;
        protected DropDownList ddlCurrency;
        protected DropDownList ddInsertionType;
        protected FileUpload FileUploadExcel;
        protected Button btParseXlsFile;
        protected Button btValidateXlsFile;
        protected Label Label1;
        protected System.Web.UI.WebControls.Image Image2;
        protected Panel PanelError;
        protected Label labelError;
        protected Label lbEftApplicationType;
        protected Label lbServiceClass;
        protected TextBox tbsettDate;
        protected AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected System.Web.UI.WebControls.Image Image1;
        protected Label tbCompanyId;
        protected Label tbCompanyName;
        protected Label tbDescription;
        protected Label tbDiscData;
        protected Label LabelCurrency;
        protected Label SenderBalance;
        protected Label LblSignature;
        protected System.Web.UI.WebControls.Image cbsImage;
        protected HiddenField hdImageUrlTemplate;
        protected Label Label2;
        protected System.Web.UI.WebControls.Image Image3;
        protected GridView gridviewItems;
        protected Button BtInsertItems;
        protected Button BtnCancelItems;

        protected OutwardEftExcel140()
        {
            // The three extra repositories are created on batchRepo.DB, so their work shares one
            // data context with batch creation.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            settingsRepo = RepositoryBase.GetNew<SettingsRepository>(batchRepo.DB);
            custRepo = RepositoryBase.GetNew<CustomerRepository>(batchRepo.DB);

            applciationTypeList = new List<Enum2NameValue>();
            applciationTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
            // The removal is by position (index 4, two entries), so it depends on the order
            // getNameValueFromEnum returns for EftSecCode.
            applciationTypeList.RemoveRange(4, 2); //skip MTE(20) n MTR(21) as set in table for making excel batch

            ServiceClassCodeList = new List<Enum2NameValue>();
            ServiceClassCodeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(Constants.Service_Class_Codes)));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Dropdowns, the time-window check and the default settlement date run only on the
            // first GET. Postbacks keep the state the user has built, including the parsed list in
            // session.
            if (!IsPostBack)
            {
                // The currency list depends on the session flag branch_is_ad. Convert.ToBoolean
                // turns a missing (null) session value into false.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                ddInsertionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(OutwardInsertionType)), "name", "value");

                // Runs before any state is reset, so a user past the cut-off is redirected without
                // the page being set up.
                CheckOperationPermission();

                totalDr = totalCr = count = 0;
                PageStart();
                // Defaults to today in dd/MM/yyyy, the same pattern that ValidateBatch and
                // AddBatch parse back with getDateFromString.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        /// <summary>
        /// Enforces the daily cut-off for making outward items. The setting is read as "H:m". For
        /// example, "17:30" gives H=17 and m=30, so any request after 17:30:00 local time is
        /// redirected. A missing or badly formed setting throws while splitting or converting, and
        /// the catch redirects as well, so the page only opens with a valid end time that has not
        /// yet passed.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository objSetting = new SettingsRepository() { DB = batchRepo.DB };

            string End = objSetting.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            try
            {
                int H = Convert.ToInt32(End.Split(':')[0]);
                int m = Convert.ToInt32(End.Split(':')[1]);

                // Only TimeOfDay of this date is compared, so the year, month and day are
                // placeholders. Hours or minutes outside the valid range throw and end in the
                // redirect.
                DateTime et = new DateTime(1, 1, 1, H, m, 0);
                if (DateTime.Now.TimeOfDay > et.TimeOfDay)
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        /// <summary>
        /// Puts the page back to an empty state: no stored items, blank header labels, disabled
        /// buttons, an empty grid and a hidden message panel.
        /// </summary>
        private void PageStart()
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(false, "");
        }

        private void showBatchMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        /// <summary>
        /// Binds the items of a stored batch that are still MakerNew to the grid. The batch object
        /// from the out parameter is not used here.
        /// </summary>
        private void LoadBatchItems(long batchid)
        {
            BatchOut batchout;
            var list = batchRepo.GetItemsOfABatch(batchid, EDROutStatus.MakerNew, out batchout);

            gridviewItems.DataBindShortcut(list);
        }

        /// <summary>
        /// Blanks every header label filled from the sheet's header row and disables both action
        /// buttons. After this, ValidateBatch fails on the payment type until another sheet is
        /// parsed.
        /// </summary>
        protected void ClearBatchData()
        {
            lbEftApplicationType.Text = "";
            lbServiceClass.Text = "";
            tbCompanyId.Text = "";
            tbCompanyName.Text = "";
            tbDiscData.Text = "";
            tbDescription.Text = "";
            LabelCurrency.Text = "";
            SenderBalance.Text = "";
            hdImageUrlTemplate.Value = "";
            cbsImage.ImageUrl = "";
            LblSignature.Text = "";
            BtInsertItems.Enabled = false;
            BtnCancelItems.Enabled = false;
        }

        /// <summary>
        /// Checks the header values shown on the page, not the file. It needs a parseable
        /// settlement date, and the payment type and service class labels must match a list entry
        /// by name, ignoring case. The first failure is shown in the error panel and returns false.
        /// The parse, insert and AddBatch paths all call it, because labels can go stale between
        /// postbacks.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime dtObj = new DateTime();
            dtObj = dtObj.getDateFromString(tbsettDate.Text);
            // getDateFromString is taken to return DateTime.MinValue when the text can't be
            // parsed. That value is the only failure signal checked here.
            if (dtObj == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }

            if (!applciationTypeList.Any(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower()))
            {
                showBatchMessage(true, "Invalid Payment Type.");
                return false;
            }

            if (!ServiceClassCodeList.Any(a => a.name.ToLower() == lbServiceClass.Text.ToLower()))
            {
                showBatchMessage(true, "Invalid Service Class. Should be Credit, Debit or Mixed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates the batch header row from the page labels. It returns null if header validation
        /// fails or the repository returns id 0. ButtonYes_Click treats both cases as "Batch
        /// Creation Failed".
        /// </summary>
        private BatchOut AddBatch()
        {
            if (!ValidateBatch())
                return null;

            DateTime setDt = new DateTime().getDateFromString(tbsettDate.Text);
            // The own-bank routing number and short name come from the bank list cached in
            // Application, looked up by Settings.GetOwnBank(). The routing number is then passed
            // through subStringOurs with 9.
            string ownbank = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).RoutingNo;
            string ownBankName = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).ShortName;
            BatchOut b = new BatchOut()
            {
                CompanyEntryDesc = tbDescription.Text.Trim(),
                CompanyId = tbCompanyId.Text.Trim(),
                CompanyName = tbCompanyName.Text.Trim(),
                EffectiveEntryDate = setDt,
                OperationDate = DateTime.Now,
                Secc = applciationTypeList.FirstOrDefault(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower()).name,
                ServiceClassCode = ServiceClassCodeList.FirstOrDefault(a => a.name.ToLower() == lbServiceClass.Text.ToLower()).value.ToString(),
                OrigStatusCode = 1,
                OrigBank = ownbank.subStringOurs(9),
                OrigBankName = ownBankName,
                BatchNumber = " ",
                Status = batchStatus,     //inserted by maker
                BranchIdFK = BranchId,
                UserName = UserName,
                Locked = false,
                CompanyDiscretionaryData = tbDiscData.Text.Trim(),
                Currency = (int)DALUtilities.GetEnumValue<Currency>(LabelCurrency.Text),
            };

            // The repository's returned id is only checked for zero. The batch object b itself is
            // returned and later used for its BatchOutId and BatchNumberOut.
            var id = batchRepo.CreateBatchOutward(b);
            if (id == 0)
                return null;
            return b;
        }

        /// <summary>
        /// The full parse-and-store path. Insert is enabled only when every row passed, including
        /// the core-banking check. Cancel is enabled whenever the grid has rows, which covers a
        /// list shown with some CBS-invalid rows that can't be inserted.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            if (!InsetFromOrValidateExcelFile())
            {
                BtInsertItems.Enabled = false;
            }
            else
            {
                BtInsertItems.Enabled = true;
            }

            if (gridviewItems.Rows.Count > 0)
            {
                BtnCancelItems.Enabled = true;
            }
            else
            {
                BtnCancelItems.Enabled = false;
            }
        }
        /// <summary>
        /// Check-only run: no labels, grid, session or core-banking calls are touched. A success
        /// message is set here only on success, because failures have already been written to the
        /// panel.
        /// </summary>
        protected void btnValidateXlsFile_Click(object sender, EventArgs e)
        {
            if (InsetFromOrValidateExcelFile(true))
            {
                showBatchMessage(true, "Validation Success.");
            }
        }

        /// <summary>
        /// Reads the first sheet of an uploaded .xls file and checks it row by row. When isValidate
        /// is false, it also fills the header labels, builds EdrOutExcel items, checks each credit
        /// against core banking, and stores the list. The first bad value throws, and the single
        /// catch reports it with the 1-based sheet row and column. It returns true only if the file
        /// was read, every row passed, and (in insert mode) the item count, header and per-item
        /// checks passed and every item is CBS-valid.
        /// </summary>
        private bool InsetFromOrValidateExcelFile(bool isValidate = false)
        {
            showBatchMessage(false, "");

            #region set paths
            if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                showBatchMessage(true, "Path Loading Error.");
                return false;
            }

            // Uploaded sheets are saved in a temp folder under the outward path before being read
            // back.
            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);
            #endregion

            string error_info = "";
            // rowNumber and colNumber exist only to locate the failing cell in the catch message.
            // headerCnt is the table index of the first data row: 1 without a company header
            // block, 3 with one.
            int rowNumber = 0;
            int colNumber = 0;
            int headerCnt = 1;

            // Reset before parsing. In insert mode they are reset again just before binding,
            // because RowDataBound adds to them.
            totalDr = totalCr = count = 0;

            if (FileUploadExcel.HasFile)
            {
                try
                {
                    OutwardInsertionType insertionType = (OutwardInsertionType)Convert.ToInt32(ddInsertionType.SelectedValue);
                    var dataList = new List<EdrOutExcel>();

                    // Path.GetFileName drops any client-side folder, so the file is saved under
                    // its bare name. A later upload with the same name overwrites it.
                    string filePath = Path.Combine(pathExcel, Path.GetFileName(FileUploadExcel.FileName));

                    // Only the legacy binary .xls format is accepted, matching
                    // ExcelReaderFactory.CreateBinaryReader below. Any other extension, including
                    // .xlsx, ends in "File type mismatch." The check ignores case.
                    if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                        FileUploadExcel.SaveAs(filePath);
                        error_info = error_info + "File name: " + FileUploadExcel.PostedFile.FileName + ". ";

                        using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                            // Only the first worksheet is read, and every cell is later read
                            // through ToString(), so blank cells become empty strings.
                            DataTable table = excelReader.AsDataSet().Tables[0];

                            string applicationType = "";
                            string serviceClass = "";
                            string senderName = "";
                            string senderAcc = "";
                            string senderNameCbs = "";

                            // With company info turned on, table row 1 holds the batch header. Its
                            // columns are: payment type, service class, company id, company name,
                            // description, discretionary data, then sender name and account for
                            // one-to-many. Data rows then start at table index 3. rowNumber = 2 is
                            // the 1-based sheet row of that header, in case a header field fails.
                            if (Settings.CompanyInfoInOutwardExcel == "true")
                            {
                                rowNumber = 2;
                                headerCnt = 3;
                                DataRow headerRow = table.Rows[1];

                                applicationType = headerRow[colNumber++].ToString();
                                if (string.IsNullOrEmpty(applicationType))
                                    throw new Exception("Payment Type is empty");

                                serviceClass = headerRow[colNumber++].ToString();
                                if (string.IsNullOrEmpty(serviceClass))
                                    throw new Exception("Service Class is empty");

                                string companyId = headerRow[colNumber++].ToString();
                                if (string.IsNullOrEmpty(companyId))
                                    throw new Exception("Company Id is empty");

                                string companyName = headerRow[colNumber++].ToString();
                                if (string.IsNullOrEmpty(companyName))
                                    throw new Exception("Company Name is empty");

                                string description = headerRow[colNumber++].ToString();
                                if (string.IsNullOrEmpty(description))
                                    throw new Exception("Description is empty");

                                // In insert mode the header values are shortened with
                                // subStringOurs and shown in labels, which later feed
                                // ValidateBatch and AddBatch. In validate mode the
                                // discretionary-data column is skipped without being read, so the
                                // sender columns stay at the same index.
                                if (!isValidate)
                                {
                                    lbEftApplicationType.Text = applicationType;
                                    lbServiceClass.Text = serviceClass;
                                    tbCompanyId.Text = companyId.subStringOurs(10);
                                    tbCompanyName.Text = companyName.subStringOurs(16);
                                    tbDescription.Text = description.subStringOurs(10);
                                    tbDiscData.Text = headerRow[colNumber++].ToString().subStringOurs(20);
                                    LabelCurrency.Text = ddlCurrency.SelectedItem.Text;
                                }
                                else
                                {
                                    colNumber++;
                                }

                                // One-to-many: a single sender, taken from the header row, is used
                                // for every item. The sender name and account are cut to the
                                // lengths in Settings.OutSenderName and OutSenderAcc before the
                                // empty check. In validate mode they are still required, but core
                                // banking is not queried.
                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    senderName = headerRow[colNumber++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                    if (string.IsNullOrEmpty(senderName))
                                        throw new Exception("Sender name is empty");

                                    senderAcc = headerRow[colNumber++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                    if (string.IsNullOrEmpty(senderAcc))
                                        throw new Exception("Sender Account is empty");

                                    if (!isValidate)
                                    {
                                        if (Settings.NeedCBSIntegrationOutward)
                                        {
                                            try
                                            {
                                                // Only shows the sender's name and balance. Any
                                                // failure, null response or turned-off integration
                                                // shows N/A instead of stopping the parse.
                                                var balanceResponse = CbsMiddlewareRepository.QueryBalance(senderAcc, BranchCode);
                                                if (balanceResponse != null)
                                                {
                                                    senderNameCbs = balanceResponse.AccountHolderName;
                                                    SenderBalance.Text = "Balance:  " + balanceResponse.AccountBalance.ToString();
                                                }
                                                else
                                                {
                                                    senderNameCbs = "N/A";
                                                    SenderBalance.Text = "Balance:  N/A";
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                senderNameCbs = "N/A";
                                                SenderBalance.Text = "Balance:  N/A";
                                            }
                                        }
                                        else
                                        {
                                            senderNameCbs = "N/A";
                                            SenderBalance.Text = "Balance:  N/A";
                                        }

                                        // Two formatting passes: the first fills the sender
                                        // account into the SignatureCardUrlFormat setting and
                                        // keeps the result in the hidden field as a template, and
                                        // the second formats that template with 1 for the image
                                        // shown.
                                        string urlFormat = String.Format(batchRepo.GetSettingValueByKey("SignatureCardUrlFormat"), senderAcc);
                                        hdImageUrlTemplate.Value = urlFormat;
                                        string url = String.Format(urlFormat, 1);
                                        cbsImage.ImageUrl = url;

                                        // Two grid columns are hidden in one-to-many mode. The
                                        // many-to-many branch below makes them visible again.
                                        gridviewItems.Columns[10].Visible = false;
                                        gridviewItems.Columns[12].Visible = false;
                                    }
                                }
                                else if (insertionType == OutwardInsertionType.ManyToMany && !isValidate)
                                {
                                    hdImageUrlTemplate.Value = "";
                                    cbsImage.ImageUrl = "";
                                    gridviewItems.Columns[10].Visible = true;
                                    gridviewItems.Columns[12].Visible = true;
                                    SenderBalance.Text = "";
                                }
                            }

                            // Running credit total per sender account across this sheet. The
                            // core-banking check for a credit row is sent with the account's total
                            // so far, not the row amount. For example, rows crediting 100 and then
                            // 50 from the same account are checked with 100 and then 150.
                            Dictionary<string, double> senderBalanceMap = new Dictionary<string, double>();

                            // Without the company header, data starts at table index 1. Parsing
                            // ends at the first fully blank row, so rows after a blank gap are
                            // ignored.
                            for (int rowIndex = headerCnt; rowIndex < table.Rows.Count; rowIndex++)
                            {
                                // 1-based sheet row, for the error message.
                                rowNumber = rowIndex + 1;
                                DataRow row = table.Rows[rowIndex];

                                if (row.ItemArray.All(x => string.IsNullOrWhiteSpace(x.ToString())))
                                    break;

                                EdrOutExcel outExcel = new EdrOutExcel();
                                // colNumber is set to 1 and incremented before each field, so it
                                // matches the 1-based column of the value being read when an
                                // exception is thrown.
                                colNumber = 1;

                                string receivingBank = row[0].ToString();
                                if (string.IsNullOrEmpty(receivingBank))
                                    throw new Exception("Receiving Bank is empty");

                                // The routing number is left-padded with zeros to nine digits
                                // before the check-digit test. For example, "12345" becomes
                                // "000012345". A routing number that starts with the own-bank
                                // prefix is rejected. The branch lookup below uses the unpadded
                                // cell text.
                                string routingNo = receivingBank.PadLeft(9, '0');
                                if (!DALUtilities.VerifyCheckDigit(routingNo))
                                    throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", routingNo));

                                if (routingNo.StartsWith(Settings.GetOwnBank()))
                                    throw new Exception("Own bank as receiving bank");

                                string receiverBranchName = batchRepo.GetRecvBranchName(receivingBank);
                                if (string.IsNullOrEmpty(receiverBranchName))
                                    throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", routingNo));

                                colNumber++;
                                // A non-numeric code makes Convert.ToInt32 throw a
                                // FormatException, which is reported at this column. Codes of zero
                                // or less are rejected. With company info on, the code must also
                                // be allowed for the header's payment type and service class.
                                int transactionCode = Convert.ToInt32(row[1].ToString());
                                if (transactionCode <= 0 || (Settings.CompanyInfoInOutwardExcel == "true" && !ValidateTransactionCode(applicationType, serviceClass, transactionCode)))
                                    throw new Exception("Invalid Transaction code.");

                                colNumber++;
                                string receiverAcc = row[2].ToString();
                                if (string.IsNullOrEmpty(receiverAcc))
                                    throw new Exception("Receiver A/C is empty");
                                if (receiverAcc.Length > 17)
                                    throw new Exception("Receiver A/C no length > 17");

                                colNumber++;
                                // An empty amount cell counts as 0. The decimal check goes through
                                // the parsed double's ToString, with any comma replaced by a dot
                                // so it works in either culture. For example, 12.5 gives "12.5" (1
                                // place, accepted), 12.345 gives 3 places (rejected), and 100 has
                                // no separator, so 0 places.
                                double amountDr = string.IsNullOrEmpty(row[3].ToString()) ? 0 : Convert.ToDouble(row[3].ToString());
                                string amountText = amountDr.ToString().Replace(',', '.');
                                int decimalPlaces = amountText.Split('.').Count() <= 1 ? 0 : amountText.Split('.').ToList().ElementAt(1).Length;
                                if (decimalPlaces > 2)
                                    throw new Exception("Amount More Than 2 Decimal Places:" + amountText);

                                colNumber++;
                                double amountCr = string.IsNullOrEmpty(row[4].ToString()) ? 0 : Convert.ToDouble(row[4].ToString());
                                amountText = amountCr.ToString().Replace(',', '.');
                                decimalPlaces = amountText.Split('.').Count() <= 1 ? 0 : amountText.Split('.').ToList().ElementAt(1).Length;
                                if (decimalPlaces > 2)
                                    throw new Exception("Amount More Than 2 Decimal Places:" + amountText);

                                // The per-user maker limit for the selected currency is looked up
                                // on every row. It is only enforced when
                                // Settings.MakerCheckerLimit is on, and it applies separately to
                                // the debit and credit amounts.
                                decimal makerLimit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
                                if (Settings.MakerCheckerLimit)
                                {
                                    if (amountDr > (double)makerLimit || amountCr > (double)makerLimit)
                                        throw new Exception("Make Limit Exceeded! Limit: " + makerLimit + " " + ddlCurrency.SelectedItem.Text);
                                }

                                // At least one of the two amounts must be positive. A row with
                                // both amounts set passes this check.
                                if (amountDr <= 0 && amountCr <= 0)
                                    throw new Exception("Transaction must be either Devit or Credit.");

                                colNumber++;
                                string receiverId = row[5].ToString();
                                if (string.IsNullOrEmpty(receiverId))
                                    throw new Exception("ReceiverId is empty");

                                colNumber++;
                                string receiverName = row[6].ToString();
                                if (string.IsNullOrEmpty(receiverId))
                                    throw new Exception("ReceiverName is empty");

                                colNumber++;
                                // In validate mode the values are checked but no item is filled.
                                // Column index 7 (payment info) is copied without any check.
                                if (!isValidate)
                                {
                                    outExcel.ReceivingBankRt = routingNo;
                                    outExcel.ReceiverBranchName = receiverBranchName;
                                    outExcel.TransactionCode = transactionCode;
                                    outExcel.DfiAccountNumber = receiverAcc;
                                    outExcel.AmountDr = amountDr;
                                    outExcel.AmountCr = amountCr;
                                    outExcel.ReceiverId = receiverId;
                                    outExcel.ReceiverName = receiverName;
                                    outExcel.PaymentInfo = row[7].ToString();
                                }

                                // Many-to-many: each row has its own sender name and account in
                                // columns 8 and 9, cut to the configured lengths. In insert mode
                                // the sender's core-banking name and balance are looked up per
                                // row, falling back to N/A on a null response, a failure or
                                // turned-off integration.
                                if (insertionType == OutwardInsertionType.ManyToMany)
                                {
                                    colNumber++;
                                    string rowSenderName = row[8].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                    if (string.IsNullOrEmpty(rowSenderName))
                                        throw new Exception("Sender name is empty");

                                    colNumber++;
                                    string rowSenderAcc = row[9].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                    if (string.IsNullOrEmpty(rowSenderAcc))
                                        throw new Exception("Sender Account is empty");

                                    if (!isValidate)
                                    {
                                        outExcel.SenderName = rowSenderName;
                                        outExcel.SenderAcc = rowSenderAcc;

                                        if (Settings.NeedCBSIntegrationOutward)
                                        {
                                            try
                                            {
                                                var senderBalanceResponse = CbsMiddlewareRepository.QueryBalance(outExcel.SenderAcc, BranchCode);
                                                if (senderBalanceResponse != null)
                                                {
                                                    outExcel.SenderNameCBS = senderBalanceResponse.AccountHolderName;
                                                    outExcel.SenderBalance = senderBalanceResponse.AccountBalance.ToString();
                                                }
                                                else
                                                {
                                                    outExcel.SenderNameCBS = "N/A";
                                                    outExcel.SenderBalance = "N/A";
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                outExcel.SenderNameCBS = "N/A";
                                                outExcel.SenderBalance = "N/A";
                                            }
                                        }
                                        else
                                        {
                                            outExcel.SenderNameCBS = "N/A";
                                            outExcel.SenderBalance = "N/A";
                                        }
                                    }
                                }
                                else if (!isValidate)
                                {
                                    outExcel.SenderName = senderName;
                                    outExcel.SenderNameCBS = senderNameCbs;
                                    outExcel.SenderAcc = senderAcc;
                                }

                                colNumber++;
                                if (!isValidate)
                                {
                                    // Every item gets the fixed values AdviceNo 1 and Status 11.
                                    outExcel.AdviceNo = 1;
                                    outExcel.Status = 11;

                                    // Only credit rows go through core-banking validation, with
                                    // the sender's running credit total. Debit-only rows are
                                    // marked valid without any call. A failed check does not
                                    // throw: the row stays in the list and is flagged, so the grid
                                    // can highlight it.
                                    if (outExcel.AmountCr > 0)
                                    {
                                        if (senderBalanceMap.ContainsKey(outExcel.SenderAcc))
                                        {
                                            senderBalanceMap[outExcel.SenderAcc] += outExcel.AmountCr;
                                        }
                                        else
                                        {
                                            senderBalanceMap.Add(outExcel.SenderAcc, outExcel.AmountCr);
                                        }
                                        outExcel.IsValidForCBS = ValidateCBSTransaction(outExcel, senderBalanceMap[outExcel.SenderAcc]);
                                    }
                                    else
                                    {
                                        outExcel.IsValidForCBS = true;
                                    }

                                    dataList.Add(outExcel);
                                }
                            }

                            if (!isValidate)
                            {
                                // The running totals are only needed during the row loop.
                                senderBalanceMap.Clear();

                                string error = "";
                                // Settings.MaxOutExcel caps the number of rows per file. Going
                                // over it stops the parse before any per-item repository check and
                                // leaves the grid and session unchanged.
                                int maxOutExcel = Convert.ToInt32(Settings.MaxOutExcel);
                                if (dataList.Count <= maxOutExcel)
                                {
                                    // Runs against the labels just filled from the header row, so
                                    // a bad payment type or service class in the file is caught
                                    // here.
                                    if (ValidateBatch())
                                    {
                                        //preliminary validation is done, except account balance info
                                        for (int i = 0; i < dataList.Count(); ++i)
                                        {
                                            // Repository-level checks per item. The reported index
                                            // i is the 0-based position in the list, not the sheet
                                            // row.
                                            var result = batchRepo.ValidateEdrOutItem(dataList[i], lbEftApplicationType.Text, out error);
                                            if (!result)
                                            {
                                                throw new Exception("Item: " + i + ", Reason: " + error);
                                            }
                                        }

                                        totalDr = totalCr = count = 0;

                                        // Totals are reset right before binding because
                                        // RowDataBound adds to them. The list in session is what
                                        // ButtonYes_Click later inserts.
                                        gridviewItems.DataBindShortcut(dataList);
                                        Session["SessionExcelTrList"] = dataList;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    showBatchMessage(true, "Maximum " + maxOutExcel + " items allowed.");
                                    return false;
                                }

                                // The list stays bound and stored, but a false return keeps Insert
                                // disabled while any row failed the core-banking check.
                                if (dataList.Any(x => !x.IsValidForCBS))
                                    return false;
                            }
                        }
                    }
                    else
                    {
                        showBatchMessage(true, "File type mismatch.");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // The message starts with the uploaded file name when the failure came after
                    // saving. The row and column are those of the last field read.
                    error_info = error_info + " Error: " + ex.Message;
                    showBatchMessage(true, error_info + " at Row: " + rowNumber + " Col: " + colNumber);

                    // In insert mode, a failed parse leaves an empty grid and an empty stored
                    // list, so ButtonYes_Click reports "No Items" rather than inserting stale
                    // data.
                    if (!isValidate)
                    {
                        gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                        Session["SessionExcelTrList"] = new List<EdrOutExcel>();
                    }
                    return false;
                }
            }
            else
            {
                showBatchMessage(true, "No file has been selected.");
                return false;
            }

            return true;
        }
        /// <summary>
        /// True only if both names resolve and the code is in the repository's list for that
        /// payment type and service class. The service class must be an exact TransactionType name,
        /// and the payment type an exact EftSecCode name; both are case-sensitive, unlike
        /// ValidateBatch. The full EftSecCode list is used here, not the trimmed
        /// applciationTypeList. An unknown name leaves -1 and returns false without a query.
        /// </summary>
        private bool ValidateTransactionCode(string applicationType, string serviceClass, int transactionCode)
        {
            int nServiceClass = -1;
            if (Enum.IsDefined(typeof(TransactionType), serviceClass))
            {
                nServiceClass = Convert.ToInt32(Enum.Parse(typeof(TransactionType), serviceClass));
            }

            int nApplicationType = -1;
            var lst = Utilities.DALUtilities.getNameValueFromEnum(typeof(EftSecCode));
            if (lst != null && lst.Count > 0)
            {
                var item = lst.Where(x => x.name.Equals(applicationType)).FirstOrDefault();
                if (item != null)
                {
                    nApplicationType = item.value;
                }
            }

            var appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);

            if (nApplicationType != -1 && nServiceClass != -1)
            {
                var codes = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)nApplicationType, nServiceClass);
                if (codes.Any(x => x.Code == transactionCode))
                {
                   return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks core banking whether this credit could be posted, without posting it. The request
        /// debits the sender account and credits the GL account for the selected currency, for the
        /// sender's running credit total. It returns true only when the response has an FT number.
        /// A missing GL account, a thrown exception or a null response all return false. With
        /// integration turned off, every item is valid.
        /// </summary>
        private bool ValidateCBSTransaction(EdrOutExcel outExcel, double creditedAmount)
        {
            if (Settings.NeedCBSIntegrationOutward)
            {
                try
                {
                    var currencyValue = Convert.ToInt32(ddlCurrency.SelectedItem.Value);
                    var glAccount = CommonUtils.GetGlAccount140(currencyValue);

                    if (glAccount == null || 
                        String.IsNullOrEmpty(glAccount.GlAccountNumber))
                    {
                        return false;
                    }

                    // The current tick count serves as both the trace id and the cheque number for
                    // this validation-only request.
                    var tracerId = DateTime.Now.Ticks.ToString();
                    var bankDetails = (Dictionary<string, BankDetail>)Application["bank_details"];

                    TallatorCbsFtRequest request = new TallatorCbsFtRequest();
                    request.Amount = creditedAmount;
                    request.AccountTransactionCode = outExcel.TransactionCode.ToString();
                    request.CallerTraceIdId = tracerId;
                    request.ChargeAmount = 0;
                    request.ChequeNo = tracerId;
                    request.ClearingSession = ClearingSession.SameDay;
                    request.CreditAccount = glAccount.GlAccountNumber;
                    request.DebitAccount = outExcel.SenderAcc;
                    request.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency)currencyValue);
                    request.InstrumentRoutingNumber = outExcel.ReceivingBankRt;
                    request.InternalBranchCode = glAccount.CompanyId ?? "";
                    request.IsChargeApplicable = false;
                    request.IsForeginCurrencyItem = CommonUtils.IsForeginCurrency(request.CurrencyName);
                    request.IssueDate = DateTime.Now;
                    // The receiving bank's short name is found by the first three digits of the
                    // routing number in the Application bank_details map. A missing key throws and
                    // makes the item invalid through the catch.
                    request.IssuingOrPresentingBankName = bankDetails[outExcel.ReceivingBankRt.Substring(0, 3)].ShortName;
                    request.SettlementDateTime = new DateTime().getDateFromString(tbsettDate.Text);
                    var response = CbsMiddlewareRepository.SendFtValidateRequest(request);
                    
                    if (response != null &&
                        !String.IsNullOrEmpty(response.CbsFtNo))
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Inserts the stored list as a new batch. The steps run in order: check the header, create
        /// the BatchOut, add items, post core-banking transfers for credit items, record maker
        /// data, set the batch status and log. A failure while posting a transfer deletes the batch
        /// and items, and every transfer already posted gets a delete request. The page is cleared
        /// only when the status update succeeds.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            if (!ValidateBatch())
                return;

            showBatchMessage(false, "");

            var edrOutList = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            // The list comes from the last successful parse. After a failed parse or a cancel it
            // is empty or null, so nothing is inserted.
            if (edrOutList == null || edrOutList.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }

            var batchOut = AddBatch();
            if (batchOut == null)
            {
                showBatchMessage(true, "Batch Creation Failed.");
                return;
            }

            string error = "";
            Dictionary<string, BankDetail> appbanks = (Dictionary<string, BankDetail>)Application["bank_details"];
            // The items that come back from the repository carry database ids, creation and
            // settlement dates, and the sender account. These fill the transfer requests below, in
            // place of the parsed rows.
            var edrOutListAdded = batchRepo.AddItemsToBatch140(edrOutList, batchOut, BranchId, appbanks, out error);

            if (edrOutListAdded != null &&
                edrOutListAdded.Count > 0)
            {
                if(Settings.NeedCBSIntegrationOutward)
                {
                    var currencyValue = Convert.ToInt32(ddlCurrency.SelectedItem.Value);
                    var glAccount = CommonUtils.GetGlAccount140(currencyValue);

                    bool cbsRequestFailed = false,
                        isGlAccountValid = false;

                    List<string> tracerIds = new List<string>();
                    string errorMessage = "";

                    foreach (var item in edrOutListAdded)
                    {
                        // Only credit items move money through core banking. Debit items are
                        // skipped and never post a transfer.
                        if (item.AmountDr > 0)
                            continue;

                        // The GL account is checked once, on the first credit item. A batch with
                        // no credit items never checks it. A missing account deletes the batch and
                        // items before any transfer is sent.
                        if(!isGlAccountValid)
                        {
                            isGlAccountValid = true;
                            if (glAccount == null || String.IsNullOrEmpty(glAccount.GlAccountNumber))
                            {
                                batchRepo.DeleteEdrOutListAndBatch(batchOut, edrOutListAdded);
                                errorMessage = "No Gl Account found for CBS.";
                                cbsRequestFailed = true;
                                break;
                            }
                        }

                        try
                        {
                            TallatorCbsFtRequest request = new TallatorCbsFtRequest();
                            request.Amount = item.AmountCr;
                            request.AccountTransactionCode = item.TransactionCode.ToString();
                            // The item's database id is used as both the trace id and the cheque
                            // number. The same id is kept in tracerIds so the transfer can be
                            // deleted if a later item fails.
                            request.CallerTraceIdId = item.EdrOutId.ToString();
                            request.ChargeAmount = 0;
                            request.ChequeNo = item.EdrOutId.ToString();
                            request.ClearingSession = ClearingSession.SameDay;
                            request.CreditAccount = glAccount.GlAccountNumber;
                            request.DebitAccount = item.AccountFrom;
                            request.CurrencyName = CommonUtils.EFTToCBSCurrencyConverter((Currency)currencyValue);
                            request.InstrumentRoutingNumber = item.ReceivingBankRt;
                            request.InternalBranchCode = glAccount.CompanyId ?? "";
                            request.IsChargeApplicable = false;
                            request.IsForeginCurrencyItem = CommonUtils.IsForeginCurrency(request.CurrencyName);
                            request.IssueDate = item.CreationDate;
                            request.IssuingOrPresentingBankName = item.RecvBankName;
                            request.SettlementDateTime = item.SettlementDate;
                            // A null response or an empty FT number counts as failure. The catch
                            // then deletes the whole batch and its items and stops the loop.
                            var response = CbsMiddlewareRepository.SendFtRequest(request);
                            if (response == null || String.IsNullOrEmpty(response.CbsFtNo))
                                throw new Exception("Fund transfer was not completed.");
                            tracerIds.Add(item.EdrOutId.ToString());
                        }
                        catch (Exception ex)
                        {
                            batchRepo.DeleteEdrOutListAndBatch(batchOut, edrOutListAdded);
                            errorMessage = "Problem in CBS ::: " + ex.Message;
                            cbsRequestFailed = true;
                            break;
                        }                        
                    }

                    // Compensation: each transfer posted before the failure gets a delete request
                    // with its trace id and the GL account's CompanyId. Transfers that failed were
                    // never added to tracerIds.
                    if (cbsRequestFailed)
                    {
                        if (tracerIds.Count > 0)
                        {
                            foreach (string tracerId in tracerIds)
                            {
                                CbsMiddlewareRepository.SendFtDeleteRequest(tracerId, glAccount.CompanyId);
                            }
                        }
                        showBatchMessage(true, errorMessage);
                        return;
                    }                    

                    // Runs only when every credit transfer succeeded (or there were none), and
                    // records the maker's user id against each inserted item.
                    batchRepo.AddMultipleEdrOutExtraDataForMaker(edrOutListAdded.Select(x => x.EdrOutId).ToList(), UserId);
                }

                // The log entry is written whether or not the status update succeeded. The page
                // and session are cleared only when it succeeded.
                bool status = batchRepo.UpdateBatchOutStatus(batchOut.BatchOutId, batchStatus, false);

                batchRepo.AddLog(batchOut.BatchOutId.ToString(), ActionType.Outward_Make, UserName);

                if (status)
                {
                    // edrOutList is the same object held in session, so clearing it empties the
                    // grid that is rebound below.
                    edrOutList.Clear();
                    Session["SessionExcelTrList"] = null;
                    ClearBatchData();
                    gridviewItems.DataBindShortcut(edrOutList);

                    showBatchMessage(true, "Batch Creation Seccessful. ID = " + batchOut.BatchOutId + ". Batch No: " + batchOut.BatchNumberOut);
                }
            }
            else
            {
                showBatchMessage(true, "Batch Creation Failed: " + error);
            }
        }

        /// <summary>
        /// Adds each data row's amounts to the page totals and highlights rows that failed the
        /// core-banking check. When the footer row comes, it writes the debit and credit sums,
        /// rounded to 2 places, into cells 3 and 4, and the row count into cell 0. This relies on
        /// the totals being reset before each bind.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                var edr = (e.Row.DataItem as EdrOutExcel);
                this.totalCr += edr.AmountCr;
                this.totalDr += edr.AmountDr;

                if(!edr.IsValidForCBS)
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }

                count++;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[3].Text = Math.Round(this.totalDr, 2) + "";
                e.Row.Cells[4].Text = Math.Round(this.totalCr, 2) + "";
                e.Row.Cells[0].Text = "Total: " + count;
            }
        }

        /// <summary>
        /// Shows the signature image for the account passed as the row's command argument, with the
        /// same two-pass URL formatting as the parse path. Any error leaves the image and template
        /// as they were.
        /// </summary>
        protected void gridviewItems_RowCommand(object sender, GridViewCommandEventArgs e)
        {
            try
            {
                var acc = e.CommandArgument.ToString();
                string urlFormat = String.Format(this.batchRepo.GetSettingValueByKey("SignatureCardUrlFormat"), acc);
                hdImageUrlTemplate.Value = urlFormat;

                string url = String.Format(urlFormat, 1);
                cbsImage.ImageUrl = url;
            }
            catch (Exception)
            {
                ;
            }
        }

        /// <summary>
        /// Drops the stored list and clears the page. No batch exists at this stage, so nothing is
        /// removed from the database.
        /// </summary>
        protected void BtnCancelItems_Click(object sender, EventArgs e)
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(true, "Batch Deletion Seccessful.");
        }

    }
}
