/*
 * Stores the CBS Inputer and Authorizer passwords as settings. Each handler takes a password
 * entered in two parts, trims and joins them, and AES-encrypts the result with the DALSettings key
 * and IV. It then Base64-encodes the bytes and writes them under the matching setting name,
 * inserting the setting if it does not exist.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;

namespace EFT_Proj.Admin
{
    public partial class CBSSetting : SecuredPage
    {

        SettingsRepository settingRepo = new SettingsRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                messagePnl.Visible = false;
                messageLbl.Text = "";
            }
        }

        protected void InputerPassBtn_Click(object sender, EventArgs e)
        {
            string part1 = InputerPass1.Text.Trim();
            string part2 = InputerPass2.Text.Trim();

            // Both parts are required; a blank part stops the handler before anything is stored.
            if(string.IsNullOrEmpty(part1) || string.IsNullOrEmpty(part2))
            {
                messageLbl.Text = "Any part of the Inputer password can't be empty.";
                messagePnl.Visible = true;
                return;
            }

            // The parts are joined in order, e.g. ab and cd are encrypted as abcd.
            byte[] bytes = AESEncrypter.Encrypt(part1 + part2, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
            // Base64 turns the ciphertext into text that fits a string setting.
            string outputStr = Convert.ToBase64String(bytes);

            settingRepo.SetSettingsValueInsertIfNameNotExists(DALSettings.CBS_Inputer_Pass, outputStr);

            messagePnl.Visible = true;
            messageLbl.Text = "Inputer password successfully updated.";
        }

        protected void AuthorizerPassBtn_Click(object sender, EventArgs e)
        {
            string part1 = AuthorizerPass1.Text.Trim();
            string part2 = AuthorizerPass2.Text.Trim();

            if(string.IsNullOrEmpty(part1) || string.IsNullOrEmpty(part2))
            {
                messageLbl.Text = "Any part of the Authorizer password can't be empty.";
                messagePnl.Visible = true;
                return;
            }

            // Same steps as the Inputer handler, stored under CBS_Authorizer_Pass.
            byte[] bytes = AESEncrypter.Encrypt(part1 + part2, DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV);
            string outputStr = Convert.ToBase64String(bytes);

            settingRepo.SetSettingsValueInsertIfNameNotExists(DALSettings.CBS_Authorizer_Pass, outputStr);

            messagePnl.Visible = true;
            messageLbl.Text = "Authorizer password successfully updated.";
        }
    }
}
