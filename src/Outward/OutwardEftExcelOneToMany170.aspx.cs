/*
 * Runs a web page that turns an uploaded .xls sheet into one outward batch: one sender, taken from
 * the sheet's header row, paying many receivers listed in the rows below. Parsing fills the header
 * labels and builds a list of EdrOutExcel items. The items go through batch and per-item checks,
 * then they are bound to the grid, whose row events total the amounts, and stored in
 * Session["SessionExcelTrList"]. Confirming reads that session list and the labels back. It then
 * checks debit mandates, creates the BatchOut and inserts the items. A parse must therefore come
 * before a confirm in the same session. The repositories all share batchRepo's database context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using System.Web.Http.Results;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using Excel;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using System.Data.Entity;
using EFT_Proj.DAL.Extra;
using System.Data.Entity.Core.Objects;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Data;
using System.Net.Mail;
using System.Collections;
using EFT_Proj.DAL.Entities.T24Entities;


namespace EFT_Proj.Outward
{
    /// <summary>
    /// BranchId, UserName and UserId used below are not declared here and are inherited from the
    /// base page.
    /// </summary>
    public class OutwardEftExcelOneToMany170 : SecuredPage
    {
        /// <summary>
        /// These three repositories are built in the constructor on batchRepo.DB, so their work
        /// shares one database context with the batch operations.
        /// </summary>
        private BranchRepo branchRepo;
        private SettingsRepository settingsRepo;
        private CustomerRepository custRepo;
        /// <summary>
        /// Running debit and credit sums and the row count are filled by gridviewItems_RowDataBound
        /// while the grid binds, and written into the footer. They live on the page object, so each
        /// request starts them at zero.
        /// </summary>
        private double totalDr;
        private double totalCr;
        private int count;
        /// <summary>
        /// Payment-type names from EftSecCode. ValidateBatch matches the header label against this
        /// list, and AddBatch does the same to pick the stored name.
        /// </summary>
        private List<Enum2NameValue> applciationTypeList;
        /// <summary>
        /// Service-class names and values. ValidateBatch checks the header label against them, and
        /// AddBatch stores the matching numeric value.
        /// </summary>
        private List<Enum2NameValue> ServiceClassCodeList;

        /// <summary>
        /// Labels such as lbEftApplicationType, lbServiceClass and tbCompanyId are filled from the
        /// Excel header at parse time. They are read back by ValidateBatch and AddBatch on the
        /// confirming postback.
        /// </summary>
        protected global::System.Web.UI.ScriptManager ScriptManager1;
        protected global::System.Web.UI.WebControls.Label Label4;
        protected global::System.Web.UI.WebControls.DropDownList ddlCurrency;
        protected global::System.Web.UI.WebControls.DropDownList ddInsertionType;
        protected global::System.Web.UI.WebControls.FileUpload FileUploadExcel;
        protected global::System.Web.UI.WebControls.Button btParseXlsFile;
        protected global::System.Web.UI.WebControls.Label Label1;
        protected global::System.Web.UI.WebControls.Image Image2;
        protected global::System.Web.UI.WebControls.Panel PanelError;
        protected global::System.Web.UI.WebControls.Label labelError;
        protected global::System.Web.UI.WebControls.Label lbEftApplicationType;
        protected global::System.Web.UI.WebControls.Label lbServiceClass;
        protected global::System.Web.UI.WebControls.TextBox tbsettDate;
        protected global::AjaxControlToolkit.CalendarExtender CalendarExtender1;
        protected global::System.Web.UI.WebControls.Image Image1;
        protected global::System.Web.UI.WebControls.Label tbCompanyId;
        protected global::System.Web.UI.WebControls.Label tbCompanyName;
        protected global::System.Web.UI.WebControls.Label tbDescription;
        protected global::System.Web.UI.WebControls.Label tbDiscData;
        protected global::System.Web.UI.WebControls.Label LabelCurrency;
        protected global::System.Web.UI.WebControls.Label SenderBalance;
        protected global::System.Web.UI.WebControls.Label Label2;
        protected global::System.Web.UI.WebControls.Image Image3;
        protected global::System.Web.UI.WebControls.GridView gridviewItems;
        protected global::System.Web.UI.WebControls.Button BtInsertItems;
        protected global::System.Web.UI.WebControls.Button BtnCancelItems;

        /// <summary>
        /// Owns the database context that the other repositories are created on.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// Status given to the new batch in AddBatch, and set again through UpdateBatchOutStatus
        /// once its items are added.
        /// </summary>
        readonly int batchStatus = (int)Status.OutwardProcessingQueue;

        /// <summary>
        /// These are static, so the values are shared by every instance of this page. getLocalPaths
        /// refills them by ref on each parse.
        /// </summary>
        private static string pathOutward = "";
        private static string pathOutReturn = "";
        private static string pathComplete = "";
        private static string pathExcel = "";

        protected OutwardEftExcelOneToMany170()
        {
            // Creating the repositories from batchRepo.DB lets their reads and writes share one
            // context with the batch creation and item insertion.
            branchRepo = DAL.Repo.RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            settingsRepo = DAL.Repo.RepositoryBase.GetNew<SettingsRepository>(batchRepo.DB);
            custRepo = DAL.Repo.RepositoryBase.GetNew<CustomerRepository>(batchRepo.DB);
           
            applciationTypeList = new List<Enum2NameValue>();
            applciationTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
            // Removes the two entries at indexes 4 and 5 (the fifth and sixth). Those payment-type
            // names then fail ValidateBatch, and AddBatch can't select them. This throws if the
            // enum yields fewer than six entries.
            applciationTypeList.RemoveRange(4, 2);

            ServiceClassCodeList = new List<Enum2NameValue>();
            ServiceClassCodeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(Constants.Service_Class_Codes)));
        }

        /// <summary>
        /// On first load only, it fills the currency list, enforces the daily cutoff time, clears
        /// any earlier session list and form, and prefills today's settlement date.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The allowed currencies depend on the session's branch flag. Convert.ToBoolean
                // treats a missing (null) session value as false.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                CheckOperationPermission();

                totalDr = totalCr = count = 0; // Global Variable
                PageStart();
                // Prefills today's date as day/month/year. ValidateBatch later parses this text
                // back through getDateFromString.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }
        /// <summary>
        /// Reads an "hour:minute" cutoff from settings and redirects to the unauthorized page once
        /// the current time of day is past it. For example, with "17:30" the hour is 17 and the
        /// minute is 30, so at 17:31 the user is redirected. A missing or malformed setting throws
        /// inside the try, and the catch redirects as well, so the page is blocked in that case
        /// too.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository repo = new SettingsRepository() { DB = batchRepo.DB };
            string endTime = repo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            int hr, min;
            DateTime endTm;
            try
            {
                hr = Convert.ToInt32(endTime.Split(':')[0]);
                min = Convert.ToInt32(endTime.Split(':')[1]);
                // Year 1, January 1 is used only so that TimeOfDay can be compared with the
                // current time.
                endTm = new DateTime(1, 1, 1, hr, min, 0);
                if (DateTime.Now.TimeOfDay > endTm.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }
        /// <summary>
        /// Returns the page to an empty state: no session list, blank header labels, an empty grid,
        /// a hidden message and disabled action buttons.
        /// </summary>
        void PageStart()
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(false);
        }
        /// <summary>
        /// Hiding the panel also clears its text, so an earlier error doesn't reappear.
        /// </summary>
        void showBatchMessage(bool isVisible, string message = "")
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        protected void ClearBatchData()
        {
            //Item Level
            lbEftApplicationType.Text = "";
            lbServiceClass.Text = "";
            tbCompanyId.Text = "";
            tbCompanyName.Text = "";
            tbDiscData.Text = "";
            tbDescription.Text = "";
            LabelCurrency.Text = "";
            SenderBalance.Text = "";

            // Insert stays disabled until btParseXlsFile_Click sees a successful parse. Cancel
            // stays disabled until the grid has rows.
            BtInsertItems.Enabled = false;
            BtnCancelItems.Enabled = false;
        }
        /// <summary>
        /// Checks the settlement date and the two header labels, showing a message for the first
        /// failure and returning false. The name comparisons ignore case, so "CREDIT" and "credit"
        /// match the same entry.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime sDate = new DateTime();
            sDate = sDate.getDateFromString(tbsettDate.Text);
            // getDateFromString's result of DateTime.MinValue is taken to mean the text couldn't
            // be read as a date.
            if (sDate == DateTime.MinValue)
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
        /// Builds and persists the batch header from the form labels and returns it. It returns
        /// null when ValidateBatch fails or when CreateBatchOutward returns id 0. ButtonYes_Click
        /// reads BatchOutId and BatchNumberOut from the returned object.
        /// </summary>
        private BatchOut AddBatch()
        {
            if (!ValidateBatch())
            {
                return null;
            }
            DateTime sDate = new DateTime().getDateFromString(tbsettDate.Text.Trim());
            // Routing number and short name of the own bank, looked up in the bank list held in
            // Application state.
            string ownBankRt = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).RoutingNo;
            string ownBankName = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).ShortName;


            // Free-text header fields pass through regexSpecialChar before saving. Secc stores the
            // list's own spelling of the payment type, not the label's casing, and
            // ServiceClassCode stores the enum's numeric value as text. The FirstOrDefault lookups
            // can't return null here because ValidateBatch already found a match for both labels.
            BatchOut ep = new BatchOut
            {
                CompanyEntryDesc = Settings.regexSpecialChar.Replace(tbDescription.Text.Trim(), ""),
                CompanyId = Settings.regexSpecialChar.Replace(tbCompanyId.Text.Trim(), ""),
                CompanyName = Settings.regexSpecialChar.Replace(tbCompanyName.Text.Trim(), ""),
                EffectiveEntryDate = sDate,
                OperationDate = DateTime.Now,
                Secc = applciationTypeList.FirstOrDefault(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower()).name,
                ServiceClassCode = ServiceClassCodeList.FirstOrDefault(a => a.name.ToLower() == lbServiceClass.Text.ToLower()).value.ToString(),
                OrigStatusCode = (int)O_STATUS_CODE.OriginatingDepositoryFinancialInstitution,
                OrigBank = ownBankRt.subStringOurs(9),
                OrigBankName = ownBankName,
                BatchNumber = " ", // To be Created In DB
                Status = batchStatus,
                BranchIdFK = BranchId,
                UserName = UserName,
                Locked = false,
                CompanyDiscretionaryData = Settings.regexSpecialChar.Replace(tbDiscData.Text.Trim(), ""),
                Currency = (int)DALUtilities.GetEnumValue<Currency>(LabelCurrency.Text)
            };
            // An id of 0 is treated as a failed insert.
            long batchOutwardId = batchRepo.CreateBatchOutward(ep);
            if (batchOutwardId == 0)
            {
                return null;
            }
            return ep;
        }
        /// <summary>
        /// Insert is enabled only when the whole parse succeeded. Cancel follows the grid's row
        /// count instead. A later parse that fails without rebinding, such as one over the item
        /// limit, therefore leaves rows from an earlier parse, and Cancel stays enabled for them.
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
        /// Saves the uploaded .xls, reads its first sheet, validates the header and each item row,
        /// and on success binds the items and stores them in session. Any validation failure throws
        /// inside the try. The catch reports the failing sheet row and 1-based column, then empties
        /// both the grid and the session list.
        /// </summary>
        private bool InsetFromOrValidateExcelFile()
        {
            showBatchMessage(false);

            // Collects the file name so that error messages can name the file.
            string str = "";
            // colCount and rowCount are declared outside the try so the catch can report where
            // reading stopped. headerLength is the index of the first item row.
            int colCount = 0;
            int rowCount = 0;
            int headerLength = 1;
            // Existing totals are reset so a repeated parse doesn't add onto earlier sums.
            totalDr = totalCr = count = 0;  //Global Variable

            // Fills the three static path fields by ref. If it fails, parsing stops before
            // anything is saved.
            if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                showBatchMessage(true, "Path Loading Error.");
                return false;
            }
            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);

            // Fixed to OneToMany, so every branch below that tests the insertion type runs.
            OutwardInsertionType insertionType = OutwardInsertionType.OneToMany;
            List<EdrOutExcel> enteredList = new List<EdrOutExcel>();
            if (FileUploadExcel.HasFile)
            {
                try
                {
                    string uploadFileName = Path.GetFileName(FileUploadExcel.FileName);
                    str += "File name: " + FileUploadExcel.PostedFile.FileName + ". ";
                    // Only names ending in .xls, in any case, are accepted. A .xlsx file, for
                    // example, gets "File type mismatch." because the binary reader below handles
                    // only the older format.
                    if (!string.IsNullOrEmpty(uploadFileName) && uploadFileName.ToLower().EndsWith(".xls"))
                    {
                        FileUploadExcel.SaveAs(Path.Combine(pathExcel, uploadFileName));
                        string filePath = pathExcel + uploadFileName;
                        // The saved copy is reopened read-only, and the using block closes it even
                        // when a row check throws.
                        using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                        {
                            // Rows are taken by index from the first sheet, so Rows[0] is the
                            // sheet's first line.
                            IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                            DataTable dtFile = excelReader.AsDataSet().Tables[0];

                            string payMode = "";
                            string cycleNo = "";
                            string oId = "";
                            string oName = "";
                            string oDesc = "";
                            string senderName = "";
                            string senderAcc = "";
                            string senderEmail = "";
                            string custName = "";
                            // read Header col count from 2nd row
                            if (Settings.CompanyInfoInOutwardExcel == "true")
                            {
                                // rowCount 2 is the 1-based sheet row of the header values, which
                                // sit at Rows[1]. headerLength 3 makes item rows start at Rows[3],
                                // the fourth sheet row. Column order is fixed: payment type,
                                // service class, company id, company name, description,
                                // discretionary data, sender name, sender account, sender email.
                                rowCount = 2;
                                headerLength = 3;
                                DataRow headerRow = dtFile.Rows[1];
                                // colCount is advanced after each read, so when a check fails it
                                // holds that cell's 1-based column. For example, an empty company
                                // id throws with colCount 3.
                                payMode = headerRow[colCount++].ToString();
                                if (string.IsNullOrEmpty(payMode))
                                {
                                    throw new Exception("Payment Type is empty");
                                }
                                cycleNo = headerRow[colCount++].ToString();
                                if (string.IsNullOrEmpty(cycleNo))
                                {
                                    throw new Exception("Service Class is empty");
                                }
                                // Any service class other than "credit", compared without regard
                                // to case, is rejected.
                                if (!cycleNo.ToLower().Equals("credit"))
                                {
                                    throw new Exception("Only Credit Allowed");
                                }
                                oId = headerRow[colCount++].ToString();
                                if (string.IsNullOrEmpty(oId))
                                {
                                    throw new Exception("Company Id is empty");
                                }
                                oName = headerRow[colCount++].ToString();
                                if (string.IsNullOrEmpty(oName))
                                {
                                    throw new Exception("Company Name is empty");
                                }
                                oDesc = headerRow[colCount++].ToString();
                                if (string.IsNullOrEmpty(oDesc))
                                {
                                    throw new Exception("Description is empty");
                                }
                                string oThirdParty = headerRow[colCount++].ToString(); // Can be empty

                                // These labels carry the header to later postbacks. ValidateBatch
                                // and AddBatch read them rather than the sheet.
                                lbEftApplicationType.Text = payMode;
                                lbServiceClass.Text = cycleNo;
                                tbCompanyId.Text = oId.subStringOurs(10);
                                tbCompanyName.Text = oName.subStringOurs(16);
                                tbDescription.Text = oDesc.subStringOurs(10);
                                tbDiscData.Text = oThirdParty.subStringOurs(20);
                                // The currency comes from the drop-down at parse time. AddBatch
                                // later converts this label text to the Currency enum.
                                LabelCurrency.Text = ddlCurrency.SelectedItem.Text;


                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    // Maximum lengths come from settings. A non-numeric setting
                                    // makes Convert.ToInt32 throw, and that is reported like a
                                    // sheet error.
                                    senderName = headerRow[colCount++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                    if (string.IsNullOrEmpty(senderName))
                                    {
                                        throw new Exception("Sender name is empty");
                                    }
                                    senderAcc = headerRow[colCount++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                    if (string.IsNullOrEmpty(senderAcc))
                                    {
                                        throw new Exception("Sender Account is empty");
                                    }
                                    senderEmail = headerRow[colCount++].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                    // The sender email is optional and is checked only when
                                    // present.
                                    if (!string.IsNullOrEmpty(senderEmail))
                                    {
                                        if (!IsValidEmail(senderEmail))
                                        {
                                            throw new Exception("Invalid Sender Email address");
                                        }
                                    }

                                    // With core-banking integration off, each item gets "N/A" as
                                    // the sender's core-banking name and no balance is shown.
                                    // Otherwise custName stays empty.
                                    if (!Settings.NeedCBSIntegrationOutward)
                                    {
                                        custName = "N/A";
                                        SenderBalance.Text = "Balance:  N/A";
                                    }

                                    // Column index 11 is hidden by position, so this depends on
                                    // the grid's column order in the markup.
                                    gridviewItems.Columns[11].Visible = false; // Receiver email hide
                                }
                            }
                            // Sums credit amounts per sender account over the loop. For example,
                            // two rows of 100 and 250 from the same account give 350.
                            Dictionary<string, double> senderBalAmountPair = new Dictionary<string, double>();
                            //--------------------------------------------
                            //Items loop
                            for (int rowIndex = headerLength; rowIndex < dtFile.Rows.Count; rowIndex++)
                            {
                                // This is the 1-based sheet row used in error messages. For
                                // example, Rows[4] is reported as row 5.
                                rowCount = rowIndex + 1;
                                DataRow row = dtFile.Rows[rowIndex];
                                // The first fully blank row ends the list, and anything below it
                                // is ignored.
                                if (row.ItemArray.All(x => string.IsNullOrWhiteSpace(x.ToString())))
                                {
                                    break;
                                }
                                EdrOutExcel eStat = new EdrOutExcel();
                                // Starts the 1-based column position for this row's error
                                // reporting.
                                colCount = 1;
                                string receivingBankRt = row[0].ToString();
                                if (string.IsNullOrEmpty(receivingBankRt))
                                {
                                    throw new Exception("Receiving Bank is empty");
                                }
                                // Short routing numbers are left-padded to nine digits before the
                                // check-digit test. For example, "2701234" becomes "002701234".
                                string receivingBankRtLen9 = receivingBankRt.PadLeft(9, '0');
                                if (!DALUtilities.VerifyCheckDigit(receivingBankRtLen9))
                                {
                                    throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", receivingBankRtLen9));
                                }
                                // Rows whose routing number begins with the own bank's code are
                                // rejected.
                                if (receivingBankRtLen9.StartsWith(Settings.GetOwnBank()))
                                {
                                    throw new Exception("Own bank as receiving bank");
                                }
                                string receiverBranchName = batchRepo.GetRecvBranchName(receivingBankRt);
                                if (string.IsNullOrEmpty(receiverBranchName))
                                {
                                    throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", receivingBankRtLen9));
                                }
                                colCount++;
                                // A non-numeric or empty code makes Convert.ToInt32 throw, which
                                // is reported at column 2.
                                int transactionCode = Convert.ToInt32(row[1].ToString());
                                // The code must be positive. When the header was read, it must
                                // also belong to the header's payment type and service class
                                // according to ValidateTransactionCode.
                                if (transactionCode <= 0 || (Settings.CompanyInfoInOutwardExcel == "true" && !ValidateTransactionCode(payMode, cycleNo, transactionCode)))
                                {
                                    throw new Exception("Invalid Transaction code.");
                                }
                                colCount++;
                                string receiverAcc = row[2].ToString();
                                if (string.IsNullOrEmpty(receiverAcc))
                                {
                                    throw new Exception("Receiver A/C is empty");
                                }
                                // Receiver account numbers may be up to 17 characters long.
                                if (receiverAcc.Length > 17)
                                {
                                    throw new Exception("Receiver A/C no length > 17");
                                }
                                colCount++;
                                // This is the debit amount; an empty cell counts as 0. Decimal
                                // places are counted from the number's text after any comma is
                                // turned into a dot. For example, 1234.5 gives "1234.5" and 1
                                // decimal, which is accepted, while 10.125 gives 3 decimals and is
                                // rejected.
                                double tr = string.IsNullOrEmpty(row[3].ToString()) ? 0 : Convert.ToDouble(row[3].ToString());
                                string trs = tr.ToString().Replace(',', '.');
                                int trDecimals;
                                if (trs.Split('.').Count() <= 1)//No decimal part
                                {
                                    trDecimals = 0;
                                }
                                else
                                {
                                    trDecimals = trs.Split('.').ToList().ElementAt(1).Length;
                                }
                                if (trDecimals > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + trs);
                                }
                                colCount++;
                                // The credit amount is checked with the same empty-cell and
                                // two-decimal rules as the debit amount.
                                double tr1 = string.IsNullOrEmpty(row[4].ToString()) ? 0 : Convert.ToDouble(row[4].ToString());
                                string tr1s = tr1.ToString().Replace(',', '.');
                                int tr1Decimals;
                                if (tr1s.Split('.').Count() <= 1)//No decimal part
                                {
                                    tr1Decimals = 0;
                                }
                                else
                                {
                                    tr1Decimals = tr1s.Split('.').ToList().ElementAt(1).Length;
                                }
                                if (tr1Decimals > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + tr1s);
                                }

                                // When maker limits are on, each amount is compared on its own
                                // against the user's limit for the selected currency. Row totals
                                // are not summed for this check.
                                decimal maxMakerLimit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
                                if (Settings.MakerCheckerLimit)
                                {
                                    if (tr > (double)maxMakerLimit || tr1 > (double)maxMakerLimit)
                                    {
                                        throw new Exception("Make Limit Exceeded! Limit: " + maxMakerLimit + " " + ddlCurrency.SelectedItem.Text);
                                    }
                                }

                                // At least one of the two amounts must be positive. This check
                                // does not reject a row with both.
                                if (tr <= 0 && tr1 <= 0)
                                {
                                    throw new Exception("Transaction must be either Devit or Credit.");
                                }
                                colCount++;
                                // Special characters are stripped before the emptiness check, so a
                                // cell holding only such characters counts as empty.
                                string receiverId = Settings.regexSpecialChar.Replace(row[5].ToString().Trim(), "");
                                if ((string.IsNullOrEmpty(receiverId)))
                                {
                                    throw new Exception("ReceiverId is empty");
                                }
                                colCount++;
                                string receiverName = Settings.regexSpecialChar.Replace(row[6].ToString().Trim(), "");
                                if (string.IsNullOrEmpty(receiverName))
                                {
                                    throw new Exception("ReceiverName is empty");
                                }
                                colCount++;
                                // Commas are removed from the payment information text.
                                string payinfo = row[7].ToString().Trim().Replace(",", "");
                                if (string.IsNullOrEmpty(payinfo))
                                {
                                    throw new Exception("Payment info is empty");
                                }
                                string receiverEmail="";
                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    colCount++;
                                    // The receiver email is read from the ninth column,
                                    // Rows[n][8], and is optional like the sender email.
                                    receiverEmail = row[8].ToString();
                                    if (!string.IsNullOrEmpty(receiverEmail))
                                    {
                                        if (!IsValidEmail(receiverEmail))
                                        {
                                            throw new Exception("Invalid Receiver Email address");
                                        }
                                    }
                                }
                                eStat.ReceivingBankRt = receivingBankRtLen9;
                                eStat.ReceiverBranchName = receiverBranchName;
                                eStat.TransactionCode = transactionCode;
                                eStat.DfiAccountNumber = receiverAcc;
                                eStat.AmountDr = tr;
                                eStat.AmountCr = tr1;
                                eStat.ReceiverId = receiverId;
                                eStat.ReceiverName = receiverName;
                                eStat.PaymentInfo = payinfo;
                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    eStat.SenderEmail = senderEmail;
                                    eStat.ReceiverEmail = receiverEmail;
                                }
                                // The sender name, account and email come from the single header
                                // row and are copied onto every item. This is what makes the batch
                                // one sender to many receivers.
                                eStat.SenderName = senderName;
                                eStat.SenderNameCBS = custName;
                                eStat.SenderAcc = senderAcc;

                                colCount++;
                                eStat.AdviceNo = (int)InwardAddenda.PaymentRelatedInfo;
                                eStat.Status = (int)Status.OutExcelWaiting;
                                // IsValidForCBS is set to true on both paths. This flag drives the
                                // check after the loop and the row color in
                                // gridviewItems_RowDataBound.
                                if (eStat.AmountCr > 0)
                                {
                                    if (senderBalAmountPair.ContainsKey(eStat.SenderAcc) == true)
                                    {
                                        senderBalAmountPair[eStat.SenderAcc] += eStat.AmountCr;
                                    }
                                    else
                                    {
                                        senderBalAmountPair.Add(eStat.SenderAcc, eStat.AmountCr);
                                    }
                                    string cbsErrorMessage = "";
                                    eStat.IsValidForCBS = true;
                                    eStat.ErrorMessage = cbsErrorMessage;
                                }
                                else
                                {
                                    eStat.IsValidForCBS = true;
                                }
                                enteredList.Add(eStat);
                            }
                            senderBalAmountPair.Clear();
                            string errorMessage = "";
                            // The item limit comes from settings. For example, with a limit of
                            // 500, a sheet of 500 items passes and 501 is rejected without
                            // binding.
                            int maxItemsAllowed = Convert.ToInt32(Settings.MaxOutExcelOne2Many);
                            if (enteredList.Count <= maxItemsAllowed)
                            {
                                // ValidateBatch checks the header labels just filled above.
                                if (ValidateBatch())
                                {
                                    for (int i = 0; i < enteredList.Count; i++)
                                    {
                                        // The index in the message is zero-based, so the first
                                        // item is reported as "Item: 0".
                                        bool valid = batchRepo.ValidateEdrOutItem(enteredList[i], lbEftApplicationType.Text, out errorMessage);
                                        if (!valid)
                                        {
                                            throw new Exception("Item: " + i + ", Reason: " + errorMessage);
                                        }
                                    }
                                    // The totals are cleared just before binding so the footer
                                    // sums only this list.
                                    totalDr = totalCr = count = 0;
                                    gridviewItems.DataBindShortcut(enteredList);
                                    // ButtonYes_Click reads this list back to build the batch
                                    // items.
                                    Session["SessionExcelTrList"] = enteredList;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                showBatchMessage(true, string.Format("Maximum {0} items allowed.", maxItemsAllowed));
                                return false;
                            }
                            // The method returns false here only if some item has IsValidForCBS
                            // false, although the loop above sets it to true for every item.
                            if (enteredList.Any(x => x.IsValidForCBS == false))
                            {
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
                catch (Exception wrt)
                {
                    // For example, an empty receiver account at Rows[4] is reported as "Row: 5
                    // Col: 3".
                    str += " Error: " + wrt.Message;
                    showBatchMessage(true, str + " at Row: " + rowCount + " Col: " + colCount);
                    // Clearing both the grid and the session list stops a list from an earlier
                    // parse from being confirmed after this failure.
                    gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                    Session["SessionExcelTrList"] = new List<EdrOutExcel>();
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
        /// Returns true only when the repository lists transactionCode for the given payment type
        /// and debit/credit kind. Enum.IsDefined and the name match on applicationType are both
        /// case-sensitive. A spelling that differs in case leaves -1, which returns false.
        /// </summary>
        private bool ValidateTransactionCode(string applicationType, string serviceClass, int transactionCode)
        {
            int ctd = -1;
            if (Enum.IsDefined(typeof(TransactionType), serviceClass))
            {
                ctd = Convert.ToInt32(Enum.Parse(typeof(TransactionType), serviceClass));
            }
            int directionType = -1;
            var appList = DALUtilities.getNameValueFromEnum(typeof(EftSecCode));
            if (appList != null && appList.Count > 0)
            {
                Enum2NameValue directionResult = appList.Where(x => x.name.Equals(applicationType)).FirstOrDefault();
                if (directionResult != null)
                {
                    directionType = directionResult.value;
                }
            }
            ApplicationRepository appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
            if (directionType != -1 && ctd != -1)
            {
                // Codes are looked up by the EftSecCode value and the TransactionType value parsed
                // above. Both must be found before the repository is queried.
                IEnumerable<DAL.Entities.TransactionDetail> trCodes = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)directionType, ctd);
                if (trCodes.Any(x => x.Code == transactionCode))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// With core-banking integration on, it sends a transfer request that debits the sender
        /// account and credits the currency's inward GL account. The result is mapped to true or
        /// false with an error message. With integration off, it returns true without any call.
        /// </summary>
        private bool ValidateCBSTransaction2(EdrOutExcel outExcel, double creditedAmount, out string errorMessage)
        {
            errorMessage = "";
            if (Settings.NeedCBSIntegrationOutward)
            {
                try
                {
                    int currencyValue = Convert.ToInt32(ddlCurrency.SelectedItem.Value);
                    GlAccount gl = CommonUtils.GetGlAccount170(currencyValue, (int)BranchType.Inward);
                    if (gl == null || string.IsNullOrEmpty(gl.GlAccountNumber))
                    {
                        errorMessage = "Gl Account not found.";
                        return false;
                    }
                    // The current tick count serves as both the transaction id and the trace
                    // number.
                    string traceNumber = DateTime.Now.Ticks.ToString();
                    Dictionary<string, DAL.Entities.BankDetail> bankListFromApp = (Dictionary<string, DAL.Entities.BankDetail>)Application["bank_details"];
                    var model = new DAL.Extra.CbsFtRequestModel();
                    model.FtVersion = Settings.T_FtVersionAuth;
                    model.FtMode = "0";

                    model.DebitAccount = outExcel.SenderAcc;
                    model.CreditAccount = gl.GlAccountNumber;
                    model.txId = traceNumber;
                    model.CBSBranchOrCompanyId = gl.CompanyId;
                    model.CurrencyName = ((Currency)currencyValue).ToString();
                    // Formats the amount with two decimals. For example, 350 becomes "350.00".
                    model.Amount = creditedAmount.ToString("0.00");
                    model.PaymentDetailsOrInfo = outExcel.PaymentInfo;
                    model.t24TxId = null;
                    model.IncludeChargeParams = false;
                    model.ShouldCharge = false;
                    model.TraceNumber = traceNumber;

                    // Bank details are keyed by the first three digits of the routing number. A
                    // missing key throws, and the catch below turns that into the error message.
                    model.BankName = bankListFromApp[outExcel.ReceivingBankRt.Substring(0, 3)].ShortName;
                    model.OtherBranch = outExcel.ReceiverBranchName;
                    model.Account = outExcel.DfiAccountNumber;
                    model.Name = outExcel.ReceiverName;
                    model.IsInward = false;

                    FtResponse res = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(model,false,"",false);
                    if (res.Success)
                    {
                        return true;
                    }
                    else
                    {
                        errorMessage = res.ErrorMessage;
                        return false;
                    }
                }
                catch (Exception exp)
                {
                    errorMessage = exp.Message;
                    return false;
                }
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Creates the batch from the session list. It first re-checks the cutoff time and the
        /// header labels. Every debit item must then match a pending mandate before AddBatch writes
        /// anything.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            CheckOperationPermission();
            if (!ValidateBatch())
            {
                return;
            }
            showBatchMessage(false);
            List<EdrOutExcel> model = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (model == null || model.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }

            // Pending mandates for this branch, matched against debit items by sender account,
            // receiver account and routing number.
            List<DDIOut> debitMandate = batchRepo.GetPendingDDIBatchOutItemsByBranchIdForOutwardDebit(BranchId);
            // Check debit items has valid mandate
            List<EdrOutExcel> debitItems = model.Where(x => x.AmountDr > 0).ToList();
            DDIOut matchingItem = null;
            for (int i = 0; i < debitItems.Count; i++)
            {
                // The item number in the message counts debit items only, starting from 1. For
                // example, the third debit item is reported as 3, even if it is the tenth row
                // overall.
                matchingItem = debitMandate.Where(x => x.AccountFrom == debitItems[i].SenderAcc &&
                                                                    x.DfiAccountNumber == debitItems[i].DfiAccountNumber &&
                                                                    x.ReceivingBankRt == debitItems[i].ReceivingBankRt).FirstOrDefault();
                if (matchingItem == null)
                {
                    showBatchMessage(true, "No Mandate setup found for the item number : " + (i + 1) + "::: SenderAcc : " + debitItems[i].SenderAcc + ", DfiAccountNumber: " + debitItems[i].DfiAccountNumber + ", ReceivingBankRt: " + debitItems[i].ReceivingBankRt);
                    return;
                }
            }

            // The batch is created only after every debit item has a mandate, so a failed mandate
            // check writes no batch.
            BatchOut ep = AddBatch();
            if (ep == null)
            {
                showBatchMessage(true, "Batch Creation Failed.");
                return;
            }
            string errorMessage="";
            Dictionary<string, DAL.Entities.BankDetail> bankListFromApp = (Dictionary<string, DAL.Entities.BankDetail>)Application["bank_details"];
            // Returns the inserted items. A null or empty result is reported together with the
            // repository's error message.
            List<EdrOut> edrList = batchRepo.AddItemsToBatch170(model, ep, BranchId, bankListFromApp, out errorMessage);
            if (edrList != null && edrList.Count > 0)
            {
                batchRepo.AddMultipleEdrOutExtraDataForMaker(edrList.Select(x => x.EdrOutId).ToList(), UserId);
                // The batch's status is set again after its items are added, and the action is
                // logged either way. The session and form are cleared only when the status update
                // succeeds.
                bool success = batchRepo.UpdateBatchOutStatus(ep.BatchOutId, batchStatus, false);
                batchRepo.AddLog(ep.BatchOutId + "", ActionType.Outward_Make, UserName);
                if (success)
                {
                    // Clearing the list also empties the object the session held. Binding the
                    // empty list then clears the grid.
                    model.Clear();
                    Session["SessionExcelTrList"] = null;
                    ClearBatchData();
                    gridviewItems.DataBindShortcut(model);

                     showBatchMessage(true, "Batch Creation Seccessful. ID = " + ep.BatchOutId + ". Batch No: " + ep.BatchNumberOut);
                }
            }
            else
            {
                showBatchMessage(true, "Batch Creation Failed: "+errorMessage);
            }
        }

        /// <summary>
        /// Each data row adds its amounts to the page totals, and rows with IsValidForCBS false are
        /// colored. GridView binds the footer after the data rows, so the footer shows totals
        /// rounded to two places. For example, rows of 100.5 and 200.25 credit give 300.75 in cell
        /// 4. Debit goes in cell 3 and the row count in cell 0.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel mi = (e.Row.DataItem as EdrOutExcel);
                totalCr += mi.AmountCr;
                totalDr += mi.AmountDr;
                if (!mi.IsValidForCBS)
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }

                count++;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[3].Text = Math.Round(totalDr, 2) + "";
                e.Row.Cells[4].Text = Math.Round(totalCr, 2) + "";
                e.Row.Cells[0].Text = "Total: " + count;
            }
        }
        /// <summary>
        /// Clears the session list, labels and grid. Only the parsed list is dropped; no batch
        /// exists yet at this stage.
        /// </summary>
        protected void BtnCancelItems_Click(object sender, EventArgs e)
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(true,"Batch Deletion Seccessful.");
        }
        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new System.Net.Mail.MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
