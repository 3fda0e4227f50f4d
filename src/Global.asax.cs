using System;
using System.Web;
using System.Web.Http;
using System.Web.Routing;
using EFT_Proj.Utilities;

namespace EFT_Proj
{
    public class Global : HttpApplication
    {
        /// <summary>
        /// The Web API route is registered at startup, so controllers are reached at
        /// api/{controller}/{action} with an optional id.
        /// </summary>
        void Application_Start(object sender, EventArgs e)
        {
            // Code that runs on application startup
            RouteTable.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // MaxBranch is set before the settings reload, so the reload can read or replace it.
            Application[Settings.MaxBranch] = 1000;
            DALUtilities.ReloadAppSettings(Application);

        }

        void Application_End(object sender, EventArgs e)
        {
            //  Code that runs on application shutdown

        }

        void Application_Error(object sender, EventArgs e)
        {
            // Code that runs when an unhandled error occurs

        }

        void Session_Start(object sender, EventArgs e)
        {
            // Code that runs when a new session is started

        }

        void Session_End(object sender, EventArgs e)
        {
            // Code that runs when a session ends. 
            // Note: The Session_End event is raised only when the sessionstate mode
            // is set to InProc in the Web.config file. If session mode is set to StateServer 
            // or SQLServer, the event is not raised.

        }
    }
}
