/*
 * Hosts the web site in its own ASP.NET AppDomain and drives it with in-memory HTTP requests for
 * the tests. Site creates the SiteProxy on first use, after copying this test assembly into
 * web/bin so the hosted domain can load the type. Browser sends every request through that proxy,
 * carries the session cookie and scrapes the returned HTML for form fields that later postbacks
 * resend. SiteProxy.Process wraps each call in a WorkerRequest, hands it to HttpRuntime and waits
 * for EndOfRequest before returning a serializable Response to the test's domain. Site also
 * rebuilds the database with a shell script and runs SQL directly on the connection string from
 * web.config.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Jalsano;
using Jalsano.Framework;
using Jalsano.WebLicense;

// The tests share one site and one database, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Deduction.Tests
{
    /// <summary>
    /// Lives in the site's AppDomain (its assembly is copied into web/bin): grants licence features on the test's
    /// own call, picks the signed-in user, branch and year, and runs requests through HttpRuntime.
    /// </summary>
    public class SiteProxy : MarshalByRefObject
    {
        /// <summary>
        /// A null lease means the remoting object in the site's domain never expires, so the single
        /// proxy stays usable for every test that reuses it.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        public void SetLicence(int year, string[] features)
        {
            // Every Access value is written, so any feature missing from the array is switched
            // off, not left as it was; matching is by exact enum name.
            foreach (Access access in Enum.GetValues(typeof(Access)))
            {
                ApplicationHelper.Current.License.Features[year].AccessControls[access] = features.Contains(access.ToString());
            }
        }

        public void SignInAs(string user, string branch, string year)
        {
            // The delegate captures the three values, so every later request signs in as this user
            // until it is replaced.
            SessionHelper.SignIn = () => new[] { user, branch, year };
        }

        public Response Process(string verb, string path, string query, string cookie, byte[] body, string contentType = "application/x-www-form-urlencoded")
        {
            var request = new WorkerRequest(verb, path, query, cookie, body, contentType);
            HttpRuntime.ProcessRequest(request);
            // The result of the wait is not checked: after 60 seconds the Response is returned as
            // it stands, with the default status 200 and an empty body if the request never ended.
            request.Done.WaitOne(TimeSpan.FromSeconds(60));
            // Response is [Serializable], so it crosses back to the test's domain as a copy.
            return request.Response;
        }

        /// <summary>
        /// The base class gets the path without its leading slash and a throwaway writer; output is
        /// collected through the overrides below.
        /// </summary>
        private class WorkerRequest : SimpleWorkerRequest
        {
            private readonly string verb, cookie, path, contentType;
            private readonly byte[] body;
            private readonly MemoryStream output = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);
            public readonly Response Response = new Response();

            public WorkerRequest(string verb, string path, string query, string cookie, byte[] body, string contentType)
                : base(path.TrimStart('/'), query, new StringWriter())
            {
                this.verb = verb;
                this.contentType = contentType;
                // Any number of leading slashes becomes exactly one, e.g.
                // "Deduction/Deduction.aspx" and "//Deduction/Deduction.aspx" both give
                // "/Deduction/Deduction.aspx".
                this.path = "/" + path.TrimStart('/');
                this.cookie = cookie;
                this.body = body;
            }

            public override string GetHttpVerbName() { return verb; }
            public override string GetUriPath() { return path; }
            // A page method's path (Page.aspx/Method) is the page's file path and the method as path info.
            public override string GetFilePath() { return path.Contains(".aspx/") ? path.Substring(0, path.IndexOf(".aspx/") + 5) : path; }
            /// <summary>
            /// For "/Deduction/Deduction.aspx/GetChallanSerialNumbers", IndexOf plus 5 (the length
            /// of ".aspx") cuts the file path to "/Deduction/Deduction.aspx", leaving
            /// "/GetChallanSerialNumbers" as path info; a plain page gets an empty path info.
            /// </summary>
            public override string GetPathInfo() { return path.Substring(GetFilePath().Length); }

            public override string GetKnownRequestHeader(int index)
            {
                switch (index)
                {
                    case HeaderCookie: return cookie;
                    // Content type and length are reported only when there is a body, so a GET
                    // sends neither.
                    case HeaderContentType: return body == null ? null : contentType;
                    case HeaderContentLength: return body == null ? null : body.Length.ToString();
                    default: return base.GetKnownRequestHeader(index);
                }
            }

            public override byte[] GetPreloadedEntityBody() { return body; }
            /// <summary>
            /// The whole body is declared preloaded, so the runtime takes it from
            /// GetPreloadedEntityBody and has nothing left to read.
            /// </summary>
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetPreloadedEntityBodyLength() { return body == null ? 0 : body.Length; }
            public override int GetTotalEntityBodyLength() { return body == null ? 0 : body.Length; }
            /// <summary>
            /// Only the code is kept; the status description is dropped.
            /// </summary>
            public override void SendStatus(int statusCode, string statusDescription) { Response.Status = statusCode; }

            public override void SendKnownResponseHeader(int index, string value)
            {
                // Headers are stored as "Name: value" lines, the form Response.Header parses back.
                Response.Headers.Add(GetKnownResponseHeaderName(index) + ": " + value);
            }

            public override void SendUnknownResponseHeader(string name, string value)
            {
                Response.Headers.Add(name + ": " + value);
            }

            public override void SendResponseFromMemory(byte[] data, int length) { output.Write(data, 0, length); }

            public override void SendResponseFromFile(string filename, long offset, long length)
            {
                using (var file = File.OpenRead(filename))
                {
                    file.Seek(offset, SeekOrigin.Begin);
                    // A negative length means the rest of the file from offset; only the bytes one
                    // Read returns are written.
                    byte[] data = new byte[length < 0 ? file.Length - offset : length];
                    int read = file.Read(data, 0, data.Length);
                    output.Write(data, 0, read);
                }
            }

            public override void EndOfRequest()
            {
                // Snapshotting the body and then setting Done is what releases the wait in
                // Process.
                Response.Body = output.ToArray();
                Done.Set();
            }
        }
    }

    [Serializable]
    public class Response
    {
        /// <summary>
        /// Stays 200 unless the runtime calls SendStatus.
        /// </summary>
        public int Status = 200;
        public List<string> Headers = new List<string>();
        public byte[] Body = new byte[0];

        /// <summary>
        /// Decoded as UTF-8 whatever charset the headers name.
        /// </summary>
        public string Text { get { return Encoding.UTF8.GetString(Body); } }

        /// <summary>The exception of an error page (Mono writes it into a comment at the end), or null.</summary>
        public string Error
        {
            get
            {
                // Takes the first HTML comment whose text starts with a bracketed word ending in
                // "Exception]", up to the nearest "-->", and HTML-decodes it.
                Match match = Regex.Match(Text, "<!--\\s*(\\[[^\\]]*Exception\\].*?)-->", RegexOptions.Singleline);
                return match.Success ? WebUtility.HtmlDecode(match.Groups[1].Value) : null;
            }
        }

        public string Header(string name)
        {
            // Names match case-insensitively and the last such header wins; "Set-Cookie: a=1;
            // path=/" asked for "Set-Cookie" gives "a=1; path=/".
            string line = Headers.LastOrDefault(h => h.StartsWith(name + ":", StringComparison.OrdinalIgnoreCase));
            return line == null ? null : line.Substring(name.Length + 1).Trim();
        }
    }

    /// <summary>The site, hosted once for all tests, with the database made anew from db/.</summary>
    public static class Site
    {
        public static readonly string Root = FindRoot();
        private static SiteProxy proxy;

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test's bin folder through parent folders and stops only at one
            // holding Deduction.csproj.
            while (!File.Exists(Path.Combine(dir, "Deduction.csproj")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            return dir;
        }

        public static SiteProxy Proxy
        {
            get
            {
                // The host is created once and then reused; tests run one at a time, per the
                // assembly attribute.
                if (proxy == null)
                {
                    string web = Path.Combine(Root, "web");
                    string assemblyPath = typeof(SiteProxy).Assembly.Location;
                    // Overwriting keeps web/bin on the current build of this assembly, which the
                    // new domain needs to create SiteProxy.
                    File.Copy(assemblyPath, Path.Combine(web, "bin", Path.GetFileName(assemblyPath)), true);
                    proxy = (SiteProxy)ApplicationHost.CreateApplicationHost(typeof(SiteProxy), "/", web);
                }
                return proxy;
            }
        }

        /// <summary>Makes the database anew from db/schema.sql and db/demo.sql.</summary>
        public static void ResetDatabase()
        {
            // UseShellExecute false starts bash directly with the script and its --reset flag.
            var setup = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("bash", Path.Combine(Root, "db", "setup.sh") + " --reset")
            {
                UseShellExecute = false
            });
            setup.WaitForExit();
            // A non-zero exit stops the test with an exception, not a half-made database.
            if (setup.ExitCode != 0)
            {
                throw new InvalidOperationException("db/setup.sh failed");
            }
        }

        /// <summary>Runs SQL on the site's database (the one web/web.config names); gives the first value, if any.</summary>
        public static object Sql(string sql)
        {
            var config = XDocument.Load(Path.Combine(Root, "web", "web.config"));
            // web.config is read on every call; the first add element under connectionStrings is
            // used.
            string connectionString = config.Descendants("connectionStrings").Elements("add").First().Attribute("connectionString").Value;
            using (var connection = new Npgsql.NpgsqlConnection(connectionString))
            using (var command = new Npgsql.NpgsqlCommand(sql, connection))
            {
                connection.Open();
                // ExecuteScalar gives the first column of the first row, or null when there are no
                // rows.
                return command.ExecuteScalar();
            }
        }

        /// <summary>The query string that opens the page for a form ("Form26") and quarter ("Quarter1").</summary>
        public static string PageQuery(string form, string quarter)
        {
            // A fresh key per call; both values are encrypted with the same key.
            string key = new SecureRandom().GetRandomKey();
            return "Form=" + Jalsano.TDS.Web.BasePage.Encrypt_Query_String_Others(form, key, false) +
                   "&Quarter=" + Jalsano.TDS.Web.BasePage.Encrypt_Query_String_Others(quarter, key, false);
        }
    }

    /// <summary>A browser session on the site: keeps the session cookie and the page's form fields for postbacks.</summary>
    public class Browser
    {
        /// <summary>
        /// Replaced by the name=value pair of the latest Set-Cookie header seen in Send.
        /// </summary>
        private string cookie = "";
        public string Path, Query;
        public Response Last;
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        /// <summary>
        /// Names of every input and select on the last page, including buttons, disabled and
        /// unchecked ones that Fields leaves out, so Name can resolve them.
        /// </summary>
        private readonly HashSet<string> names = new HashSet<string>();

        public Response Get(string path, string query)
        {
            Path = path;
            Query = query;
            return Send("GET", null);
        }

        /// <summary>Posts the page back with the current field values, as a click of control (its UniqueID) would.</summary>
        public Response Click(string control, string argument = "")
        {
            // A copy is posted, so Fields changes only when the answer is read back in Send.
            var form = new Dictionary<string, string>(Fields) { ["__EVENTTARGET"] = control, ["__EVENTARGUMENT"] = argument };
            return Post(form);
        }

        /// <summary>Posts the page back as a click of the submit button with that ID does: its name and value go with the form.</summary>
        public Response Submit(string id)
        {
            var form = new Dictionary<string, string>(Fields) { ["__EVENTTARGET"] = "", ["__EVENTARGUMENT"] = "" };
            // The button's name being present in the form is what marks it as the one clicked.
            form[Name(id)] = "x";
            return Post(form);
        }

        /// <summary>Runs the page's client callback (ICallbackEventHandler) as CallServer does and answers its response text; the page's fields stay as they were.</summary>
        public string Callback(string argument)
        {
            var form = new Dictionary<string, string>(Fields) { ["__CALLBACKID"] = "__Page", ["__CALLBACKPARAM"] = argument };
            // Goes around Send, so Last, the cookie and Fields are left untouched.
            return Site.Proxy.Process("POST", Path, Query, cookie, Body(form)).Text;
        }

        /// <summary>Calls a page method of the page as an autocomplete extender does (JSON POST to Page.aspx/Method) and answers the JSON.</summary>
        public string PageMethod(string method, string json)
        {
            // Also goes around Send; the query string is not sent and the method name is appended
            // to the page path.
            return Site.Proxy.Process("POST", Path + "/" + method, "", cookie, Encoding.UTF8.GetBytes(json), "application/json; charset=utf-8").Text;
        }

        private static byte[] Body(Dictionary<string, string> form)
        {
            // Keys and values are URL-encoded and null becomes empty, e.g. {"a b": "x&y"} gives
            // "a+b=x%26y".
            return Encoding.UTF8.GetBytes(string.Join("&", form.Select(f => HttpUtility.UrlEncode(f.Key) + "=" + HttpUtility.UrlEncode(f.Value ?? ""))));
        }

        private Response Post(Dictionary<string, string> form)
        {
            return Send("POST", Body(form));
        }

        private Response Send(string verb, byte[] body)
        {
            Last = Site.Proxy.Process(verb, Path, Query, cookie, body);
            string setCookie = Last.Header("Set-Cookie");
            if (setCookie != null)
            {
                // Only the pair before the first ';' is kept; attributes such as path are dropped.
                cookie = setCookie.Split(';')[0];
            }
            // Fields are refreshed only on 200, so after a redirect or error they still hold the
            // previous page's values.
            if (Last.Status == 200)
            {
                ReadFields(Last.Text);
            }
            return Last;
        }

        /// <summary>Reads the form fields of the page as a browser would send them.</summary>
        private void ReadFields(string html)
        {
            // Cleared first, so no field of an earlier page survives into the next postback.
            Fields.Clear();
            names.Clear();
            foreach (Match input in Regex.Matches(html, "<input[^>]*>", RegexOptions.IgnoreCase))
            {
                string name = Attribute(input.Value, "name");
                string type = (Attribute(input.Value, "type") ?? "text").ToLower();
                names.Add(name);
                // Skipped like a browser would: unnamed, disabled, button-type, and unchecked
                // checkbox or radio inputs; their names were still recorded above.
                if (name == null || Regex.IsMatch(input.Value, "\\sdisabled", RegexOptions.IgnoreCase) || type == "submit" || type == "button" || type == "image" ||
                    ((type == "checkbox" || type == "radio") && !Regex.IsMatch(input.Value, "checked", RegexOptions.IgnoreCase)))
                {
                    continue;
                }
                // A checked checkbox without a value sends "on"; other inputs without one send an
                // empty string.
                Fields[name] = WebUtility.HtmlDecode(Attribute(input.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match select in Regex.Matches(html, "<select[^>]*>(.*?)</select>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string name = Attribute(select.Value, "name");
                names.Add(name);
                var options = Regex.Matches(select.Groups[1].Value, "<option[^>]*>", RegexOptions.IgnoreCase).Cast<Match>().ToList();
                // The first option marked selected, or else the first option, as a browser would
                // submit.
                var chosen = options.FirstOrDefault(o => Regex.IsMatch(o.Value, "selected", RegexOptions.IgnoreCase)) ?? options.FirstOrDefault();
                if (name != null && chosen != null)
                {
                    Fields[name] = WebUtility.HtmlDecode(Attribute(chosen.Value, "value"));
                }
            }
            foreach (Match area in Regex.Matches(html, "<textarea[^>]*>(.*?)</textarea>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                Fields[Attribute(area.Value, "name")] = WebUtility.HtmlDecode(area.Groups[1].Value);
            }
        }

        public static string Attribute(string tag, string name)
        {
            // Finds only double-quoted attributes preceded by whitespace; from <input
            // type="hidden" name="a$b" value="1"> the name "name" gives "a$b".
            Match match = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>The field whose name ends with the control's ID (the master page prefixes the names).</summary>
        public string Name(string id)
        {
            // An exact name or one ending in "$" plus the ID: "txtChallanSlNo" finds
            // "ctl00$Main$txtChallanSlNo"; with none it throws KeyNotFoundException.
            return names.FirstOrDefault(k => k.EndsWith("$" + id) || k == id) ?? throw new KeyNotFoundException(id);
        }

        public void Set(string id, string value)
        {
            Fields[Name(id)] = value;
        }

        public string Get(string id)
        {
            // Throws when the name is known but its field was not sent, such as an unchecked
            // checkbox.
            return Fields[Name(id)];
        }
    }
}
