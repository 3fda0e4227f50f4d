/*
 * Backs a page that imports direct-debit (DDI) items from an uploaded .xls workbook, checks them,
 * shows them in a grid and then turns them into one outward DDI batch. The upload handlers call
 * InsetFromOrValidateExcelFile either to validate only or to parse. Parsing copies the sheet's
 * company header into page labels and stores the item list in Session["SessionExcelTrList"].
 * ButtonYes_Click later rebuilds the batch from those labels with AddBatch and passes the stored
 * items to the repository. The working day's cut-off time is checked on first load and again
 * before the batch is saved, and the grid's row binding builds the footer totals.
 */
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.IO;
using Excel;
using EFT_Proj.DAL.EFTModel;
using Newtonsoft.Json;
using EFT_Proj.DAL.Entities.T24Entities;
using System.Drawing;
using EFT_Proj.DAL.Entities;
using static EFT_Proj.Utilities.Constants;
using System.Net.Mail;

namespace EFT_Proj.Outward
{
    public partial class DDIExcel170 : SecuredPage
    {

        /// <summary>
        /// Created once per page instance; the three repositories below reuse its DB context, so
        /// every database call made by the page goes through one context.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private BranchRepo branchRepo;
        private SettingsRepository settingsRepo;
        private CustomerRepository custRepo;
        /// <summary>
        /// Running debit total for the grid footer; it is reset to zero before each bind and summed
        /// in gridviewItems_RowDataBound.
        /// </summary>
        double totalDr;
        /// <summary>
        /// Count of data rows bound to the grid, shown in the footer; it is reset together with
        /// totalDr.
        /// </summary>
        int count = 0;
        /// <summary>
        /// Static, so one value is shared by every page instance; getLocalPaths fills it again on
        /// each upload before pathExcel is built from it.
        /// </summary>
        static string pathOutward = "";
        static string pathOutReturn = "";
        static string pathComplete = "";
        /// <summary>
        /// Upload folder under pathOutward; the uploaded file is saved here and read back from
        /// here.
        /// </summary>
        static string pathExcel = "";
        /// <summary>
        /// Builds the payment-type and service-class lookup lists that ValidateBatch and AddBatch
        /// use to check and convert the label text.
        /// </summary>
        protected DDIExcel170()
        {
            // GetNew is given batchRepo.DB so the branch, settings and customer repositories share
            // the batch repository's context.
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            settingsRepo = RepositoryBase.GetNew<SettingsRepository>(batchRepo.DB);
            custRepo = RepositoryBase.GetNew<CustomerRepository>(batchRepo.DB);
            applciationTypeList = new List<Enum2NameValue>();
            applciationTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
            // Removes entries by position (index 4 and the one after it), so this depends on the
            // order returned for EftSecCode; payment types removed here then fail ValidateBatch.
            applciationTypeList.RemoveRange(4, 2);//no need to show ARC, BOC

            ServiceClassCodeList = new List<Enum2NameValue>();
            ServiceClassCodeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(Service_Class_CodesDDI)));
        }

        /// <summary>
        /// Both lists hold name/value pairs: the name is matched against label text, and the value
        /// is stored in the batch for the service class.
        /// </summary>
        private List<Enum2NameValue> applciationTypeList, ServiceClassCodeList;
        /// <summary>
        /// On the first request only, binds the currency and insertion-type drop-downs, checks the
        /// cut-off time and resets the page. Postbacks keep the control state instead.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The allowed currency list depends on the session flag branch_is_ad;
                // Convert.ToBoolean gives false when the session value is null.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                ddInsertionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(OutwardInsertionType)), "name", "value");
                CheckOperationPermission();
                totalDr = count = 0;
                PageStart();
            }
        }

        /// <summary>
        /// Redirects to the unauthorised page once the current time of day is past the configured
        /// end time. The setting is read as "HH:mm"; for example "16:30" sends a request made at
        /// 16:31 away, while one made at 16:29 stays.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository setting = new SettingsRepository { DB = batchRepo.DB };
            string endTimeB1 = setting.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            // Any parse problem, such as a missing colon, a non-numeric part or an hour above 23,
            // lands in the catch and redirects too, so a bad or missing setting blocks the page.
            try
            {
                int myTimeHr = Convert.ToInt32(endTimeB1.Split(':')[0]);
                int myTimeMin = Convert.ToInt32(endTimeB1.Split(':')[1]);
                DateTime t1 = new DateTime(1, 1, 1, myTimeHr, myTimeMin, 0);
                if (DateTime.Now.TimeOfDay > t1.TimeOfDay)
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
        /// Returns the page to its empty state: it drops the stored item list, clears the header
        /// fields, empties the grid and hides the message panel.
        /// </summary>
        private void PageStart()
        {
            // Clearing the session list means ButtonYes_Click reports "No Items" until a new file
            // has been parsed.
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(false, "");
        }

        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Also disables both action buttons, so insert and cancel only become available after
        /// btParseXlsFile_Click succeeds.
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
            tbEffectiveEntryDate.Text = "";
            tbValidTillDate.Text = "";
            tbFrequency.Text = "";
            BtInsertItems.Enabled = false;
            BtnCancelItems.Enabled = false;
        }

        #region Batch

        /// <summary>
        /// Checks the payment type and service class copied from the Excel header into the labels
        /// against the lookup lists, ignoring case. It is the gate used by the parser, by AddBatch
        /// and by ButtonYes_Click.
        /// </summary>
        private bool ValidateBatch()
        {
            // Empty label text fails here unless a lookup name is empty too, so a batch can't be
            // built before a file with a header has been parsed.
            if (!applciationTypeList.Any(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower()))
            {
                showBatchMessage(true, "Invalid Payment Type.");
                return false;
            }

            if (!ServiceClassCodeList.Any(a => a.name.ToLower() == lbServiceClass.Text.ToLower()))
            {
                showBatchMessage(true, "Invalid Service Class. Should be Debit");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds a DDIBatchOut from the header labels and saves it. It returns null when
        /// ValidateBatch fails or when the repository returns id 0, and callers treat null as
        /// failure.
        /// </summary>
        private DDIBatchOut AddBatch()
        {
            if (!ValidateBatch())
            {
                return null;
            }
            // The date text was written by the parser as dd/MM/yyyy, so getDateFromString reads
            // back what InsetFromOrValidateExcelFile formatted.
            DateTime eEdate = default(DateTime).getDateFromString(tbEffectiveEntryDate.Text);
            DateTime vtdDate = default(DateTime).getDateFromString(tbValidTillDate.Text);
            string ourBank = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).RoutingNo;
            string ourBankName = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).ShortName;
            // tbFrequency holds the enum member name, not a number, because the parser wrote
            // ((DDITransactionFrequency)frequency).ToString(); Enum.Parse turns that name back
            // into the number.
            int frequency = (int)Enum.Parse(typeof(DDITransactionFrequency), tbFrequency.Text);
            // The FirstOrDefault lookups below can't return null because ValidateBatch has just
            // matched the same names. Secc keeps the lookup name, while ServiceClassCode keeps the
            // numeric value as text.
            DDIBatchOut batch = new DDIBatchOut
            {
                CompanyEntryDesc = tbDescription.Text,
                CompanyId = tbCompanyId.Text,
                CompanyName = tbCompanyName.Text,
                EffectiveEntryDate = eEdate,
                ValidTillDate = vtdDate,
                OperationDate = DateTime.Now,
                Secc = applciationTypeList.FirstOrDefault(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower()).name,
                ServiceClassCode = ServiceClassCodeList.FirstOrDefault(a => a.name.ToLower() == lbServiceClass.Text.ToLower()).value.ToString(),
                OrigStatusCode = (byte)Account_Type.Saving,
                OrigBank = ourBank.subStringOurs(9),
                OrigBankName = ourBankName,
                BatchNumber = " ",
                Status = (int)OutwordBatchStatus.Outward_CBS_Process,
                BranchIdFK = BranchId,
                UserName = UserName,
                Locked = false,
                CompanyDiscretionaryData = tbDiscData.Text,
                Currency = (int)DALUtilities.GetEnumValue<Currency>(LabelCurrency.Text),
                Frequency = Convert.ToByte(frequency)
            };
            // The batch object is returned after this call; ButtonYes_Click reads DDIBatchOutId
            // and BatchNumberOut from it, which this call is expected to fill in.
            long batchid = batchRepo.CreateDDIBatchOutward(batch);
            if (batchid == 0)
            {
                return null;
            }
            return batch;
        }
        #endregion
        /// <summary>
        /// Parses in insert mode. Insert is enabled only on full success, and cancel only when the
        /// grid has rows; after a failed parse the grid is bound to an empty list, so cancel is
        /// disabled too.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            if (InsetFromOrValidateExcelFile(false))
            {
                BtInsertItems.Enabled = true;
            }
            else
            {
                BtInsertItems.Enabled = false;
            }

            if (gridviewItems.Rows.Count > 0)
                BtnCancelItems.Enabled = true;
            else
                BtnCancelItems.Enabled = false;
        }

        /// <summary>
        /// Runs the same checks without filling labels, the grid or the session; on failure the
        /// parser has already shown the error.
        /// </summary>
        protected void btnValidateXlsFile_Click(object sender, EventArgs e)
        {
            if (InsetFromOrValidateExcelFile(true))
                showBatchMessage(true, "Validation Success.");

        }

        /// <summary>
        /// Reads the first sheet of an uploaded .xls file and checks the optional header row and
        /// every item row, throwing on the first bad cell; the catch turns that into a message with
        /// row and column. With isValidate true only the checks run. Otherwise the header is copied
        /// into the labels, each row becomes an EdrOutExcel, the list is limited to
        /// Settings.MaxOutExcel items, each item is checked by the repository, and the list is
        /// bound and saved in session. Returns true only on full success.
        /// </summary>
        private bool InsetFromOrValidateExcelFile(bool isValidate = false)
        {
            showBatchMessage(false, "");
            string err = "";

            // row and col track the cell being read, so the catch can report its position; both
            // are 1-based when reported.
            int row = 0;
            int col = 0;
            // Index of the first item row in the DataTable: 1 when there is no header block,
            // changed to 3 when the header is present.
            int targetCol = 1;
            // The totals are reset before any grid bind in this call so the footer only counts
            // this upload.
            totalDr = count = 0;
            if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                showBatchMessage(true, "Path Loading Error.");
                return false;
            }
            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);

            if (!FileUploadExcel.HasFile)
            {
                showBatchMessage(true, "No file has been selected.");
                return false;
            }

            try
            {
                OutwardInsertionType insertionType = (OutwardInsertionType)Convert.ToInt32(ddInsertionType.SelectedValue);
                List<EdrOutExcel> excelItemList = new List<EdrOutExcel>();

                // The file is saved to disk first and then opened again by path, so the upload
                // folder must exist and be writable.
                FileUploadExcel.SaveAs(Path.Combine(pathExcel, FileUploadExcel.FileName));
                err = err + "File name: " + HttpUtility.HtmlEncode(FileUploadExcel.PostedFile.FileName) + ". ";
                // Only the binary .xls format is accepted, as it is read with CreateBinaryReader;
                // any other extension gives "File type mismatch".
                if (FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                {
                    string FilePath;
                    FilePath = pathExcel + FileUploadExcel.FileName;

                    using (FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read))
                    {
                        IExcelDataReader reader = ExcelReaderFactory.CreateBinaryReader(stream);
                        // Only the first sheet is used; AsDataSet loads it whole into a DataTable.
                        DataTable dt = reader.AsDataSet().Tables[0];

                        string eltAppType = "";
                        string eltSvcClass = "";
                        string senderName = "";
                        string senderAcc = "";
                        string senderEmail = "";
                        string senderNameCBS = "";

                        // Header layout: index 1 holds payment type, service class, company id,
                        // company name, description, discretionary data, frequency, effective date
                        // and valid-till date in columns 0 to 8, plus sender name, account and
                        // email in columns 9 to 11 for one-to-many. Item rows then start at index
                        // 3.
                        if (Settings.CompanyInfoInOutwardExcel == "true")
                        {
                            row = 2;
                            targetCol = 3;
                            DataRow dr1 = dt.Rows[1];
                            // col is post-incremented after each read, so when a check throws, col
                            // equals the 1-based column of the cell that failed; for example, an
                            // empty company id is reported as Col 3.
                            eltAppType = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(eltAppType))
                            { throw new Exception("Payment Type is empty"); }
                            eltSvcClass = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(eltSvcClass))
                            { throw new Exception("Service Class is empty"); }
                            string compId = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(compId))
                            { throw new Exception("Company Id is empty"); }
                            string compName = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(compName))
                            { throw new Exception("Company Name is empty"); }
                            string description = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(description))
                            { throw new Exception("Description is empty"); }
                            string discretionaryData = dr1[col++].ToString();

                            string strFre = dr1[col++].ToString();
                            if (string.IsNullOrEmpty(strFre))
                            { throw new Exception("DDI Frequency is empty"); }
                            int frequency = 0;
                            // Both a value that is not a number and an integer that isn't a
                            // DDITransactionFrequency member end up as the same "Invalid
                            // Frequency" error.
                            try
                            {
                                frequency = Convert.ToInt32(strFre);
                                if (!Enum.IsDefined(typeof(DDITransactionFrequency), frequency))
                                { throw new Exception("Invalid Frequency"); }
                            }
                            catch (Exception)
                            {
                                throw new Exception("Invalid Frequency");
                            }

                            string effEntryDate = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(effEntryDate))
                            { throw new Exception("Effective Entry Date is empty"); }
                            DateTime effEDate = DateTime.MinValue;

                            // getDateFromString's result is treated as invalid when it equals
                            // DateTime.MinValue, and anything it throws becomes "Invalid Date".
                            try
                            {
                                effEDate = default(DateTime).getDateFromString(effEntryDate);
                                if (effEDate == DateTime.MinValue)
                                { throw new Exception("Invalid Date"); }
                            }
                            catch (Exception)
                            {
                                throw new Exception("Invalid Date");
                            }
                            // The effective date may be today but not earlier; only the date parts
                            // are compared.
                            if (effEDate.Date < DateTime.Now.Date)
                            { throw new Exception("Effective Date can't be older than current date."); }

                            string vdt = dr1[col++].ToString();
                            if (String.IsNullOrEmpty(vdt))
                            { throw new Exception("Valid Till Date is empty"); }

                            DateTime vtdDate = DateTime.MinValue;

                            try
                            {
                                vtdDate = default(DateTime).getDateFromString(vdt);
                                if (vtdDate == DateTime.MinValue)
                                { throw new Exception("Invalid Date"); }
                            }
                            catch (Exception)
                            {
                                throw new Exception("Invalid Date");
                            }
                            // The valid-till date must be after today and strictly after the
                            // effective date; for example, an effective date of the 10th with a
                            // valid-till date of the 10th is rejected.
                            if (vtdDate.Date <= DateTime.Now.Date)
                            { throw new Exception("Valid Till Date should be greater than current date."); }

                            if (vtdDate.Date <= effEDate.Date)
                            { throw new Exception("Valid Till Date must be greater than Effective Date."); }

                            // In insert mode the header goes into the labels and text boxes, and
                            // AddBatch later reads the batch from these controls rather than from
                            // the file. The text values are cut to fixed widths with
                            // subStringOurs.
                            if (!isValidate)
                            {
                                lbEftApplicationType.Text = eltAppType;
                                lbServiceClass.Text = eltSvcClass;
                                tbCompanyId.Text = compId.subStringOurs(10);
                                tbCompanyName.Text = compName.subStringOurs(16);
                                tbDescription.Text = description.ToString().subStringOurs(10);
                                tbDiscData.Text = discretionaryData.subStringOurs(20);
                                tbEffectiveEntryDate.Text = effEDate.ToString("dd/MM/yyyy");
                                tbValidTillDate.Text = vtdDate.ToString("dd/MM/yyyy");
                                tbFrequency.Text = ((DDITransactionFrequency)frequency).ToString();
                                // The currency is not in the sheet; it is taken from the currency
                                // drop-down at parse time.
                                LabelCurrency.Text = ddlCurrency.SelectedItem.Text;
                            }


                            // One-to-many: a single sender from the header funds every item, so
                            // the sender's balance is looked up once here.
                            if (insertionType == OutwardInsertionType.OneToMany)
                            {
                                // Each sender field is cut to a configured length before the empty
                                // check.
                                senderName = dr1[col++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                if (String.IsNullOrEmpty(senderName))
                                { throw new Exception("Sender name is empty"); }
                                senderAcc = dr1[col++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                if (String.IsNullOrEmpty(senderAcc))
                                { throw new Exception("Sender Account is empty"); }
                                senderEmail = dr1[col++].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                if (!String.IsNullOrEmpty(senderEmail) && !IsValidEmail(senderEmail))
                                { throw new Exception("Invalid Sender Email address"); }

                                ////get sender balance
                                if (!isValidate)
                                {
                                    // In every path of this block SenderBalance gets text; "N/A"
                                    // is used when the core banking query is off, returns null or
                                    // throws, so a failed lookup doesn't stop the upload.
                                    if (Settings.NeedCBSIntegrationOutward)
                                    {
                                        try
                                        {

                                            GetAccResponse resp = CbsMiddlewareRepository170.QueryBalance(senderAcc, false);
                                            if (resp != null)
                                            {
                                                senderNameCBS = resp.Name;

                                                SenderBalance.Text = "Balance:  " + resp.Balance;
                                                // An email typed in the sheet wins; the address from
                                                // the account query is only used when the sheet cell
                                                // is empty.
                                                if (String.IsNullOrEmpty(senderEmail))
                                                {
                                                    if (!string.IsNullOrEmpty(resp.Email))
                                                        senderEmail = resp.Email.Trim();
                                                }

                                            }
                                            else
                                            {
                                                senderNameCBS = "N/A";
                                                SenderBalance.Text = "Balance:  N/A";
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            senderNameCBS = "N/A";
                                            SenderBalance.Text = "Balance:  N/A";
                                        }
                                    }
                                    else
                                    {
                                        senderNameCBS = "N/A";
                                        SenderBalance.Text = "Balance:  N/A";
                                    }


                                    // Column 9 of the grid is hidden for one-to-many and shown for
                                    // many-to-many, where each row has its own sender.
                                    gridviewItems.Columns[9].Visible = false;
                                }
                            }

                            else if (insertionType == OutwardInsertionType.ManyToMany && !isValidate)
                            {
                                gridviewItems.Columns[9].Visible = true;
                                SenderBalance.Text = "";
                            }
                        }

                        // Reading stops at the first fully blank row, so anything below it is
                        // ignored. row is the 1-based sheet row used in error messages.
                        for (int r = targetCol; r < dt.Rows.Count; r++)
                        {
                            row = r + 1;
                            DataRow dr1 = dt.Rows[r];
                            if (dr1.ItemArray.All(x => string.IsNullOrWhiteSpace(x.ToString())))
                                break;
                            EdrOutExcel edrExcel = new EdrOutExcel();

                            // col is 1-based here and each cell is read at col - 1; the col N
                            // notes give the 1-based column.
                            col = 1;

                            string reciBankRouting = dr1[col - 1].ToString();
                            if (String.IsNullOrEmpty(reciBankRouting))
                            { throw new Exception("Receiving Bank is empty"); }

                            // Routing numbers are left-padded to 9 digits before the check-digit
                            // test; for example, 12345678 becomes 012345678.
                            string routing = reciBankRouting.PadLeft(9, '0');
                            if (!DALUtilities.VerifyCheckDigit(routing))
                            { throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", HttpUtility.HtmlEncode(routing))); }


                            // An item whose padded routing number starts with the own bank's code
                            // is rejected.
                            if (routing.StartsWith(Settings.GetOwnBank()))
                            {
                                throw new Exception("Own bank as receiving bank");
                            }
                            // The branch lookup uses the cell text as written, not the padded
                            // routing number.
                            string recvBranchName = batchRepo.GetRecvBranchName(reciBankRouting);
                            if (String.IsNullOrEmpty(recvBranchName))
                            { throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", routing)); }

                            col++; //col 2
                            // A non-numeric code throws from Convert.ToInt32, and the catch
                            // reports it with the current row and column.
                            int transCode = Convert.ToInt32(dr1[col - 1].ToString());

                            // The code is matched against the header's payment type and service
                            // class only when the header block is present; without it, only values
                            // of zero or below are rejected.
                            if (transCode <= 0 || (Settings.CompanyInfoInOutwardExcel == "true" && !ValidateTransactionCode(eltAppType, eltSvcClass, transCode)))
                            { throw new Exception("Invalid Transaction code."); }

                            col++; //col 3
                            string numAcc = dr1[col - 1].ToString();
                            if (String.IsNullOrEmpty(numAcc))
                            { throw new Exception("Receiver A/C is empty"); }

                            // empty check passes, check length
                            if (numAcc.Length > 17)
                            {
                                throw new Exception("Receiver A/C no length > 17");
                            }
                            col++;//col 4
                            // An empty amount cell becomes 0 and is then rejected by the amount
                            // check below.
                            double amountDr = String.IsNullOrEmpty(dr1[col - 1].ToString()) ? 0 : Convert.ToDouble(dr1[3].ToString());
                            // The amount is turned back into text to count its decimals; for
                            // example, 100.125 gives "100.125", three digits after the point, and
                            // is rejected, while 100.5 passes.
                            string amt = amountDr.ToString().Replace(',', '.');
                            if (amt.Split('.').Count() > 1)
                            {
                                if (amt.Split('.').ToList().ElementAt(1).Length > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + amt);
                                }
                            }
                            // The maker limit is looked up for the selected currency and is only
                            // enforced when Settings.MakerCheckerLimit is on.
                            decimal limit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
                            if (Settings.MakerCheckerLimit && amountDr > (double)limit)
                            {
                                throw new Exception("Make Limit Exceeded! Limit: " + limit + " " + ddlCurrency.SelectedItem.Text);
                            }
                            // Amounts must be greater than zero, since every item here is a debit.
                            if (amountDr <= 0)
                                throw new Exception("Transaction must be Devit.");

                            col++; //col 5
                            string idNumber = dr1[col - 1].ToString();
                            if (String.IsNullOrEmpty(idNumber))
                            {
                                throw new Exception("ReceiverId is empty");
                            }

                            col++; //col 6
                            string recvName = dr1[col - 1].ToString();
                            if (String.IsNullOrEmpty(recvName))
                            {
                                throw new Exception("ReceiverName is empty");
                            }

                            col++; //col 7
                            string paymentInfo = dr1[col - 1].ToString();

                            string recvEmail = "";
                            // One-to-many sheets carry only the receiver email in column 8; the
                            // sender data comes from the header.
                            if (insertionType == OutwardInsertionType.OneToMany)
                            {
                                col++; // col 8
                                recvEmail = dr1[col - 1].ToString();
                                if (!String.IsNullOrEmpty(recvEmail) && !IsValidEmail(recvEmail))
                                { throw new Exception("Invalid Receiver Email address"); }
                            }

                            if (!isValidate)
                            {
                                edrExcel.ReceivingBankRt = routing;
                                edrExcel.ReceiverBranchName = recvBranchName;
                                edrExcel.TransactionCode = transCode;
                                edrExcel.DfiAccountNumber = numAcc;
                                edrExcel.AmountDr = amountDr;
                                edrExcel.ReceiverId = idNumber;
                                edrExcel.ReceiverName = recvName;
                                edrExcel.PaymentInfo = paymentInfo;

                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    // The sender email here may already hold the address taken
                                    // from the account query in the header step.
                                    edrExcel.SenderEmail = senderEmail; //email cloumn for MST = 1
                                    edrExcel.ReceiverEmail = recvEmail; //email cloumn for MST = 1
                                }
                            }

                            // Many-to-many sheets carry sender name, account, sender email and
                            // receiver email in columns 8 to 11, so the account query is made once
                            // per row.
                            if (insertionType == OutwardInsertionType.ManyToMany)
                            {
                                col++;  //col 8
                                senderName = dr1[col - 1].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                if (String.IsNullOrEmpty(senderName))
                                { throw new Exception("Sender name is empty"); }
                                col++;  //col 9
                                senderAcc = dr1[col - 1].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                if (String.IsNullOrEmpty(senderAcc))
                                { throw new Exception("Sender Account is empty"); }
                                col++;  //col 10
                                senderEmail = dr1[col - 1].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                if (!String.IsNullOrEmpty(senderEmail) && !IsValidEmail(senderEmail))
                                { throw new Exception("Invalid Sender Email address"); }
                                col++;  //col 11
                                recvEmail = dr1[col - 1].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                if (!String.IsNullOrEmpty(recvEmail) && !IsValidEmail(recvEmail))
                                { throw new Exception("Invalid Receiver Email address"); }

                                if (!isValidate)
                                {
                                    edrExcel.SenderName = senderName;

                                    edrExcel.SenderAcc = senderAcc;
                                    edrExcel.SenderEmail = senderEmail;
                                    edrExcel.ReceiverEmail = recvEmail;


                                    // Same fallback as the header lookup: the sender name and
                                    // balance become "N/A" when integration is off, the query
                                    // returns null or it throws.
                                    if (Settings.NeedCBSIntegrationOutward)
                                    {
                                        try
                                        {

                                            GetAccResponse resp = CbsMiddlewareRepository170.QueryBalance(edrExcel.SenderAcc, false);
                                            if (resp != null)
                                            {
                                                edrExcel.SenderNameCBS = resp.Name;

                                                edrExcel.SenderBalance = resp.Balance;
                                                if (String.IsNullOrEmpty(edrExcel.SenderEmail))
                                                {
                                                    if (!string.IsNullOrEmpty(resp.Email))
                                                        edrExcel.SenderEmail = resp.Email.Trim();
                                                }

                                            }
                                            else
                                            {
                                                edrExcel.SenderNameCBS = "N/A";
                                                edrExcel.SenderBalance = "N/A";
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            edrExcel.SenderNameCBS = "N/A";
                                            edrExcel.SenderBalance = "N/A";
                                        }
                                    }
                                    else
                                    {
                                        edrExcel.SenderNameCBS = "N/A";
                                        edrExcel.SenderBalance = "N/A";
                                    }
                                }
                            }
                            else
                            {
                                // One-to-many rows copy the header sender, and the core banking
                                // name is stored on every item.
                                if (!isValidate)
                                {
                                    edrExcel.SenderName = senderName;
                                    edrExcel.SenderNameCBS = senderNameCBS;
                                    edrExcel.SenderAcc = senderAcc;
                                }
                            }


                            col++;  // col 12
                            if (!isValidate)
                            {
                                // Every parsed item starts with advice number 1, process status
                                // and IsValidForCBS set to true.
                                edrExcel.AdviceNo = 1;
                                edrExcel.Status = (int)EFT_Proj.Utilities.DDIOutStatus.Out_Process;
                                edrExcel.IsValidForCBS = true;
                                excelItemList.Add(edrExcel);
                            }
                        }
                        if (!isValidate)
                        {
                            string error = "";
                            // The item count is checked against Settings.MaxOutExcel before any
                            // item is checked by the repository.
                            int maxExcelNum = Convert.ToInt32(Settings.MaxOutExcel);
                            if (excelItemList.Count <= maxExcelNum)
                            {
                                // ValidateBatch reads the labels filled from the header above;
                                // when it fails it has already shown its own message.
                                if (ValidateBatch())
                                {
                                    for (int i = 0; i < excelItemList.Count(); i++)
                                    {
                                        // Each item is checked against the payment type; the first
                                        // failure throws with its 0-based list index and the
                                        // repository's reason.
                                        bool isValidEftOutTrans = batchRepo.ValidateEdrOutItem(excelItemList[i], lbEftApplicationType.Text, out error);
                                        if (!isValidEftOutTrans)
                                        {
                                            throw new Exception("Item: " + i + ", Reason: " + error);
                                        }
                                    }
                                    // The totals are reset just before binding so RowDataBound
                                    // builds the footer from zero.
                                    totalDr = count = 0;
                                    gridviewItems.DataBindShortcut(excelItemList);
                                    Session["SessionExcelTrList"] = excelItemList;
                                }

                                else
                                {
                                    return false;
                                }
                            }

                            else
                            {
                                showBatchMessage(true, "Maximum " + maxExcelNum + " items allowed.");
                                return false;
                            }

                            // Returns false if any item is marked as not valid for core banking,
                            // even though the grid and session are already filled.
                            if (excelItemList.Any(x => !x.IsValidForCBS))
                            {
                                return false;
                            }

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
                // Any failure in the block is shown together with the file name and the row and
                // column of the last cell read.
                err = err + " Error: " + ex.Message;
                showBatchMessage(true, err + " at Row: " + row + " Col: " + col);
                // In insert mode the grid and session list are replaced with empty lists, so no
                // partly parsed list can be submitted.
                if (!isValidate)
                {
                    gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                    Session["SessionExcelTrList"] = new List<EdrOutExcel>();
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true only when the service class name matches a TransactionType member, the
        /// payment type matches an EftSecCode name, and the repository's code list for that pair
        /// holds transactionCode. Both name matches are case-sensitive, unlike ValidateBatch, which
        /// ignores case.
        /// </summary>
        private bool ValidateTransactionCode(string applicationType, string serviceClass, int transactionCode)
        {
            int transType = -1;
            if (Enum.IsDefined(typeof(TransactionType), serviceClass))
            {
                transType = Convert.ToInt32(Enum.Parse(typeof(TransactionType), serviceClass));
            }

            // -1 marks an unresolved payment type; together with transType it stops the repository
            // query, so the result is false.
            int appType = -1;
            List<Enum2NameValue> appTypeList = DALUtilities.getNameValueFromEnum(typeof(EftSecCode));
            if (appTypeList != null && appTypeList.Count > 0)
            {
                Enum2NameValue obj = appTypeList.Where(x => x.name.Equals(applicationType)).FirstOrDefault();
                if (obj != null)
                {
                    appType = obj.value;
                }
            }

            ApplicationRepository appRep = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
            if (appType != -1 && transType != -1)
            {
                IEnumerable<TransactionDetail> transactions = appRep.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)appType, transType);

                if (transactions.Any(x => x.Code == transactionCode))
                {
                    return true;
                }
            }

            return false;
        }

        #region grid common
        /// <summary>
        /// Saves the parsed items as a batch. It checks the cut-off time and the header labels
        /// again, reads the items from session, creates the batch, then attaches the items, logs
        /// the action and resets the page.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            CheckOperationPermission();
            if (!ValidateBatch())
                return;

            showBatchMessage(false, "");
            // The list comes from the last successful parse; it is null after a cancel or after
            // PageStart.
            List<EdrOutExcel> eftTrList = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (eftTrList == null || eftTrList.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }

            // The batch row is created before the items are added, so a failure in
            // AddDDIItemsToBatch170 is reported only through its message.
            DDIBatchOut batch = AddBatch();
            if (batch == null)
            {
                showBatchMessage(true, "Batch Creation Failed.");
                return;
            }
            string message = "";
            // Bank details come from application state and are passed to the repository when it
            // attaches the items.
            Dictionary<string, BankDetail> bank_details = (Dictionary<string, BankDetail>)Application["bank_details"];
            List<DDIOut> ddiTrList = batchRepo.AddDDIItemsToBatch170(eftTrList, batch, BranchId, bank_details, out message);
            if (ddiTrList != null && ddiTrList.Count > 0)
            {
                batchRepo.AddLog(batch.DDIBatchOutId + "", ActionType.Outward_DDIMake, UserName);
                // Clearing the list empties it for the grid bind below, and the session entry is
                // removed so the same items can't be submitted twice.
                eftTrList.Clear();
                Session["SessionExcelTrList"] = null;
                ClearBatchData();
                gridviewItems.DataBindShortcut(eftTrList);
                showBatchMessage(true, "Batch Creation Seccessful. ID = " + batch.DDIBatchOutId + ". Batch No: " + batch.BatchNumberOut);
            }
            else
            {
                showBatchMessage(true, "Batch Creation Failed: " + message);
            }
        }

        /// <summary>
        /// Adds each data row's debit amount to totalDr and counts it, colours rows that are not
        /// valid for core banking, and writes the total (rounded to 2 places) and the count into
        /// the footer. The footer is bound after the data rows, so both fields are complete by
        /// then.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel item = e.Row.DataItem as EdrOutExcel;

                totalDr = totalDr + item.AmountDr;
                if (!item.IsValidForCBS)
                {
                    e.Row.BackColor = ColorTranslator.FromHtml("#FE7070");
                }

                count++;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[3].Text = Math.Round(totalDr, 2) + "";
                e.Row.Cells[0].Text = "Total: " + count;
            }
        }

        /// <summary>
        /// Throws away the parsed items and header data without touching the database.
        /// </summary>
        protected void BtnCancelItems_Click(object sender, EventArgs e)
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(true, "Batch Deletion Seccessful.");
        }
        #endregion


        private bool IsValidEmail(string email)
        {
            try
            {
                MailAddress addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
    }
}
