/*
 * Lists the files in a directory that match a search pattern such as "*.txt", turning any error
 * into an empty list or a null result.
 */
using EFT_Proj.DAL.Repo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;

namespace EFT_Proj.Utilities
{
    public static class FileUtil
    {

        public static List<FileInfo> FilesInDir(string strPath, string type)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(strPath);
                return dirInfo.GetFiles(type).ToList();
            }
            catch
            {
                return new List<FileInfo>();
            }
        }
        public static FileInfo getFileInfo(this string strPath, string type)
        {
            try
            {
                DirectoryInfo dirInfo = new DirectoryInfo(strPath);
                // First throws when nothing matches, so no match, like a missing directory,
                // returns null.
                return dirInfo.GetFiles(type).First();
            }
            catch (Exception)
            {
                return null;
            }
        }



    }

}
