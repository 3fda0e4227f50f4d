/*
 * Page code-behind whose load handler performs no work.
 */
using System;
namespace EFT_Proj.Admin
{
    public partial class phone : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
