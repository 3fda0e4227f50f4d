/*
 * Lets a user look up, create and edit customers of a branch. On first load the branch list is
 * filled according to the session role, headed by a "Select Branch" entry whose value 0 blocks
 * searching and saving. Searching binds FindCustomer results to the grid. Selecting a grid row
 * loads that customer into the edit fields and its id into LabelID. Saving passes that id, or 0
 * when the label is empty, with the form values to AddUpdateCustomer. BranchRepo shares the
 * customer repository's database context.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Profile
{
    public class CustomerPage : SecuredPage
    {
        private BranchRepo brRepo;

        protected DropDownList DropDownListBranch;
        protected TextBox TextBoxFindName;
        protected TextBox TextBoxFindID;
        protected Button ButtonGetUser;
        protected GridView gridviewActive;
        protected TextBox TextBoxName;
        protected Label LabelID;
        protected TextBox TextBoxLimit;
        protected TextBox TextBoxContact;
        protected TextBox TextBoxAddress;
        protected Button btnAddUser;
        protected Button btnClear;
        protected Panel PanelError;
        protected Label labelError;

        private readonly CustomerRepository custRepository = new CustomerRepository();

        protected CustomerPage()
        {
            brRepo = new BranchRepo() { DB = custRepository.DB };
        }
        private void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                loadBranches();
                showMessage(false, "");
            }
        }

        private void loadBranches()
        {
            this.DropDownListBranch.Items.Clear();
            this.DropDownListBranch.Items.Add(new ListItem("Select Branch", "0"));

            // Roles starting with "admin" get the branches from GetOwnActiveBranches, shown by
            // BranchName with BranchId as value. Any other role sees only the branch stored in its
            // session.
            if (Session["user_role"].ToString().StartsWith("admin"))
            {
                DropDownListBranch.DataBindShortcut(brRepo.GetOwnActiveBranches(), "BranchName", "BranchId");
            }
            else
            {
                this.DropDownListBranch.Items.Add(new ListItem(Session["branch_name"].ToString(),
                Session["branch_id"].ToString()));
            }
        }

        private void showMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        protected void btnAddUser_Click(object sender, EventArgs e)
        {
            this.AddUpdateCustomer();
        }

        private void AddUpdateCustomer()
        {
            // Checks run in this order and stop at the first failure: name present, name length,
            // numeric limit, branch chosen.
            if (string.IsNullOrWhiteSpace(TextBoxName.Text.Trim()))
            {
                showMessage(true, "Name or Address Empty.");
                return;
            }
            else if (TextBoxName.Text.Length > 16)
            {
                showMessage(true, "Max Name Length 16 Chars.");
                return;
            }

            double limit = 0;
            try
            {
                // An empty or non-numeric limit throws and is reported as "Limit Error.", so a
                // limit must be entered.
                limit = Convert.ToDouble(TextBoxLimit.TrimmedText());
            }
            catch
            {
                showMessage(true, "Limit Error.");
                return;
            }

            if (DropDownListBranch.SelectedValue == "0")
            {
                this.showMessage(true, "Select A Branch.");
                return;
            }

            long accId;
            try
            {
                // LabelID is empty before any grid selection and after Clear. The failed
                // conversion then makes the id 0.
                accId = Convert.ToInt64(LabelID.Text);
            }
            catch
            {
                accId = 0;
            }
            bool status = custRepository
                .AddUpdateCustomer(accId,
                TextBoxName.TrimmedText(),
                TextBoxContact.TrimmedText(),
                TextBoxAddress.TrimmedText(),
                limit, long.Parse(DropDownListBranch.SelectedValue));

            if (status)
            {
                // The name is read here, before Clear empties the form.
                showMessage(true, TextBoxName.Text + " Customer created / updated.");
                Clear();
            }
            else
            {
                showMessage(true, "User creation/update failed.");
            }
        }

        private void Clear()
        {
            // Chained assignment sets all five controls to empty, LabelID included, so the next
            // save passes id 0.
            this.TextBoxLimit.Text = this.TextBoxName.Text =
              this.TextBoxContact.Text = this.TextBoxAddress.Text = this.LabelID.Text = "";
        }

        protected void ButtonGetUser_Click(object sender, EventArgs e)
        {
            try
            {
                // Either the ID or the name is enough. Both are passed trimmed, with the selected
                // branch.
                if (string.IsNullOrWhiteSpace(TextBoxFindID.Text.Trim()) && string.IsNullOrWhiteSpace(TextBoxFindName.Text.Trim()))
                {
                    showMessage(true, "Field Empty.");
                    return;
                }

                if (DropDownListBranch.SelectedValue == "0")
                {
                    this.showMessage(true, "Select A Branch.");
                    return;
                }

                gridviewActive.DataBindShortcut(custRepository.FindCustomer(TextBoxFindID.TrimmedText(), TextBoxFindName.TrimmedText(), long.Parse(DropDownListBranch.SelectedValue)));
            }
            catch (Exception ex)
            {
                showMessage(true, ex.Message);
            }
        }

        protected void gridviewActive_SelectedIndexChanging(object sender, GridViewSelectEventArgs e)
        {
            // Exceptions are ignored: a failure leaves the fields filled only as far as the code
            // got, with no message shown.
            try
            {
                GridViewRow gvr = gridviewActive.Rows[e.NewSelectedIndex];
                // The grid template must hold a HiddenField named hdCustomerId carrying the
                // customer id.
                HiddenField hid = (HiddenField)gvr.FindControl("hdCustomerId");
                long accid = Convert.ToInt64(hid.Value);
                var cust = custRepository.GetCustomerByID(accid);
                TextBoxName.Text = cust.Name;
                TextBoxAddress.Text = cust.Address;
                TextBoxContact.Text = cust.Contact;
                // Setting LabelID makes the next save pass this customer's id.
                LabelID.Text = cust.Customer_Id.ToString();
                TextBoxLimit.Text = cust.Limit_Send.ToString();
            }
            catch
            { }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            Clear();
        }
    }
}
