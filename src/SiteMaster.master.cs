/*
 * Builds the shared page frame on each load. The user and message repositories are given the page
 * repository's DB object, so all three share it. The handler shows the bank name and a welcome
 * line taken from session values, then renders the menu for the user's role. Any exception along
 * this path sends the browser to the login page, and that includes a missing session value.
 * GetMessages depends on the message repository that Page_Load assigns.
 */
using EFT_Proj.DAL.Entities;
using System;
using System.Web.UI;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.Web.UI.HtmlControls;
using System.Linq;

namespace EFT_Proj
{
    public partial class SiteMaster : MasterPage {
        private UserRepository userRepository;
        private MessageRepository messageRepository;
        private PageRepository pageRepository = new PageRepository();

        protected void Page_Load(object sender, EventArgs e) {
            try {
                userRepository = new UserRepository { DB = pageRepository.DB };
                messageRepository = new MessageRepository { DB = pageRepository.DB };
                labelBankName.Text = Settings.OwnBankName;
    
                // Unboxing a null session entry throws, so a request with no logged-in user ends
                // in the catch and is redirected.
                long userID = (long) Session["user_id"];
                string userFullName = (string)Session["user_full_name"];
                // Missing branch values join as empty text, and "Main" with "1001" gives "Main [
                // 1001 ]".
                string branchNameWithRT = (string) Session["branch_name"] + " [ " +(string) Session["branch_rt"] + " ]";

                if (userID != 0)
                {
                    lblwelcome.Visible = true;
                    lblwelcome.Text = "Welcome! "+ userFullName +" : "+branchNameWithRT;
                }else
                {
                    lblwelcome.Visible = false;
                }

                Role lastLoginRole = userRepository.getRoleByUserID(userID);
                DefaultRenderMenu(lastLoginRole.RoleID);
            }catch
            {
                Response.Redirect("/Login.aspx");
            }

        }
        private void DefaultRenderMenu(int roleID)
        {
            // A menu string already cached in session is used as it is; otherwise the menu is
            // built from the role ID and the home link.
            if (Session["menu"] == null)
            {
                menu.InnerHtml = pageRepository.menuBuilderCaldevio(roleID,Settings.HomePageLink);
            }
            else
            {
                menu.InnerHtml = Session["menu"] as string;
            }
        }

        /// <summary>
        /// Must run after Page_Load has assigned messageRepository. Both date bounds are today, and
        /// messages are joined with a bar, so "A" and "B" become "A|B".
        /// </summary>
        public string GetMessages() {
            long branch_id= (long)Session["branch_id"];
            var messages = messageRepository.readAllCurrentMessage(branch_id, DateTime.Now.Date, DateTime.Now.Date);
            return string.Join("|", messages.Select( a=> a.Message));
        }
    }
}
