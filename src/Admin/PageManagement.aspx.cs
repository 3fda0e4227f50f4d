/*
 * Admin page for the navigation page list. A grid shows all pages, selecting a row loads that page
 * into the form for editing, and the same form adds new pages under an optional parent. A hidden
 * field holds the selected page's ID between postbacks. Whichever button is visible, Add or Edit,
 * shows which mode the form is in.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using System;
using EFT_Proj.Utilities;

namespace EFT_Proj.Admin
{
    public partial class PageManagement : SecuredPage
    {
        private PageRepository pageRepository = new PageRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                ddlParentPages.Items.Clear();
                // Value "0" means the new page is created at top level with no parent.
                ddlParentPages.Items.Add(new System.Web.UI.WebControls.ListItem("Create As Parent", "0"));
                ddlParentPages.DataBindShortcut(pageRepository.GetParentPages(), "PageName", "PageID");

                LoadPages();

                ShowMessage(false, "");
                ShowAddUpdate(true, false);
            }
        }

        private void ShowAddUpdate(bool _add, bool _edit)
        {
            btnAdd.Visible = _add;
            btnEdit.Visible = _edit;
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        private void LoadPages()
        {
            gvPageList.DataSource = pageRepository.GetPageInfos();
            gvPageList.DataBind();
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            try
            {
                ShowMessage(false, "");
                // The two "-" arguments are fixed filler values; if txtOrder is not an integer,
                // int.Parse throws and the catch shows it as an add error.
                pageRepository.AddPage(txtName.Text, txtLink.Text,
                    "-", "-",
                    System.Convert.ToInt32(ddlParentPages.SelectedValue),
                    int.Parse(txtOrder.Text));

                LoadPages();
                ClearFields();
                ShowMessage(true, "Add: Successful.");

            }
            catch (Exception _e1)
            {
                ShowMessage(true, "Add: Error-> " + _e1.Message);
            }
        }

        protected void btnEdit_Click(object sender, EventArgs e)
        {
            try
            {
                ShowMessage(false, "");
                // The page to update comes from hfSelectedPageID; if that is empty,
                // Convert.ToInt64 throws and the error is shown instead.
                pageRepository.SavePage(System.Convert.ToInt64(hfSelectedPageID.Value),
                    txtName.Text, txtLink.Text,
                    "-", "-",
                    System.Convert.ToInt32(ddlParentPages.SelectedValue),
                    int.Parse(txtOrder.Text));
                LoadPages();
                ClearFields();
                ShowMessage(true, "Edit: Successful.");

            }
            catch (Exception _e1)
            {
                ShowMessage(true, "Edit: Error-> " + _e1.Message);
            }
        }

        protected void btnClear_Click(object sender, EventArgs e)
        {
            ClearFields();
        }

        /// <summary>
        /// Returns the form to add mode and clears the stored page ID, so no stale selection
        /// remains.
        /// </summary>
        private void ClearFields()
        {
            ddlParentPages.SelectedIndex = 0;
            txtName.Text = "";
            txtLink.Text = "";
            txtOrder.Text = "";
            hfSelectedPageID.Value = "";
            ShowAddUpdate(true, false);
        }

        protected void gvPageList_RowDeleting(object sender, System.Web.UI.WebControls.GridViewDeleteEventArgs e)
        {
        }

        protected void gvPageList_SelectedIndexChanging(object sender, System.Web.UI.WebControls.GridViewSelectEventArgs e)
        {
            try
            {
                System.Web.UI.WebControls.GridViewRow _row = gvPageList.Rows[e.NewSelectedIndex];
                // Each grid row carries its page ID in a hidden field named hdPageID, which drives
                // both the stored selection and the lookup.
                System.Web.UI.WebControls.HiddenField rowLabel = (System.Web.UI.WebControls.HiddenField)_row.FindControl("hdPageID");
                Int64 pageID = System.Convert.ToInt64(rowLabel.Value);

                hfSelectedPageID.Value = "" + pageID;

                PageE _page = pageRepository.GetPageByPageID(pageID);

                txtName.Text = _page.PageName;
                txtLink.Text = _page.PageLink;
                // txtOrder is filled from the page's Type value, showing "0" when it is null.
                txtOrder.Text = _page.Type == null ? "0" : "" + _page.Type.Value;
                ddlParentPages.DropdownSelect(_page.ParentPageID.ToString(), "");

                // Only Edit is visible after a selection; any exception in this handler is
                // swallowed, so a failed load shows no message.
                ShowAddUpdate(false, true);
            }
            catch
            {

            }
        }
    }
}
