using System;
using System.Collections.Generic;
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

        // Posts the form of the last page: its hidden fields, then the given fields (names as in the
        // markup's rendered "name" attributes, e.g. LoginUser$UserName).
        public Browser Post(params string[] nameValues)
        {
            var form = Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase).Cast<Match>()
                .Select(m => new { n = Attr(m.Value, "name"), v = WebUtility.HtmlDecode(Attr(m.Value, "value")) })
                .Where(f => f.n != null).ToDictionary(f => f.n, f => f.v ?? "");
            for (int i = 0; i < nameValues.Length; i += 2) form[nameValues[i]] = nameValues[i + 1];
            var action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action") ?? Path);
            return Take(http.PostAsync(new Uri(new Uri(Root.TrimEnd('/') + Path), action), new FormUrlEncodedContent(form)).Result);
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

        static string Attr(string tag, string name)
        {
            var m = Regex.Match(tag, "\\b" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return m.Success ? m.Groups[1].Value : null;
        }
    }
}
