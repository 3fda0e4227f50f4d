using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;

namespace EFT_Proj.Tests
{
    // A small browser for the running site (./run.sh, EFT_URL or http://127.0.0.1:8082/): keeps
    // cookies, follows redirects and posts back the hidden fields of the last page it got.
    public class Browser
    {
        static readonly string Root = Environment.GetEnvironmentVariable("EFT_URL") ?? "http://127.0.0.1:8082/";
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Root) };

        public string Html { get; private set; }
        public string Path { get; private set; }

        public Browser Get(string path) { return Take(http.GetAsync(path).Result); }

        // The text of the page's message label (labelError, on the master page or not). The test classes take
        // Message and Label by "using static Browser;" inside their namespace, where it comes before EFT_Proj.Message.
        public static string Message(Browser b) { return Regex.Match(b.Html, "id=\"(ctl00_MainContent_)?labelError\"[^>]*>([^<]*)<").Groups[2].Value; }

        // The text of the master page's label with the id.
        public static string Label(Browser b, string id) { return Regex.Match(b.Html, "id=\"ctl00_MainContent_" + id + "\"[^>]*>([^<]*)<").Groups[1].Value; }

        // Posts the form of the last page: its hidden fields, then the given fields (names as in the
        // markup's rendered "name" attributes, e.g. LoginUser$UserName).
        public Browser Post(params string[] nameValues)
        {
            return Send(new FormUrlEncodedContent(Form(nameValues)));
        }

        // Posts the form as multipart/form-data with the file in the file field.
        public Browser Upload(string fileField, string file, params string[] nameValues)
        {
            var content = new MultipartFormDataContent();
            foreach (var f in Form(nameValues)) content.Add(new StringContent(f.Value), f.Key);
            content.Add(new ByteArrayContent(File.ReadAllBytes(file)), fileField, System.IO.Path.GetFileName(file));
            return Send(content);
        }

        Dictionary<string, string> Form(string[] nameValues)
        {
            var form = Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase).Cast<Match>()
                .Select(m => new { n = Attr(m.Value, "name"), v = WebUtility.HtmlDecode(Attr(m.Value, "value")) })
                .Where(f => f.n != null).ToDictionary(f => f.n, f => f.v ?? "");
            for (int i = 0; i < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            return form;
        }

        Browser Send(HttpContent content)
        {
            var action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action") ?? Path);
            return Take(http.PostAsync(new Uri(new Uri(Root.TrimEnd('/') + Path), action), content).Result);
        }

        // The name and value of the group's radio button that the page rendered checked, as a browser posts it; none when none is.
        public string[] Checked(string group)
        {
            var radio = Regex.Matches(Html, "<input[^>]*type=\"radio\"[^>]*>").Cast<Match>().Select(m => m.Value)
                .FirstOrDefault(r => Attr(r, "name") == group && r.Contains("checked=\"checked\""));
            return radio == null ? new string[0] : new[] { group, Attr(radio, "value") };
        }

        // Posts back a command of a control, as its __doPostBack link does (e.g. a grid's "Select$0").
        public Browser PostBack(string target, string argument, params string[] nameValues)
        {
            return Post(new[] { "__EVENTTARGET", target, "__EVENTARGUMENT", argument }.Concat(nameValues).ToArray());
        }

        // Selects the row of a grid whose cells hold the text, through the row's Select link.
        public Browser SelectRow(string text)
        {
            return Click(">" + text + "<", "Select");
        }

        // Follows the postback link with the text in the first table row that holds rowText
        // (a cell's text or, e.g., a hidden field's value="...").
        public Browser Click(string rowText, string linkText)
        {
            var row = Html.Split(new[] { "<tr" }, StringSplitOptions.None).Skip(1).First(r => r.Contains(rowText));
            var link = Regex.Match(row, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;([^&]*)&#39;\\)[^>]*>" + Regex.Escape(linkText) + "<");
            return PostBack(link.Groups[1].Value, link.Groups[2].Value);
        }

        // Calls a page method ([WebMethod]) of a page as its script does, with JSON arguments.
        public string PageMethod(string page, string method, string json)
        {
            var r = http.PostAsync(page + "/" + method, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result;
            return r.Content.ReadAsStringAsync().Result;
        }

        public Browser SignIn(string user, string password)
        {
            return Get("Login.aspx").Post("LoginUser$UserName", user, "LoginUser$Password", password, "LoginUser$LoginButton", "Log In");
        }

        Browser Take(HttpResponseMessage r)
        {
            Html = r.Content.ReadAsStringAsync().Result;
            Path = r.RequestMessage.RequestUri.AbsolutePath;
            return this;
        }

        static readonly string RepoRoot = System.IO.Path.GetFullPath(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        // A file of the running site's working folder (run/, see run.sh).
        public static string RunFile(string path) { return System.IO.Path.Combine(RepoRoot, "run", path); }

        // Runs SQL on the site's database (src/App_Data/eft.db) with sqlite3 and gives its output.
        public static string Sql(string sql)
        {
            var p = Process.Start(new ProcessStartInfo("sqlite3", "src/App_Data/eft.db")
                { WorkingDirectory = RepoRoot, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            p.StandardInput.Write(".timeout 10000\n" + sql); // waits while the site holds the database locked
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEnd().Trim();
            p.WaitForExit();
            return output;
        }

        // The count-th message that the SMTP server of ./run.sh received for the address (maildir run/mail),
        // or with a text, the first that holds it.
        public static string Mail(string address, int count = 1, string text = "")
        {
            for (int i = 0; i < 100; i++)
            {
                var mails = Directory.GetFiles(RunFile("mail/new")).OrderBy(File.GetLastWriteTimeUtc)
                    .Select(File.ReadAllText).Where(m => m.Contains("X-RcptTo: " + address + "\n") && m.Contains(text)).ToList();
                if (mails.Count >= count) return mails[count - 1];
                System.Threading.Thread.Sleep(200);
            }
            return null;
        }

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
