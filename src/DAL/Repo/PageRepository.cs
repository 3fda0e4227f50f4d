/*
 * Reads and writes page rows through the DB context inherited from RepositoryBase, checks whether
 * a role may open a requested link, and renders a role's navigation as an HTML list. Pages form a
 * tree: PageE2 is a page's parent, PageE1 holds its children, and a top-level page has a null
 * ParentPageID. Callers pass 0 to mean "no parent", which the write methods store as null. The
 * add, save, access and menu methods catch every exception and report failure as false or an empty
 * string.
 */
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using System;
namespace EFT_Proj.DAL.Repo
{
    /// <summary>
    /// contains function to process page related requests 
    /// </summary>
    public class PageRepository : RepositoryBase
    {
        /// <summary>
        /// Gets all Parent pages
        /// </summary>
        /// <returns></returns>
        public List<PageE> GetParentPages()
        {
            // A page whose parent navigation is null is a top-level page.
            return DB.PageEs.Where(p => p.PageE2 == null).ToList();
        }


        /// <summary>
        /// Gets a page by its id
        /// </summary>
        /// <param name="pageID"></param>
        /// <returns></returns>
        public PageE GetPageByPageID(long pageID)
        {
            // First throws when no row has this id, and this method does not catch it.
            return DB.PageEs.Where(p => p.PageID == pageID).First();
        }

        /// <summary>
        /// Gets pages by parent id
        /// </summary>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public List<PageE> GetPageByParent(long parentID)
        {
            // Top-level pages store a null ParentPageID, so no parentID value, 0 included, returns
            // them here.
            return DB.PageEs.Where(p => p.ParentPageID == parentID).ToList();
        }
        /// <summary>
        /// Gets all available pages in the page table
        /// </summary>
        /// <returns></returns>
        public List<PageE> GetPages()
        {
            return DB.PageEs.ToList();
        }

        /// <summary>
        /// Gets all available pages in the page table with details
        /// </summary>
        /// <returns></returns>
        public List<PageInfo> GetPageInfos()
        {
            // Rows are sorted by parent id and then by Type, so children of one parent come out
            // together. Top-level pages get ParentPageID 0 and ParentPageName "Parent", matching
            // the 0-means-no-parent rule used by AddPage and SavePage.
            var pages = (from p in DB.PageEs
                         orderby p.ParentPageID, p.Type
                         select new PageInfo
                         {
                             PageID = p.PageID,
                             PageName = p.PageName,
                             PageLink = p.PageLink,
                             Description = p.Description,
                             HelpText = p.HelpText,
                             ParentPageID = ((p.PageE2 != null) ? p.PageE2.PageID : 0),
                             Order = p.Type,
                             ParentPageName = ((p.PageE2 != null) ? p.PageE2.PageName : "Parent")
                         });

            return pages.ToList();

        }  /// <summary>
           /// Method for adding a new page
           /// </summary>
           /// <param name="pageName"></param>
           /// <param name="pageLink"></param>
           /// <param name="pageDesc"></param>
           /// <param name="parentID"></param>
           /// <returns></returns>
        public bool AddPage(string pageName, string pageLink, string pageDesc, string help, int parentID, int? type=null)
        {
            try
            {
                PageE page = new PageE
                {
                    PageName = pageName,
                    PageLink = pageLink,
                    Description = pageDesc,
                    HelpText=help,
                    ParentPageID = parentID,
                    Type=type
                };
                // A parentID of 0 is stored as null so the new page becomes a top-level page.
                if(page.ParentPageID == 0)
                {
                    page.ParentPageID = null;
                }
                DB.PageEs.Add(page);
                DB.SaveChanges();
                return true;
            }
            catch
            {
                // Any failure, including one from SaveChanges, is reported only as false and the
                // exception is discarded.
                return false;
            }
        }


