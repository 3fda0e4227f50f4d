/*
 * Admin page code-behind that reads and writes stored settings: FTP connection parameters, a
 * notice text with its posted state, a branch-user make switch and two HH:mm cut-off times. On the
 * first load every group is read from the settings repository into the controls. After that, each
 * button or radio event writes only its own group back. Every handler reports through showMessage,
 * which drives the shared PanelError and labelError. The connection test builds two FTP addresses
 * from the same host and credentials, one per upload path, and lists each.
 */
using System;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using System.Net.NetworkInformation;

namespace EFT_Proj.Admin
{
    public partial class FTPSettings : SecuredPage
    {
        /// <summary>
        /// The single repository used by every read and write on the page; a new page instance, and
        /// so a new repository, comes with each request.
        /// </summary>
        SettingsRepository settingsRepo = new SettingsRepository();

        protected void Page_Load(object sender, EventArgs e)
        {
            // Loading only on the first request keeps postbacks from overwriting the values the
            // user typed before the click handler reads them.
            if (!Page.IsPostBack)
            {
                showMessage(false, "");
                loadFTPSettings();
                LoadValues();
                LoadOperationValues();
            }
        }

        private void LoadOperationValues()
        {
            var isBranchUserMakeOpen = settingsRepo.GetSettingsValue(DALSettings.IsBranchUserMakeOpen);

            // Only the exact string "true" selects "true"; anything else, including "True" or an
            // empty value, selects "false".
            radioInMake.SelectedValue = isBranchUserMakeOpen == "true" ? "true" : "false";
            tbORTime.Text = settingsRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            tbOutMakeTime.Text = settingsRepo.GetSettingsValue(DALSettings.BranchOutMakeEndTime);
        }

        

        private void showMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Load ftp settings form db..
        /// </summary>
        protected void loadFTPSettings()
        {
            var ftpIpAddress = string.Empty;
            var ftpFilProcessor = string.Empty;
            var ftpPassword = string.Empty;
            var ftpUploadPath = string.Empty;
            var ftpUploadPathReturn = string.Empty;

            // getFtpSettings fills the five ref strings and returns whether it succeeded; on
            // failure the text boxes keep their current text and only the error is shown.
            if (settingsRepo.getFtpSettings(ref ftpIpAddress, ref ftpFilProcessor, ref ftpPassword, ref ftpUploadPath, ref ftpUploadPathReturn))
            {
                txtIPAddress.Text = ftpIpAddress;
                txtName.Text = ftpFilProcessor;
                txtPassword.Text = ftpPassword;
                txtUploadOutward.Text = ftpUploadPath;
                txtUploadOutRet.Text = ftpUploadPathReturn;
            }
            else
            {
                showMessage(true, "FTP Prameter loading failed.");
                return;
            }
        }

        /// <summary>
        /// Connect to FTP Button event...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnFtpConnect_Click(object sender, EventArgs e)
        {
            try
            {
                btnFtpConnect.Enabled = false;

                var ftp = new FTP(DALSettings.FTP_ftp + txtIPAddress.Text + txtUploadOutward.Text,
                    txtName.Text,
                    txtPassword.Text);
                ftp.UseSSL = false;
                // Listing files serves as the probe; any exception jumps to the catch, so the
                // second path is tried only if the first listing worked, and the OK message means
                // both worked.
                ftp.GetFileList("", "");

                ftp = new FTP(DALSettings.FTP_ftp + txtIPAddress.Text + txtUploadOutRet.Text,
                   txtName.Text,
                   txtPassword.Text);
                ftp.UseSSL = false;
                ftp.GetFileList("", "");

                showMessage(true, "Connection OK @ " + DALSettings.FTP_ftp + txtIPAddress.Text + txtUploadOutward.Text +
                    " and @ " + DALSettings.FTP_ftp + txtIPAddress.Text + txtUploadOutRet.Text);

                btnFtpConnect.Enabled = true;

            }
            catch (Exception excep)
            {
                btnFtpConnect.Enabled = true;
                showMessage(true, "Ftp Connection Error. " + excep.Message);
            }
        }

