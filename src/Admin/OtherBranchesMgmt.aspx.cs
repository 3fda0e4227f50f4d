/*
 * Admin page for maintaining bank and branch reference data. It lists banks in a dropdown and
 * shows the chosen bank's branches in a grid. It adds single branches or new banks after an
 * optional routing check-digit test, and computes a check digit on request. It also bulk-imports
 * branches from an uploaded Excel sheet, and reports branches from an Access file without saving
 * them. Each handler reports through one of three panel/label pairs, each set by its own
 * showMessage variant. Both repositories share one DB context, so the bulk import adds and saves
 * through branchRepository.DB directly.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using Excel;
using EFT_Proj.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Web;

namespace EFT_Proj.Admin
{
    public partial class OtherBranchesMgmt : SecuredPage
    {
        /// <summary>
        /// Owns the DB context; the constructor wires settingsRepo to this same context.
        /// </summary>
        private BranchRepo branchRepository = new BranchRepo();
        private SettingsRepository settingsRepo;

        protected OtherBranchesMgmt()
        {
            // Assigning branchRepository.DB means settings lookups and branch writes go through
            // one context instead of two independent ones.
            settingsRepo = new SettingsRepository()
            {
                DB = branchRepository.DB
            };
        }
        

        private void Page_Load(object sender, EventArgs e)
        {
            // The dropdown and message panels are built only on the first request; rebuilding them
            // on postback would clear the items and lose the selected bank.
            if (!IsPostBack)
            {
                loadBanks();
                showMessage(false, "");
                showMessageNewBank(false, "");
                showMessageAllBranch(false, "");
            }
        }

        private void loadBanks()
        {
            DropDownListBank.Items.Clear();
            // Value "0" is the "no bank" sentinel tested by loadBranches and btnAddRt; real
            // entries use the bank code as value and "name - code" as text.
            DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem("Select a Bank", "0"));

            foreach (Bank _b in branchRepository.GetAllBanks())
            {
                DropDownListBank.Items.Add(new System.Web.UI.WebControls.ListItem(_b.BankName + " - " + _b.BankCode, _b.BankCode));
            }
            DropDownListBank.DataBind();
        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
        private void showMessageNewBank(bool isVisible, string message)
        {
            PanelNewBank.Visible = isVisible;
            labelNewBank.Text = message;
        }
        private void showMessageAllBranch(bool isVisible, string message)
        {
            PanelErrorAllBr.Visible = isVisible;
            labelErrorAllBr.Text = message;
        }

        protected void gridviewActive_SelectedIndexChanging(object sender, System.Web.UI.WebControls.GridViewSelectEventArgs e)
        {
        }

        protected void ButtonGetBranches_Click(object sender, EventArgs e)
        {
            loadBranches();
        }

        /// <summary>
        /// Binds the grid for whatever is selected, including the "0" placeholder, before the
        /// header label is set. For example, bank "First" with code "010" and 12 branches gives
        /// "Branches of First - 010 : 010 (12)".
        /// </summary>
        private void loadBranches()
        {
            IEnumerable<OtherBranch> _branchList = branchRepository.GetBranchesByBank(DropDownListBank.SelectedValue);
            gridviewActive.DataSource = _branchList;
            gridviewActive.DataBind();

            if (DropDownListBank.SelectedValue == "0")
            {
                LabelBank.Text = "Select A Bank";
                return;
            }
            else
            {
                LabelBank.Text = "Branches of " + DropDownListBank.SelectedItem.Text + " : " + DropDownListBank.SelectedValue + " (" + _branchList.Count() + ")";
            }
        }

        protected void btnAddRt_Click(object sender, EventArgs e)
        {
            if (DropDownListBank.SelectedValue == "0")
            {
                showMessage(true, "Select A Bank.");
                return;
            }
            string _routing = txtRoutingNo.Text.Trim();
            // A routing number must be exactly nine characters after trimming, so "12345678" is
            // rejected here before any check-digit test.
            if (string.IsNullOrEmpty(_routing) || string.IsNullOrEmpty(txtName.Text.Trim()) || _routing.Length != 9)
            {
                showMessage(true, "Invalid Name or Routing Number.");
                return;
            }

            // Check validity
            if (CheckBoxValidate.Checked && !DALUtilities.VerifyCheckDigit(_routing))
            {
                showMessage(true, "Routing Number Verification Failed.");
                return;
            }

            // The repository returns its own status text, which is shown as-is; the grid is then
            // reloaded and the inputs cleared either way.
            string _result = branchRepository.AddOtherBranch(txtName.Text.Trim(), txtRoutingNo.Text.Trim(), DropDownListBank.SelectedValue);
            showMessage(true, _result);
            loadBranches();
            txtRoutingNo.Text = "";
            txtName.Text = "";
        }

        protected void ButtonCalculate_Click(object sender, EventArgs e)
        {
            // Replaces the box with the subStringOurs(8) result of the trimmed input, followed by
            // the check digit DALUtilities.CalculateCheckDigit derives from that same value.
            TextBoxCalculate.Text = TextBoxCalculate.Text.Trim().subStringOurs(8) + DALUtilities.CalculateCheckDigit(TextBoxCalculate.Text.Trim().subStringOurs(8));
        }

        protected void ButtonNewBank_Click(object sender, EventArgs e)
        {
            string _name = txtNewBankName.Text.Trim();
            string _short = txtNewBankShort.Text.Trim();
            string _routing = txtNewBankRTNo.Text.Trim();

            // Only blank fields are rejected here; unlike the branch form, the routing number's
            // length is not checked.
            if (string.IsNullOrEmpty(_name) || string.IsNullOrEmpty(_short) || string.IsNullOrEmpty(_routing))
            {
                showMessageNewBank(true, "Field Blank");
                return;
            }

            // Check validity
            if (CheckBoxValidate.Checked && !DALUtilities.VerifyCheckDigit(_routing))
            {
                showMessageNewBank(true, "Routing Number Verification Failed.");
                return;
            }

            // loadBanks rebuilds the dropdown so a newly added bank appears at once, which also
            // resets the selection to the placeholder.
            string _results = branchRepository.AddNewBank(_name, _short, _routing);
            showMessageNewBank(true, _results);
            loadBanks();
        }

        protected void btParseXlsFile_Click(object sender, EventArgs e)
        {
            
            string _in = "";
            string _out = "";
            string _digest = "";

            // getLocalPaths fills the three paths by reference; when it returns false the click
            // ends with no message shown.
            if (!settingsRepo.getLocalPaths(ref _in, ref _out, ref _digest))
            {
                return; // we aint got nothing today
            }
            // Uploads are written to the temp folder under the input path and then read back from
            // disk.
            string _temp = System.IO.Path.Combine(_in, DALSettings.PATH_out_temp);

            if (FileUploadExcel.HasFile)
            {
                try
                {
                    // The file is saved before its extension is checked, so an .mdb upload is
                    // still written to disk but then skipped with no message.
                    FileUploadExcel.SaveAs(System.IO.Path.Combine(_temp, FileUploadExcel.FileName));

                    string _mdbFile = System.IO.Path.Combine(_temp, FileUploadExcel.FileName);
                    if (!_mdbFile.ToLower().EndsWith("mdb"))
                    {
                        System.Data.DataSet dataset;
                        // CreateBinaryReader reads the binary .xls format; the whole workbook is
                        // loaded into a DataSet and only its first table is used.
                        using (System.IO.FileStream stream = System.IO.File.Open(_mdbFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                        using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
                        {
                            dataset = excelReader.AsDataSet();
                        }
                        var table = dataset.Tables[0];
                        List<OtherBranch> _newBranches = new List<OtherBranch>();
                        // Existing branches are loaded once into memory, so each row's duplicate
                        // test is a list scan rather than a query.
                        List<OtherBranch> _existingBranches = branchRepository.DB.OtherBranches.ToList();
                        // Row 0 is treated as a header and skipped; column 1 holds the branch name
                        // and column 2 the routing number.
                        int _firstrow = 1;
                        int _fieldposition = 1;
                        string _bankName = "";


                        // Read all in...
                        for (int i = _firstrow; i < table.Rows.Count; i++)
                        {
                            var row = table.Rows[i];

                            // Rows with a blank name cell are ignored entirely, even if they carry
                            // a routing number.
                            if (!string.IsNullOrWhiteSpace(row[_fieldposition].ToString()))
                            {
                                // Numeric cells lose leading zeros, so the routing number is
                                // left-padded to nine digits: 12345678 becomes "012345678", and
                                // its first three characters, "012", become BankCodeFK.
                                string _routingNumber = string.IsNullOrWhiteSpace(row[_fieldposition + 1].ToString()) ? "" : row[_fieldposition + 1].ToString().PadLeft(9,'0');
                                // Only the first data row names the batch in the final message,
                                // and only when its name cell is non-blank.
                                if (i == _firstrow) // remember the first one
                                {
                                    _bankName = row[_fieldposition].ToString() + " - " + _routingNumber;
                                }
                                // Duplicates are checked only against rows already in the
                                // database, not against earlier rows of the same sheet.
                                bool _exists = _existingBranches.Any(b => b.RoutingNo == _routingNumber);
                                if (!_exists && !string.IsNullOrWhiteSpace(_routingNumber))
                                {
                                    _newBranches.Add(new OtherBranch
                                    {
                                        BankCodeFK = _routingNumber.Substring(0, 3),
                                        BranchName = row[_fieldposition].ToString(),
                                        RoutingNo = _routingNumber
                                    });
                                }
                            }
                        }

                        // insert 
                        foreach (OtherBranch _b in _newBranches)
                        {
                            branchRepository.DB.OtherBranches.Add(_b);
                        }
                        // A single SaveChanges commits every new branch together; an exception
                        // here is reported through the catch below.
                        branchRepository.DB.SaveChanges();

                        // The total is table.Rows.Count, which includes the skipped header row: a
                        // 50-row sheet reports "out of 50" for 49 data rows.
                        showMessageAllBranch(true, _newBranches.Count + " Branches Added out of " + table.Rows.Count + " Start: " + _bankName);
                    }
                }
                catch (Exception _e1)
                {
                    // The inner exception message is appended directly after the outer one, with
                    // no separator.
                    showMessageAllBranch(true, _e1.Message + ((_e1.InnerException == null) ? "" : _e1.InnerException.Message));
                }
            }
        }

        protected void btReadXlsFile_Click(object sender, EventArgs e)
        {
            // List the branches from the Excel sheet. takes too long ...used for checking names. 

            string _in = "";
            string _out = "";
            string _digest = "";

            if (!settingsRepo.getLocalPaths(ref _in, ref _out, ref _digest))
            {
                return; // we aint got nothing today
            }
            string _temp = System.IO.Path.Combine(_in, DALSettings.PATH_out_temp);

            if (FileUploadExcel.HasFile)
            {
                try
                {
                    FileUploadExcel.SaveAs(System.IO.Path.Combine(_temp, FileUploadExcel.FileName));

                    string _mdbFile = System.IO.Path.Combine(_temp, FileUploadExcel.FileName);
                    System.Data.DataSet dataset;
                    using (System.IO.FileStream stream = System.IO.File.Open(_mdbFile, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                    using (IExcelDataReader excelReader = ExcelReaderFactory.CreateBinaryReader(stream))
                    {
                        dataset = excelReader.AsDataSet();
                    }
                    var table = dataset.Tables[0];

                    // Matching here is against the Branch set, not OtherBranches, comparing the
                    // combined "name - routing" string to BranchName while ignoring case.
                    List<Branch> _existingBranches = branchRepository.DB.Branches.ToList();

                    int _firstrow = 1;
                    int _fieldposition = 1;
                    List<string> _filerows = new List<string>();

                    // Read all in...
                    int i;
                    for (i = _firstrow; i < table.Rows.Count; i++)
                    {
                        var row = table.Rows[i];
                        if (!string.IsNullOrWhiteSpace(row[_fieldposition].ToString()))
                        {
                            // Builds the "name - routing" shape the comparison expects; a blank
                            // routing cell still yields an entry ending in nine zeros.
                            _filerows.Add(row[_fieldposition] + " - " + row[_fieldposition + 1].ToString().PadLeft(9, '0'));
                        }
                    }
                    int _match = 0;
                    foreach (string _s in _filerows)
                    {
                        if (_existingBranches.Any(b => b.BranchName.ToLower().Equals(_s.ToLower())))
                        {
                            _match++;
                        }
                    }
                    // Reports the count of non-blank rows, a line break, then how many matched;
                    // nothing is written to the database.
                    showMessageAllBranch(true, _filerows.Count + " Branches \r\n" + _match);
                }
                catch (Exception _e1)
                {
                    showMessageAllBranch(true, _e1.Message + ((_e1.InnerException == null) ? "" : _e1.InnerException.Message));
                }
            }
        }

        // Read all branches stored in the access file
        private void LoadBranchedFromMDB(string filename)
        {

            // The Jet 4.0 OLE DB provider opens Access .mdb files; the path is concatenated into
            // the connection string as given.
            string provider = "Provider=Microsoft.JET.OLEDB.4.0;data source=" + filename;

            OleDbConnection connection = new OleDbConnection(provider);
            connection.Open();
            System.Data.DataSet dataSet = new System.Data.DataSet();
            // Only the branch-number and name columns of BANK_BRANCH are read, and the connection
            // is closed before any comparison.
            OleDbDataAdapter adapter = new OleDbDataAdapter("SELECT Ac_Branch, Branch_Name FROM BANK_BRANCH", connection);
            adapter.Fill(dataSet);
            connection.Close();


            List<OtherBranch> _newBranches = new List<OtherBranch>();
            List<OtherBranch> _existingBranches = branchRepository.DB.OtherBranches.ToList();

            System.Data.DataTable _dt = dataSet.Tables[0];
            foreach (System.Data.DataRow _r in _dt.Rows)
            {
                string _RT = _r["Ac_Branch"].ToString();
                // No padding is applied here, so a row matches only when its Ac_Branch text equals
                // RoutingNo exactly.
                var _exists = _existingBranches.Where(b => b.RoutingNo == _RT).FirstOrDefault();
                if (_exists == null && !string.IsNullOrWhiteSpace(_RT))
                {
                    _newBranches.Add(new OtherBranch
                    {
                        BankCodeFK = _RT.Substring(0, 3),
                        BranchName = _r["Branch_Name"].ToString(),
                        RoutingNo = _RT
                    });
                }
            }

            // The new-branch list is only formatted into the message, as "code,name,routing::" per
            // entry; it is not added to the context or saved.
            string _results = "";
            foreach (OtherBranch _b in _newBranches)
            {
                _results += _b.BankCodeFK + "," + _b.BranchName + "," + _b.RoutingNo + "::";
            }
            // The message contains a <br> tag, so it relies on the label rendering HTML.
            showMessageAllBranch(true, "DB: " + _existingBranches.Count + " File: " + _dt.Rows.Count + " > " + _newBranches.Count + " Branches Added.<br><br>" + _results);
        }


        protected void ButtonMDB_Click(object sender, EventArgs e)
        {
            // MapPath("~") gives the application root on disk, and the Access file is read from
            // media/BankDB.mdb beneath it.
            string _mdbFile = HttpContext.Current.Server.MapPath("~");
            LoadBranchedFromMDB(_mdbFile + "/media/BankDB.mdb");
        }

        protected void ButtonExcel_Click(object sender, EventArgs e)
        {

        }

        private void LoadBranchedFromExcel(string filename)
        {


        }



    }
}
