/*
 * Admin page for role permissions. Pages appear as a checkbox tree of parents and their children,
 * and a dropdown picks an existing role or "Create New Role". Saving turns the checked nodes into
 * a list of page IDs passed to the user repository. Picking a role clears the tree and re-checks
 * the pages already granted to it. An update first removes all the role's pages and then adds the
 * role again with the new list, so the two repository calls must succeed in that order.
 */
using System;
using System.Linq;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System.Collections.Generic;

namespace EFT_Proj.Admin
{
    public partial class RoleManagement : SecuredPage
    {
        private UserRepository userRepository = new UserRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                bindTreeView();
                loadRoleList();

                txtRoleName.Enabled = false;
                showMessage(false, "");
            }
        }

        private void loadRoleList()
        {
            ddlRole.Items.Clear();
            // "-1" means nothing is chosen and "0" means a new role; the change and save handlers
            // test both sentinels, while real roles use their RoleID as value.
            ddlRole.Items.Add(new System.Web.UI.WebControls.ListItem("Select Role", "-1"));
            ddlRole.Items.Add(new System.Web.UI.WebControls.ListItem("Create New Role", "0"));
            ddlRole.DataBindShortcut(userRepository.GetRoles(), "RoleName", "RoleID");
        }
        
        private void bindTreeView()
        {
            // The page repository reuses the user repository's context, so both read through one
            // DB instance.
            PageRepository _pageRepository = new PageRepository
            {
                DB = userRepository.DB
            };

            // The tree has two levels: each parent from GetParentPages, with the pages in its
            // PageE1 collection as children.
            List<PageE> _parents = _pageRepository.GetParentPages();

            foreach (PageE _p in _parents)
            {
                // SelectAction None keeps a click on a node's text from selecting the node.
                System.Web.UI.WebControls.TreeNode _parentNode = new System.Web.UI.WebControls.TreeNode
                {
                    Text = _p.PageName,
                    Value = _p.PageID.ToString(),
                    SelectAction = System.Web.UI.WebControls.TreeNodeSelectAction.None
                };
            
                TreeView1.Nodes.Add(_parentNode);

                foreach (PageE _c in _p.PageE1)
                {
                    System.Web.UI.WebControls.TreeNode _childNode = new System.Web.UI.WebControls.TreeNode
                    {
                        Text = _c.PageName,
                        Value = _c.PageID.ToString(),
                        SelectAction = System.Web.UI.WebControls.TreeNodeSelectAction.None
                    };
                    _parentNode.ChildNodes.Add(_childNode);
                }
            }
            TreeView1.ExpandAll();
        }

        protected void ddlRole_SelectedIndexChanged(object sender, EventArgs e)
        {
            showMessage(false, "");

            // The name box is editable only for a new role; for an existing role it shows the
            // role's name, and for either sentinel it is blank.
            txtRoleName.Enabled = ddlRole.SelectedValue == "0" ? true : false;
            txtRoleName.Text = (ddlRole.SelectedValue == "0" || ddlRole.SelectedValue == "-1") ? "" : ddlRole.SelectedItem.Text;
            // All checks are cleared first, so a previous role's selection never carries over,
            // even when returning early for "-1" or "0".
            clearCheckbox();
            if (ddlRole.SelectedValue == "-1")
            {
                return;
            }
            else if (ddlRole.SelectedValue == "0")
            {
                return;
            }
            else
            {
                // Get those pages that are checked 
                List<int> _checkedIDs = userRepository.GetPageIDsInRole(int.Parse(ddlRole.SelectedValue));
               

                // Any node, parent or child, whose ID is in the role's list is checked; for
                // example, IDs [2, 4] check child 2 and parent 4.
                foreach (System.Web.UI.WebControls.TreeNode _node in TreeView1.Nodes)
                {
                    if (_checkedIDs.Contains(System.Convert.ToInt32(_node.Value)))
                    {
                        _node.Checked = true;
                    }
                    foreach (System.Web.UI.WebControls.TreeNode _child in _node.ChildNodes)
                    {
                        if (_checkedIDs.Contains(System.Convert.ToInt32(_child.Value)))
                        {
                            _child.Checked = true;
                        }
                    }
                }
                return;
            }
        }

        protected void btnAdd_Click(object sender, EventArgs e)
        {
            showMessage(false, "");
            if (ddlRole.SelectedValue == "-1")
            {
                return;
            }
            // A checked parent counts only when it has no children; otherwise only its checked
            // children are saved. For parent 1 with children 2 and 3, plus childless parent 4,
            // checking 1, 3 and 4 yields [3, 4].
            List<int> _toAdd = new List<int>();
            foreach (System.Web.UI.WebControls.TreeNode  _node in TreeView1.Nodes)
            {
                if (_node.Checked)
                {
                    if (_node.ChildNodes.Count == 0)
                    {
                        _toAdd.Add(System.Convert.ToInt32(_node.Value));
                    }
                }
                foreach (System.Web.UI.WebControls.TreeNode _child in _node.ChildNodes)
                {
                    if (_child.Checked)
                    {
                        _toAdd.Add(System.Convert.ToInt32(_child.Value));
                    }
                }
            }

            // With nothing checked, the click does nothing and shows no message.
            if (_toAdd.Count() < 1)
            {
                return;
            }

            // A new role is added under the typed name, and a message appears only when AddRole
            // returns true.
            if (ddlRole.SelectedValue == "0")
            {
                // this is a new role to add
                if (userRepository.AddRole(txtRoleName.Text, _toAdd))
                {
                    showMessage(true, txtRoleName.Text + " Role added.");
                }
            }
            else
            {
                // update 
                bool _removed = userRepository.removePagesOfRole(int.Parse(ddlRole.SelectedValue));
                // AddRole runs only after removePagesOfRole succeeds; the role is re-added under
                // the name in txtRoleName with the new page list, and each step's failure has its
                // own message.
                if (_removed)
                {
                    _removed = userRepository.AddRole(txtRoleName.Text,_toAdd);
                    if (_removed)
                    {
                        showMessage(true, txtRoleName.Text + " Role updated.");
                    }
                    else
                    {
                        showMessage(true, txtRoleName.Text + " Role update failed.");
                    }
                }
                else{
                    showMessage(true, txtRoleName.Text + " Update Failed (delete).");
                }


            }
            // Rebuilding the list resets the dropdown to "Select Role", while the tree keeps its
            // checks until another role is picked.
            loadRoleList();
        }

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;

        }

        protected void btnClear_Click(object sender, EventArgs e)
        {

        }

        private void clearCheckbox()
        {
            foreach (System.Web.UI.WebControls.TreeNode _node in TreeView1.Nodes)
            {
                _node.Checked = false;
                //clear the children 
                foreach (System.Web.UI.WebControls.TreeNode _child in _node.ChildNodes)
                {
                    _child.Checked = false;
                }
            }
        }

        /// <summary>
        /// Puts the form back to "Select Role" with an empty name and no checks.
        /// </summary>
        private void clearInputFields()
        {
            ddlRole.SelectedIndex = 0;
            txtRoleName.Text = "";
            clearCheckbox();

        }

        // pageID is the database value of the page saved
        private void MarkCheckbox(System.Web.UI.WebControls.TreeView treeview, int pageID)
        {
            
            // Searches up to three levels, checks the first node whose ID equals pageID, then
            // stops. At the top two levels only leaf nodes can match, while grandchildren match
            // regardless. Every visited Value must parse as an integer.
            foreach (System.Web.UI.WebControls.TreeNode _node in treeview.Nodes)
            {
                if (_node.ChildNodes.Count == 0 && System.Convert.ToInt32(_node.Value) == pageID)
                {
                    _node.Checked = true;
                    return;
                }

                foreach (System.Web.UI.WebControls.TreeNode _child in _node.ChildNodes)
                {
                    if (_child.ChildNodes.Count == 0 && System.Convert.ToInt32(_child.Value) == pageID)
                    {
                        _child.Checked = true;
                        return;
                    }

                    foreach (System.Web.UI.WebControls.TreeNode _grandChild in _child.ChildNodes)
                    {
                        if (System.Convert.ToInt32(_grandChild.Value) == pageID)
                        {
                            _grandChild.Checked = true;
                            return;
                        }
                    }
                }
            }
            
        }

        protected void TreeView1_SelectedNodeChanged(object sender, EventArgs e)
        {
        }
        protected void TreeView1_TreeNodeCheckChanged(object sender, System.Web.UI.WebControls.TreeNodeEventArgs e)
        {
            System.Web.UI.WebControls.TreeNode _cNode = TreeView1.SelectedNode;
            System.Web.UI.WebControls.TreeNode _pNode = TreeView1.SelectedNode.Parent;
        }

        
    }
}
