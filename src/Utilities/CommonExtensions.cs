/*
 * Extension helpers for pages. They format exceptions, money and enum names, read TextBox input
 * trimmed or HTML-encoded, read session and view state as typed values, bind and select list
 * controls, and parse day-first dates. The notification pair works across requests:
 * SetupNotifcationMessage stores a status and a message in session. Later, the one-argument
 * ShowNotificationMessage shows them in the master's divMessage element and clears both keys, so
 * each message appears once.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using System.Web.UI.WebControls.WebParts;

namespace EFT_Proj.Utilities
{
    public static class CommonExtensions {
        public static string MessageFull(this Exception ex) {
            // Only the first inner exception is added, as in "Save failed : Timeout"; deeper inner
            // exceptions are dropped.
            return ex.Message + (ex.InnerException==null?"":" : "+ex.InnerException.Message);
        }

        public static string TrimmedText(this TextBox tb) {
            return tb.Text.Trim();
        }

        public static string MoneyFormat(this string st, string currency = "BDT") {
            try {
                // The N format uses the current culture with two decimals, so "1234.5" gives
                // "1,234.50 BDT" under en-US. A null string converts to 0, and text that fails to
                // convert is returned unchanged.
                return Convert.ToDecimal(st).ToString("N") + " " + currency;
            }catch {
                return st;
            }
        }

        public static string MoneyFormatWBdt(this string st) {
            try {
                return Convert.ToDecimal(st).ToString("N");
            }catch {
                return st;
            }
        }

        public static string MoneyFormat(this decimal dc, string currency = "BDT") {
            
                return dc.ToString("N") + " " + currency;
           
        }
        public static string EncodedTrimmedText(this TextBox tb) {
            // The text is trimmed before encoding, so " <b> " becomes "&lt;b&gt;".
            return HttpUtility.HtmlEncode(tb.Text.Trim());
        }

        public static string ToWords(this System.Enum enumObject) {
            // Account_Closed becomes "Account Closed"; a value with no named member gives its
            // digits.
            return (enumObject.ToString()).Replace('_',' ');
        }

        public static bool QueryStringHasKeyValue(this System.Web.UI.Page page, string key, string value) {
            var tmp = page.Request.QueryString[key];
            // The comparison is case-sensitive, and an absent key gives false.
            return tmp != null && tmp.Equals(value);
        }

        public static void ShowNotificationMessage(this System.Web.UI.Page page) {
            if (page.Session["op_status"] == null) return;

            string isSuccess = (string) page.Session["op_status"];
            string message = (string) page.Session["notify_message"];
            ShowNotificationMessage(page, isSuccess, message);
            // Clearing both keys after display stops the next page load from showing the same
            // message again.
            SetupNotifcationMessage(page, null, null);
        }

        public static void ShowNotificationMessage(this System.Web.UI.Page page, string isSuccess, string message) {
            HtmlGenericControl divMessage = (HtmlGenericControl) page.Master.FindControl("divMessage");
            // A status other than "true" or "false" leaves the element's class and text as they
            // were, but the fade script is still registered; a null status throws here.
            if (isSuccess.Equals("true")) {
                divMessage.Attributes["class"] = "success_msg";
                divMessage.InnerText = message;
            }else if (isSuccess.Equals("false")) {
                divMessage.Attributes["class"] = "error_msg";
                divMessage.InnerText = message;
            }

            // Fades the element out over 10000 ms once the page is ready. This needs jQuery on the
            // page, and a second registration with the same type and key in one request is
            // ignored.
            page.ClientScript.RegisterStartupScript(typeof(Page),
                "notification",
                "$(\r\n" +
                    "                        function () {\r\n" +
                        "                            $(\"#" + divMessage.ClientID + "\").fadeOut(10000);\r\n" +
                    "                        }\r\n" +
                "                    );",
                true);
        }

        public static void SetupNotifcationMessage(this Page page, string status, string message) {
            page.Session["op_status"] = status;
            page.Session["notify_message"] = message;
        }

        public static void DataBindShortcut(this DropDownList ddl, object dataSource, string textField, string valueField) {
            ddl.DataSource = dataSource;
            // An empty text field leaves whatever DataTextField the control already has.
            if (!string.IsNullOrEmpty(textField)) {
                ddl.DataTextField  = textField;
            }
            ddl.DataValueField = valueField;
            ddl.DataBind();
        }

        public static void DataBindShortcut(this GridView gv, object dataSource) {
            gv.DataSource = dataSource;
            gv.DataBind();
        }

        public static void DataBindShortcut(this ListBox lb, object dataSource, string textField, string valueField) {
            lb.DataSource = dataSource;
            lb.DataTextField = textField;
            lb.DataValueField = valueField;
            lb.DataBind();
        }

        public static T Get<T>(this HttpSessionState sessionState, string key) {
            if (sessionState[key] != null) {
                // A missing key returns default(T), such as 0 for Get<long>, while a stored value
                // of another type throws InvalidCastException.
                return (T) sessionState[key];
            }
            return default(T);
        }

        public static T Get<T>(this StateBag viewState, string key) {
            if (viewState[key] != null) {
                return (T) viewState[key];
            }
            return default(T);
        }

        public static void Set<T>(this HttpSessionState sessionState, string key, T value) {
            sessionState[key] = value;
        }

        public static long GetUserId(this HttpSessionState session) {
            // Returns 0 when session holds no user ID.
            return session.Get<long>("user_id");
        }

        public static void DropdownSelect(this DropDownList ddl, string valueField, string textField = null) {
            try {
                // Looks up by value first and tries the text only when no value matches; if
                // neither matches, the current selection stays.
                ListItem item = ddl.Items.FindByValue(valueField);

                if (item == null) {
                    item = ddl.Items.FindByText(textField);

                }
                if (item != null) {
                    ddl.SelectedIndex = ddl.Items.IndexOf(item);
                }
            }
            catch {
                ddl.SelectedIndex = 0;
            }
        }

        public static string subStringOurs(this string st,int len) {
            if (string.IsNullOrEmpty(st)) {
                return string.Empty;
            }
            else {
               // Trims, cuts to len, then trims again, so "  abc def " with len 4 gives "abc".
               string subst = st.Trim();
                if (subst.Length <= len) {
                    return subst;
                }
                return subst.Substring(0,len).Trim();
            }
        }

        public static Boolean containString(this string first,string second) {
            // Lowers both sides, so the match ignores case; a null on either side throws.
            return first.ToLower().Contains(second.ToLower());
        }

        /// <summary>
        /// Parses day/month/year with '-' or '/' between parts. The receiver is a copy of the
        /// DateTime, so the result reaches the caller only through the return value.
        /// </summary>
        public static DateTime getDateFromString(this DateTime dt,string date) {
            try {
                string[] split = date.Replace("-", "/").Split('/');
                int num = Convert.ToInt32(split[2]);
                if(num < 100) {
                    // Years below 100 get 2000 added, so "5-3-24" becomes 5 March 2024.
                    split[2] = (Convert.ToInt32(split[2])+2000).ToString() ;
                }
                 dt = new DateTime(
                           Convert.ToInt32(split[2]),
                           Convert.ToInt32(split[1]),
                           Convert.ToInt32(split[0]));
                return dt;
            }catch
            {
                 // Any parse failure gives DateTime.MinValue, for example "01/02/2024 10:00",
                 // where the year part also holds the time.
                 dt = DateTime.MinValue;
                return dt;
            }
        }

        /// <summary>
        /// Same parsing as the DateTime overload, but called on the string itself.
        /// </summary>
        public static DateTime getDateFromString(this string date) {
            try {
                string[] split = date.Replace("-", "/").Split('/');
                int num = Convert.ToInt32(split[2]);
                if (num < 100) {
                    split[2] = (Convert.ToInt32(split[2]) + 2000).ToString();
                }
                return new DateTime(
                          Convert.ToInt32(split[2]),
                          Convert.ToInt32(split[1]),
                          Convert.ToInt32(split[0]));
                
            }
            catch {
                return DateTime.MinValue;
            }
        }
    }
}
