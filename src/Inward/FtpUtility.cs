/*
 * Moves a file from an outgoing folder into its completion subfolder, then uploads it over FTP. If
 * the upload fails or throws, the file is moved back to the outgoing folder. A separate check
 * tests a connection by listing the remote directory.
 */
using System;
using System.IO;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public class FtpUtility
    {
        /// <summary>
        /// Any exception from connecting or listing, with SSL turned off, yields false.
        /// </summary>
        public static bool TestFtp(string path, string name, string pass)
        {
            try
            {
                var ftp = new FTP(path, name, pass) {UseSSL = false};
                ftp.GetFileList("", "");
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Paths are joined by plain concatenation, so pathOutReturn and pathComplete must end with
        /// a separator. The error argument returns either the failure reason or the success
        /// message.
        /// </summary>
        public static bool UploadFile(string filename, string pathOutReturn, string pathComplete, string ip, string ftpUploadPathOutReturn,
           string name, string pass, out string error)
        {
            error = "";
            try
            {
                try
                {
                    // The move comes before any connection, so a failed move returns early without
                    // an upload attempt.
                    File.Move(pathOutReturn + filename, pathOutReturn + pathComplete + filename);
                }
                catch
                {
                    error = "Could not move to Complete Folder";
                    return false;
                }

                var ftp = new FTP(DALSettings.FTP_ftp + ip + ftpUploadPathOutReturn, name, pass);

                FileInfo file = FileUtil.getFileInfo(pathOutReturn + pathComplete, filename);

                var success = ftp.UploadFile(file);
                if (success)
                {
                    error = "Successfully Sent " + filename;
                    return true;
                }
                error = "Error. No File or FTP Connection Error.";
                // Undoing the move leaves the file in the outgoing folder for a later retry.
                MoveBackToOutgoing(filename, pathOutReturn, pathComplete);
                return false;
            }
            catch (Exception e)
            {
                error = e.Message;
                MoveBackToOutgoing(filename, pathOutReturn, pathComplete);
                return false;
            }
        }

        /// <summary>
        /// Any exception here is swallowed, so a failed move-back leaves the file in the complete
        /// folder without notice.
        /// </summary>
        internal static void MoveBackToOutgoing(string filename, string pathOutReturn, string pathComplete)
        {
            try
            {
                File.Move(pathOutReturn + pathComplete + filename, pathOutReturn + filename);
            }
            catch
            {
            }
        }
    }
}
