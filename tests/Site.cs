using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;

namespace Tests
{
    /// <summary>
    /// The running site (tests/run.sh starts it with start.sh) and, for direct calls to the program's
    /// classes, a request context hosted on a copy of src/Web.config.
    /// </summary>
    public static class Site
    {
        /// <summary>
        /// Two levels up from the test output directory.
        /// </summary>
        public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
        public static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080");
        public static readonly string AppDir = Path.Combine(Path.GetTempPath(), "eAIWebTests");

        class WorkerRequest : SimpleWorkerRequest
        {
            readonly string path;
            readonly string cookie;

            /// <summary>
            /// The page is given without a leading slash; the paths reported to System.Web add one.
            /// Output goes to a StringWriter and is discarded.
            /// </summary>
            public WorkerRequest(string page, string cookie) : base("/", AppDir, page, "", new StringWriter()) { path = "/" + page; this.cookie = cookie; }

            /// <summary>
            /// Only the Cookie header is replaced; all other headers come from the base class.
            /// </summary>
            public override string GetKnownRequestHeader(int index) { return index == HeaderCookie ? cookie : base.GetKnownRequestHeader(index); }

            public override string GetFilePath() { return path; }

            public override string GetUriPath() { return path; }

            public override string GetPathInfo() { return ""; }

            /// <summary>
            /// Virtual paths map into AppDir, so files the program writes, such as SysSet.xml, land
            /// there.
            /// </summary>
            public override string MapPath(string path) { return Path.Combine(AppDir, path.TrimStart('/')); }
        }

        /// <summary>
        /// Makes this process read its settings as the hosted site does, from Site.AppDir/Web.config (a copy of
        /// src/Web.config): set before anything in System.Web reads configuration (module initializer below).
        /// </summary>
        public static void Host()
        {
            Directory.CreateDirectory(AppDir);
            File.Copy(Path.Combine(Repo, "src", "Web.config"), Path.Combine(AppDir, "Web.config"), true);
            // These three settings make Mono's System.Web treat this domain as a hosted
            // application rooted at AppDir. They only take effect before the first configuration
            // read.
            AppDomain.CurrentDomain.SetData(".appPath", AppDir + "/");
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
            AppDomain.CurrentDomain.SetData(".:!MonoAspNetHostedApp!:.", "yes");
            // Mono finds the web configuration first through a request; later reads without one reuse it
            HttpContext.Current = new HttpContext(new WorkerRequest("default.aspx", null));
            // Forces the configuration read while the request is current.
            System.Web.Configuration.WebConfigurationManager.ConnectionStrings.ToString();
            // Cleared so no test starts inside this request.
            HttpContext.Current = null;
        }

        /// <summary>
        /// Sets HttpContext.Current to a request for ~/page (with a Cookie header) with a new session, as Mono's host would.
        /// </summary>
        public static HttpContext Context(string page = "default.aspx", string cookie = null)
        {
            HttpContext context = new HttpContext(new WorkerRequest(page, cookie));
            // A new in-process session with cookies and a 20-minute timeout that is not read-only.
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test",
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true,
                HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            return context;
        }

        /// <summary>The program's remember-me cookie value (UserAuth.SetCookie) for an account.</summary>
        public static string LoginInfo(string account, string storedPassword)
        {
            // PW holds the password in its stored form; Admin, for example, passes
            // Encryptor("admin").
            return eAIWeb.BO.Security.Encryptor(string.Format("<UserInfo><IP>127.0.0.1</IP><Account>{0}</Account><PW>{1}</PW></UserInfo>", account, storedPassword));
        }
    }

    static class HostAtLoad
    {
        /// <summary>
        /// Runs Host when the assembly loads, before any test touches System.Web.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Run() { Site.Host(); }
    }

    /// <summary>A browser session: cookies, redirects, and WebForms postbacks of the last page's form.</summary>
    public class Browser
    {
        readonly CookieContainer cookies = new CookieContainer();
        readonly HttpClient client;
        public string Html = "";
        public string Path = "";

        public Browser(string loginInfo = null)
        {
            // Redirects are followed, so Path shows where a request ended, such as the error page.
            client = new HttpClient(new HttpClientHandler { CookieContainer = cookies, AllowAutoRedirect = true });
            client.Timeout = TimeSpan.FromSeconds(100);
            if (loginInfo != null)
            {
                cookies.Add(new Uri(Site.Url), new Cookie("LoginInfo", loginInfo));
            }
        }

        public static Browser Admin()
        {
            return new Browser(Site.LoginInfo("admin", eAIWeb.BO.Security.Encryptor("admin")));
        }

        public string Get(string path)
        {
            return Read(client.GetAsync(Site.Url + path).Result);
        }

        /// <summary>Posts the last page's form back with the given fields (a button: its name and text; a control event: __EVENTTARGET).</summary>
        public string Post(Dictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // Hidden fields (view state, event validation) come from the last page, and the given
            // fields override them.
            foreach (Match m in Regex.Matches(Html, "<input[^>]*type=\"hidden\"[^>]*>"))
            {
                form[Attr(m.Value, "name")] = HttpUtility.HtmlDecode(Attr(m.Value, "value"));
            }
            foreach (KeyValuePair<string, string> f in fields)
            {
                form[f.Key] = f.Value;
            }
            string action = HttpUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action"));
            // Relative actions resolve against the current directory. For example, Path
            // "/Sys/sysRole.aspx?x=1" with action "./SysPageError.aspx" posts to
            // "/Sys/SysPageError.aspx".
            string dir = Path.Split('?')[0];
            dir = dir.Substring(0, dir.LastIndexOf('/') + 1);
            return Read(client.PostAsync(Site.Url + (action.StartsWith("/") ? action : dir + action.TrimStart('.', '/')), new FormUrlEncodedContent(form)).Result);
        }

        string Read(HttpResponseMessage response)
        {
            // The URI after redirects, not the one requested.
            Path = response.RequestMessage.RequestUri.PathAndQuery;
            Html = response.Content.ReadAsStringAsync().Result;
            return Html;
        }

        static string Attr(string tag, string name)
        {
            // Returned still HTML-encoded; callers decode it where they need to.
            return Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"").Groups[1].Value;
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The compiler recognises the module initializer attribute by its full name, so declaring it
    /// here is enough when the framework lacks it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute { }
}
