/*
 * Lets a user upload an .xls file of outward EFT entries, turn its rows into EdrOutExcel items,
 * check them, and then save them as one new outward batch. The parse button reads the file,
 * optionally fills the batch header fields from its second row, checks each row and then the whole
 * list through BatchRepository, binds the items to the grid and keeps them in
 * Session["SessionExcelTrList"]. The confirm button (ButtonYes_Click) needs that session list, so
 * a successful parse must come first. It creates a BatchOut from the header fields, adds the items
 * and updates the batch status. The grid's RowDataBound handler sums the debit and credit amounts
 * and the row count into the footer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.Web.UI;
using System.Data;
using System.Web;
using Excel;
using System.IO;

namespace EFT_Proj.Outward
{
    public partial class OutwardEftExcel : SecuredPage
    {
        /// <summary>
        /// Created by its field initializer before the constructor runs, so its DB context exists
        /// when the constructor hands it to the other repositories.
        /// </summary>
        private readonly BatchRepository batchRepo = new BatchRepository();
        /// <summary>
        /// Status given to every batch this page creates, both in AddBatch and in the status update
        /// after the items are added.
        /// </summary>
        private readonly int batchStatus = 20;

        private BranchRepo branchRepo;
        private SettingsRepository settingsRepo;
        private CustomerRepository custRepo;
        /// <summary>
        /// Running totals filled in by gridviewItems_RowDataBound for each data row and written to
        /// the grid footer; they are reset before each bind.
        /// </summary>
        private double totalDr, totalCr; int count;

        /// <summary>
        /// Static fields, so all instances of this page class use the same values; getLocalPaths
        /// refills the first three on each parse, and pathExcel is built from pathOutward.
        /// </summary>
        private static string pathOutward = "", pathOutReturn = "", pathComplete = "", pathExcel = "";
        /// <summary>
        /// Allowed names for the payment type and the service class; ValidateBatch and AddBatch
        /// match the header labels against them without regard to case.
        /// </summary>
        List<Enum2NameValue> applciationTypeList;
        List<Enum2NameValue> ServiceClassCodeList;

        protected OutwardEftExcel()
        {
            // All three repositories share batchRepo's DB context rather than each opening its
            // own.
            branchRepo = DAL.Repo.RepositoryBase.GetNew<BranchRepo>(batchRepo.DB);
            settingsRepo = DAL.Repo.RepositoryBase.GetNew<SettingsRepository>(batchRepo.DB);
            custRepo = DAL.Repo.RepositoryBase.GetNew<CustomerRepository>(batchRepo.DB);
            this.applciationTypeList = new List<Enum2NameValue>();
            this.applciationTypeList.AddRange(Utilities.DALUtilities.getNameValueFromEnum(typeof(Utilities.EftSecCode)));
            // Drops the fifth and sixth names from the enum list so they fail ValidateBatch; this
            // needs the enum to yield at least six entries, or RemoveRange throws.
            applciationTypeList.RemoveRange(4, 2);

            this.ServiceClassCodeList = new List<Enum2NameValue>();
            this.ServiceClassCodeList.AddRange(Utilities.DALUtilities.getNameValueFromEnum(typeof(Utilities.Constants.Service_Class_Codes)));
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                // A missing Session["branch_is_ad"] converts to false, which selects the non-AD
                // currency list.
                ddlCurrency.DataBindShortcut(CommonUtils.GetAllowedCurrencyList(Convert.ToBoolean(Session["branch_is_ad"])), "name", "value");
                CheckOperationPermission();
                this.totalDr = this.totalCr = this.count = 0;
                // Runs on the first load only, so a parse result left in the session from an
                // earlier visit cannot be confirmed after a fresh load.
                this.PageStart();
                // Uses the dd/MM/yyyy format that ValidateBatch reads back through
                // getDateFromString.
                tbsettDate.Text = String.Format("{0:dd/MM/yyyy}", DateTime.Now.AddDays(0));
            }
        }

        /// <summary>
        /// Sends the user to the unauthorized page once the current time is past the configured end
        /// time for outward making.
        /// </summary>
        private void CheckOperationPermission()
        {
            SettingsRepository settingsRepo = new SettingsRepository { DB = this.batchRepo.DB };
            // Expected as "HH:mm", e.g. "16:30" gives 16 and 30, so the check redirects from
            // 16:30:00.0000001 onward.
            String endTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
            int hrs, minutes;
            DateTime dt;
            try
            {
                hrs = Convert.ToInt32(endTime.Split(':')[0]);
                minutes = Convert.ToInt32(endTime.Split(':')[1]);
                dt = new DateTime(1, 1, 1, hrs, minutes, 0);
                if (DateTime.Now.TimeOfDay > dt.TimeOfDay)
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
            catch (Exception eee)
            {
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutMakeEndTime);
            }
        }

        private void PageStart()
        {
            Session["SessionExcelTrList"] = null;
            ClearBatchData();
            gridviewItems.DataBindShortcut(null);
            this.showBatchMessage(false, "");
        }

        private void showBatchMessage(bool isVisible, String message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        protected void btCreateItem_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Binds the grid to the items of a stored batch that are still in MakerNew status; the
        /// batch object returned through the out parameter is not used.
        /// </summary>
        private void LoadBatchItems(long batchid)
        {
            BatchOut batchObj;
            var items = batchRepo.GetItemsOfABatch(batchid, Utilities.EDROutStatus.MakerNew, out batchObj);
            gridviewItems.DataBindShortcut(items);
        }

        protected void ClearBatchData()
        {
            this.tbCompanyId.Text = "";
            this.tbCompanyName.Text = "";
            this.tbDiscData.Text = "";
            this.tbDescription.Text = "";
            this.LabelCurrency.Text = "";

        }

        /// <summary>
        /// Checks the header before a parse result is accepted or a batch is saved. It needs a
        /// parsable settlement date and payment type and service class labels that match a name in
        /// the lists built by the constructor. It shows the first failure in the error panel and
        /// returns false.
        /// </summary>
        private bool ValidateBatch()
        {
            DateTime settDate = new DateTime();
            // getDateFromString signals a text it cannot read by returning DateTime.MinValue.
            if ((settDate = settDate.getDateFromString(this.tbsettDate.Text)) == System.DateTime.MinValue)
            {
                this.showBatchMessage(true, "Settlement Date Error.");
                return false;
            }
            if (!this.applciationTypeList.Any(a => a.name.ToLower() == this.lbEftApplicationType.Text.ToLower()))
            {
                this.showBatchMessage(true, "Invalid Payment Type.");
                return false;
            }

            if (!this.ServiceClassCodeList.Any(a => a.name.ToLower() == this.lbServiceClass.Text.ToLower()))
            {
                this.showBatchMessage(true, "Invalid Service Class. Should be Credit, Debit or Mixed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds and stores a BatchOut from the header controls and returns it, or returns null if
        /// validation or the insert fails.
        /// </summary>
        private BatchOut AddBatch()
        {
            // Repeating the validation here means the FirstOrDefault lookups below always find a
            // match, so .name and .value are never read from null.
            if (!this.ValidateBatch())
                return null;
            DateTime settDate = default(DateTime).getDateFromString(this.tbsettDate.Text);
            var bankObj = Utilities.DALUtilities.GetBankDetailFromAppBankList(Application, Settings.GetOwnBank());
            string bankCode = bankObj.RoutingNo;
            string bankName = bankObj.ShortName;

            DAL.EFTModel.BatchOut batchObj = new BatchOut
                                                        {
                                                            CompanyEntryDesc = this.tbDescription.Text.Trim(),
                                                            CompanyId = this.tbCompanyId.Text.Trim(),
                                                            CompanyName = this.tbCompanyName.Text.Trim(),
                                                            EffectiveEntryDate = settDate,
                                                            OperationDate = DateTime.Now,
                                                            Secc = this.applciationTypeList.FirstOrDefault(a => a.name.ToLower() == this.lbEftApplicationType.Text.ToLower()).name,
                                                            ServiceClassCode = this.ServiceClassCodeList.FirstOrDefault(a => a.name.ToLower() == this.lbServiceClass.Text.ToLower()).value.ToString(),
                                                            OrigStatusCode = 1,
                                                            OrigBank = CommonExtensions.subStringOurs(bankCode, 9),
                                                            OrigBankName = bankName,
                                                            BatchNumber = " ",
                                                            Status = this.batchStatus,
                                                            BranchIdFK = this.BranchId,
                                                            UserName = this.UserName,
                                                            Locked = false,
                                                            CompanyDiscretionaryData = this.tbDiscData.Text.Trim(),
                                                            Currency = (int)DALUtilities.GetEnumValue<Currency>(this.LabelCurrency.Text)
                                                        };
            // A return of 0 from the repository is treated as a failed insert.
            var index = batchRepo.CreateBatchOutward(batchObj);
            if (index == 0)
            {
                return null;
            }

            return batchObj;
        }

        protected void eftApplicationType_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            this.showBatchMessage(false, "");
            String msg = "";
            int row = 0, col = 0;
            this.totalDr = this.totalCr = this.count = 0;
            // getLocalPaths fills the static path fields through ref; if it fails, nothing is read
            // or saved.
            if (!this.settingsRepo.getLocalPaths(ref pathOutward, ref pathOutReturn, ref pathComplete))
            {
                this.showBatchMessage(true, "Path Loading Error.");
                return;
            }
            pathExcel = Path.Combine(pathOutward, DALSettings.PATH_out_temp);
            if (this.FileUploadExcel.HasFile)
            {
                try
                {
                    var items = new List<EdrOutExcel>();
                    // The upload is saved to disk before the extension check, so a file of any
                    // extension is stored.
                    this.FileUploadExcel.SaveAs(Path.Combine(pathExcel, FileUploadExcel.FileName));
                    msg = msg + "File name: " +
                    this.FileUploadExcel.PostedFile.FileName + "<br>";
                    // Only .xls files are read; any other extension ends the handler without a
                    // grid or a message.
                    if (this.FileUploadExcel.FileName.ToLower().EndsWith(".xls"))
                    {
                        var excelfile = pathExcel + this.FileUploadExcel.FileName;
                        FileStream stream = File.Open(excelfile, FileMode.Open, FileAccess.Read);
                        IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                        // Only the first worksheet is used; reader and stream are closed once it
                        // is in a DataTable.
                        DataTable myexceldataset = excelReader.AsDataSet().Tables[0];
                        excelReader.Close();
                        stream.Close();

                        // Table row 0 is skipped. When company info is in the sheet, table row 1
                        // gives the header values and item parsing starts at table row 3.
                        int fromRow = 1;
                        if (Settings.CompanyInfoInOutwardExcel == "true")
                        {
                            int ii = 0;
                            var compInfoDataRow = myexceldataset.Rows[1];
                            // Columns in order: payment type, service class, company id, company
                            // name, description, discretionary data; the last four go through
                            // subStringOurs with the lengths 10, 16, 10 and 20.
                            this.lbEftApplicationType.Text = compInfoDataRow[ii++].ToString();
                            this.lbServiceClass.Text = compInfoDataRow[ii++].ToString();
                            this.tbCompanyId.Text = compInfoDataRow[ii++].ToString().subStringOurs(10);
                            this.tbCompanyName.Text = compInfoDataRow[ii++].ToString().subStringOurs(16);
                            this.tbDescription.Text = compInfoDataRow[ii++].ToString().subStringOurs(10);
                            this.tbDiscData.Text = compInfoDataRow[ii++].ToString().subStringOurs(20);
                            // The currency label comes from the drop-down, not from the sheet.
                            this.LabelCurrency.Text = this.ddlCurrency.SelectedItem.Text;
                            fromRow = 3;
                        }

                        // Configured lengths handed to subStringOurs for the sender name and
                        // sender account columns.
                        var senderAccLength = Convert.ToInt32(Settings.OutSenderAcc);
                        var senderName = Convert.ToInt32(Settings.OutSenderName);

                        string parseErrors = string.Empty;
                        for (int i = fromRow; i < myexceldataset.Rows.Count; i++)
                        {
                            // row is the 1-based sheet row and col the 1-based column reached, so
                            // an error names the cell where it stopped; e.g. a bad credit amount
                            // at table index 5 reports "Row: 6 Col: 5".
                            row = i + 1;
                            try
                            {
                                var dr = myexceldataset.Rows[i];
                                // The first row with a blank first cell ends the item list; any
                                // rows below it are ignored.
                                if (string.IsNullOrWhiteSpace(dr[0].ToString()))
                                {
                                    break;
                                }
                                EdrOutExcel it = new EdrOutExcel();

                                col = 1;
                                // Routing numbers are left-padded to 9 digits before the check
                                // digit test, e.g. "12345678" becomes "012345678".
                                it.ReceivingBankRt = dr[0].ToString().Trim().PadLeft(9, '0');
                                if (DALUtilities.VerifyCheckDigit(it.ReceivingBankRt))
                                {
                                    it.ReceivingBankRt = it.ReceivingBankRt;
                                }
                                else
                                {
                                    throw new Exception(string.Format("Check Digit Mismatch for <i>Routing no</i>:<b>{0}</b>", it.ReceivingBankRt));
                                }
                                if (it.ReceivingBankRt.StartsWith(Settings.GetOwnBank()))
                                {
                                    throw new Exception("Own bank as receiving bank");
                                }

                                // A routing number with no known receiving branch rejects the row.
                                it.ReceiverBranchName = this.batchRepo.GetRecvBranchName(it.ReceivingBankRt);
                                if (string.IsNullOrEmpty(it.ReceiverBranchName))
                                {
                                    throw new Exception(string.Format("Receiving Branch Not found for <i>Routing no</i>:<b>{0}</b>", it.ReceivingBankRt));
                                }

                                col++; //2
                                it.TransactionCode = Convert.ToInt32(dr[1].ToString().Trim());
                                col++; //3
                                it.DfiAccountNumber = dr[2].ToString().Trim();
                                if (it.DfiAccountNumber.Length > 17)
                                {
                                    throw new Exception("Receiver A/C no length > 17");
                                }
                                col++; //4
                                it.AmountDr = string.IsNullOrEmpty(dr[3].ToString().Trim()) ? 0D : Convert.ToDouble(dr[3].ToString().Trim());
                                // Counts digits after the decimal point of the parsed amount, with
                                // a comma separator treated as a point; e.g. 100.125 gives 3 and
                                // is rejected, 100.5 gives 1, and 100 has no point and gives 0.
                                var stramt = it.AmountDr.ToString().Replace(',', '.');
                                var decimalContent = stramt.Split('.').Count() <= 1 ? 0 : stramt.Split('.').ToList().ElementAt(1).Length;
                                if (decimalContent > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + stramt);
                                }
                                col++; //5
                                it.AmountCr = string.IsNullOrEmpty(dr[4].ToString().Trim()) ? 0D : Convert.ToDouble(dr[4].ToString().Trim());
                                stramt = it.AmountCr.ToString().Replace(',', '.');
                                decimalContent = stramt.Split('.').Count() <= 1 ? 0 : stramt.Split('.').ToList().ElementAt(1).Length;
                                if (decimalContent > 2)
                                {
                                    throw new Exception("Amount More Than 2 Decimal Places:" + stramt);
                                }
                                #region Limit check
                                // The maker limit is looked up for each row in the selected
                                // currency, but it is only enforced when MakerCheckerLimit is on.
                                // Then debit and credit are each compared on their own against it.
                                decimal Maker = UserLimitValue(ddlCurrency.SelectedItem.Text).MakerLimit;
                                if (Settings.MakerCheckerLimit == true)
                                {
                                    if (it.AmountDr > Convert.ToDouble(Maker) || it.AmountCr > Convert.ToDouble(Maker))
                                    {
                                        throw new Exception("Make Limit Exceeded! Limit: " + Maker + " " + ddlCurrency.SelectedItem.Text);
                                    }
                                }
                                #endregion
                                col++; //6
                                it.ReceiverId = dr[5].ToString().Trim();
                                col++; //7
                                it.ReceiverName = dr[6].ToString().Trim();
                                col++; //8
                                it.PaymentInfo = dr[7].ToString().Trim();
                                col++; //9
                                it.SenderName = (dr[8].ToString().Trim()).subStringOurs(senderName);
                                col++; //10
                                it.SenderAcc = dr[9].ToString().Trim().subStringOurs(senderAccLength);

                                it.AdviceNo = 1;

                                it.Status = (int)Utilities.EDROutStatus.MakerNew;
                                items.Add(it);
                            }
                            catch (Exception ex0)
                            {
                                // A failing row is left out of the list and its message is kept,
                                // so parsing goes on to report every bad row at once.
                                parseErrors += "Row: " + row + " Col: " + col + ": " + ex0.Message + "<br>";
                            }
                        }
                        string dbInsertErrors = "";
                        var maxOutExcel = Convert.ToInt32(Settings.MaxOutExcel);
                        // Counts only rows that parsed without error.
                        if (items.Count <= maxOutExcel)
                        {
                            if (ValidateBatch())
                            {
                                string innerValEx = string.Empty;
                                for (int i = 0; i < items.Count(); i++)
                                {
                                    // Checks each parsed item against the repository, passing the
                                    // payment type label.
                                    var status = this.batchRepo.ValidateEdrOutItem(items[i], lbEftApplicationType.Text, out dbInsertErrors);
                                    if (!status)
                                    {
                                        // Turns the list index back into a sheet row; e.g. with
                                        // fromRow 1 the first item (i = 0) is reported as row 2.
                                        innerValEx += "Row: " + (i + (fromRow + 1)) + ": " + dbInsertErrors + "<br>";
                                    }
                                }
                                // Any parse or validation error rejects the whole file: the
                                // combined messages go to the outer catch.
                                if (!(string.IsNullOrEmpty(parseErrors) && string.IsNullOrEmpty(innerValEx)))
                                {
                                    throw new Exception(parseErrors + innerValEx);
                                }

                                // Reset so the footer sums only the rows of this bind.
                                this.totalDr = this.totalCr = this.count = 0;
                                this.gridviewItems.DataBindShortcut(items);
                                // The list kept here is what ButtonYes_Click turns into a batch.
                                Session["SessionExcelTrList"] = items;
                            }
                        }
                        else
                        {
                            this.showBatchMessage(true, String.Format("Maximum {0} items allowed.", maxOutExcel));
                        }
                    }
                }
                catch (Exception ex)
                {
                    msg = msg + "Error: <br>" + ex.Message;
                    this.showBatchMessage(true, msg);
                    // An empty grid and an empty session list mean that, after any failure,
                    // confirming stops at the "No Items" check.
                    this.gridviewItems.DataBindShortcut(new List<EdrOutExcel>());
                    Session["SessionExcelTrList"] = new List<EdrOutExcel>();
                }
            }
        }

        protected void BtInsertItems_Click(object sender, EventArgs e)
        {
        }

        protected void ButtonYes_Click(object sender, EventArgs e)
        {
            // Header labels and text boxes are checked again because the user can edit them
            // between parsing and confirming.
            if (!this.ValidateBatch())
                return;

            this.showBatchMessage(false, "");

            //storage list
            var items = (List<EdrOutExcel>)Session["SessionExcelTrList"];
            if (items == null || items.Count() < 1)
            {
                this.showBatchMessage(true, "No Items");
                return;
            }

            //create batchObj
            BatchOut batchObj = this.AddBatch();
            if (batchObj == null)
            {
                this.showBatchMessage(true, "Batch Creation Failed.");
                return;
            }
            //add items into batchObj
            string dbErrors = "";
            // The application-level bank dictionary is passed to the repository together with the
            // items.
            var allBanks = (Dictionary<string, BankDetail>)Application["bank_details"];
            bool status = batchRepo.AddItemsToBatch(items, batchObj, this.BranchId, allBanks, out dbErrors);
            if (status)
            {
                // After the items are added, the batch is set to batchStatus, and the make action
                // is logged under the current user.
                status = this.batchRepo.UpdateBatchOutStatus(batchObj.BatchOutId, this.batchStatus, false);
                this.batchRepo.AddLog(batchObj.BatchOutId + "", ActionType.Outward_Make, UserName);

                if (status)
                {
                    // Clearing the list and the session stops the same items from being submitted
                    // twice.
                    items.Clear();
                    Session["SessionExcelTrList"] = null;
                    ClearBatchData();
                    this.gridviewItems.DataBindShortcut(items);
                    this.showBatchMessage(true, "Batch Creation Seccessful. ID = " + batchObj.BatchOutId + ". Batch No: " + batchObj.BatchNumberOut);
                }
            }
            else
            {
                this.showBatchMessage(true, "Batch Creation Failed: " + dbErrors);
            }
        }

        protected void ButtonCustomer_Click(object sender, EventArgs e)
        {
            try
            {
                // Shows the customer details for the company id. A non-numeric id makes long.Parse
                // throw, and that, like any other failure, shows "Error".
                this.showBatchMessage(true, custRepo.GetCustomerDetails(long.Parse(this.tbCompanyId.TrimmedText())));
            }
            catch (Exception ex)
            {
                this.showBatchMessage(true, "Error");
            }
        }

        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            // Data rows come before the footer, so the footer sees the complete totals.
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                EdrOutExcel rowItem = e.Row.DataItem as EdrOutExcel;
                this.totalCr += rowItem.AmountCr;
                this.totalDr += rowItem.AmountDr;
                this.count++;
            }

            if (e.Row.RowType == DataControlRowType.Footer)
            {
                // Cells 3 and 4 must stay the debit and credit columns of the grid; the sums are
                // rounded to 2 places, e.g. 10.005 + 20.1 shows 30.1.
                e.Row.Cells[3].Text = (Math.Round(this.totalDr, 2)) + "";
                e.Row.Cells[4].Text = (Math.Round(this.totalCr, 2)) + "";
                e.Row.Cells[0].Text = "Total: " + this.count;
            }
        }
    }
}
