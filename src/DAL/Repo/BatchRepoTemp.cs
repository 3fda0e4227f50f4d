/*
 * Declares an empty BatchRepoTemp class that derives from RepositoryBase and adds no members.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using System.Data.Entity;
using System.Transactions;
using EFT_Proj.DAL.Entities;
using System.Web;
using System.Web.Hosting;
using log4net;

namespace EFT_Proj.DAL.Repo
{
    public class BatchRepoTemp : RepositoryBase
    {
    }
}