        /// <summary>
        /// On FTP Settings Update Button Click
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnFtpUpdate_Click(object sender, EventArgs e)
        {
            // setFtpSettings returns the text to show, so success and failure both appear as its
            // message.
            showMessage(true, settingsRepo.setFtpSettings(
                txtIPAddress.Text,
                txtName.Text,
                txtPassword.Text,
                txtUploadOutward.Text,
                txtUploadOutRet.Text));
        }

        protected void btnApp_Click(object sender, EventArgs e)
        {
            DALUtilities.ReloadAppSettings(Application);
        }

        protected void btnStartStop_Click(object sender, EventArgs e)
        {
            // The button's text holds the notice state: "Cancel" means posted, so clicking stores
            // "0"; "Post" stores "1" and the current notice text. LoadValues then flips the text.
            if (btnStartStop.Text.Equals("Cancel"))
            {
                settingsRepo.SetSettingsValue("EnableNotice", "0");
            }
            else if (btnStartStop.Text.Equals("Post"))
            {
                settingsRepo.SetSettingsValue("EnableNotice", "1");

                settingsRepo.SetSettingsValue("Notice", TextBoxNotice.Text);
            }


            LoadValues();
        }

        private void LoadValues()
        {
            TextBoxNotice.Text = settingsRepo.GetSettingsValue("Notice");
            if (settingsRepo.GetSettingsValue("EnableNotice").Equals("0"))
                btnStartStop.Text = "Post";
            else if (settingsRepo.GetSettingsValue("EnableNotice").Equals("1"))
                btnStartStop.Text = "Cancel";
            else
            {
                btnStartStop.Text = "Unknown";
                btnStartStop.Enabled = false;
            }
        }

        protected void RadioInMake_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves straight away on each change, with no separate update button.
            bool result = settingsRepo.SetSettingsValue(DALSettings.IsBranchUserMakeOpen, radioInMake.SelectedValue);
            showMessage(true, result ? "done" : "error");
        }

        protected void btnOrTimeUpdate_Click(object sender, EventArgs e)
        {
            try
            {
                // "9:5" gives hour 9 and minute 5 and is stored as "09:05". A missing colon or
                // non-numeric part throws, and anything after a second colon is ignored.
                var hour = Convert.ToInt32(tbORTime.TrimmedText().Split(':')[0]);
                var minute = Convert.ToInt32(tbORTime.TrimmedText().Split(':')[1]);
                // The DateTime constructor rejects hours outside 0–23 and minutes outside 0–59, so
                // "25:00" reaches the catch and nothing is saved.
                new DateTime(1, 1, 1, hour, minute, 0); // if bad input then it will catch the exception

                var result = settingsRepo.SetSettingsValue(DALSettings.BranchOutRetTime,
                    hour.ToString().PadLeft(2, '0') + ":" + minute.ToString().PadLeft(2, '0'));
                showMessage(true, result ? "done" : "error");
            }
            catch (Exception)
            {
                showMessage(true, "exception");
            }
        }

        protected void btnOutMakeCutoff_Click(object sender, EventArgs e)
        {
            try
            {
                // Same parsing, range check and zero padding as the out-return time, stored under
                // the out-make end time key.
                var hour = Convert.ToInt32(tbOutMakeTime.TrimmedText().Split(':')[0]);
                var minute = Convert.ToInt32(tbOutMakeTime.TrimmedText().Split(':')[1]);
                new DateTime(1, 1, 1, hour, minute, 0); // if bad input then it will catch the exception

                var result = settingsRepo.SetSettingsValue(DALSettings.BranchOutMakeEndTime,
                    hour.ToString().PadLeft(2, '0') + ":" + minute.ToString().PadLeft(2, '0'));
                showMessage(true, result ? "done" : "error");
            }
            catch (Exception)
            {
                showMessage(true, "exception");
            }
        }

    }
}
