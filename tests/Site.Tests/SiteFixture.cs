/*
 * Starts one private copy of the site, shared by every test class in the "site" collection. It
 * copies src to a temp folder, deletes the copied money.db, runs run.sh on free ports and waits
 * until Login.aspx answers. Tests read and write the database directly through the sqlite3 command
 * line and drive pages with Browser. Dispose stops run.sh and deletes the copy.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// 站点副本 (src 的建置结果与 money.sql 建的新数据库)，由 run.sh 在自己的端口上启动
public sealed class SiteFixture : IDisposable
{
    public readonly string SiteDir = Directory.CreateTempSubdirectory("site").FullName;
    public readonly string BaseUrl;
    private string DbPath => Path.Combine(SiteDir, "App_Data", "money.db");
    private readonly Process mRun;

    public SiteFixture()
    {
        // Walks up from the test binaries to the first folder that holds run.sh.
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "run.sh"))) root = Path.GetDirectoryName(root);
        // Copying "src/." copies the folder's contents, hidden files included, into SiteDir rather
        // than making a src subfolder there.
        Shell("cp", "-r", Path.Combine(root, "src") + "/.", SiteDir);
        File.Delete(DbPath);

        int port = FreePort();
        BaseUrl = "http://127.0.0.1:" + port + "/";
        var start = new ProcessStartInfo("bash", new[] { Path.Combine(root, "run.sh") }) { RedirectStandardOutput = true, RedirectStandardError = true };
        start.Environment["SITE"] = SiteDir;
        start.Environment["PORT"] = port.ToString();
        // One free port serves HTTP and a second serves FastCGI.
        start.Environment["FCGI_PORT"] = FreePort().ToString();
        mRun = Process.Start(start);
        // Output is read asynchronously so that a full pipe cannot block run.sh.
        mRun.BeginOutputReadLine();
        mRun.BeginErrorReadLine();

        // 首次请求时 Mono 才编译页面
        using var http = new HttpClient();
        // Polls once a second for up to about 120 tries. A refused connection shows up as
        // AggregateException from .Result and is retried, and the fixture fails at once if run.sh
        // exits.
        for (int i = 0; ; i++)
        {
            try
            {
                if (http.GetAsync(BaseUrl + "Login.aspx").Result.StatusCode == HttpStatusCode.OK) break;
            }
            catch (AggregateException) { }
            Assert.False(mRun.HasExited, "run.sh ended");
            Assert.True(i < 120, "Login.aspx did not answer 200");
            Thread.Sleep(1000);
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the system pick a free port, which is read back and released.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return port;
    }

    private static string Shell(string file, params string[] args)
    {
        var p = Process.Start(new ProcessStartInfo(file, args) { RedirectStandardOutput = true });
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        // A nonzero exit, such as an SQL error in Sql, fails the calling test.
        Assert.Equal(0, p.ExitCode);
        // The output is trimmed, so a single value compares as e.g. "1"; sqlite3 joins several
        // rows with line breaks and columns with |.
        return output.Trim();
    }

    // 直接读写站点的数据库
    public string Sql(string sql) => Shell("sqlite3", DbPath, sql);

    // 新增一笔申请，返回 sysid
    public string AddRequest(string actionId, string date, int outIn, int actionOver, string userid = "u1001", decimal money = 10)
    {
        // Values are spliced into the SQL text, so actionId and userid must not contain quotes.
        // The sysid comes from last_insert_rowid in the same sqlite3 call.
        return Sql("INSERT INTO T_MoneyOutInSq (ActionId, CoNo, Userid, OutIn, ActionMoney, ActionOver, ActionDate, ManageDate) VALUES ('"
            + actionId + "', 'A001', '" + userid + "', " + outIn + ", " + money + ", " + actionOver + ", '" + date + "', '" + date + "'); SELECT last_insert_rowid();");
    }

    // 另一连接占住写锁 (BEGIN IMMEDIATE)，直到 ROLLBACK
    public Process HoldWriteLock()
    {
        // BEGIN IMMEDIATE takes the write lock at once, and reading back the 1 printed after it
        // proves the lock is held before the caller goes on. The lock lasts until the caller
        // writes ROLLBACK.
        var p = Process.Start(new ProcessStartInfo("sqlite3", new[] { DbPath }) { RedirectStandardInput = true, RedirectStandardOutput = true });
        p.StandardInput.WriteLine("BEGIN IMMEDIATE; SELECT 1;");
        Assert.Equal("1", p.StandardOutput.ReadLine());
        return p;
    }

    public Browser NewBrowser() => new Browser(BaseUrl);

    public Browser Admin()
    {
        var browser = NewBrowser();
        browser.Login("A001", "admin", "admin888");
        return browser;
    }

    // 列表各行的编号 (第一栏)
    public static string Ids(string html) =>
        string.Join(",", Regex.Matches(html, "<tr class=\"m_rig\"[^>]*><td><P align=\"center\">([^<]*)</P>").Select(m => m.Groups[1].Value));

    /// <summary>
    /// Returns the first group of the first match, or an empty string when nothing matches.
    /// </summary>
    public static string Find(string html, string pattern) => Regex.Match(html, pattern).Groups[1].Value;

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, so the servers run.sh started stop too.
        mRun.Kill(true);
        mRun.WaitForExit();
        Directory.Delete(SiteDir, true);
    }
}

// 像浏览器一样：保留 cookie，回传 __VIEWSTATE 与 __EVENTVALIDATION
public sealed class Browser
{
    private readonly HttpClient mHttp;
    public HttpResponseMessage Last;

    public Browser(string baseUrl)
    {
        // Redirects are not followed, so tests can read a redirect's Location from Last.
        mHttp = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = new Uri(baseUrl) };
    }

    public string Get(string path)
    {
        Last = mHttp.GetAsync(path).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    public string PostBack(string path, string page, Dictionary<string, string> fields)
    {
        // Copies each hidden __NAME field, such as __VIEWSTATE and __EVENTVALIDATION, from the
        // earlier page into the form, overwriting any same-named field. ASP.NET needs these fields
        // to accept the postback and raise the button's event. The pattern expects the name, id
        // and value attributes in that order.
        foreach (Match m in Regex.Matches(page, "name=\"(__[A-Z]+)\" id=\"__[A-Z]+\" value=\"([^\"]*)\""))
            fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
        Last = mHttp.PostAsync(path, new FormUrlEncodedContent(fields)).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    public string Login(string cono, string adminId, string password)
    {
        // A GET first supplies the view state that the login postback needs.
        return PostBack("Login.aspx", Get("Login.aspx"), new Dictionary<string, string>
        {
            ["TxtCoNo"] = cono, ["TxtAdminId"] = adminId, ["TxtPassword"] = password, ["ButLogin"] = "登录"
        });
    }
}

/// <summary>
/// xUnit gives every class in the "site" collection the same SiteFixture and runs those classes one
/// after another.
/// </summary>
[CollectionDefinition("site")]
public class SiteCollection : ICollectionFixture<SiteFixture> { }
