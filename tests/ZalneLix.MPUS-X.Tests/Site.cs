/*
 * Test support that starts the example site with its shell script for an xUnit collection, runs
 * SQL on its local PostgreSQL server, and drives it over HTTP. Site runs the script on
 * construction and again with "stop" on disposal. Browser keeps its own cookies and stores each
 * response's status, headers, final address and body in public fields, overwritten on each
 * request. Its posting helpers read the last stored page to rebuild a form, so each one needs an
 * earlier Get or Post to have loaded that page.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Web;
using Npgsql;
using Xunit;

namespace ZalneLix.MPUS.X.Tests
{
    /// <summary>The example, started once per test run with its README command: a fresh database and site; stopped when the run ends.</summary>
    public class Site : IDisposable
    {
        /// <summary>
        /// Five levels above the test output directory; the script path example/start.sh is
        /// resolved from here.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../.."));

        public Site()
        {
            Start("");
        }

        public void Dispose()
        {
            Start("stop");
        }

        static void Start(string argument)
        {
            // 2>&1 merges the script's error output into standard output, so the one redirected
            // stream holds everything for the failure message.
            var start = new ProcessStartInfo("bash", "-c \"bash example/start.sh " + argument + " 2>&1\"") { WorkingDirectory = Root, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            {
                // Reading to the end before waiting keeps the script from blocking on a full
                // output pipe.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A failed start throws from the constructor, which makes the tests sharing this
                // fixture fail.
                if (process.ExitCode != 0)
                    throw new Exception("example/start.sh " + argument + " failed:\n" + output);
            }
        }

        /// <summary>Runs SQL on the site's database with the values as @p0, @p1 ...; returns the first value.</summary>
        public static object Sql(string sql, params object[] values)
        {
            return Sql("mpusx", sql, values);
        }

        /// <summary>The same on another database of the local server.</summary>
        public static object Sql(string database, string sql, object[] values)
        {
            // Host, port and credentials are fixed; only the database name varies.
            using (var connection = new NpgsqlConnection("Host=127.0.0.1;Port=5432;Database=" + database + ";Username=mpusx;Password=mpusx"))
            using (var command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                // Parameters are named p0, p1 … in argument order; AddWithValue takes each type
                // from the value.
                for (int i = 0; i < values.Length; i++)
                    command.Parameters.AddWithValue("p" + i, values[i]);
                // ExecuteScalar gives the first column of the first row, null when there are no
                // rows.
                return command.ExecuteScalar();
            }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("Site")] share one Site, built before their first test and
    /// disposed after their last.
    /// </summary>
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<Site>
    {
    }

    /// <summary>A browser on one of the site's host names, with its own cookies.</summary>
    public class Browser
    {
        private readonly string host;
        private readonly CookieContainer cookies = new CookieContainer();
        /// <summary>
        /// False by default, so a redirect response is kept with its Location readable.
        /// </summary>
        public bool FollowRedirects;
        public HttpStatusCode Status;
        public string Location;
        public WebHeaderCollection Headers;
        public string Page;
        public Uri Url;

        public Browser(string host)
        {
            this.host = host;
        }

        public string Get(string path)
        {
            return Send(new Uri(new Uri("http://" + host), path), null);
        }

        /// <summary>Posts the last page's form back: its hidden fields and the given ones (__EVENTTARGET for a link).</summary>
        public string Post(params (string Name, string Value)[] fields)
        {
            var form = new Dictionary<string, string>();
            // Matches only inputs whose attributes come in the order name, id, value; values are
            // HTML-decoded.
            foreach (Match hidden in Regex.Matches(Page, "name=\"(__VIEWSTATE|__VIEWSTATEGENERATOR|__EVENTVALIDATION)\" id=\"\\w+\" value=\"([^\"]*)\""))
                form[hidden.Groups[1].Value] = HttpUtility.HtmlDecode(hidden.Groups[2].Value);
            // Given fields go in after the hidden ones, so a given field with the same name
            // replaces it.
            foreach (var field in fields)
                form[field.Name] = field.Value;
            // Url is the last response's final address, so the form posts back to the page it came
            // from.
            return Post(Url, form.Select(f => (f.Key, f.Value)).ToArray());
        }

        /// <summary>Posts the fields to the address.</summary>
        public string Post(Uri url, params (string Name, string Value)[] fields)
        {
            // Names and values are URL-encoded; for example, ("a b", "&") becomes "a+b=%26".
            return Send(url, string.Join("&", fields.Select(f => HttpUtility.UrlEncode(f.Name) + "=" + HttpUtility.UrlEncode(f.Value))));
        }

        /// <summary>Submits the last page's form as its script does on load: its hidden inputs, to its action.</summary>
        public string Submit()
        {
            // new Uri(string) needs an absolute address, so the form's action must be absolute.
            string action = Regex.Match(Page, "<form [^>]*action=\"([^\"]*)\"").Groups[1].Value;
            var inputs = Regex.Matches(Page, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(input => (HttpUtility.HtmlDecode(input.Groups[1].Value), HttpUtility.HtmlDecode(input.Groups[2].Value)));
            return Post(new Uri(HttpUtility.HtmlDecode(action)), inputs.ToArray());
        }

        /// <summary>Posts the host's sign-in box of the last page.</summary>
        public string SignIn(string user, string password)
        {
            return Post(("dnn$Login_DNN$txtUsername", user), ("dnn$Login_DNN$txtPassword", password), ("dnn$Login_DNN$cmdLogin", "Sign in"));
        }

        private string Send(Uri url, string form)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            // One container per browser lets cookies from one response go with later requests.
            request.CookieContainer = cookies;
            request.AllowAutoRedirect = FollowRedirects;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                using (var writer = new StreamWriter(request.GetRequestStream()))
                    writer.Write(form);
            }
            HttpWebResponse response;
            try
            {
                response = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                response = (HttpWebResponse)e.Response;
            }
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                Status = response.StatusCode;
                Location = response.Headers["Location"];
                Headers = response.Headers;
                Url = response.ResponseUri;
                Page = reader.ReadToEnd();
            }
            return Page;
        }
    }
}
