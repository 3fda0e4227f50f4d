/*
 * Web page code-behind that lets a branch user upload a legacy .xls workbook of outward EFT
 * entries, check it, preview it in a grid and then turn it into an outward batch.
 * InsetFromOrValidateExcelFile reads an optional header row (payment type, service class, company
 * fields and, in one-to-many mode, the single sender), then one entry per row until the first
 * blank row, and rejects the whole file at the first bad cell. In preview mode the parsed entries
 * go to the grid and to Session["SessionExcelTrList"]. ButtonYes_Click later reads that same
 * session list, checks debit mandates, creates the batch through AddBatch and adds the items to
 * it. The header labels filled during parsing are what ValidateBatch and AddBatch read, so a
 * successful parse has to come before the confirm step. A time-of-day cutoff from settings is
 * checked on first load and again on confirm.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities.T24Entities;

namespace EFT_Proj.Outward
{
    public partial class OutwardEftExcel170 : SecuredPage
    {
        /// <summary>
        /// Every other repository on the page is built on this repository's DB, so all data work in
        /// one request goes through one shared context.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        private BranchRepo branchRepo;
        private SettingsRepository settingsRepo;
        private CustomerRepository custRepo;
        /// <summary>
        /// The same status is written when the batch is created and again when it is finalised in
        /// ButtonYes_Click, so new batches wait for approval.
        /// </summary>
        private readonly int batchStatus = (int)OutwardStatus.Waiting_For_Make_Approval;
        protected OutwardEftExcel170()
        {
            branchRepo = RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            settingsRepo = RepositoryBase.GetNew<SettingsRepository>(batchRepo.DB);
            custRepo = RepositoryBase.GetNew<CustomerRepository>(batchRepo.DB);
            // Holds the valid payment types. ValidateBatch and AddBatch match the header label
            // against these names without regard to case.
            applciationTypeList = new List<Enum2NameValue>();
            applciationTypeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(EftSecCode)));
            // Drops the fifth and sixth entries of the enum-derived list, so a workbook naming
            // either of those two payment types fails ValidateBatch with "Invalid Payment Type."
            // even though ValidateTransactionCode still sees the full enum.
            applciationTypeList.RemoveRange(4, 2);           
            ServiceClassCodeList = new List<Enum2NameValue>();
            // Service class names accepted in the header. AddBatch stores the matched entry's
            // numeric value as the batch's ServiceClassCode.
            ServiceClassCodeList.AddRange(DALUtilities.getNameValueFromEnum(typeof(Constants.Service_Class_Codes)));
           
        }

        protected void Page_Load(object sender, EventArgs e)
        {            
            if (!IsPostBack)
            {              
                // The currencies offered depend on the session's branch_is_ad flag. The selected
                // item's text later sets the batch currency and picks the maker limit.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(System.Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                ddInsertionType.DataBindShortcut(DALUtilities.getNameValueFromEnum(typeof(OutwardInsertionType)), "name", "value");

                // Runs before any other setup. Past the configured cutoff the user is redirected,
                // and the rest of this block is not reached.
                CheckOperationPermission();               
                // Resets the grid footer totals that gridviewItems_RowDataBound adds up row by
                // row.
                totalDr = totalCr = count = 0;
                PageStart();
                // Defaults the settlement date to today in dd/MM/yyyy form. ValidateBatch and
                // AddBatch parse this text back.
                tbsettDate.Text = string.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }
               
        private void CheckOperationPermission()
        {
            //check time limit
            SettingsRepository repo = new SettingsRepository
            {
                DB = batchRepo.DB
            };
            // The setting is expected as "HH:mm", for example "15:30". Only the hour and minute
            // parts are used.
            string limitHrsStr = repo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);

            try
            {

                // A missing value, or one with no colon or non-numeric parts, throws here and is
                // handled by the catch below as no permission.
                int limitHrs = Convert.ToInt32(limitHrsStr.Split(':')[0]);
                int limitMins = Convert.ToInt32(limitHrsStr.Split(':')[1]);
                // Only the time of day counts. With "15:30", a request at 15:31 is redirected and
                // one at 15:29 goes on.
                DateTime limit = new DateTime(1, 1, 1, limitHrs, limitMins, 0);
                if (DateTime.Now.TimeOfDay > limit.TimeOfDay)
                {
                    // The query string carries the setting key, so the unauthorized page can tell
                    // which limit caused the redirect.
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
                }
            }
            catch (Exception)
            {
                // no permission at all
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }



        }
               
        /// <summary>
        /// Puts the page back to an empty state: no parsed items in session, blank header fields,
        /// an empty grid and no message.
        /// </summary>
        private void PageStart()
        {
            // This session key is the only handoff between the parse step and the confirm step.
            // Clearing it stops a stale list from being submitted.
            Session["SessionExcelTrList"] = null;

            ClearBatchData();

            gridviewItems.DataBindShortcut(null);

            showBatchMessage(false, "");
        }

        private List<Enum2NameValue> applciationTypeList;
        private List<Enum2NameValue> ServiceClassCodeList;

        /// <summary>
        /// The single message area for both errors and success notices. Passing false hides it and
        /// clears the text.
        /// </summary>
        private void showBatchMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;         
        }

        /// <summary>
        /// Clears the header fields that parsing fills in and disables both action buttons, so
        /// nothing can be inserted or cancelled until a file is parsed again.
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
            BtInsertItems.Enabled = false;
            BtnCancelItems.Enabled = false;
        }

        /// <summary>
        /// Checks the header shown on the page, not the file. Both AddBatch and ButtonYes_Click
        /// call it before any database write, and the parse step calls it before binding the grid.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime settDate = new DateTime();
            // A result of DateTime.MinValue is treated as an unparseable settlement date.
            settDate = settDate.getDateFromString(tbsettDate.Text);

            if (settDate == DateTime.MinValue)
            {
                showBatchMessage(true, "Settlement Date Error.");
                return false;
            }
            

            // The payment type label must equal one of the allowed enum names, ignoring case.
            // Names removed from the list in the constructor fail here.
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
        /// Builds the batch header from the page fields and saves it. It returns null when
        /// validation fails or the repository returns 0, and the caller reports both cases as
        /// "Batch Creation Failed."
        /// </summary>
        private BatchOut AddBatch()
        {
            if (!ValidateBatch())
            {
                return null;
            }

            DateTime settDate = DateTime.MinValue.getDateFromString(tbsettDate.Text.Trim());


            // The own bank's routing number and short name come from the bank list held in
            // Application state, looked up by the configured own-bank key.
            string ownBankRoutingNo = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).RoutingNo;
            string ownBankShortName = DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank()).ShortName;
            

            BatchOut batch = new BatchOut()
            {
                     CompanyEntryDesc = Settings.regexSpecialChar.Replace(tbDescription.Text.Trim(),""),
                     CompanyId = Settings.regexSpecialChar.Replace(tbCompanyId.Text.Trim(),""),
                     CompanyName = Settings.regexSpecialChar.Replace(tbCompanyName.Text.Trim(),""),
                     EffectiveEntryDate = settDate,
                     OperationDate = DateTime.Now,
                     Secc = (applciationTypeList.FirstOrDefault(a => a.name.ToLower() == lbEftApplicationType.Text.ToLower())).name,
                     ServiceClassCode = (ServiceClassCodeList.FirstOrDefault(a => a.name.ToLower() == lbServiceClass.Text.ToLower())).value.ToString(),
                     OrigStatusCode = (int)OriginatorStatusCode.SameDayProcessing,
                     OrigBank = ownBankRoutingNo.subStringOurs(9),
                     OrigBankName = ownBankShortName,
                     BatchNumber = " ",
                     Status = batchStatus,
                     BranchIdFK = BranchId,
                     UserName = UserName,
                     Locked = false,
                     CompanyDiscretionaryData = Settings.regexSpecialChar.Replace(tbDiscData.Text.Trim(),""),
                     Currency = (int)DALUtilities.GetEnumValue<Currency>(LabelCurrency.Text)
            };

            // The repository returns 0 on failure. Any other value means the batch was created.
            long result = batchRepo.CreateBatchOutward(batch);
            if (result == 0)
            {
                return null;
            }
            return batch;
        }

        /// <summary>
        /// Parses in insert mode. The insert button is enabled only if the whole file parsed and
        /// passed the item checks, while the cancel button follows whether the grid shows any rows.
        /// </summary>
        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            if (!InsetFromOrValidateExcelFile(false))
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
        /// Runs every check without filling labels, the grid or the session, so a file can be tried
        /// before a real parse. Failures show through the catch message inside the parse method.
        /// </summary>
        protected void btnValidateXlsFile_Click(object sender, EventArgs e)
        {
            if (InsetFromOrValidateExcelFile(true))
            {
                showBatchMessage(true, "Validation Success.");
            }
        }

        /// <summary>
        /// These paths are static, so they are shared by all requests in the application and are
        /// refreshed by ref on each parse.
        /// </summary>
        static string pathOutward = "";
        static string pathOutReturn = "";
        static string pathComplete = "";
        static string pathExcel = "";
        /// <summary>
        /// Returns true only when a file was read and, in insert mode, every row passed the page
        /// checks, the row limit, ValidateBatch and the repository's per-item check. The first
        /// failing cell throws, and the catch reports its file name, row and column.
        /// </summary>
        private bool InsetFromOrValidateExcelFile(bool isValidate = false)
        {
            showBatchMessage(false, "");
            string error = "";
            // row and col track the 1-based sheet position being read, so the catch can say where
            // parsing stopped.
            int row = 0;
            int col = 0;
            int startRowFrom = 1;
            totalDr =  totalCr = count = 0;

            if (!settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                showBatchMessage(true, "Path Loading Error.");
                return false;
            }

            // Uploaded workbooks are saved under the temp folder inside the outward path before
            // they are read.
            pathExcel = System.IO.Path.Combine(pathOutward, DALSettings.PATH_out_temp);



            if (FileUploadExcel.HasFile)
            {
                try
                {
                    OutwardInsertionType insertionType = (OutwardInsertionType)Convert.ToInt32(ddInsertionType.SelectedValue);


                    List<EdrOutExcel> edrOutList = new List<EdrOutExcel>();

                    string uploadFileName = System.IO.Path.GetFileName(FileUploadExcel.FileName);
                    // Only the legacy .xls extension is accepted, in any case, because the reader
                    // below is the binary reader for that format.
                    if (string.IsNullOrEmpty(uploadFileName) || !uploadFileName.ToLower().EndsWith(".xls"))
                    {
                        showBatchMessage(true, "File type mismatch.");
                        return false;
                    }

                    FileUploadExcel.SaveAs(System.IO.Path.Combine(pathExcel, uploadFileName));
                    // Starts the error text, so any later failure message begins with the uploaded
                    // file's name.
                    error += "File name: " + FileUploadExcel.PostedFile.FileName + ". ";
                    if (uploadFileName.ToLower().EndsWith(".xls"))
                    {
                        string FilePath = pathExcel + uploadFileName;
                        using (System.IO.FileStream stream = new System.IO.FileStream(FilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        {
                            // The ExcelDataReader binary reader turns the first worksheet into a
                            // DataTable, with sheet row 1 at index 0.
                            Excel.IExcelDataReader excelReader = Excel.ExcelReaderFactory.CreateBinaryReader(stream);
                            System.Data.DataTable dtExcel = excelReader.AsDataSet().Tables[0];

                            string applicationType = "";
                            string serviceClass = "";

                            string senderName = "";
                            string senderAcc = "";
                            string senderEmail = "";
                            string senderNameCbs = "";


                            #region COMPANY INFORMATION RECORD
                            // The setting is compared with the exact lowercase string "true". When
                            // it matches, sheet row 2 (index 1) is the header record and entries
                            // start at index 3; otherwise entries start at index 1 and the header
                            // labels are not filled from the file.
                            if (Settings.CompanyInfoInOutwardExcel == "true")
                            {
                                row = 2;
                                startRowFrom = 3;
                                System.Data.DataRow dr = dtExcel.Rows[1];

                                // col is post-incremented, so after each read it equals the
                                // 1-based column just read. An empty payment type is reported at
                                // Col: 1.
                                applicationType = dr[col++].ToString();
                                if (string.IsNullOrEmpty(applicationType))
                                {
                                    throw new Exception("Payment Type is empty");
                                }
                                serviceClass = dr[col++].ToString();
                                if (string.IsNullOrEmpty(serviceClass))
                                {
                                    throw new Exception("Service Class is empty");
                                }
                                string coId = dr[col++].ToString();
                                if (string.IsNullOrEmpty(coId))
                                {
                                    throw new Exception("Company Id is empty");
                                }
                                string coName = dr[col++].ToString();
                                if (string.IsNullOrEmpty(coName))
                                {
                                    throw new Exception("Company Name is empty");
                                }
                                string des = dr[col++].ToString();
                                if (string.IsNullOrEmpty(des))
                                {
                                    throw new Exception("Description is empty");
                                }

                                // Discretionary data is optional, so an empty cell is allowed
                                // here.
                                string discData = dr[col++].ToString();
                                // Only insert mode copies the header into the page labels, which
                                // ValidateBatch and AddBatch read later.
                                if (!isValidate)
                                {
                                    lbEftApplicationType.Text = applicationType;
                                    lbServiceClass.Text = serviceClass;
                                    tbCompanyId.Text = coId.subStringOurs(10);
                                    tbCompanyName.Text = coName.subStringOurs(16);
                                    tbDescription.Text = des.subStringOurs(10);
                                    tbDiscData.Text = discData.subStringOurs(20);

                                    LabelCurrency.Text = ddlCurrency.SelectedItem.Text;
                                }
                                // In one-to-many mode the single sender's name, account and
                                // optional email follow the company fields in the header row and
                                // apply to every entry.
                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    // The sender fields are limited to lengths held in settings,
                                    // and a name that is empty after this is rejected.
                                    senderName = dr[col++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName));
                                    if (string.IsNullOrEmpty(senderName))
                                    {
                                        throw new Exception("Sender name is empty");
                                    }
                                    senderAcc = dr[col++].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                    if (string.IsNullOrEmpty(senderAcc))
                                    {
                                        throw new Exception("Sender Account is empty");
                                    }
                                    senderEmail = dr[col++].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                    // The email may be left blank, but a non-empty value must
                                    // parse as a bare address.
                                    if (!string.IsNullOrEmpty(senderEmail) && !IsValidEmail(senderEmail))
                                    {
                                        throw new Exception("Invalid Sender Email address");
                                    }
                              

                                    if (!isValidate)
                                    {
                                        if (Settings.NeedCBSIntegrationOutward)
                                        {
                                            try
                                            {
                                                // The core banking balance lookup is for display
                                                // only. A null reply or any exception shows "N/A"
                                                // and does not stop the parse.
                                                GetAccResponse accRes = CbsMiddlewareRepository170.QueryBalance(senderAcc, false, "");
                                                if (accRes != null)
                                                {
                                                    senderNameCbs = accRes.Name;
                                                    SenderBalance.Text = "Balance:  " + accRes.Balance;
                                                    // An email from the workbook takes priority, and the
                                                    // account's email from the lookup is used only when
                                                    // the cell was blank.
                                                    if (string.IsNullOrEmpty(senderEmail) && !string.IsNullOrEmpty(accRes.Email))
                                                    {
                                                        senderEmail = accRes.Email.Trim();
                                                    }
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


                                        // Grid column 11 is shown only in many-to-many mode, when
                                        // each row carries its own sender.
                                        gridviewItems.Columns[11].Visible = false;
                                    }
                                }
                                else if (insertionType == OutwardInsertionType.ManyToMany)
                                {
                                    if (!isValidate)
                                    {
                                        gridviewItems.Columns[11].Visible = true;
                                        SenderBalance.Text = "";
                                    }
                                }



                            }
                            #endregion

                            // Adds up credit amounts per sender account while the rows are read.
                            Dictionary<string, double> senderAccDrDics = new Dictionary<string, double>();



                            // Starts after the header rows and runs to the end of the table, but
                            // stops at the first fully blank row, so anything below a blank row is
                            // ignored.
                            for (int i = startRowFrom; i < dtExcel.Rows.Count; i++)
                            {
                                // Converts the zero-based table index to the sheet row number used
                                // in error messages. Index 4 is reported as Row: 5.
                                row = i + 1;
                                System.Data.DataRow dr = dtExcel.Rows[i];

                                if (dr.ItemArray.All(x => String.IsNullOrWhiteSpace(x.ToString())))
                                    break;

                                EdrOutExcel edrOutExcel = new EdrOutExcel();


                                #region COMMON

                                // Column tracking restarts at 1 for each entry row, since entry
                                // fields are read by fixed index from column 0.
                                col = 1;

                                string ToBankRTNo = dr[0].ToString();
                                if (string.IsNullOrEmpty(ToBankRTNo))
                                {
                                    throw new Exception("Receiving Bank is empty");
                                }

                                // Short routing numbers are left-padded to nine digits, so
                                // "12345678" becomes "012345678" before the check digit and
                                // own-bank tests.
                                string ToBankRT = ToBankRTNo.PadLeft(9, '0');

                                
                                if (!DALUtilities.VerifyCheckDigit(ToBankRT))
                                {
                                    throw new Exception(String.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", ToBankRT));
                                }
                                                                
                                // Entries may not be addressed to the own bank, judged by the
                                // routing number's prefix.
                                if (ToBankRT.StartsWith(Settings.GetOwnBank()))
                                {
                                    throw new Exception("Own bank as receiving bank");
                                }
                                // The branch lookup uses the cell value as typed, not the padded
                                // number.
                                string recBranch = batchRepo.GetRecvBranchName(ToBankRTNo);
                                if (string.IsNullOrEmpty(recBranch))
                                {
                                    throw new Exception(String.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", ToBankRTNo));
                                }

                                col++;

                                // A non-numeric code throws a conversion exception, which is
                                // reported at Col: 2. With header info on, the code must also be
                                // allowed for the header's payment type and service class.
                                int transactionCode = Convert.ToInt32(dr[1].ToString());
                                if (transactionCode <= 0 || (Settings.CompanyInfoInOutwardExcel == "true" &&
                                 !ValidateTransactionCode(applicationType, serviceClass, transactionCode)))
                                {
                                    throw new Exception("Invalid Transaction code.");
                                }

                                col++;

                                string receiverAcc = dr[2].ToString();
                                if (string.IsNullOrEmpty(receiverAcc))
                                {
                                    throw new Exception("Receiver A/C is empty");
                                }
                                if (receiverAcc.Length > 17)
                                {
                                    throw new Exception("Receiver A/C no length > 17");
                                }

                                col++;

                                // An empty debit cell counts as 0. The number is turned back into
                                // text so its decimal places can be counted.
                                double amountDr = string.IsNullOrEmpty(dr[3].ToString()) ? 0 : Convert.ToDouble(dr[3].ToString());
                                // Commas are turned into dots so cultures that use a decimal comma
                                // are counted the same way. For example, 12.345 has three decimals
                                // and is rejected, while 12.34 passes.
                                string amtDrStr = amountDr.ToString().Replace(',', '.');

                                int amtDrDecimalCount;
                                if (amtDrStr.Split('.').Count() > 1)
                                {
                                    amtDrDecimalCount = amtDrStr.Split('.').ToList().ElementAt(1).Length;
                                }
                                else
                                {
                                    amtDrDecimalCount = 0;
                                }

                                if (amtDrDecimalCount > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + amtDrStr);
                                }
                                col++;

                                double amtCr = string.IsNullOrEmpty(dr[4].ToString()) ? 0 : Convert.ToDouble(dr[4].ToString());
                                string amtCrStr = amtCr.ToString().Replace(',', '.');
                                int amtCrDecimalCount;
                                if (amtCrStr.Split('.').Count() > 1)
                                {
                                    amtCrDecimalCount = amtCrStr.Split('.').ToList().ElementAt(1).Length;
                                }
                                else
                                {
                                    amtCrDecimalCount = 0;
                                }

                                if (amtCrDecimalCount > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + amtCrStr);
                                }

                                // Looked up for the selected currency on every row, but enforced
                                // only when the maker/checker limit setting is on. The limit
                                // applies to each entry's debit and credit separately, not to the
                                // total.
                                decimal MakerLimit = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;

                                if (Settings.MakerCheckerLimit)
                                {
                                    if (amountDr > (double)MakerLimit || amtCr > (double)MakerLimit)
                                    {
                                        throw new Exception("Make Limit Exceeded! Limit: " + MakerLimit + " " + ddlCurrency.SelectedItem.Text);
                                    }
                                }

                                
                                // Each entry needs a positive debit or credit. If both are zero or
                                // negative the row is rejected.
                                if (amountDr <= 0 && amtCr <= 0)
                                {
                                    throw new Exception("Transaction must be either Devit or Credit.");
                                }

                                col++;

                                // Receiver ID and name have special characters stripped first, so
                                // a cell holding only such characters counts as empty.
                                string receiverId = Settings.regexSpecialChar.Replace(dr[5].ToString().Trim(), "");
                                if (string.IsNullOrEmpty(receiverId))
                                {
                                    throw new Exception("ReceiverId is empty");
                                }

                                col++;

                                string receiverName = Settings.regexSpecialChar.Replace(dr[6].ToString().Trim(), "");
                                if (string.IsNullOrEmpty(receiverName))
                                {
                                    throw new Exception("ReceiverName is empty");
                                }

                                col++;

                                // Commas are removed from the payment info.
                                string paymentInfo = dr[7].ToString().Trim().Replace(",", "");

                                if (string.IsNullOrEmpty(paymentInfo))
                                {
                                    throw new Exception("Payment info is empty");
                                }

                                string emailTo = "";
                                // In one-to-many mode, column 9 (index 8) holds the optional
                                // receiver email. In many-to-many mode that index holds the sender
                                // name instead.
                                if (insertionType == OutwardInsertionType.OneToMany)
                                {
                                    col++;
                                    emailTo = dr[8].ToString();
                                    if (!string.IsNullOrEmpty(emailTo) && !IsValidEmail(emailTo))
                                    {
                                        throw new Exception("Invalid Receiver Email address");
                                    }
                                }

                                // Validation mode stops after the checks, and no entry object is
                                // filled or kept.
                                if (!isValidate)
                                {
                                    edrOutExcel.ReceivingBankRt = ToBankRT;
                                    edrOutExcel.ReceiverBranchName = recBranch;
                                    edrOutExcel.TransactionCode = transactionCode;
                                    edrOutExcel.DfiAccountNumber = receiverAcc;
                                    edrOutExcel.AmountDr = amountDr;
                                    edrOutExcel.AmountCr = amtCr;
                                    edrOutExcel.ReceiverId = receiverId;
                                    edrOutExcel.ReceiverName = receiverName;
                                    edrOutExcel.PaymentInfo = paymentInfo;

                                    if (insertionType == OutwardInsertionType.OneToMany)
                                    {
                                        edrOutExcel.SenderEmail = senderEmail;
                                        edrOutExcel.ReceiverEmail = emailTo;
                                    }
                                }


                                #endregion



                                // In many-to-many mode, indexes 8 to 11 carry this row's sender
                                // name, account, sender email and receiver email. Each entry then
                                // gets its own balance lookup, falling back to "N/A" like the
                                // header sender.
                                if (insertionType == OutwardInsertionType.ManyToMany)
                                {
                                    col++;
                                    string sName = Settings.regexSpecialChar.Replace(dr[8].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderName)),"");
                                    if (string.IsNullOrEmpty(sName))
                                    {
                                        throw new Exception("Sender name is empty");
                                    }

                                    col++;
                                    string sAcc = dr[9].ToString().subStringOurs(Convert.ToInt32(Settings.OutSenderAcc));
                                    if (string.IsNullOrEmpty(sAcc))
                                    {
                                        throw new Exception("Sender Account is empty");
                                    }
                                    col++;
                                    string sEmail = dr[10].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                    if (!string.IsNullOrEmpty(sEmail) && !IsValidEmail(sEmail))
                                    {
                                        throw new Exception("Invalid Sender Email address");
                                    }
                                    col++;
                                    string rEmail = dr[11].ToString().subStringOurs(Convert.ToInt32(Settings.EmailMaxLength));
                                    if (!string.IsNullOrEmpty(rEmail) && !IsValidEmail(rEmail))
                                    {
                                        throw new Exception("Invalid Receiver Email address");
                                    }

                                    if (!isValidate)
                                    {
                                        edrOutExcel.SenderName = sName;
                                        edrOutExcel.SenderAcc = sAcc;
                                        edrOutExcel.SenderEmail = sEmail;
                                        edrOutExcel.ReceiverEmail = rEmail;


                                        if (Settings.NeedCBSIntegrationOutward)
                                        {
                                            try
                                            {
                                                GetAccResponse accRes = CbsMiddlewareRepository170.QueryBalance(edrOutExcel.SenderAcc, false, "");
                                                if (accRes != null)
                                                {
                                                    edrOutExcel.SenderNameCBS = accRes.Name;
                                                    edrOutExcel.SenderBalance = accRes.Balance;
                                                    if (string.IsNullOrEmpty(edrOutExcel.SenderEmail) && !string.IsNullOrEmpty(accRes.Email))
                                                    {
                                                        edrOutExcel.SenderEmail = accRes.Email.Trim();
                                                    }
                                                }
                                                else
                                                {
                                                    edrOutExcel.SenderNameCBS = "N/A";
                                                    edrOutExcel.SenderBalance = "N/A";
                                                }
                                            }
                                            catch (Exception)
                                            {
                                                edrOutExcel.SenderNameCBS = "N/A";
                                                edrOutExcel.SenderBalance = "N/A";
                                            }
                                        }
                                        else
                                        {
                                            edrOutExcel.SenderNameCBS = "N/A";
                                            edrOutExcel.SenderBalance = "N/A";
                                        }
                                    }
                                }
                                else
                                {
                                    // In one-to-many mode every entry copies the sender read from
                                    // the header row.
                                    if (!isValidate)
                                    {
                                        edrOutExcel.SenderName = senderName;
                                        edrOutExcel.SenderNameCBS = senderNameCbs;
                                        edrOutExcel.SenderAcc = senderAcc;
                                    }

                                }

                                col++;

                                if (!isValidate)
                                {
                                    // New entries start with advice number 1 and the
                                    // WaitingForCreate status before they reach the repository.
                                    edrOutExcel.AdviceNo = 1;
                                    edrOutExcel.Status = (int)OutwardCreditStatus.WaitingForCreate;

                                    if (edrOutExcel.AmountCr > 0)
                                    {
                                        // A second credit from the same sender account adds to
                                        // that account's total. For example, 100 and 50 give 150.
                                        if (senderAccDrDics.ContainsKey(edrOutExcel.SenderAcc))
                                        {
                                            senderAccDrDics[edrOutExcel.SenderAcc] += edrOutExcel.AmountCr;
                                        }
                                        else
                                        {
                                            senderAccDrDics.Add(edrOutExcel.SenderAcc, edrOutExcel.AmountCr);
                                        }

                                        edrOutExcel.IsValidForCBS = true;
                                    }
                                    else
                                    {
                                        edrOutExcel.IsValidForCBS = true;
                                    }

                                    edrOutList.Add(edrOutExcel);
                                }
                            }

                            if (!isValidate)
                            {
                                senderAccDrDics.Clear();

                                string reason = "";

                                // The cap comes from settings. A file with more entries than this
                                // is rejected as a whole, and nothing is shown.
                                int maxOutExcel = Convert.ToInt32(Settings.MaxOutExcel);

                                if (edrOutList.Count <= maxOutExcel)
                                {
                                    // Checks the header labels filled from this same file, so a
                                    // bad payment type or service class stops the preview.
                                    if (ValidateBatch())
                                    {
                                    
                                        for (int i = 0; i < edrOutList.Count(); i++)
                                        {
                                            // Each entry is also checked by the repository against
                                            // the payment type. The reported item number is the
                                            // zero-based list index, so the first entry shows as
                                            // "Item: 0".
                                            bool valid = batchRepo.ValidateEdrOutItem(edrOutList[i], lbEftApplicationType.Text, out reason);
                                            if (!valid)
                                            {
                                                throw new Exception("Item: " + i + ", Reason: " + reason);
                                            }
                                        }

                                        // Totals are reset right before binding, so the footer
                                        // shows only this file's sums.
                                        totalDr = totalCr = count = 0;

                                        gridviewItems.DataBindShortcut(edrOutList);
                                        // The parsed list is kept in session for ButtonYes_Click.
                                        // It is stored only after every row and repository check
                                        // has passed.
                                        Session["SessionExcelTrList"] = edrOutList;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    showBatchMessage(true, String.Format("Maximum {0} items allowed.", maxOutExcel));
                                    return false;
                                }

                                if (edrOutList.Any(x => !x.IsValidForCBS))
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
                    // The message combines the file name, the exception text and the position, for
                    // example "File name: a.xls.  Error: Receiver A/C is empty at Row: 5 Col: 3".
                    error += " Error: " + ex.Message;
                    showBatchMessage(true, error + " at Row: " + row + " Col: " + col);
                    if (!isValidate)
                    {
                        // In insert mode a failed parse empties the grid and the session list, so
                        // entries from an earlier parse cannot be confirmed by mistake.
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
        /// Returns true only if the code is among those stored for the payment type and the service
        /// class's debit/credit type. Both names must match their enum members exactly, including
        /// case, or the method returns false.
        /// </summary>
        private bool ValidateTransactionCode(string applicationType, string serviceClass, int transactionCode)
        {
            int drCr = -1;
            // The service class text is parsed as a TransactionType member name, and -1 marks no
            // match.
            if (Enum.IsDefined(typeof(TransactionType), serviceClass))
                drCr = Convert.ToInt32(Enum.Parse(typeof(TransactionType), serviceClass));

            int sec = -1;
            var SecCodeList = DALUtilities.getNameValueFromEnum(typeof(EftSecCode));
            if (SecCodeList != null && SecCodeList.Count > 0)
            {
                var eftSecCode = SecCodeList.Where(x => x.name.Equals(applicationType)).FirstOrDefault();
                if (eftSecCode != null)
                {
                    sec = eftSecCode.value;
                }                
            }

            ApplicationRepository appRepo = RepositoryBase.GetNew<ApplicationRepository>(batchRepo.DB);
            if (sec != -1 && drCr != -1)
            {
                // Allowed codes are looked up by payment type and debit/credit value, and the
                // entry's code must be one of them.
                var transactionDetails = appRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)sec, drCr);
                if (transactionDetails.Any(x => x.Code == transactionCode))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Confirm step. It checks the cutoff time and the header again, then builds the batch from
        /// the list stored in session by the last successful parse.
        /// </summary>
        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            CheckOperationPermission();
            if (!ValidateBatch())
            {
                return;
            }
            showBatchMessage(false, "");
            List<EdrOutExcel> edrOutExcelList = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (edrOutExcelList == null || edrOutExcelList.Count() < 1)
            {
                showBatchMessage(true, "No Items");
                return;
            }
            
            // Pending direct debit mandates for this branch. Each debit entry must match one of
            // them by sender account, receiver account and receiving routing number.
            List<DDIOut> DDIOutExcelItems = batchRepo.GetPendingDDIBatchOutItemsByBranchIdForOutwardDebit(BranchId);

            List<EdrOutExcel> debitItems = edrOutExcelList.Where(x => x.AmountDr > 0).ToList();

            for (int i = 0; i < debitItems.Count; i++)
            {
                var debit = DDIOutExcelItems.Where(x => x.AccountFrom == debitItems[i].SenderAcc &&
                                                   x.DfiAccountNumber == debitItems[i].DfiAccountNumber &&
                                                   x.ReceivingBankRt == debitItems[i].ReceivingBankRt).FirstOrDefault();
                if (debit == null)
                {
                    // The item number counts only debit entries, starting at 1, so it can differ
                    // from the entry's row in the sheet.
                    showBatchMessage(true, "No Mandate setup found for the item number : " + (i + 1) +
                        "::: SenderAcc : " + debitItems[i].SenderAcc +
                        ", DfiAccountNumber: " + debitItems[i].DfiAccountNumber +
                        ", ReceivingBankRt: " + debitItems[i].ReceivingBankRt);                       
                    return;
                }
            }

            
            // The batch is created only after every debit entry has a mandate, so a missing
            // mandate leaves no batch behind.
            BatchOut batch = AddBatch();
            if (batch == null)
            {
                showBatchMessage(true, "Batch Creation Failed.");
                return;
            }

            string notes = "";

            Dictionary<string, BankDetail> appBankDetails = (Dictionary<string, BankDetail>)Application["bank_details"];
            // Converts the session entries into stored items of the new batch. On failure the
            // repository's notes explain why.
            List<EdrOut> edrOutList = batchRepo.AddItemsToBatch170(edrOutExcelList, batch, BranchId, appBankDetails, out notes);

            if (edrOutList != null && edrOutList.Count > 0)
            {
                if (Settings.NeedCBSIntegrationOutward)
                {
                    int currency = System.Convert.ToInt32(ddlCurrency.SelectedItem.Value);
                    CommonUtils.GetGlAccount170(currency, 1);                   
                    // With core banking integration on, maker extra data is recorded for every
                    // created item under the current user.
                    batchRepo.AddMultipleEdrOutExtraDataForMaker(edrOutList.Select(x => x.EdrOutId).ToList(), UserId);
                }
               

                // Sets the batch's final status and writes a make log entry. The page is cleared
                // only when the status update succeeds.
                var result = batchRepo.UpdateBatchOutStatus(batch.BatchOutId, batchStatus, false);
                batchRepo.AddLog(batch.BatchOutId + "", ActionType.Outward_Make, UserName);

                if (result)
                {
                    edrOutExcelList.Clear();
                    Session["SessionExcelTrList"] = null;
                    ClearBatchData();
                    gridviewItems.DataBindShortcut(edrOutExcelList);

                    // Reports both the database ID and the outward batch number assigned to the
                    // batch.
                    showBatchMessage(true, "Batch Creation Seccessful. ID = " + batch.BatchOutId + ". Batch No: " + batch.BatchNumberOut);
                }
            }
            else
            {
                showBatchMessage(true, "Batch Creation Failed: " + notes);
            }
        }

        /// <summary>
        /// Running footer totals. They are page fields, so they restart at 0 on each request and
        /// are also reset before every bind.
        /// </summary>
        private double totalDr = 0;
        private double totalCr = 0;
        private int count = 0;

        /// <summary>
        /// For each data row, adds its debit and credit to the running totals and colours rows not
        /// valid for core banking in red. The footer then shows the count and the sums rounded to
        /// two places.
        /// </summary>
        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel row = e.Row.DataItem as EdrOutExcel;
                totalCr += row.AmountCr;
                totalDr += row.AmountDr;

                if (!row.IsValidForCBS)
                {
                    e.Row.BackColor = System.Drawing.ColorTranslator.FromHtml("#FE7070");
                }

                count++;
            }

            if (e.Row.RowType == DataControlRowType.Footer)
            {
                // Footer cells 3 and 4 line up with the debit and credit columns, and cell 0 shows
                // the row count.
                e.Row.Cells[3].Text = "" + Math.Round(totalDr, 2);
                e.Row.Cells[4].Text = "" + Math.Round(totalCr, 2);
                e.Row.Cells[0].Text = "Total: " + count;
            }
        }

       
        /// <summary>
        /// Drops the parsed list from session and clears the header and grid, so the confirm step
        /// finds "No Items".
        /// </summary>
        protected void BtnCancelItems_Click(object sender, EventArgs e)
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            showBatchMessage(true, "Batch Deletion Seccessful.");
        }


        private bool IsValidEmail(string email)
        {
            try
            {
                var addr = new MailAddress(email);
                return addr.Address == email;
            }
            catch
            {
                return false;
            }
        }
      
    }
}
