/*
 * Sends each visitor of the default page to the login page before anything renders. The nested sms
 * type holds only plain properties.
 */
using System;
using System.Web;
using System.Web.UI;

namespace EFT_Proj
{
    public partial class _Default : Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            Response.Redirect("~/Login.aspx");
        }



        public class sms
        {
            public int localid { get; set; }
            public int globalid { get; set; }
            public int opid { get; set; }

            public string recvr { get; set; }
            public string text { get; set; }
        }
        
    }
}