        /// <summary>
        /// Method for updating an existing page
        /// </summary>
        /// <param name="pageName"></param>
        /// <param name="pageLink"></param>
        /// <param name="pageDesc"></param>
        /// <param name="parentID"></param>
        /// <returns></returns>
        public bool SavePage(long pageID, string pageName, string pageLink, string pageDesc, string help, int parentID,int? type=null)
        {
            try
            {
                // An unknown pageID makes First throw, and the catch below turns that into false.
                PageE page = (from p in DB.PageEs
                              where p.PageID == pageID
                              select p).First();

                if (page != null)
                {
                    page.PageName = pageName;
                    page.PageLink = pageLink;
                    page.Description = pageDesc;
                    page.HelpText = help;
                    if (parentID == 0)
                    {
                        page.ParentPageID = null;
                    }
                    else
                    {
                        page.ParentPageID = parentID;
                    }
                    // Type is always overwritten, so a call that omits type clears the page's
                    // stored order.
                    page.Type = type;
                    DB.SaveChanges();
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Method for checking access privilege of the user
        /// Default is prohibited
        /// </summary>
        /// <param name="roleID"></param>
        /// <param name="reqPage"></param>
        /// <returns></returns>
        public bool CheckAccess(int roleID, string reqPage)
        {
            try
            {
                // A null or empty request is denied, which also lets IsSamePage read reqPage[0]
                // safely.
                if (string.IsNullOrEmpty(reqPage))
                {
                    return false;
                }
                // Collects the links of every page assigned to the role; access is granted on the
                // first link that IsSamePage accepts.
                var result = from pr in DB.PagesInRoles
                             where pr.RoleID == roleID
                             select pr.PageE.PageLink;
                foreach (var page in result)
                {
                    if (IsSamePage(page, reqPage))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts pageLink when it ends with reqPage on a path boundary. With pageLink
        /// "/Admin/Users.aspx" and reqPage "Users.aspx", the character before the suffix is '/', so
        /// it matches. With reqPage "sers.aspx" that character is 'U', so it fails. A reqPage
        /// starting with '/' matches on the suffix alone.
        /// </summary>
        private static bool IsSamePage(string pageLink, string reqPage)
        {
            if (pageLink == null || !pageLink.EndsWith(reqPage, StringComparison.Ordinal))
            {
                return false;
            }
            return pageLink.Length == reqPage.Length
                || reqPage[0] == '/'
                || pageLink[pageLink.Length - reqPage.Length - 1] == '/';
        }

        /// <summary>
        /// Flat row returned by GetPageInfos; Order carries the page's Type.
        /// </summary>
        public class PageInfo
        {
            public long PageID { get; set; }
            public string PageName { get; set; }
            public string PageLink { get; set; }
            public string Description { get; set; }
            public string HelpText { get; set; }
            public int ParentPageID { get; set; }
            public int? Order { get; set; }
            public string ParentPageName { get; set; }

        }

        /// <summary>
        /// Builds the html menu for the given role
        /// </summary>
        /// <param name="roleID"></param>
        /// <param name="HomePageLink"></param>
        /// <returns></returns>
        public string menuBuilderCaldevio(int roleID, string HomePageLink)
        {
            try
            {
                //get top link , to be shown as tabs
                var parents = DB.PageEs.Where(p => p.PageE2 == null).OrderByDescending(p => p.Type);
                //get menu based on roleid
                var allRoleMenu = DB.PagesInRoles.Where(pr => pr.RoleID == roleID).Select(pr => pr.PageE).OrderBy(p => p.Type);
                // The role's pages are loaded once, and the Contains checks below compare menu
                // entities against this list.
                List<PageE> roleMenu = allRoleMenu.ToList();
                // A role with no assigned pages gets an empty string rather than an empty list.
                if (roleMenu == null || roleMenu.Count() < 1)
                {
                    return "";
                }
                string menuList = "<ul id=\"sddm\">";
                //level and l2 are html format templates
                string level = "<a href=\"{0}\">{1}</a>";
                string l2 = "<li>" + level + "</li>";
                // Numbers the dropdown divs m1, m2, and so on; mopen uses the same id to tie each
                // tab to its div.
                int iddiv = 1;
                // The "Others" tab with Help and Change Pass is emitted first for every role that
                // has at least one page.
                menuList += "<li><a href=\"#\" onmouseover=\"mopen('m100')\" onmouseout=\"mclosetime()\">Others</a><div id=\"m100\" onmouseover=\"mcancelclosetime()\" onmouseout=\"mclosetime()\"><a href=\"/Help/Help.aspx\">Help</a><a href=\"/ChPass.aspx\">Change Pass</a></div></li>";
                // Top-level pages are walked in descending Type order.
                foreach (PageE menu in parents)
                {
                    // A top-level page without children becomes a plain item only when the role
                    // holds that page itself.
                    if (menu.PageE1.Count() == 0)
                    {
                        if (roleMenu.Contains(menu))
                        {
                            menuList += string.Format(l2, menu.PageLink, menu.PageName);
                        }
                    }
                    else
                    {
                        string td = "";
                        // For a page with children, only the children the role holds are listed;
                        // the parent itself need not be assigned to the role.
                        foreach (PageE submenu in menu.PageE1)
                        {
                            if (roleMenu.Contains(submenu))
                            {
                                td += string.Format(level, submenu.PageLink, submenu.PageName);
                            }
                        }
                        // A parent whose children are all outside the role is left out of the menu
                        // entirely.
                        if (td != "")
                        {
                            td = "<div id=\"m" + iddiv + "\" onmouseover=\"mcancelclosetime()\" onmouseout=\"mclosetime()\">" + td + "</div>";
                            menuList += string.Format("<li><a href=\"{0}\" onmouseover=\"mopen('m" + iddiv + "')\" onmouseout=\"mclosetime()\">{1}</a>", menu.PageLink, menu.PageName) + td + "</li>";
                            // The counter advances only when a dropdown is written, so div ids
                            // stay consecutive.
                            iddiv++;
                        }
                    }
                }
                // The Home link always comes last, with a '/' prepended to the given link.
                menuList += string.Format(l2, "/" + HomePageLink, "Home");
                menuList += "</ul>";
                return menuList;
            }
            catch
            {
                // A failure while building returns the same empty string as a role with no pages.
                return "";
            }
        }

        internal string GetHomePageByUser(long userID)
        {
            // Uses the first page assigned to the user's role as the home page. An unknown user,
            // or a role with no pages, makes FirstOrDefault return null, and reading a member of
            // that null throws to the caller, since there is no catch here.
            return (DB.UserEFTs.Where(u=>u.UserID== userID).Select(p => p).FirstOrDefault().Role.PagesInRoles.Select(p => p).FirstOrDefault()).PageE.PageLink;
        }
    }
}
